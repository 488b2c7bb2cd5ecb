// Stand-in for the Unity engine (the display): lists what a player would see and hear, in place of a rendered frame.
using System.Globalization;
using System.Text;
using TMPro;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UnityEngine
{
    public static partial class Display
    {
        private static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

        public static string Describe()
        {
            var s = new StringBuilder();
            s.AppendLine(Invariant, $"scene: {SceneManager.GetActiveScene().name}");
            s.AppendLine(Invariant, $"cursor: {(Cursor.lockState == CursorLockMode.Locked ? "locked" : "free")}, {(Cursor.visible ? "visible" : "hidden")}");
            Camera camera = Camera.main;
            if (camera != null)
            {
                Vector3 p = camera.transform.position, e = camera.transform.eulerAngles;
                s.AppendLine(Invariant, $"camera: position ({p.x:0.00}, {p.y:0.00}, {p.z:0.00}), yaw {Mathf.Repeat(e.y, 360f):0.0}, pitch {(e.x > 180f ? 360f - e.x : -e.x):0.0}, fov {camera.fieldOfView:0.0}");
            }
            Material sky = RenderSettings.skybox;
            if (sky != null && sky.HasProperty("_Rotation")) s.AppendLine(Invariant, $"skybox: rotation {sky.GetFloat("_Rotation"):0.0}");
            foreach (GameObject go in Engine.SceneObjects)
            {
                if (!go.activeInHierarchy || Hidden(go.transform)) continue;
                foreach (TMP_Text text in go.GetComponents<TMP_Text>())
                {
                    if (!text.enabled) continue;
                    string shown = text.GetParsedText();
                    if (shown.Length > text.maxVisibleCharacters) shown = shown.Substring(0, Mathf.Max(0, text.maxVisibleCharacters));
                    s.AppendLine(Invariant, $"text {go.name}: {shown.Replace("\n", " / ")}");
                }
                foreach (Image image in go.GetComponents<Image>())
                    if (image.enabled) s.AppendLine(Invariant, $"image {go.name}: color {Rgba(image.color)}, fill {image.fillAmount:0.00}");
                foreach (Selectable selectable in go.GetComponents<Selectable>())
                {
                    if (!selectable.enabled) continue;
                    bool on = selectable.IsInteractable();
                    string choice = selectable is TMP_Dropdown d && d.value < d.options.Count ? $", shows {d.options[d.value].text}"
                        : selectable is Toggle toggle ? (toggle.isOn ? ", on" : ", off") : "";
                    s.AppendLine(Invariant, $"button {go.name}: {(on ? "interactable" : "not interactable")}, tint {Rgba(on ? selectable.colors.normalColor : selectable.colors.disabledColor)}{choice}");
                }
            }
            foreach ((AudioSource source, string clip, float level) in AudioHost.Playing())
                s.AppendLine(Invariant, $"sound {source.name}: {clip}, level {level:0.00}");
            return s.ToString();
        }

        /// <summary>
        /// Every ancestor CanvasGroup is checked here, whereas in Unity a group with
        /// ignoreParentGroups set stops the alpha of groups above it from applying.
        /// </summary>
        private static bool Hidden(Transform t)
        {
            for (; t != null; t = t.parent)
                foreach (CanvasGroup group in t.GetComponents<CanvasGroup>())
                    if (group.enabled && group.alpha <= 0f) return true;
            return false;
        }

        private static string Rgba(Color c) => string.Create(Invariant, $"({c.r:0.00}, {c.g:0.00}, {c.b:0.00}, {c.a:0.00})");
    }
}
