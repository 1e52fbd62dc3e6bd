/*
 * Forces the LayoutGroup on this object to rebuild at the end of the frame after each enable.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class LayoutGroupRebuilder : MonoBehaviour
{
    [SerializeField] private LayoutGroup layoutGroup;

    public void Awake()
    {
        // The LayoutGroup on this object replaces the serialized one. Without one, this script
        // destroys itself.
        if (TryGetComponent<LayoutGroup>(out var layout))
        {
            layoutGroup = layout;
        }
        else
        {
            Destroy(this);
        }
    }

    public void OnEnable()
    {
        StartCoroutine(UpdateContentSize());
    }

    private IEnumerator UpdateContentSize()
    {
        yield return new WaitForEndOfFrame();

        if (layoutGroup.GetRectTransform() != null)
        {
            LayoutRebuilder.ForceRebuildLayoutImmediate(layoutGroup.GetRectTransform());
        }
    }
}
