/*
 * Keeps the audio, mouse sensitivity and display settings in PlayerPrefs under keys starting with
 * "Settings.", and lives across scenes as a single instance that Boot creates before the first
 * scene loads. Awake loads the stored values and applies the display settings. Each scene load
 * then makes sure an EventSystem and the settings panel exist, and scans for audio sources. Each
 * AudioSource found gets a SettingsAudioChannel, which scales that source by the Music or Effects
 * level on every LateUpdate, either through a SettingsAudioGain filter or by rewriting its volume.
 * Master is written straight to AudioListener.volume.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem.UI;
using UnityEngine.SceneManagement;

namespace SpaceWash.Settings
{
    /// <summary>
    /// Cross-scene settings. Created before the first scene loads; playback
    /// sources follow on a lazy 0.5 s scan. Effects and Music scale each
    /// source's authored volume; Master drives the global AudioListener volume.
    /// </summary>
    [DefaultExecutionOrder(-1000)]
    public sealed class GameSettings : MonoBehaviour
    {
        /// <summary>
        /// Joined with a setting name to build each PlayerPrefs key, for example "Settings.Master".
        /// </summary>
        public const string Prefix = "Settings.";
        public static GameSettings Instance { get; private set; }
        public float Master { get; private set; }
        public float Effects { get; private set; }
        public float Music { get; private set; }
        public float Sensitivity { get; private set; }
        public int Width { get; private set; }
        public int Height { get; private set; }
        public int Quality { get; private set; }
        public bool Fullscreen { get; private set; }
        public bool VSync { get; private set; }

        /// <summary>
        /// AddComponent runs Awake at once, so Instance is already set by the time any scene object
        /// asks for it.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        static void Boot()
        {
            if (Instance != null) return;
            new GameObject("GameSettings").AddComponent<GameSettings>();
        }

        void Awake()
        {
            // A second copy destroys itself, so the first instance and its saved state stay in
            // charge.
            if (Instance != null && Instance != this) { Destroy(gameObject); return; }
            Instance = this;
            DontDestroyOnLoad(gameObject);
            Load();
            ApplyDisplay();
            SceneManager.sceneLoaded += SceneLoaded;
        }

        void SceneLoaded(Scene scene, LoadSceneMode mode)
        {
            // The EventSystem uses the Input System UI module, so the settings panel's buttons and
            // sliders work in scenes that have no event system of their own.
            if (EventSystem.current == null)
            {
                var go = new GameObject("SettingsEventSystem", typeof(EventSystem));
                go.AddComponent<InputSystemUIInputModule>().AssignDefaultActions();
            }
            if (SettingsPanel.Instance == null)
            {
                // The panel prefab is loaded from Resources. Its own Awake sets
                // SettingsPanel.Instance during Instantiate, so the check below already finds it.
                // If the prefab is missing, the scene has no panel.
                var panel = Resources.Load<GameObject>("UI/SettingsPanel");
                if (panel != null) Instantiate(panel);
            }
            if (SettingsPanel.Instance != null) SettingsPanel.Instance.RefreshScene();
            // Newly loaded sources get their channel at once instead of waiting up to 0.5 s for
            // the next Update scan.
            ScanAudio();
        }

        public void Load()
        {
            // Stored values are clamped on every load. With nothing stored, master and effects
            // start at 1 and music at 0.7.
            Master = Mathf.Clamp01(PlayerPrefs.GetFloat(Prefix + "Master", 1f));
            Effects = Mathf.Clamp01(PlayerPrefs.GetFloat(Prefix + "Effects", 1f));
            Music = Mathf.Clamp01(PlayerPrefs.GetFloat(Prefix + "Music", 0.7f));
            Sensitivity = Mathf.Clamp(PlayerPrefs.GetFloat(Prefix + "Sensitivity", 1f), 0.1f, 3f);
            // Defaults to the current screen size, with a floor of 640 × 360.
            Width = Mathf.Max(640, PlayerPrefs.GetInt(Prefix + "Width", Screen.width));
            Height = Mathf.Max(360, PlayerPrefs.GetInt(Prefix + "Height", Screen.height));
            // A stored level outside the current quality list is clamped; for example, 7 with six
            // levels becomes 5.
            Quality = Mathf.Clamp(PlayerPrefs.GetInt(Prefix + "Quality", QualitySettings.GetQualityLevel()), 0, QualitySettings.names.Length - 1);
            Fullscreen = PlayerPrefs.GetInt(Prefix + "Fullscreen", Screen.fullScreen ? 1 : 0) == 1;
            VSync = PlayerPrefs.GetInt(Prefix + "VSync", 1) == 1;
            AudioListener.volume = Master;
        }

        /// <summary>
        /// Channel 0 is master and 1 is effects; any other number means music. Only master takes
        /// effect here. Effects and music are read by each SettingsAudioChannel on its next
        /// LateUpdate. The value is not written to disk until Save.
        /// </summary>
        public void SetVolume(int channel, float value)
        {
            value = Mathf.Clamp01(value);
            if (channel == 0) { Master = value; AudioListener.volume = value; }
            else if (channel == 1) Effects = value;
            else Music = value;
            PlayerPrefs.SetFloat(Prefix + (channel == 1 ? "Effects" : channel == 0 ? "Master" : "Music"), value);
        }

        public void SetSensitivity(float value)
        {
            // Kept between 0.1 and 3; for example, 5 is stored as 3.
            Sensitivity = Mathf.Clamp(value, 0.1f, 3f);
            PlayerPrefs.SetFloat(Prefix + "Sensitivity", Sensitivity);
        }

        public void SetDisplay(int width, int height, bool fullscreen, bool vsync, int quality)
        {
            // Width and height are stored as given; the 640 × 360 floor applies only in Load.
            Width = width; Height = height; Fullscreen = fullscreen;
            VSync = vsync; Quality = Mathf.Clamp(quality, 0, QualitySettings.names.Length - 1);
            PlayerPrefs.SetInt(Prefix + "Width", Width);
            PlayerPrefs.SetInt(Prefix + "Height", Height);
            PlayerPrefs.SetInt(Prefix + "Fullscreen", Fullscreen ? 1 : 0);
            PlayerPrefs.SetInt(Prefix + "VSync", VSync ? 1 : 0);
            PlayerPrefs.SetInt(Prefix + "Quality", Quality);
            ApplyDisplay(); Save();
        }

        public void ApplyDisplay()
        {
            QualitySettings.SetQualityLevel(Quality, true);
            QualitySettings.vSyncCount = VSync ? 1 : 0;
            // -1 removes any frame cap, so the frame rate is limited only by VSync or the platform
            // default.
            Application.targetFrameRate = -1;
            // Skipped in the editor, so the Game view keeps its own size.
            if (!Application.isEditor)
                Screen.SetResolution(Width, Height, Fullscreen ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed);
        }

        public void Save() { PlayerPrefs.Save(); }

        float nextAudioScan;
        void Update()
        {
            // Unscaled time keeps the scan running while the settings panel has the game paused
            // with timeScale 0.
            if (Time.unscaledTime < nextAudioScan) return;
            nextAudioScan = Time.unscaledTime + 0.5f;
            ScanAudio();
        }

        // Only sources without a channel component are attached. Channel is
        // read from the source's own name: *music* is Music, everything
        // else Effects.
        void ScanAudio()
        {
            // Inactive objects are included, so sources that are enabled later already have a
            // channel.
            foreach (var source in Object.FindObjectsByType<AudioSource>(FindObjectsInactive.Include, FindObjectsSortMode.None))
                if (source.GetComponent<SettingsAudioChannel>() == null)
                    source.gameObject.AddComponent<SettingsAudioChannel>().isMusic = source.name.ToLowerInvariant().Contains("music");
        }

        /// <summary>
        /// Flushes any volume or sensitivity changes that were never saved.
        /// </summary>
        void OnApplicationQuit() { Save(); }
        void OnDestroy()
        {
            // A duplicate destroyed in Awake never subscribed, so it must neither unsubscribe nor
            // clear the live Instance.
            if (Instance != this) return;
            SceneManager.sceneLoaded -= SceneLoaded;
            Instance = null;
        }
    }

    /// <summary>
    /// Per-source channel control, applied in LateUpdate. Single-source
    /// objects without an AudioListener get the gain filter; multi-source
    /// objects fall back to multiplying the authored volume.
    /// </summary>
    public sealed class SettingsAudioChannel : MonoBehaviour
    {
        /// <summary>
        /// Set by ScanAudio right after AddComponent, after Awake has already run.
        /// </summary>
        public bool isMusic;
        SettingsAudioGain filter;
        /// <summary>
        /// Only the sources present when Awake runs are controlled.
        /// </summary>
        AudioSource[] sources;      // captured once
        float[] authored;           // re-captured when another writer changes the volume
        float[] lastApplied;

        void Awake()
        {
            sources = GetComponents<AudioSource>();
            authored = new float[sources.Length];
            lastApplied = new float[sources.Length];
            for (int i = 0; i < sources.Length; i++) authored[i] = lastApplied[i] = sources[i].volume;
            // A filter on an object with an AudioListener would process the whole mixed output, so
            // those objects, and objects with several sources, use the volume path instead.
            if (sources.Length == 1 && GetComponent<AudioListener>() == null)
                filter = gameObject.AddComponent<SettingsAudioGain>();
        }

        void LateUpdate()
        {
            var settings = GameSettings.Instance;
            if (settings == null) return;
            float g = isMusic ? settings.Music : settings.Effects;
            // On the filter path the source volume is never touched.
            if (filter != null) { filter.gain = g; return; }
            for (int i = 0; i < sources.Length; i++)
            {
                if (sources[i] == null) continue;
                // A volume that differs from the last value written means other code changed it,
                // and that becomes the new authored level. For example, authored 0.8 at gain 0.5
                // writes 0.4. If a script then sets 1.0, authored becomes 1.0 and 0.5 is written.
                if (!Mathf.Approximately(sources[i].volume, lastApplied[i])) authored[i] = sources[i].volume;
                sources[i].volume = lastApplied[i] = authored[i] * g;
            }
        }
    }

    public sealed class SettingsAudioGain : MonoBehaviour
    {
        /// <summary>
        /// Volatile because OnAudioFilterRead runs on the audio thread while LateUpdate writes this
        /// value on the main thread.
        /// </summary>
        public volatile float gain = 1f;
        void OnAudioFilterRead(float[] data, int channels)
        {
            float g = gain;
            // At about full gain the buffer passes through unchanged.
            if (g >= 0.9999f) return;
            // Samples are interleaved across channels, so scaling every element applies the same
            // gain to all channels.
            for (int i = 0; i < data.Length; i++) data[i] *= g;
        }
    }
}
