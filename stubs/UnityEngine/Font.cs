// Stand-in for the Unity engine: Font.
namespace UnityEngine
{
    public class Font : Object
    {
    }
}
