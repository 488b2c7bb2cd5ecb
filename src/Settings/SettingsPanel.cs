/*
 * The single settings overlay, kept across scenes. GameSettings creates it and calls RefreshScene
 * on each scene load. Open saves the time scale and cursor state. In SampleScene it also blocks
 * every InputProvider, noting each one's earlier block state, and pauses time. Close undoes all of
 * this and saves the settings. Sound and sensitivity sliders write through to GameSettings on
 * every change, while the resolution, quality, fullscreen and VSync controls are read only when
 * Apply is called. Fill refreshes every control from GameSettings without firing the listeners.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using SpaceWash.Movement;
using SpaceWash.UI;

namespace SpaceWash.Settings
{
    /// <summary>
    /// The singleton settings overlay. In the game (SampleScene) it pauses,
    /// unlocks the cursor, and blocks InputProvider drivers; in menus it just
    /// opens. Display changes wait for Apply, sound applies live.
    /// </summary>
    public sealed class SettingsPanel : MonoBehaviour
    {
        public static SettingsPanel Instance { get; private set; }
        /// <summary>
        /// False whenever no panel exists.
        /// </summary>
        public static bool IsOpen => Instance != null && Instance.open;
        [SerializeField] string menuScene = "MainMenu";

        public GameObject window;
        public GameObject gameLauncher;
        public GameObject menuLauncher;
        public GameObject returnToMenuButton;
        public Slider masterSlider, effectsSlider, musicSlider;
        public TMP_Text masterValue, effectsValue, musicValue;
        public Slider sensitivitySlider;
        public TMP_Text sensitivityValue;
        public TMP_Dropdown resolutionDropdown, qualityDropdown;
        public Toggle fullscreenToggle, vsyncToggle;

        /// <summary>
        /// Positions match the resolution dropdown options, which Apply relies on.
        /// </summary>
        readonly List<Vector2Int> resolutions = new();
        /// <summary>
        /// Maps each InputProvider to the block state it had before Open.
        /// </summary>
        readonly Dictionary<InputProvider, bool> blockedStates = new();
        bool open;
        float previousTimeScale;
        CursorLockMode previousCursorLock;
        bool previousCursorVisible;

        bool InGame => SceneManager.GetActiveScene().name == "SampleScene";

        void Awake()
        {
            if (Instance != null && Instance != this) { Destroy(gameObject); return; }
            Instance = this;
            DontDestroyOnLoad(gameObject);
            window.SetActive(false);
            // Each slider change is applied and stored at once. The label shows a rounded
            // percentage, for example 0.735 shows as 74%.
            masterSlider.onValueChanged.AddListener(v => { GameSettings.Instance.SetVolume(0, v); masterValue.text = Mathf.RoundToInt(v * 100f) + "%"; });
            effectsSlider.onValueChanged.AddListener(v => { GameSettings.Instance.SetVolume(1, v); effectsValue.text = Mathf.RoundToInt(v * 100f) + "%"; });
            musicSlider.onValueChanged.AddListener(v => { GameSettings.Instance.SetVolume(2, v); musicValue.text = Mathf.RoundToInt(v * 100f) + "%"; });
            sensitivitySlider.onValueChanged.AddListener(v => { GameSettings.Instance.SetSensitivity(v); sensitivityValue.text = v.ToString("0.0"); });
            RefreshScene();
        }

        public void RefreshScene()
        {
            // Closing on a scene change restores inputs, time scale and cursor before the
            // launchers are switched.
            if (open) Close();
            gameLauncher.SetActive(InGame);
            menuLauncher.SetActive(SceneManager.GetActiveScene().name == menuScene);
            returnToMenuButton.SetActive(InGame);
            // Outside the game the cursor is always freed and shown.
            if (!InGame) { Cursor.lockState = CursorLockMode.None; Cursor.visible = true; }
        }

        void Update()
        {
            // Escape is ignored while a scene transition is loading.
            if (SceneTransition.IsLoading) return;
            if (Keyboard.current != null && Keyboard.current.escapeKey.wasPressedThisFrame)
            {
                // Escape can open the panel only in the game; in other scenes it only closes it.
                if (open) Close();
                else if (InGame) Open();
            }
        }

        public void Open()
        {
            // The guard stops a second Open from overwriting the saved state with already-paused
            // values.
            if (open) return;
            open = true;
            previousTimeScale = Time.timeScale;
            previousCursorLock = Cursor.lockState;
            previousCursorVisible = Cursor.visible;
            blockedStates.Clear();
            if (InGame)
            {
                foreach (var input in FindObjectsByType<InputProvider>(FindObjectsInactive.Include, FindObjectsSortMode.None))
                {
                    // The earlier state is kept, so providers that were already blocked stay
                    // blocked after Close.
                    blockedStates[input] = input.IsBlocked;
                    input.SetBlocked(true);
                }
                Time.timeScale = 0f;
            }
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
            Fill();
            window.SetActive(true);
        }

        void Fill()
        {
            var s = GameSettings.Instance;
            // SetValueWithoutNotify avoids firing the listeners, which would write the same values
            // back to GameSettings.
            masterSlider.SetValueWithoutNotify(s.Master); masterValue.text = Mathf.RoundToInt(s.Master * 100f) + "%";
            effectsSlider.SetValueWithoutNotify(s.Effects); effectsValue.text = Mathf.RoundToInt(s.Effects * 100f) + "%";
            musicSlider.SetValueWithoutNotify(s.Music); musicValue.text = Mathf.RoundToInt(s.Music * 100f) + "%";
            sensitivitySlider.SetValueWithoutNotify(s.Sensitivity); sensitivityValue.text = s.Sensitivity.ToString("0.0");
            fullscreenToggle.SetIsOnWithoutNotify(s.Fullscreen);
            vsyncToggle.SetIsOnWithoutNotify(s.VSync);

            resolutions.Clear();
            // The same size can appear more than once in Screen.resolutions, so duplicates are
            // dropped.
            foreach (var r in Screen.resolutions)
            {
                var value = new Vector2Int(r.width, r.height);
                if (!resolutions.Contains(value)) resolutions.Add(value);
            }
            var current = new Vector2Int(s.Width, s.Height);
            // The stored size is always listed, even when the display does not report it, so
            // IndexOf below finds it.
            if (!resolutions.Contains(current)) resolutions.Add(current);
            // When only one size is known, 1280 × 720 and 1920 × 1080 are added so the dropdown
            // still offers a choice.
            if (resolutions.Count == 1)
                foreach (var extra in new[] { new Vector2Int(1280, 720), new Vector2Int(1920, 1080) })
                    if (!resolutions.Contains(extra)) resolutions.Add(extra);
            // Sorted by width, then by height; for example, 1280 × 720 comes before 1280 × 1024.
            resolutions.Sort((a, b) => a.x != b.x ? a.x.CompareTo(b.x) : a.y.CompareTo(b.y));
            resolutionDropdown.ClearOptions();
            resolutionDropdown.AddOptions(resolutions.ConvertAll(r => r.x + " × " + r.y));
            resolutionDropdown.SetValueWithoutNotify(resolutions.IndexOf(current));

            qualityDropdown.ClearOptions();
            string[] names = QualitySettings.names;
            var labels = new List<string>();
            // With exactly six quality levels, fixed labels are used. Otherwise levels are
            // numbered from 1.
            for (int i = 0; i < names.Length; i++) labels.Add(names.Length == 6
                ? new[] { "Минимальное", "Низкое", "Среднее", "Высокое", "Очень высокое", "Максимальное" }[i] : "Уровень " + (i + 1));
            qualityDropdown.AddOptions(labels);
            qualityDropdown.SetValueWithoutNotify(s.Quality);
        }

        public void Apply()
        {
            // The dropdown index points into the list built by the most recent Fill.
            Vector2Int r = resolutions[resolutionDropdown.value];
            GameSettings.Instance.SetDisplay(r.x, r.y, fullscreenToggle.isOn, vsyncToggle.isOn, qualityDropdown.value);
        }

        public void Close()
        {
            if (!open) return;
            open = false;
            window.SetActive(false);
            // Providers destroyed while the panel was open are skipped.
            foreach (var state in blockedStates)
                if (state.Key != null) state.Key.SetBlocked(state.Value);
            blockedStates.Clear();
            Time.timeScale = previousTimeScale;
            Cursor.lockState = previousCursorLock;
            Cursor.visible = previousCursorVisible;
            // Saves the volume and sensitivity changes made live while the panel was open.
            if (GameSettings.Instance != null) GameSettings.Instance.Save();
        }

        public void ReturnToMenu()
        {
            // Close before loading so the blocked inputs are restored while
            // they still exist.
            Close();
            // Forced after Close, which may have restored a paused time scale or a locked cursor
            // from the game.
            Time.timeScale = 1f;
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
            SceneTransition.Load(menuScene);
        }
        /// <summary>
        /// A panel destroyed while open still restores inputs, time scale and cursor.
        /// </summary>
        void OnDestroy() { if (Instance == this) { Close(); Instance = null; } }
    }
}
