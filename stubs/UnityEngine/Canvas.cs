// Stand-in for the Unity engine: Canvas. It keeps its camera and sorting order; nothing is drawn, so there is
// no canvas geometry to rebuild.
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
        public int sortingOrder { get; set; }

        public static void ForceUpdateCanvases() { }
    }
}
