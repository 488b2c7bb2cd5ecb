// Stand-in for the Unity engine (application): written for this project, not Unity's code.
namespace UnityEngine
{
    public static partial class Application
    {
        public static bool isPlaying => Engine.running;
        public static bool isFocused { get; internal set; } = true;
        public static bool isEditor => false;
        public static int targetFrameRate { get; set; } = -1;
        public static bool CanStreamedLevelBeLoaded(string name) => Engine.HasScene(name);
        public static void Quit() => Engine.Quit();
        internal static void Reset() { isFocused = true; targetFrameRate = -1; }
    }
}
