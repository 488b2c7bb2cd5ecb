/*
 * Shows one message as a world-space bubble that faces and scales with the player camera, and,
 * when a screen copy exists, switches to that copy pinned to the screen edge whenever any part of
 * the bubble leaves the view. Show binds both views. Update counts down the lifetime unless a
 * subclass waits for input. LateUpdate repositions everything each frame while the message is
 * showing. CompleteMessage hides the views and then raises the serialized and the C# finished
 * events, while Hide alone raises neither. The screen copy is created once from a template under a
 * screen canvas and destroyed together with this object.
 */
using SpaceWash.Settings;
using SpaceWash.UI;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SpaceWash.Messages
{
    public class IdleMessage : MonoBehaviour
    {
        private Transform _source;

        [Header("Views")]
        private Camera _playerCamera;

        [SerializeField]
        private MessageView _worldView;

        [SerializeField]
        private MessageView _screenTemplate;

        [SerializeField, Min(0f)]
        private float _edgePadding = 24f;

        [Header("Distance scaling"), Tooltip("Keep the authored size up to this camera distance, then grow proportionally."), SerializeField, Min(0.01f)]
        private float _distanceScaleStart = 5f;

        [SerializeField, Min(1f)]
        private float _maxDistanceScale = 2.5f;

        private Canvas _screenCanvas;

        [Header("Events"), SerializeField]
        private UnityEvent _onMessageFinished = new UnityEvent();

        [SerializeField]
        private LineRenderer _line;

        private readonly Vector3[] _corners = new Vector3[4];

        /// <summary>
        /// Local scale captured in Awake before any distance scaling, so each frame scales from the
        /// authored size instead of compounding the previous frame's factor.
        /// </summary>
        private Vector3 _authoredWorldScale;

        /// <summary>
        /// Instantiated lazily on the first Show and reused afterwards; it stays null when there is
        /// no template or no canvas.
        /// </summary>
        private MessageView _screenView;

        private float _remaining;

        public bool IsShowing { get; private set; }

        public event Action OnMessageFinished;

        public Transform Source { get => _source; set => _source = value; }

        public DeafultMessage CurrentMessage { get; private set; }

        public bool IsScreenCopyVisible => _screenView != null && _screenView.gameObject.activeSelf;

        protected virtual bool WaitsForInput => false;

        protected virtual void Awake()
        {
            if (_worldView != null)
                _authoredWorldScale = _worldView.transform.localScale;
            ResolveReferences();
            HideViews();
        }

        public void Initialize(Camera playerCamera, Canvas screenCanvas, Transform source)
        {
            _playerCamera = playerCamera;
            _screenCanvas = screenCanvas;
            _source = source;
            ResolveReferences();
        }

        private void ResolveReferences()
        {
            var manager = GameManager.MANAGER;

            // Fills only fields that are still null, so values passed to Initialize win; the
            // camera falls back to Camera.main only when there is no manager.
            if (_playerCamera == null)
                _playerCamera = manager != null ? manager.PlayerCamera : Camera.main;

            if (_screenCanvas == null && manager != null)
                _screenCanvas = manager.MessageCanvas;
        }

        public void Show(DeafultMessage message)
        {
            // Ignored for a null message, a missing world view or a disabled component, which
            // leaves any current message in place.
            if (message == null || _worldView == null || !isActiveAndEnabled)
                return;

            ResolveReferences();

            // Without a canvas, this picks the root screen-space overlay canvas with the highest
            // sorting order; on ties the first one found is kept, because the comparison is
            // strict.
            if (_screenCanvas == null)
            {
                foreach (var canvas in FindObjectsByType<Canvas>(FindObjectsSortMode.None))
                    if (canvas.isRootCanvas && canvas.renderMode == RenderMode.ScreenSpaceOverlay &&
                        (_screenCanvas == null || canvas.sortingOrder > _screenCanvas.sortingOrder))
                        _screenCanvas = canvas;
            }

            if (_screenView == null && _screenTemplate != null && _screenCanvas != null)
            {
                _screenView = Instantiate(_screenTemplate, _screenCanvas.transform);
                _screenView.name = name + "_ScreenMessage";
            }

            CurrentMessage = message;
            _remaining = Mathf.Max(0f, message.Lifetime);
            _worldView.Bind(message, WaitsForInput);

            if (_screenView != null)
                _screenView.Bind(message, WaitsForInput);

            // Showing again while already shown rebinds the content and restarts the timer, but
            // does not call OnShown a second time.
            var wasShowing = IsShowing;
            IsShowing = true;
            if (!wasShowing)
                OnShown();
            RefreshPresentation();
        }

        protected virtual void Update()
        {
            if (!IsShowing || WaitsForInput)
                return;

            _remaining -= Time.deltaTime;
            if (_remaining <= 0f)
                CompleteMessage();
        }

        protected virtual void LateUpdate()
        {
            if (IsShowing)
                RefreshPresentation();
        }

        protected virtual void OnShown() { }

        protected virtual void OnHidden()
        {
            if (SoundManager.Instance != null)
                SoundManager.Instance.StopSpeechSound();
        }

        public void SetContinueHint(string text)
        {
            if (_worldView != null)
                _worldView.SetContinueHint(text);
            if (_screenView != null)
                _screenView.SetContinueHint(text);
        }

        public void CompleteMessage()
        {
            if (!IsShowing)
                return;

            // Hide runs before the events, so listeners see IsShowing as false and may destroy
            // this object.
            Hide();
            _onMessageFinished?.Invoke();
            OnMessageFinished?.Invoke();
        }

        public void Hide()
        {
            var wasShowing = IsShowing;
            IsShowing = false;
            HideViews();
            // OnHidden fires only on a change from shown to hidden, while the views are hidden on
            // every call.
            if (wasShowing)
                OnHidden();
        }

        /// <summary>
        /// Disabling the object mid-message hides it without raising the finished events.
        /// </summary>
        protected virtual void OnDisable() => Hide();

        protected virtual void OnDestroy()
        {
            // The screen copy is parented to the canvas, not to this object, so it has to be
            // destroyed explicitly.
            if (_screenView != null)
                Destroy(_screenView.gameObject);
        }

        private void HideViews()
        {
            if (_worldView != null)
                _worldView.SetVisible(false);
            if (_screenView != null)
                _screenView.gameObject.SetActive(false);
            if (_line != null)
                _line.enabled = false;
        }

        private void RefreshPresentation()
        {
            if (_playerCamera == null)
                return;

            var cameraTransform = _playerCamera.transform;
            var toMessage = _worldView.transform.position - cameraTransform.position;
            // The factor is the distance divided by the start distance, clamped between 1 and the
            // maximum: with start 5 and maximum 2.5, a distance of 3 gives 1, 10 gives 2 and 20
            // gives 2.5. The Max calls guard against division by zero and against a maximum below
            // 1.
            var distanceScale = Mathf.Clamp(toMessage.magnitude / Mathf.Max(0.01f, _distanceScaleStart),
                1f, Mathf.Max(1f, _maxDistanceScale));
            _worldView.transform.localScale = _authoredWorldScale * distanceScale;
            if (toMessage.sqrMagnitude > 0.00001f)
                _worldView.transform.rotation = Quaternion.LookRotation(toMessage, cameraTransform.up);

            var viewport = _playerCamera.WorldToViewportPoint(_worldView.Bounds.position);
            var worldVisible = viewport.z > _playerCamera.nearClipPlane &&
                viewport.x >= 0f && viewport.x <= 1f && viewport.y >= 0f && viewport.y <= 1f;

            if (worldVisible)
            {
                // The centre test alone is not enough: all four corners of the background must
                // also be on screen, so a bubble that is only partly visible switches to the
                // screen copy.
                _worldView.Bounds.GetWorldCorners(_corners);
                foreach (var corner in _corners)
                {
                    var cornerViewport = _playerCamera.WorldToViewportPoint(corner);
                    if (cornerViewport.z <= _playerCamera.nearClipPlane ||
                        cornerViewport.x < 0f || cornerViewport.x > 1f ||
                        cornerViewport.y < 0f || cornerViewport.y > 1f)
                    {
                        worldVisible = false;
                        break;
                    }
                }
            }

            _worldView.SetVisible(worldVisible || _screenView == null);

            if (_screenView != null)
            {
                _screenView.gameObject.SetActive(!worldVisible);
                if (!worldVisible)
                    PositionScreenCopy(viewport);
            }

            UpdateLine(worldVisible || _screenView == null);
        }

        private void PositionScreenCopy(Vector3 viewport)
        {
            var canvasRect = ((RectTransform)_screenCanvas.transform).rect;
            var direction = new Vector2(viewport.x - 0.5f, viewport.y - 0.5f);
            // Viewport x and y are not usable for points at or behind the near plane, so the
            // direction comes from the camera-local position instead, with x divided by the aspect
            // ratio to match the viewport's proportions.
            if (viewport.z <= _playerCamera.nearClipPlane)
            {
                var local = _playerCamera.transform.InverseTransformPoint(_worldView.Bounds.position);
                direction = new Vector2(local.x / Mathf.Max(0.01f, _playerCamera.aspect), local.y);
            }
            if (direction.sqrMagnitude < 0.00001f)
                direction = Vector2.down;
            direction.Normalize();

            var rect = _screenView.Rect;
            rect.anchorMin = rect.anchorMax = new Vector2(0.5f, 0.5f);
            rect.pivot = new Vector2(0.5f, 0.5f);
            rect.localRotation = Quaternion.identity;
            rect.localScale = Vector3.one;

            // Shrinks the copy to fit inside the padded canvas but never enlarges it: a view 2000
            // wide in a canvas 1920 wide with padding 24 gets 1872/2000 = 0.936.
            var scale = Mathf.Min(1f,
                Mathf.Max(1f, canvasRect.width - 2f * _edgePadding) / rect.rect.width,
                Mathf.Max(1f, canvasRect.height - 2f * _edgePadding) / rect.rect.height);
            rect.localScale = Vector3.one * scale;

            var half = new Vector2(
                Mathf.Max(0f, canvasRect.width * 0.5f - rect.rect.width * scale * 0.5f - _edgePadding),
                Mathf.Max(0f, canvasRect.height * 0.5f - rect.rect.height * scale * 0.5f - _edgePadding));
            var sx = Mathf.Abs(direction.x) > 0.00001f ? half.x / Mathf.Abs(direction.x) : float.PositiveInfinity;
            var sy = Mathf.Abs(direction.y) > 0.00001f ? half.y / Mathf.Abs(direction.y) : float.PositiveInfinity;
            // Moves along the direction until the first edge of the allowed area is reached: with
            // half (636, 366) and direction (0.6, 0.8), sx is 1060 and sy is 457.5, so the copy
            // sits at (274.5, 366) on the top edge.
            rect.anchoredPosition = direction * Mathf.Min(sx, sy);
            _screenView.SetVisible(true);
            _screenView.SetDirection(direction);
        }

        private void UpdateLine(bool worldVisible)
        {
            if (_line == null)
                return;

            _line.enabled = worldVisible && _source != null;
            if (!_line.enabled)
                return;

            var bounds = _worldView.Bounds;
            var rect = bounds.rect;
            var localSource = bounds.InverseTransformPoint(_source.position);
            var direction = new Vector2(localSource.x, localSource.y) - rect.center;
            // Rect.Contains reads only the x and y of the local point; a source over the bubble or
            // at its centre draws no line.
            if (rect.Contains(localSource) || direction.sqrMagnitude < 0.00001f)
            {
                _line.enabled = false;
                return;
            }

            var half = rect.size * 0.5f;
            var sx = Mathf.Abs(direction.x) > 0.00001f ? half.x / Mathf.Abs(direction.x) : float.PositiveInfinity;
            var sy = Mathf.Abs(direction.y) > 0.00001f ? half.y / Mathf.Abs(direction.y) : float.PositiveInfinity;
            // This uses the same edge search as the screen copy, from the rect centre to its
            // border, so the line starts on the bubble outline rather than at its centre.
            var edge = rect.center + direction * Mathf.Min(sx, sy);

            _line.useWorldSpace = true;
            _line.positionCount = 2;
            _line.SetPosition(0, bounds.TransformPoint(new Vector3(edge.x, edge.y, 0f)));
            _line.SetPosition(1, _source.position);
            var canvas = _worldView.GetComponent<Canvas>();
            if (canvas != null)
            {
                _line.sortingLayerID = canvas.sortingLayerID;
                _line.sortingOrder = canvas.sortingOrder - 1;
            }
        }
    }
}
