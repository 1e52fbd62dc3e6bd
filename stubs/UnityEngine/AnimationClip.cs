// Stand-in for the Unity engine: AnimationClip. Nothing is animated: a clip is a name and a length, the
// imported asset's data, which the host sets.
namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public float length { get; set; }
    }
}
