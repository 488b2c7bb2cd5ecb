// Stand-in for Unity's uGUI package (selectables): written for this project, not Unity's code.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public partial struct ColorBlock
    {
        public Color normalColor, highlightedColor, pressedColor, selectedColor, disabledColor;
        public float colorMultiplier, fadeDuration;
        public static ColorBlock defaultColorBlock => new()
        {
            normalColor = Color.white, highlightedColor = new(.96f, .96f, .96f), pressedColor = new(.78f, .78f, .78f),
            selectedColor = new(.96f, .96f, .96f), disabledColor = new(.78f, .78f, .78f, .5f), colorMultiplier = 1f, fadeDuration = .1f
        };
    }

    [RequireComponent(typeof(RectTransform))]
    public partial class Selectable : MonoBehaviour
    {
        public enum Transition { None, ColorTint, SpriteSwap, Animation }
        [field: SerializeField] public bool interactable { get; set; } = true;
        [field: SerializeField] public Transition transition { get; set; } = Transition.ColorTint;
        [field: SerializeField] public ColorBlock colors { get; set; } = ColorBlock.defaultColorBlock;
        [field: SerializeField] public Graphic targetGraphic { get; set; }

        // Interactable only when every enclosing enabled CanvasGroup allows interaction too.
        public virtual bool IsInteractable()
        {
            if (!interactable) return false;
            for (var t = transform; t != null; t = t.parent)
                foreach (var g in t.GetComponents<CanvasGroup>()) if (g.enabled && !g.interactable) return false;
            return true;
        }
    }

    public partial class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public partial class ButtonClickedEvent : UnityEvent { }
        [field: SerializeField] public ButtonClickedEvent onClick { get; set; } = new();
        /// <summary>
        /// Any pointer button clicks here, unlike Unity, where Button and Toggle respond only to
        /// the left button.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData) { if (isActiveAndEnabled && IsInteractable()) onClick.Invoke(); }
    }

    public partial class Slider : Selectable
    {
        [Serializable] public partial class SliderEvent : UnityEvent<float> { }
        [SerializeField] float min, max = 1f, current;
        [field: SerializeField] public SliderEvent onValueChanged { get; set; } = new();
        public float minValue { get => min; set { min = value; Set(current, true); } }
        public float maxValue { get => max; set { max = value; Set(current, true); } }
        public float value { get => current; set => Set(value, true); }
        public void SetValueWithoutNotify(float v) => Set(v, false);
        void Set(float v, bool notify)
        {
            v = Mathf.Clamp(v, min, max);
            if (v == current) return;
            current = v;
            if (notify) onValueChanged.Invoke(v);
        }
    }

    public partial class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public partial class ToggleEvent : UnityEvent<bool> { }
        [SerializeField] bool state;
        [field: SerializeField] public ToggleEvent onValueChanged { get; set; } = new();
        public bool isOn { get => state; set { if (state == value) return; state = value; onValueChanged.Invoke(value); } }
        public void SetIsOnWithoutNotify(bool v) => state = v;
        public virtual void OnPointerClick(PointerEventData eventData) { if (isActiveAndEnabled && IsInteractable()) isOn = !isOn; }
    }
}
