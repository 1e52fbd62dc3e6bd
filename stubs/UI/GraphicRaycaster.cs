// Stand-in for Unity's UI package: GraphicRaycaster. It finds the graphics under its canvas that take raycasts and
// whose rect holds the pointer's position (a screen-space canvas lies in screen pixels), the topmost first.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class GraphicRaycaster : BaseRaycaster
    {
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            var corners = new Vector3[4];
            var hits = new List<RaycastResult>();
            Graphic[] graphics = GetComponentsInChildren<Graphic>();
            for (int i = 0; i < graphics.Length; i++)
            {
                Graphic g = graphics[i];
                if (!g.raycastTarget || !g.IsActive()) continue;
                g.rectTransform.GetWorldCorners(corners);
                Vector2 p = eventData.position;
                if (p.x < Mathf.Min(corners[0].x, corners[2].x) || p.x > Mathf.Max(corners[0].x, corners[2].x)
                    || p.y < Mathf.Min(corners[0].y, corners[2].y) || p.y > Mathf.Max(corners[0].y, corners[2].y)) continue;
                hits.Add(new RaycastResult { gameObject = g.gameObject, module = this, depth = i });
            }
            hits.Sort((a, b) => b.depth.CompareTo(a.depth));
            resultAppendList.AddRange(hits);
        }
    }
}
