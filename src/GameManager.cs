/*
 * Holds the scene-wide singleton that exposes the player camera, a message canvas, and the
 * player's money and reputation, raising an event after each change. The first instance to wake
 * registers itself in MANAGER and fills in any missing references, while any later copy destroys
 * its whole GameObject.
 */
using System;
using UnityEngine;

namespace SpaceWash
{
    /// <summary>
    /// Order -200 runs this Awake ahead of default-order scripts, so MANAGER is already set when
    /// they look it up.
    /// </summary>
    [DefaultExecutionOrder(-200)]
    public class GameManager : MonoBehaviour
    {
        public static GameManager MANAGER;

        [Header("Shared scene references")]
        [SerializeField] private Camera _playerCamera;
        [SerializeField] private Canvas _messageCanvas;

        public Camera PlayerCamera =>
            _playerCamera != null ? _playerCamera : Camera.main;

        public Canvas MessageCanvas => _messageCanvas;
        
        public event Action OnBalanceChanged;
        public event Action OnReputationChanged;
        
        private int playerBalance = 0;
        private float playerReputation = 0;
        
        /// <summary>
        /// The setter clamps to 0..999999 (setting -50 stores 0) and raises OnBalanceChanged even
        /// when the stored value does not change.
        /// </summary>
        public int Money
        {
            get => playerBalance;
            set
            {
                playerBalance = Mathf.Clamp(value, 0, 999999);
                OnBalanceChanged?.Invoke(); 
            }
        }

        public float Reputation
        {
            get => playerReputation;
            set 
            {
                // Clamps to 0..100, so assigning 130 stores 100.
                playerReputation = Mathf.Clamp(value, 0, 100);
                OnReputationChanged?.Invoke();
            }
        }

        private void OnDestroy()
        {
            // The comparison keeps a destroyed duplicate from clearing the live instance.
            if (MANAGER == this)
                MANAGER = null;
        }

        private void Awake()
        {
            if (MANAGER == null)
            {
                MANAGER = this;

                if (_playerCamera == null)
                    _playerCamera = Camera.main;

                if (_messageCanvas == null)
                {
                    Canvas overlay = null;

                    // Picks the root screen-space overlay canvas with the highest sortingOrder;
                    // with orders 0 and 5 it takes 5, and on a tie the first one found wins
                    // because the test is strict. If there is no such canvas, MessageCanvas stays
                    // null.
                    foreach (var canvas in FindObjectsByType<Canvas>(FindObjectsSortMode.None))
                    {
                        if (!canvas.isRootCanvas
                            || canvas.renderMode != RenderMode.ScreenSpaceOverlay)
                            continue;

                        if (overlay == null || canvas.sortingOrder > overlay.sortingOrder)
                            overlay = canvas;
                    }

                    _messageCanvas = overlay;
                }

                return;
            }

            Destroy(gameObject);
        }
    }
}
