// Stand-in for the Unity engine: Sprite.
namespace UnityEngine
{
    public class Sprite : Object
    {
    }
}
