// Stand-in for the Unity engine: Sprite. No image is loaded: its bounds (in local units) are the imported
// asset's data, which the host sets where it matters.
namespace UnityEngine
{
    public class Sprite : Object
    {
        /// <summary>
        /// Read-only in Unity.
        /// </summary>
        public Bounds bounds { get; set; }
    }
}
