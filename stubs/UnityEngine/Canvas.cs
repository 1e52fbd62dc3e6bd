// Stand-in for the Unity engine: Canvas.
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
    }
}
