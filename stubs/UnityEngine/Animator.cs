// Stand-in for the Unity engine: Animator. Nothing is animated and there is no state graph: it keeps its
// parameters, starts in the controller's first clip, Play sets the current state, and the state's normalized time
// advances each frame by the length of the controller's clip named as the state (one second where no clip is
// known); the clip's events are sent to the GameObject's scripts as their times pass.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal string m_Name;
        internal float m_NormalizedTime;

        public int fullPathHash => Animator.StringToHash(Animator.FullPath(m_Name));
        public float normalizedTime => m_NormalizedTime;

        public bool IsName(string name) => m_Name != null && (name == m_Name || name == Animator.FullPath(m_Name));
    }

    public class Animator : Behaviour
    {
        const string BaseLayer = "Base Layer";
        const float UnknownClipLength = 1f;

        static readonly Dictionary<int, string> s_Names = new Dictionary<int, string>();

        [NonSerialized] Dictionary<int, object> m_Parameters = new Dictionary<int, object>();
        [NonSerialized] AnimatorStateInfo m_State;

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public float speed { get; set; } = 1f;
        public bool keepAnimatorStateOnDisable { get; set; }

        // Unity's name hash: the CRC-32 of the name. Names seen here are kept to find a state from its hash.
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name ?? ""))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            int hash = (int)~crc;
            s_Names[hash] = name;
            return hash;
        }

        internal static string FullPath(string stateName) => BaseLayer + "." + stateName;

        // Parameters

        public void SetBool(string name, bool value) => m_Parameters[StringToHash(name)] = value;
        public void SetBool(int id, bool value) => m_Parameters[id] = value;
        public bool GetBool(string name) => m_Parameters.TryGetValue(StringToHash(name), out var value) && value is bool b && b;
        public void SetFloat(string name, float value) => m_Parameters[StringToHash(name)] = value;
        public void SetFloat(int id, float value) => m_Parameters[id] = value;
        public void SetInteger(string name, int value) => m_Parameters[StringToHash(name)] = value;
        public void SetTrigger(string name) => m_Parameters[StringToHash(name)] = true;
        public void ResetTrigger(string name) => m_Parameters[StringToHash(name)] = false;

        // States

        // A state already playing goes on unless a normalized time is given, as in Unity.
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            if (stateName == null) return;
            StringToHash(stateName);
            if (stateName.StartsWith(BaseLayer + ".")) stateName = stateName.Substring(BaseLayer.Length + 1);
            if (m_State.m_Name == stateName && float.IsNegativeInfinity(normalizedTime)) return;
            m_State = new AnimatorStateInfo { m_Name = stateName, m_NormalizedTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime };
        }

        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            if (s_Names.TryGetValue(stateNameHash, out string name)) Play(name, layer, normalizedTime);
            else Debug.LogWarning($"Animator.Play: State could not be found ({stateNameHash})");
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => m_State;

        // Back to the start: parameters cleared and no state playing.
        public void Rebind()
        {
            m_Parameters.Clear();
            m_State = default;
        }

        // Playback of a recording: nothing is recorded, so there is nothing to stop.
        public void StopPlayback() { }

        public void Update(float deltaTime)
        {
            if (m_State.m_Name == null) PlayDefaultState();
            if (m_State.m_Name == null) return;
            AnimationClip clip = runtimeAnimatorController?.FindClip(m_State.m_Name);
            float length = clip != null && clip.length > 0f ? clip.length : UnknownClipLength;
            float from = m_State.m_NormalizedTime * length;
            m_State.m_NormalizedTime += deltaTime * speed / length;
            if (clip == null) return;
            float to = m_State.m_NormalizedTime * length;
            string state = m_State.m_Name;
            foreach (var evt in clip.events)
            {
                bool passed = from <= evt.time && (evt.time < to || evt.time >= length && to >= length && from < length);
                if (!passed) continue;
                gameObject.SendMessage(evt.functionName, evt.stringParameter, SendMessageOptions.DontRequireReceiver);
                if (m_State.m_Name != state) break;
            }
        }

        // The controller's entry state: its first clip.
        void PlayDefaultState()
        {
            var clips = runtimeAnimatorController?.animationClips;
            if (clips != null && clips.Length > 0 && clips[0] != null) Play(clips[0].name);
        }

        internal override bool Ticks => true;

        internal override void EngineUpdate()
        {
            if (isActiveAndEnabled) Update(Time.deltaTime);
        }

        internal override void OnEngineEnabledChanged(bool enabled)
        {
            if (!enabled && !keepAnimatorStateOnDisable) Rebind();
            if (enabled && m_State.m_Name == null) PlayDefaultState();
        }
    }
}
