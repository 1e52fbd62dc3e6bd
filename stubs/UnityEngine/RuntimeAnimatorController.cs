// Stand-in for the Unity engine: RuntimeAnimatorController and AnimatorOverrideController. A controller is
// the list of its clips (the imported asset's data, set by the host); an Animator plays the clip named as its
// state. An override controller swaps clips by the name of the clip they replace.
using System.Collections.Generic;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];

        internal virtual AnimationClip FindClip(string stateName)
        {
            foreach (var clip in animationClips)
                if (clip != null && clip.name == stateName) return clip;
            return null;
        }
    }

    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        readonly RuntimeAnimatorController m_Controller;
        readonly Dictionary<string, AnimationClip> m_Overrides = new Dictionary<string, AnimationClip>();

        public AnimatorOverrideController(RuntimeAnimatorController controller)
        {
            m_Controller = controller;
        }

        public AnimationClip this[string name] { set => m_Overrides[name] = value; }

        internal override AnimationClip FindClip(string stateName)
        {
            AnimationClip original = m_Controller?.FindClip(stateName);
            if (original != null && m_Overrides.TryGetValue(original.name, out var clip) && clip != null) return clip;
            return original;
        }
    }
}
