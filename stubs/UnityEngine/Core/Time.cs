// Stand-in for UnityEngine.Time: advances by a fixed step each frame the host runs.
using System.Diagnostics;

namespace UnityEngine
{
    public static class Time
    {
        static readonly Stopwatch clock = Stopwatch.StartNew();
        /// <summary>The time one frame advances, in seconds (the host sets it).</summary>
        public static float frameStep = 1f / 30f;
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }
        public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }

        internal static void Advance()
        {
            frameCount++;
            unscaledDeltaTime = frameStep;
            deltaTime = frameStep * timeScale;
            unscaledTime += unscaledDeltaTime;
            time += deltaTime;
        }
        internal static void ResetClock() { time = unscaledTime = deltaTime = unscaledDeltaTime = 0f; frameCount = 0; timeScale = 1f; }
    }
}
