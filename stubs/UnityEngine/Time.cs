// Stand-in for UnityEngine.Time (Unity engine): a fixed 1/30 s frame; the clocks follow the frames, not the wall clock.
namespace UnityEngine
{
    public static class Time
    {
        public const float FrameLength = 1f / 30f;
        public static float time { get; private set; }
        public static float deltaTime { get { return FrameLength * timeScale; } }
        public static float unscaledDeltaTime { get { return FrameLength; } }
        public static float unscaledTime { get; private set; }
        /// <summary>
        /// realtimeSinceStartup steps by a fixed 1/30 s per frame here, unlike Unity, where it
        /// follows the real clock.
        /// </summary>
        public static float realtimeSinceStartup { get; private set; }
        public static float timeSinceLevelLoad { get { return time; } }
        public static float fixedDeltaTime { get; set; } = FrameLength;
        public static float fixedTime { get { return time; } }
        public static float smoothDeltaTime { get { return deltaTime; } }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }

        internal static void Reset() { time = 0f; unscaledTime = 0f; realtimeSinceStartup = 0f; timeScale = 1f; frameCount = 0; }
        internal static void Advance()
        {
            frameCount++;
            if (frameCount == 1) return;
            time += deltaTime; unscaledTime += FrameLength; realtimeSinceStartup += FrameLength;
        }
    }
}
