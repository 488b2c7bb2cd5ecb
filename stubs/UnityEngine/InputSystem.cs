// Stand-in for Unity's Input System package (devices, controls, actions): written for this project, not Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    public abstract partial class InputControl
    {
        internal abstract Vector2 Vec { get; }
    }

    public partial class ButtonControl : InputControl
    {
        internal int pressedAt = -1;
        public bool isPressed { get; internal set; }
        public bool wasPressedThisFrame => pressedAt == InputHost.frame;
        internal override Vector2 Vec => new Vector2(isPressed ? 1 : 0, 0);
    }

    public partial class Vector2Control : InputControl
    {
        internal Vector2 value;
        internal bool pointer;
        public Vector2 ReadValue() => pointer && Cursor.lockState == CursorLockMode.Locked ? new Vector2(Screen.width / 2f, Screen.height / 2f) : value;
        internal override Vector2 Vec => ReadValue();
    }

    public abstract partial class InputDevice
    {
        internal readonly Dictionary<string, InputControl> controls = new();
        protected T Add<T>(string name) where T : InputControl, new() => (T)(controls[name] = new T());
    }

    public partial class Keyboard : InputDevice
    {
        public static Keyboard current { get; internal set; } = new();
        /// <summary>
        /// Only these eight keys exist, so any other key name throws KeyNotFoundException, while
        /// Unity's keyboard has every key.
        /// </summary>
        public Keyboard() { foreach (var k in new[] { "w", "a", "s", "d", "e", "space", "enter", "escape" }) Add<ButtonControl>(k); }
        ButtonControl K(string n) => (ButtonControl)controls[n];
        public ButtonControl eKey => K("e");
        public ButtonControl spaceKey => K("space");
        public ButtonControl enterKey => K("enter");
        public ButtonControl escapeKey => K("escape");
    }

    public partial class Mouse : InputDevice
    {
        public static Mouse current { get; internal set; } = new();
        public ButtonControl leftButton { get; }
        public ButtonControl rightButton { get; }
        public Vector2Control delta { get; }
        public Vector2Control scroll { get; }
        public Vector2Control position { get; }
        public Mouse()
        {
            leftButton = Add<ButtonControl>("leftButton"); rightButton = Add<ButtonControl>("rightButton");
            delta = Add<Vector2Control>("delta"); scroll = Add<Vector2Control>("scroll");
            position = Add<Vector2Control>("position"); position.pointer = true;
        }
    }

    public enum InputActionType { Value, Button }

    public partial class InputActionMap
    {
        readonly List<InputAction> actions = new();
        public string name { get; }
        public InputActionMap(string name) => this.name = name;
        public InputAction AddAction(string name, InputActionType type = default, string binding = null)
        {
            var a = new InputAction(name, type, binding);
            actions.Add(a);
            return a;
        }
        public void Enable() => actions.ForEach(a => a.Enable());
        public void Disable() => actions.ForEach(a => a.Disable());
    }

    public partial class InputAction
    {
        internal static readonly List<InputAction> active = new();
        readonly List<Func<Vector2>> sources = new();
        Vector2 last;
        public string name { get; }
        public event Action<CallbackContext> performed, canceled;

        /// <summary>
        /// The type is ignored, so every action performs on each change to a non-zero value and
        /// cancels on zero; in Unity, Button and Value actions behave differently, and started is
        /// raised too.
        /// </summary>
        public InputAction(string name = null, InputActionType type = default, string binding = null)
        {
            this.name = name;
            if (binding != null) AddBinding(binding);
        }

        public void AddBinding(string path) => sources.Add(() => Resolve(path).Vec);

        public CompositeSyntax AddCompositeBinding(string composite)
        {
            var parts = new Dictionary<string, string>();
            float P(string p) => parts.TryGetValue(p, out var s) && Resolve(s).Vec.x > 0 ? 1 : 0;
            sources.Add(() =>
            {
                float x = P("right") - P("left"), y = P("up") - P("down"), l = MathF.Sqrt(x * x + y * y);
                return l > 0 ? new Vector2(x / l, y / l) : new Vector2(0, 0);
            });
            return new CompositeSyntax(parts);
        }

        public partial struct CompositeSyntax
        {
            readonly Dictionary<string, string> parts;
            internal CompositeSyntax(Dictionary<string, string> parts) => this.parts = parts;
            public CompositeSyntax With(string part, string path) { parts[part.ToLowerInvariant()] = path; return this; }
        }

        /// <summary>
        /// Any prefix other than &lt;Keyboard&gt; is looked up on the mouse, with none of Unity's
        /// other device layouts.
        /// </summary>
        static InputControl Resolve(string path) =>
            (path.StartsWith("<Keyboard>") ? (InputDevice)Keyboard.current : Mouse.current).controls[path[(path.IndexOf('/') + 1)..]];

        public bool enabled => active.Contains(this);

        public void Enable()
        {
            if (enabled) return;
            active.Add(this);
            last = default;
        }

        public void Disable()
        {
            if (active.Remove(this) && (last.x != 0 || last.y != 0)) { last = default; canceled?.Invoke(new CallbackContext(last)); }
        }

        internal void Evaluate()
        {
            var v = new Vector2(0, 0);
            foreach (var s in sources) { var c = s(); if (c.x * c.x + c.y * c.y > v.x * v.x + v.y * v.y) v = c; }
            if (v.x == last.x && v.y == last.y) return;
            last = v;
            (v.x != 0 || v.y != 0 ? performed : canceled)?.Invoke(new CallbackContext(v));
        }

        public partial struct CallbackContext
        {
            readonly Vector2 value;
            internal CallbackContext(Vector2 value) => this.value = value;
            /// <summary>
            /// The value is always a boxed Vector2, so ReadValue&lt;float&gt; throws
            /// InvalidCastException, while Unity returns a float for button actions.
            /// </summary>
            public T ReadValue<T>() where T : struct => (T)(object)value;
            public bool ReadValueAsButton() => value.x >= 0.5f;
        }
    }
}
