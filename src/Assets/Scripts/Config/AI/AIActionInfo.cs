namespace ZALRIVAN
{
	using System;
	using ZALRIVAN.AI;
	using UnityEngine;

	/// <summary>
	/// Data ans scripted-config file to pass about AIActionState states.
	/// </summary>
	[Serializable]
    public struct AIActionInfo
    {
        /// <summary>
        /// Duration only matters for the Duration end type. ToString prints the seconds only in
        /// that case.
        /// </summary>
        public bool IsDurationType => endType == AIActionEndType.Duration;

        /// <summary>
        /// <para>Action needed to end your states.</para>
        /// </summary>
        public AIActions actions;
        ///<summary>
        ///<para>क्रिया को समाप्त होने में “पूर्वनिर्धारित” समय लगेगा।</para>
        /// </summary>
        public float duration;
        ///<summary>
        ///<para>क्रिया End का प्रकार, जब यह क्रिया समाप्त होती है।</para>
        /// </summary>
        public AIActionEndType endType;
        /// <summary>
        /// <para>How much this action will keep the monster aware alerted.</para>
        /// </summary>
        public float awareness;

        /// <param name="actions">Action icon to put to.</param>
        /// <param name="duration">How long will the AI stay in this state, in seconds.</param>
        /// <param name="awareness">How much this action will keep the monster aware alerted.</param>
        public AIActionInfo(AIActions actions, float duration = 1f, float awareness = 4f) : this (actions, AIActionEndType.Duration, duration, awareness)
        {}

        /// <param name="actions">ऐक्शन चिह्न को पुट करने के लिए।</param>
        /// <param name="endType">इस क्रिया के समाप्त होने पर क्रिया को समाप्त करने का प्रकार।</param>
        /// <param name="awareness">यह कार्रवाई राक्षस को सतर्क रखेगी।</param>
        public AIActionInfo(AIActions actions, AIActionEndType endType, float awareness = 4f) : this (actions, endType, 0f, awareness)
        {}

        /// <param name="actions">Action icon to put to.</param>
        /// <param name="endType">Action End type when this action ends.</param>
        /// <param name="duration">How long will the AI stay in this state, in seconds.</param>
        /// <param name="awareness">How much this action will keep the monster aware alerted.</param>
        public AIActionInfo(AIActions actions, AIActionEndType endType, float duration, float awareness = 4f)
        {
            // Every overload ends up here. The end-type overload passes duration 0. The plain
            // overload passes the Duration end type with a default of 1 second.
            this.actions = actions;
            this.awareness = awareness;
            this.duration = duration;
            this.endType = endType;
        }

        /// <summary>
        /// Example: actions X, awareness 4, Duration, 1 s gives "X (4a) until Duration (1s)". Other
        /// end types drop the seconds part.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0} ({1}a) until {2}{3}", actions, awareness, endType, IsDurationType ? string.Format(" ({0}s)", duration): string.Empty);
        }
    }
}
