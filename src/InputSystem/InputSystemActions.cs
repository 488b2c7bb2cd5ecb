// The class Unity's Input System would generate from the project's input actions, written by hand with its code API.
using UnityEngine.InputSystem;

namespace InputSystem
{
    public partial class InputSystemActions
    {
        /// <summary>
        /// A single map named Player holds every action, so Enable and Disable switch them all
        /// together.
        /// </summary>
        readonly InputActionMap player = new("Player");
        public PlayerActions Player { get; }

        public InputSystemActions() => Player = new PlayerActions(player);

        public void Enable() => player.Enable();
        public void Disable() => player.Disable();

        public partial class PlayerActions
        {
            public readonly InputAction Move, Look, Attack, Pull, ChangePressure, Interact, Jump, Menu;

            /// <summary>
            /// All actions and bindings are added here, before any call to Enable; the Input System
            /// refuses to add actions to a map that is enabled.
            /// </summary>
            internal PlayerActions(InputActionMap m)
            {
                Move = m.AddAction("Move", InputActionType.Value);
                // The WASD composite yields a Vector2 in its default normalized mode: W alone
                // gives (0, 1), and W with D gives about (0.71, 0.71) rather than (1, 1).
                Move.AddCompositeBinding("2DVector").With("Up", "<Keyboard>/w").With("Down", "<Keyboard>/s")
                    .With("Left", "<Keyboard>/a").With("Right", "<Keyboard>/d");
                Look = m.AddAction("Look", InputActionType.Value, "<Mouse>/delta");
                Attack = m.AddAction("Attack", InputActionType.Button, "<Mouse>/leftButton");
                Pull = m.AddAction("Pull", InputActionType.Button, "<Mouse>/rightButton");
                ChangePressure = m.AddAction("ChangePressure", InputActionType.Value, "<Mouse>/scroll");
                Interact = m.AddAction("Interact", InputActionType.Button, "<Keyboard>/e");
                Jump = m.AddAction("Jump", InputActionType.Button, "<Keyboard>/space");
                Menu = m.AddAction("Menu", InputActionType.Button, "<Keyboard>/escape");
            }
        }
    }
}
