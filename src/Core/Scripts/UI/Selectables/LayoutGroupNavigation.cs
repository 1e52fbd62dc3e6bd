// The game's own type: a selectable layout group that passes the selection on to one of its children and links them in order.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LayoutGroupNavigation : MonoBehaviour
{
    [Tooltip("Children are linked left to right instead of top to bottom")]
    [SerializeField] private bool horizontal;

    private Selectable lastSelected;

    public Selectable MySelectable => GetComponent<Selectable>();

    // Links the active child selectables to each other in sibling order.
    public void UpdateChildNavigation()
    {
        var children = ActiveChildren();
        for (int i = 0; i < children.Count; i++)
        {
            var previous = i > 0 ? children[i - 1] : null;
            var next = i < children.Count - 1 ? children[i + 1] : null;

            var navigation = children[i].navigation;
            navigation.mode = Navigation.Mode.Explicit;
            if (horizontal)
            {
                navigation.selectOnLeft = previous;
                navigation.selectOnRight = next;
            }
            else
            {
                navigation.selectOnUp = previous;
                navigation.selectOnDown = next;
            }
            children[i].navigation = navigation;
        }
    }

    public void ResetLastSelected() => lastSelected = null;

    // The child to select in place of the group: the current one if it is a child, else the last one given, else the first.
    public Selectable GetChild(Selectable current)
    {
        var children = ActiveChildren();
        if (current != null && children.Contains(current))
            lastSelected = current;
        else if (lastSelected == null || !children.Contains(lastSelected))
            lastSelected = children.Count > 0 ? children[0] : null;

        return lastSelected;
    }

    private List<Selectable> ActiveChildren()
    {
        var children = new List<Selectable>();
        for (int i = 0; i < transform.childCount; i++)
        {
            var child = transform.GetChild(i);
            if (child.gameObject.activeInHierarchy && child.TryGetComponent(out Selectable selectable))
                children.Add(selectable);
        }
        return children;
    }
}
