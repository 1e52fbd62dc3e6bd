// Stand-in for the Unity engine: AnimationClip.
namespace UnityEngine
{
    public class AnimationClip : Object
    {
    }
}
