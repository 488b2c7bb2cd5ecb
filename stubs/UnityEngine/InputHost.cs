// Stand-in for Unity's Input System package (the host's input driver): written for this project, not Unity's code.
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    public static partial class InputHost
    {
        internal static int frame;
        static readonly List<(ButtonControl button, bool down)> pending = new();
        static Vector2 delta, scroll;
        static Vector2? pointer;

        static ButtonControl Button(string c) => c switch
        {
            "mouse-left" => Mouse.current.leftButton,
            "mouse-right" => Mouse.current.rightButton,
            _ => (ButtonControl)Keyboard.current.controls[c],
        };

        public static void Press(string control) => pending.Add((Button(control), true));
        public static void Release(string control) => pending.Add((Button(control), false));
        public static void MoveMouse(float dx, float dy) => delta = new Vector2(delta.x + dx, delta.y + dy);
        public static void Scroll(float notches) => scroll = new Vector2(0, scroll.y + notches);
        public static void SetPointer(float x, float y) => pointer = new Vector2(x, y);

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Hook()
        {
            Engine.InputUpdate += Update;
            Engine.Resetting += () =>
            {
                Keyboard.current = new Keyboard(); Mouse.current = new Mouse();
                pending.Clear(); delta = scroll = default; pointer = null;
                InputAction.active.Clear();
            };
        }

        static void Update()
        {
            frame++;
            var m = Mouse.current;
            m.delta.value = delta; m.scroll.value = scroll; delta = scroll = default;
            if (pointer is Vector2 p) m.position.value = p;
            pointer = null;
            var events = pending.ToArray();
            pending.Clear();
            foreach (var (b, down) in events)
                if (b.isPressed != down)
                {
                    b.isPressed = down;
                    if (down) b.pressedAt = frame;
                    Evaluate();
                }
            Evaluate();
        }

        static void Evaluate()
        {
            foreach (var a in InputAction.active.ToArray())
                if (a.enabled) a.Evaluate();
        }
    }
}
