/*
 * Stores a target GameObject and deactivates it on request; the Transform overloads pass on their
 * GameObject. SetTargetAndActive stores the new target and then deactivates it.
 */
using UnityEngine;

public class SetInactiveOnTarget : MonoBehaviour
{
    [SerializeField]
    private GameObject targetObj;

    public void SetTarget(Transform target)
    {
        SetTarget(target.gameObject);
    }

    public void SetTarget(GameObject target)
    {
        this.targetObj = target;
    }

    public void SetInactive()
    {
        targetObj?.SetActive(false);
    }

    public void SetTargetAndActive(Transform target)
    {
        SetTargetAndActive(target.gameObject);
    }

    public void SetTargetAndActive(GameObject target)
    {
        SetTarget(target);
        SetInactive();
    }
}
