// Stand-in for the Unity engine: Camera.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
    }
}
