/*
 * Each time it is enabled, waits until Targets holds at least one object and none has activeSelf
 * set, then raises OnAllDisabled. A target inside an inactive parent still counts as active.
 * PopulateTargetsFromChildren replaces Targets with a given object's direct children.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

public class AutoActiveOnDisableTargets : MonoBehaviour
{
    [SerializeField] private GameObject[] Targets = new GameObject[0];

    [SerializeField] private UnityEvent OnAllDisabled;
    private void OnEnable()
    {
        this.InvokeDelayed(new WaitUntil(() => Targets != null && Targets.Length != 0 && !Targets.Any(obj => obj.activeSelf)),
            () =>
            {
                OnAllDisabled?.Invoke();
            });
    }

    public void PopulateTargetsFromChildren(GameObject target)
    {
        if (target == null)
            return;

        Targets = new GameObject[target.transform.childCount];
        for (int i = 0; i < target.transform.childCount; i++)
        {
            Targets[i] = target.transform.GetChild(i).gameObject;
        }
    }
}
