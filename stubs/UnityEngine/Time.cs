// Stand-in for the Unity engine (time): written for this project, not Unity's code.
namespace UnityEngine
{
    public static partial class Time
    {
        internal static double t, fixedT, realT;
        internal static bool inFixed;
        static float delta, udelta;
        public static float time => (float)(inFixed ? fixedT : t);
        public static float unscaledTime => (float)realT;
        public static float deltaTime => inFixed ? fixedDeltaTime : delta;
        public static float unscaledDeltaTime => udelta;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }

        internal static void Reset() { t = fixedT = realT = 0; delta = udelta = 0; inFixed = false; fixedDeltaTime = 0.02f; timeScale = 1f; frameCount = 0; }
        /// <summary>
        /// deltaTime gets no maximumDeltaTime cap here, unlike Unity.
        /// </summary>
        internal static void Advance(float dt) { udelta = dt; realT += dt; delta = dt * timeScale; t += delta; }
    }
}
