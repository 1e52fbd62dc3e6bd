// Stand-in for the Unity engine: Animator.
namespace UnityEngine
{
    public class Animator : Behaviour
    {
    }
}
