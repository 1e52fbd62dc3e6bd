/*
 * A ScrollRect whose drag handlers do nothing, so pointer dragging never scrolls it. The other
 * ScrollRect input, such as the scroll wheel, is left to the base class.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UndraggableScrollRect : ScrollRect
{
        public override void OnBeginDrag(PointerEventData eventData)
        {

        }

        public override void OnDrag(PointerEventData eventData)
        {

        }

        public override void OnEndDrag(PointerEventData eventData)
        {

        }
}
