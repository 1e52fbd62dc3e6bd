// The game's own type: scrolls a ScrollRect's content at once, along the chosen axes, so that a given item sits at the viewport's origin.
using UnityEngine;
using UnityEngine.UI;

public class SnapScrolling : MonoBehaviour
{
    [SerializeField] private ScrollRect scrollRect;
    [SerializeField] private bool snapHorizontally;
    [SerializeField] private bool snapVertically = true;

    public void SnapTo(RectTransform target)
    {
        if (scrollRect == null)
            scrollRect = GetComponent<ScrollRect>();

        RectTransform content = scrollRect.content;
        Transform frame = scrollRect.transform;
        Vector2 offset = (Vector2)frame.InverseTransformPoint(content.position) - (Vector2)frame.InverseTransformPoint(target.position);

        Vector2 position = content.anchoredPosition;
        if (snapHorizontally)
            position.x = offset.x;
        if (snapVertically)
            position.y = offset.y;

        scrollRect.velocity = Vector2.zero;
        content.anchoredPosition = position;
    }
}
