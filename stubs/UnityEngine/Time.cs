// Stand-in for Unity's Time, written from the project's callers; StandInEngine advances it each frame.
namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        /// <summary>The physics step's length: the stand-in runs one physics step per frame.</summary>
        public static float fixedDeltaTime => StandInEngine.FrameTime;
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static float timeSinceLevelLoad { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float timeScale { get; set; } = 1f;

        internal static void Reset()
        {
            deltaTime = StandInEngine.FrameTime;
            time = 0f;
            unscaledTime = 0f;
            realtimeSinceStartup = 0f;
            timeSinceLevelLoad = 0f;
            frameCount = 0;
            timeScale = 1f;
        }
    }
}
