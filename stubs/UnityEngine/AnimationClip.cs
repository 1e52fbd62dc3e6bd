// Stand-in for the Unity engine: AnimationClip and AnimationEvent. Nothing is animated: a clip is a name, a length
// and its events, the imported asset's data, which the host sets.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        readonly List<AnimationEvent> m_Events = new List<AnimationEvent>();

        public float length { get; set; }
        public AnimationEvent[] events => m_Events.ToArray();

        public void AddEvent(AnimationEvent evt) => m_Events.Add(evt);
    }

    // A call that the Animator sends to its GameObject's scripts when the playing clip passes the event's time.
    public sealed class AnimationEvent
    {
        public string functionName { get; set; }
        public float time { get; set; }
        public string stringParameter { get; set; }
    }
}
