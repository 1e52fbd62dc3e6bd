/*
 * Stores a target GameObject and activates it on request; the Transform overloads pass on the
 * transform's GameObject. SetTargetAndActive replaces the stored target before activating it.
 */
using UnityEngine;

public class SetActiveOnTarget : MonoBehaviour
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

    public void SetActive()
    {
        targetObj?.SetActive(true);
    }

    public void SetTargetAndActive(Transform target)
    {
        SetTargetAndActive(target.gameObject);
    }

    public void SetTargetAndActive(GameObject target)
    {
        SetTarget(target);
        SetActive();
    }
}
