// The host's part: builds UI objects as a designer lays them out in Unity's editor.
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace SpaceWash.Example
{
    /// <summary>
    /// Static builders for UI objects: Object gives each new GameObject a RectTransform under the
    /// parent, and the other methods start from it and add the Image, Button, Slider or TextMeshPro
    /// label a designer would place.
    /// </summary>
    public static class Ui
    {
        public static GameObject Object(string name, Transform parent, Vector2 position = default, Vector2 size = default)
        {
            var go = new GameObject(name);
            var rect = go.AddComponent<RectTransform>();
            // Passing false keeps the local values, so the anchored position and size set below
            // are in the parent's space; with a null parent the object stays at the scene root.
            if (parent != null) rect.SetParent(parent, false);
            // A default, all-zero size becomes 100 by 40, so a caller that wants zero has to set
            // sizeDelta afterwards, as Panel does.
            rect.sizeDelta = size == default ? new Vector2(100, 40) : size;
            rect.anchoredPosition = position;
            return go;
        }

        /// <summary>A canvas; screen-space canvases get a raycaster, world-space ones are placed by the caller.</summary>
        public static Canvas Canvas(string name, RenderMode mode = RenderMode.ScreenSpaceOverlay, int sortingOrder = 0)
        {
            var go = new GameObject(name);
            go.AddComponent<RectTransform>();
            var canvas = go.AddComponent<Canvas>();
            canvas.renderMode = mode;
            canvas.sortingOrder = sortingOrder;
            go.AddComponent<GraphicRaycaster>();
            return canvas;
        }

        /// <summary>A panel that fills its parent.</summary>
        public static GameObject Panel(string name, Transform parent, bool image = true)
        {
            GameObject go = Object(name, parent);
            var rect = (RectTransform)go.transform;
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
            // With anchors spanning 0 to 1, a zero sizeDelta makes the rect exactly match its
            // parent's rect.
            rect.sizeDelta = Vector2.zero;
            if (image) go.AddComponent<Image>().color = new Color(0f, 0f, 0f, 0.5f);
            return go;
        }

        public static TextMeshProUGUI Text(string name, Transform parent, string text = "", Vector2 position = default)
        {
            var label = Object(name, parent, position, new Vector2(400, 40)).AddComponent<TextMeshProUGUI>();
            label.text = text;
            // Labels take no pointer raycasts, so they do not block clicks on what lies under
            // them.
            label.raycastTarget = false;
            return label;
        }

        public static Image Image(string name, Transform parent, Vector2 position = default, Vector2 size = default)
        {
            var image = Object(name, parent, position, size).AddComponent<Image>();
            // The sprite is looked up by the object's name, so that name also serves as the art
            // key.
            image.sprite = Art.Sprite(name);
            return image;
        }

        public static Button Button(string name, Transform parent, string label, Vector2 position = default, UnityAction onClick = null)
        {
            GameObject go = Object(name, parent, position, new Vector2(200, 50));
            var image = go.AddComponent<Image>();
            var button = go.AddComponent<Button>();
            // The Image becomes the button's target graphic for its color transitions; the label
            // is a child named after the button plus "Text".
            button.targetGraphic = image;
            Text(name + "Text", go.transform, label);
            if (onClick != null) button.onClick.AddListener(onClick);
            return button;
        }

        public static Slider Slider(string name, Transform parent, Vector2 position, float min = 0f, float max = 1f)
        {
            GameObject go = Object(name, parent, position, new Vector2(300, 30));
            go.AddComponent<Image>();
            var slider = go.AddComponent<Slider>();
            slider.minValue = min;
            slider.maxValue = max;
            return slider;
        }
    }
}
