/*
 * While its BoxCollider is off, the ladder turns it back on once the AdventurePC is at least
 * disableDistance away. Pickup destroys every object tagged LadderDroppable.
 */
using UnityEngine;

public class LadderDroppable : MonoBehaviour
{
    [SerializeField] private float disableDistance;

    // Update is called once per frame
    private void Update()
    {
        if (!GetComponent<BoxCollider>().enabled && AdventurePC.Instance)
        {
            // dist is true when the player is closer than disableDistance, so the collider stays
            // off until the player moves away.
            var dist = Vector3.Distance(transform.position, AdventurePC.Instance.transform.position) < disableDistance;
            GetComponent<BoxCollider>().enabled = !dist;
        }
    }

    public void Pickup()
    {
        foreach (var ladderObject in GameObject.FindGameObjectsWithTag("LadderDroppable"))
        {
            Destroy(ladderObject);
        }
    }
}
