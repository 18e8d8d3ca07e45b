// Stand-in for the Unity engine (Time): scaled and real time, advanced by Engine.Step.
namespace UnityEngine
{
    public static class Time
    {
        static float scaledTime, realTime, delta, unscaledDelta, scale = 1f, fixedStep = 0.02f;
        static int frames;
        internal static float levelLoadTime;

        public static float time { get { return scaledTime; } }
        public static float deltaTime { get { return delta; } }
        public static float unscaledDeltaTime { get { return unscaledDelta; } }
        public static float realtimeSinceStartup { get { return realTime; } }
        public static float timeSinceLevelLoad { get { return scaledTime - levelLoadTime; } }
        public static float fixedDeltaTime { get { return fixedStep; } set { fixedStep = value; } }
        public static float timeScale { get { return scale; } set { scale = value; } }
        public static int frameCount { get { return frames; } }
        /// <summary>
        /// Shares the frame counter with frameCount here, so the two are always equal, unlike
        /// Unity, where frames not rendered leave renderedFrameCount behind.
        /// </summary>
        public static int renderedFrameCount { get { return frames; } }

        internal static void Advance(float realDelta)
        {
            frames++;
            realTime += realDelta;
            unscaledDelta = realDelta;
            delta = realDelta * scale;
            scaledTime += delta;
        }

        internal static void ResetClock()
        {
            scaledTime = realTime = delta = unscaledDelta = levelLoadTime = 0f;
            scale = 1f;
            fixedStep = 0.02f;
            frames = 0;
        }
    }
}
