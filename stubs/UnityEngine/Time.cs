// Stand-in for UnityEngine.Time (Unity engine): fixed 1/60 s frames, scaled and unscaled time.
namespace UnityEngine
{
    public static class Time
    {
        public const float FrameTime = 1f / 60f;
        private static float scale = 1f;

        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        /// <summary>
        /// Counts the fixed frames here; Unity measures real seconds.
        /// </summary>
        public static float realtimeSinceStartup { get { return unscaledTime; } }

        public static float timeScale
        {
            get { return scale; }
            set { scale = value; }
        }

        internal static void Reset()
        {
            scale = 1f;
            deltaTime = unscaledDeltaTime = time = unscaledTime = 0f;
        }

        internal static void Advance()
        {
            unscaledDeltaTime = FrameTime;
            deltaTime = FrameTime * scale;
            time += deltaTime;
            unscaledTime += FrameTime;
        }
    }
}
