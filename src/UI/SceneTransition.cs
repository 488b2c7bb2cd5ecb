/*
 * Runs one scene change at a time behind a persistent overlay. The static Load checks the busy
 * flag and the scene, spawns the singleton prefab if needed and starts Run on it. Run freezes time
 * and fades the overlay in, then loads the scene asynchronously with activation held back while
 * the bar fills. It then activates the scene, resumes time and fades out. IsLoading is set by Load
 * and cleared at each exit of Run or when the instance is destroyed, and Update animates the
 * spinner and dots only while it is set.
 */
using SpaceWash.Movement;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace SpaceWash.UI
{
    // Universal, persistent fullscreen fade + scene-loading screen.
    // Call from buttons/code with SceneTransition.Load("SceneName"). No scene setup:
    // a singleton prefab (Resources/UI/SceneTransition) is spawned on first use and
    // survives scene changes. While active it pauses the game; time resumes when the
    // new scene is activated.
    public sealed class SceneTransition : MonoBehaviour
    {
        [SerializeField, Min(0f)] private float fadeSeconds = 0.3f;
        // Keeps the transition readable even when a test scene loads instantly.
        [SerializeField, Min(0f)] private float minimumLoadingSeconds = 0.65f;
        [SerializeField] private CanvasGroup overlay;
        [SerializeField] private CanvasGroup content;
        [SerializeField] private Image progressFill;
        [SerializeField] private TMP_Text percentText;
        [SerializeField] private TMP_Text loadingText;
        [SerializeField] private RectTransform spinner;

        public static SceneTransition Instance { get; private set; }
        public static bool IsLoading { get; private set; }

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void ResetStatics() { Instance = null; IsLoading = false; }

        private void Awake()
        {
            // A second copy is destroyed before it touches the statics or the overlay, which
            // leaves the first one as the only instance.
            if (Instance != null && Instance != this) { Destroy(gameObject); return; }
            Instance = this;
            DontDestroyOnLoad(gameObject);
            overlay.alpha = 0f; overlay.blocksRaycasts = false; overlay.interactable = false;
            content.alpha = 0f;
        }

        public static bool Load(string scene)
        {
            if (IsLoading) return false;
            if (!Application.CanStreamedLevelBeLoaded(scene))
            { Debug.LogError("Scene is not enabled: " + scene); return false; }
            if (Instance == null)
            {
                var prefab = Resources.Load<GameObject>("UI/SceneTransition");
                if (prefab == null) { Debug.LogError("SceneTransition prefab missing in Resources/UI"); return false; }
                // For an active prefab, instantiation runs Awake at once, and Awake assigns
                // Instance before the next line uses it.
                Instantiate(prefab);
            }
            IsLoading = true;
            Instance.StartCoroutine(Instance.Run(scene));
            return true;
        }

        private System.Collections.IEnumerator Run(string scene)
        {
            float previousTime = Time.timeScale;
            Time.timeScale = 0f;                       // stop gameplay during the screen
            foreach (var player in FindObjectsByType<PlayerController>(FindObjectsInactive.Include,
                FindObjectsSortMode.None)) player.SetCursorState(true);
            if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(null);
            overlay.blocksRaycasts = true; overlay.interactable = true;
            progressFill.fillAmount = 0f; percentText.text = "0%";
            yield return Fade(overlay, 0f, 1f, fadeSeconds);
            yield return Fade(content, 0f, 1f, 0.15f);
            yield return null;                          // let the black screen appear

            var operation = SceneManager.LoadSceneAsync(scene);
            // A null operation means the load could not start, so time returns to its earlier
            // scale and the overlay fades out without a new scene.
            if (operation == null)
            {
                Time.timeScale = previousTime;
                yield return Fade(overlay, 1f, 0f, fadeSeconds);
                overlay.blocksRaycasts = false;
                IsLoading = false;
                yield break;
            }
            // Unity holds async progress at 0.9 while activation is blocked, so 0.9 counts as
            // loaded. The bar is scaled to at most 95% until activation: progress 0.45 gives 0.5 ×
            // 0.95 = 0.475, shown as 47%.
            operation.allowSceneActivation = false;
            float started = Time.unscaledTime;
            while (operation.progress < 0.9f ||
                   Time.unscaledTime - started < minimumLoadingSeconds)
            {
                float shown = Mathf.Clamp01(operation.progress / 0.9f) * 0.95f;
                progressFill.fillAmount = shown;
                percentText.text = Mathf.FloorToInt(shown * 100f) + "%";
                yield return null;
            }
            // Time resumes at scale 1 before activation, so the new scene starts unpaused.
            Time.timeScale = 1f; operation.allowSceneActivation = true;
            while (!operation.isDone) yield return null;
            progressFill.fillAmount = 1f; percentText.text = "100%";
            yield return null;                          // let new scene initialize
            yield return new WaitForSecondsRealtime(0.12f);
            yield return Fade(content, 1f, 0f, 0.15f);
            yield return Fade(overlay, 1f, 0f, fadeSeconds);
            overlay.blocksRaycasts = false; overlay.interactable = false;
            IsLoading = false;
        }

        private System.Collections.IEnumerator Fade(CanvasGroup group, float from, float to, float duration)
        {
            // Unscaled delta keeps fades running at zero time scale. A zero duration skips the
            // loop and snaps straight to the end alpha, and the 0.001 floor avoids dividing by
            // zero.
            for (float t = 0f; t < duration; t += Time.unscaledDeltaTime)
            { group.alpha = Mathf.Lerp(from, to, Mathf.SmoothStep(0f, 1f, t / Mathf.Max(0.001f, duration))); yield return null; }
            group.alpha = to;
        }

        private void Update()
        {
            if (!IsLoading) return;
            if (spinner != null) spinner.Rotate(0f, 0f, -100f * Time.unscaledDeltaTime);
            if (loadingText != null)
                loadingText.text = "ЗАГРУЗКА" + new string('.', (int)(Time.unscaledTime * 2f) % 4);
        }

        private void OnDestroy()
        {
            // Only the registered instance resets the statics and the time scale, so a duplicate
            // destroyed in Awake leaves a running transition untouched.
            if (Instance != this)
                return;
            Instance = null;
            IsLoading = false;
            Time.timeScale = 1f;
        }
    }
}
