/*
 * Forwards Input System actions to an IController, and sends zero, false or nothing for them
 * whenever game control is lost: while blocked, during a scene load, while the settings panel is
 * open, while unfocused or while the cursor is unlocked. Nothing is subscribed until Init supplies
 * the controller. OnEnable and OnDisable then add and remove every handler as a pair, guarded by
 * isSubscribed. A click outside UI while the cursor is unlocked calls SetCursorState(false), while
 * blocking, losing focus or the Menu action call SetCursorState(true).
 */
using SpaceWash.Messages;
using SpaceWash.Settings;
using SpaceWash.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using InputSystem;

namespace SpaceWash.Movement
{
    /// <summary>
    /// Class that process input from input system mappings
    /// </summary>
    public class InputProvider : MonoBehaviour
    {
        private IController _controller;
        private InputSystemActions inputSystemActions;
        private bool isInitialized = false;
        /// <summary>
        /// Keeps handlers from being added twice when both Init and Unity call OnEnable.
        /// </summary>
        private bool isSubscribed;

        [Header("Input Settings")]
        [SerializeField] private float pressureScrollMultiplier = 2.5f;

        /// <summary>
        /// Initializes the input provider with a controller reference
        /// </summary>
        /// <param name="controller">The controller to pass input to</param>
        public void Init(IController controller)
        {
            // A repeated Init first disables and unsubscribes the previous action set.
            OnDisable();
            inputSystemActions = new InputSystemActions();
            
            _controller = controller;
            isInitialized = true;
            // Subscribes now, since an OnEnable that Unity ran before Init returned without doing
            // so.
            OnEnable();
        }

        private void OnEnable()
        {
            if (!isInitialized || isSubscribed)
                return;

            inputSystemActions.Enable();
            
            // Subscribe to actions, methods will be called when actions received
            inputSystemActions.Player.Move.performed += OnMove;
            // Continuous actions also listen to canceled, so releasing them sends a zero or false
            // value; Interact, Jump and Menu react only to performed.
            inputSystemActions.Player.Move.canceled += OnMove;
            
            inputSystemActions.Player.Look.performed += OnLook;
            inputSystemActions.Player.Look.canceled += OnLook;
            
            inputSystemActions.Player.Attack.performed += OnAttack;
            inputSystemActions.Player.Attack.canceled += OnAttack;
            
            inputSystemActions.Player.Pull.performed += OnPull;
            inputSystemActions.Player.Pull.canceled += OnPull;
            
            inputSystemActions.Player.ChangePressure.performed += OnPressure;
            inputSystemActions.Player.ChangePressure.canceled += OnPressure;
            
            inputSystemActions.Player.Interact.performed += OnInteract;
            inputSystemActions.Player.Jump.performed += OnJump;
            inputSystemActions.Player.Menu.performed += OnToggleMenu;
            isSubscribed = true;
        }

        private void OnDisable()
        {
            if (!isInitialized || !isSubscribed)
                return;

            // Disabled before unsubscribing, so the cancel callbacks of held actions still reach
            // the handlers and nothing stays held on the controller.
            inputSystemActions.Disable();

            inputSystemActions.Player.Move.performed -= OnMove;
            inputSystemActions.Player.Move.canceled -= OnMove;
            
            inputSystemActions.Player.Look.performed -= OnLook;
            inputSystemActions.Player.Look.canceled -= OnLook;
            
            inputSystemActions.Player.Attack.performed -= OnAttack;
            inputSystemActions.Player.Attack.canceled -= OnAttack;
            
            inputSystemActions.Player.Pull.performed -= OnPull;
            inputSystemActions.Player.Pull.canceled -= OnPull;
            
            inputSystemActions.Player.ChangePressure.performed -= OnPressure;
            inputSystemActions.Player.ChangePressure.canceled -= OnPressure;
            
            inputSystemActions.Player.Interact.performed -= OnInteract;
            inputSystemActions.Player.Jump.performed -= OnJump;
            inputSystemActions.Player.Menu.performed -= OnToggleMenu;
            isSubscribed = false;
        }

        public bool IsBlocked { get; private set; }

        public void SetBlocked(bool blocked)
        {
            IsBlocked = blocked;
            // Blocking calls SetCursorState(true) at once; unblocking calls nothing, so the cursor
            // state changes again only through the click handling in Update.
            if (blocked && isInitialized)
                _controller.SetCursorState(true);
        }

        /// <summary>
        /// All conditions must hold, including a locked cursor, so while the cursor is unlocked,
        /// movement and look read as zero.
        /// </summary>
        private bool HasGameControl => !IsBlocked && !SceneTransition.IsLoading &&
            !SettingsPanel.IsOpen && Application.isFocused && Cursor.lockState == CursorLockMode.Locked;

        private void Update()
        {
            if (IsBlocked || SceneTransition.IsLoading || SettingsPanel.IsOpen ||
                !isInitialized || !Application.isFocused || Mouse.current == null)
                return;

            // A click over UI is left to the UI; only a click elsewhere, or a click when there is
            // no event system, calls SetCursorState(false).
            if (Cursor.lockState != CursorLockMode.Locked &&
                Mouse.current.leftButton.wasPressedThisFrame &&
                (EventSystem.current == null || !EventSystem.current.IsPointerOverGameObject()))
                _controller.SetCursorState(false);
        }

        private void OnApplicationFocus(bool focused)
        {
            // Losing focus makes the same SetCursorState(true) call as blocking does.
            if (!focused && isInitialized)
                _controller.SetCursorState(true);
        }

        private void OnMove(InputAction.CallbackContext context)
        {
            // Writes zero instead of skipping, so a value from before control was lost does not
            // keep driving the controller.
            _controller.MoveInput = HasGameControl ? context.ReadValue<Vector2>() : Vector2.zero;
        }

        private void OnLook(InputAction.CallbackContext context)
        {
            _controller.LookInput = HasGameControl ? context.ReadValue<Vector2>() : Vector2.zero;
        }

        private void OnAttack(InputAction.CallbackContext context)
        {
            // The canceled callback reads as false, which releases the button.
            _controller.SetAttack(HasGameControl && context.ReadValueAsButton());
        }

        private void OnPull(InputAction.CallbackContext context)
        {
            _controller.SetPull(HasGameControl && context.ReadValueAsButton());
        }

        private void OnPressure(InputAction.CallbackContext context)
        {
            if (!HasGameControl)
            {
                _controller.PressureInput = Vector2.zero;
                return;
            }

            var scrollValue = context.ReadValue<Vector2>();
            // Scales the scroll value: a scroll of (0, 120) with the default multiplier 2.5
            // becomes (0, 300).
            _controller.PressureInput = scrollValue * pressureScrollMultiplier;
        }

        private void OnInteract(InputAction.CallbackContext context)
        {
            // Interact and Jump are one-shot actions and are simply dropped without control.
            if (HasGameControl)
                _controller.Interact();
        }

        private void OnJump(InputAction.CallbackContext context)
        {
            if (HasGameControl)
                _controller.Jump();
        }

        private void OnToggleMenu(InputAction.CallbackContext context)
        {
            // The Menu action hands back the cursor only when no settings panel instance exists.
            if (SettingsPanel.Instance != null)
                return;
            _controller.SetCursorState(true);
        }
    }
}
