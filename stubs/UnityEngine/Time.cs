// Stand-in for the Unity engine: Time, advanced by the host's frames (Host.Frame).
namespace UnityEngine
{
    public static class Time
    {
        static float s_DeltaTime;
        static float s_UnscaledDeltaTime;
        static bool s_InFixedStep;

        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        public static float deltaTime => s_InFixedStep ? fixedDeltaTime : s_DeltaTime;
        public static float unscaledDeltaTime => s_UnscaledDeltaTime;
        /// <summary>
        /// Here this is the last frame's scaled delta with no smoothing, unlike Unity, which
        /// smooths it over several frames.
        /// </summary>
        public static float smoothDeltaTime => s_DeltaTime;
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static double realtimeSinceStartupAsDouble => realtimeSinceStartup;
        public static float timeSinceLevelLoad => time - levelLoadTime;
        public static float fixedTime { get; private set; }
        public static float fixedUnscaledTime { get; private set; }
        public static float fixedUnscaledDeltaTime => fixedDeltaTime;
        public static int frameCount { get; private set; }
        public static bool inFixedTimeStep => s_InFixedStep;
        internal static float levelLoadTime;

        internal static void BeginFrame(float unscaledDelta)
        {
            frameCount++;
            s_UnscaledDeltaTime = System.Math.Min(unscaledDelta, maximumDeltaTime);
            s_DeltaTime = s_UnscaledDeltaTime * timeScale;
            time += s_DeltaTime;
            unscaledTime += s_UnscaledDeltaTime;
            // It grows by the host's frame deltas, not by the wall clock that Unity reads.
            realtimeSinceStartup += unscaledDelta;
        }

        internal static void BeginFixedStep()
        {
            s_InFixedStep = true;
            fixedTime += fixedDeltaTime;
            fixedUnscaledTime += fixedDeltaTime;
        }

        internal static void EndFixedStep() => s_InFixedStep = false;

        internal static void Reset()
        {
            s_DeltaTime = s_UnscaledDeltaTime = 0f;
            time = unscaledTime = realtimeSinceStartup = fixedTime = fixedUnscaledTime = levelLoadTime = 0f;
            frameCount = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }
    }
}
