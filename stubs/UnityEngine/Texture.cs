// Stand-in for the Unity engine: Texture.
namespace UnityEngine
{
    public class Texture : Object
    {
    }
}
