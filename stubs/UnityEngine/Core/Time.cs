// Stand-in for UnityEngine.Time (plain headless engine replacement): virtual time, one frame = 1/30 s.
namespace UnityEngine
{
    public static class Time
    {
        static float _timeScale = 1f;
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// Returns the virtual unscaled time, which stays fixed for the whole frame, whereas
        /// Unity's realtimeSinceStartup reads the real clock and advances within a frame.
        /// </summary>
        public static float realtimeSinceStartup => unscaledTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; private set; }
        public static float timeScale { get => _timeScale; set => _timeScale = value < 0 ? 0 : value; }
        static float _levelLoadTime;

        internal static void BeginFrame(float dt)
        {
            frameCount++;
            if (frameCount == 1) { deltaTime = 0; unscaledDeltaTime = 0; return; }
            unscaledDeltaTime = dt;
            deltaTime = dt * _timeScale;
            unscaledTime += dt;
            time += deltaTime;
        }

        internal static void LevelLoaded() => _levelLoadTime = time;

        internal static void Reset()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = _levelLoadTime = 0;
            frameCount = 0; _timeScale = 1f;
        }
    }
}
