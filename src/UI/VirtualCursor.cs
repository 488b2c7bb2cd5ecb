/*
 * Lets a locked-cursor player click world-space UI by aiming at it. Each LateUpdate, a ray from
 * the center of the view finds a hit on screenLayer within maxDistance. The hit point is converted
 * to the canvas's local space to place the cursor image, and stored as the pointer position. On a
 * left-click, HandleClick raycasts the UI graphics at that position and sends a click to the
 * nearest handler. Because Update runs before LateUpdate, a click uses the position and visibility
 * set in the previous frame.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using System.Collections.Generic;

namespace SpaceWash.UI
{
    public class VirtualCursor : MonoBehaviour
    {
        [Header("References")]
        [SerializeField] private Camera playerCamera;
        [SerializeField] private RectTransform cursorImage;
        [SerializeField] private GraphicRaycaster graphicRaycaster;
        [SerializeField] private RectTransform canvasRect;
        [SerializeField] private LayerMask screenLayer;

        [Header("Settings")]
        [SerializeField] private float maxDistance = 5f;
        /// <summary>
        /// Reused for every click and cleared after dispatch, so no list is allocated per click.
        /// </summary>
        private readonly List<RaycastResult> _raycastResults = new();

        private EventSystem eventSystem;
        private PointerEventData pointerData;

        private void Awake()
        {
            eventSystem = EventSystem.current;
            // One PointerEventData is kept for the whole lifetime, and only its position is
            // updated each frame.
            pointerData = new PointerEventData(eventSystem);
        }

        private void Update()
        {
            if (!playerCamera || !cursorImage || !graphicRaycaster)
                return;

            HandleClick();
        }

        private void LateUpdate()
        {
            UpdateCursor();
        }

        private void UpdateCursor()
        {
            if (
                Physics.Raycast(
                    playerCamera.ViewportPointToRay(
                        new Vector3(0.5f, 0.5f, 0f)
                    ),
                    out RaycastHit hit,
                    maxDistance,
                    screenLayer
                )
            )
            {
                Vector2 localPoint;
                // The camera is passed so the screen point maps into a camera-rendered or
                // world-space canvas.
                RectTransformUtility.ScreenPointToLocalPointInRectangle(
                    canvasRect,
                    playerCamera.WorldToScreenPoint(hit.point),
                    playerCamera,
                    out localPoint
                );

                cursorImage.gameObject.SetActive(true);
                cursorImage.anchoredPosition = localPoint;
                // GraphicRaycaster hit-tests at this screen position, so it must match where the
                // cursor image is drawn.
                pointerData.position = playerCamera.WorldToScreenPoint(hit.point);
            }
            else
            {
                cursorImage.gameObject.SetActive(false);
            }
        }

        private void HandleClick()
        {
            // Only click through interfaces while the gameplay cursor is captured.
            if (
                Cursor.lockState != CursorLockMode.Locked ||
                Mouse.current == null ||
                !Mouse.current.leftButton.wasPressedThisFrame
            ) return;

            // Do not click UI while still aiming in the 3D world.
            if (!cursorImage.gameObject.activeSelf) return;
            print("sdffsdfsdf");
            // Press state is reset so nothing from an earlier click stays on the shared event
            // data.
            pointerData.pointerPress = null;
            pointerData.pointerPressRaycast = new RaycastResult();

            graphicRaycaster.Raycast(pointerData, _raycastResults);

            if (_raycastResults.Count == 0)
                return;
            RaycastResult result = _raycastResults[0];
            print(result.gameObject.name);

            // Only the first hit gets the click; GraphicRaycaster sorts hits so the top-most
            // graphic comes first. The click goes to the nearest handler at or above it, so a
            // button's label passes it on to the button.
            ExecuteEvents.Execute(
                ExecuteEvents.GetEventHandler<IPointerClickHandler>(result.gameObject),
                pointerData,
                ExecuteEvents.pointerClickHandler
            );

            // Clearing here leaves the list empty for the next click.
            _raycastResults.Clear();
        }
    }
}
