// Stand-in for the Unity engine (screen, cursor and quality settings): written for this project, not Unity's code.
namespace UnityEngine
{
    public enum FullScreenMode { ExclusiveFullScreen, FullScreenWindow, MaximizedWindow, Windowed }
    public enum CursorLockMode { None, Locked, Confined }

    public partial struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public static partial class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        static FullScreenMode mode = FullScreenMode.FullScreenWindow;
        public static bool fullScreen
        {
            get => mode != FullScreenMode.Windowed;
            set => mode = value ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed;
        }
        /// <summary>
        /// A fixed list here, unlike Unity, which lists the modes the display supports.
        /// </summary>
        public static Resolution[] resolutions => new[] { R(1280, 720), R(1600, 900), R(1920, 1080), R(2560, 1440) };
        static Resolution R(int w, int h) => new() { width = w, height = h };
        /// <summary>
        /// Width and height change at once here; in Unity the switch takes effect only after the
        /// current frame.
        /// </summary>
        public static void SetResolution(int w, int h, FullScreenMode mode) { width = w; height = h; Screen.mode = mode; }
        internal static void Reset()
        {
            SetResolution(1920, 1080, FullScreenMode.FullScreenWindow);
            Cursor.lockState = CursorLockMode.None; Cursor.visible = true;
            QualitySettings.SetQualityLevel(QualitySettings.Default); QualitySettings.vSyncCount = 1;
        }
    }

    public static partial class Cursor
    {
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
    }

    public static partial class QualitySettings
    {
        internal const int Default = 3;
        static int level = Default;
        public static string[] names => new[] { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
        public static int vSyncCount { get; set; } = 1;
        public static int GetQualityLevel() => level;
        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) => level = System.Math.Clamp(index, 0, 5);
    }
}
