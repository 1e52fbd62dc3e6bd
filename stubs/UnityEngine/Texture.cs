// Stand-in for the Unity engine: Texture and the filter mode of its sampling. No pixels are kept.
namespace UnityEngine
{
    /// <summary>
    /// Unity also has Bilinear and Trilinear.
    /// </summary>
    public enum FilterMode { Point = 0 }

    public class Texture : Object
    {
    }
}
