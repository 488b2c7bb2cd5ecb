// Stand-in for Unity's uGUI package (event system, raycaster) and Input System package (UI module): written for this project, not Unity's code.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.UI;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public partial interface IEventSystemHandler { }
    public partial interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }

    public partial class BaseEventData { public BaseEventData(EventSystem eventSystem) { } }

    public partial class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
        public GameObject pointerPress { get; set; }
        public RaycastResult pointerPressRaycast { get; set; }
    }

    public partial struct RaycastResult { public GameObject gameObject; }

    public static partial class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);
        public static EventFunction<IPointerClickHandler> pointerClickHandler { get; } = (h, e) => h.OnPointerClick((PointerEventData)e);

        // Runs f on each active and enabled handler on the target object itself.
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> f) where T : IEventSystemHandler
        {
            if (target == null) return false;
            var handlers = target.GetComponents<T>().Where(h => h is not Behaviour b || b.isActiveAndEnabled).ToList();
            // Handler exceptions propagate to the caller here; Unity's Execute catches and logs
            // each one.
            foreach (var h in handlers) f(h, eventData);
            return handlers.Count > 0;
        }

        public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            for (var t = root != null ? root.transform : null; t != null; t = t.parent)
                if (t.GetComponents<T>().Any(h => h is not Behaviour b || b.isActiveAndEnabled)) return t.gameObject;
            return null;
        }
    }

    public partial class EventSystem : MonoBehaviour
    {
        static readonly List<EventSystem> enabledSystems = new();
        public static EventSystem current => enabledSystems.FirstOrDefault(e => e);
        public GameObject currentSelectedGameObject { get; private set; }
        /// <summary>
        /// Only the property is set; Unity's EventSystem also sends deselect and select events to
        /// the old and new objects.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;
        // As of the UI module's last pass, before anything that pass clicked changed the UI.
        public bool IsPointerOverGameObject() => InputSystemUIInputModule.pointerOver;

        void OnEnable() => enabledSystems.Add(this);
        void OnDisable() => enabledSystems.Remove(this);

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Hook()
        {
            Engine.Resetting += enabledSystems.Clear;
            Engine.AfterInputUpdate += InputSystemUIInputModule.Process;
        }
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public partial class GraphicRaycaster : MonoBehaviour
    {
        public Camera eventCamera
        {
            // Any canvas that isn't world space gives null here, while Unity returns the
            // worldCamera of a Screen Space - Camera canvas that has one.
            get { var c = GetComponent<Canvas>(); return c.renderMode != RenderMode.WorldSpace ? null : c.worldCamera != null ? c.worldCamera : Camera.main; }
        }

        public void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList) =>
            resultAppendList.AddRange(Hits(new[] { GetComponent<Canvas>() }, eventData.position, eventCamera));

        // Raycast targets of the active root screen-space canvases that have a raycaster, top-most first.
        internal static List<RaycastResult> ScreenHits(Vector2 point) =>
            Hits(Object.FindObjectsByType<Canvas>(FindObjectsSortMode.None).Where(c => c.isActiveAndEnabled && c.isRootCanvas
                && c.renderMode != RenderMode.WorldSpace && c.GetComponent<GraphicRaycaster>() is { isActiveAndEnabled: true }), point, null);

        // Hit graphics sorted by their root canvas's sorting order, then later in the hierarchy (drawn over) first.
        static List<RaycastResult> Hits(IEnumerable<Canvas> canvases, Vector2 point, Camera cam)
        {
            var hits = new List<(Graphic g, int order, int index)>();
            int index = 0;
            foreach (var canvas in canvases)
                foreach (var g in canvas.GetComponentsInChildren<Graphic>())
                {
                    index++;
                    if (g.isActiveAndEnabled && g.raycastTarget && !Hidden(g) && RectTransformUtility.Contains(g.rectTransform, point, cam))
                        hits.Add((g, g.canvas.rootCanvas.sortingOrder, index));
                }
            return hits.OrderByDescending(h => h.order).ThenByDescending(h => h.index).Select(h => new RaycastResult { gameObject = h.g.gameObject }).ToList();
        }

        static bool Hidden(Graphic g)
        {
            for (var t = g.transform; t != null; t = t.parent)
                foreach (var group in t.GetComponents<CanvasGroup>()) if (group.enabled && !group.blocksRaycasts) return true;
            return false;
        }
    }
}

namespace UnityEngine.InputSystem.UI
{
    [RequireComponent(typeof(EventSystem))]
    public partial class InputSystemUIInputModule : MonoBehaviour
    {
        /// <summary>
        /// Empty here; in the Input System package this builds and assigns the default UI actions.
        /// </summary>
        public void AssignDefaultActions() { }
        internal static bool pointerOver;

        // A left press over a screen-space canvas clicks the nearest click handler at or above the top-most target.
        internal static void Process()
        {
            var system = EventSystem.current;
            var mouse = Mouse.current;
            pointerOver = false;
            if (system == null || mouse == null || system.GetComponent<InputSystemUIInputModule>() is not { isActiveAndEnabled: true }) return;
            var point = mouse.position.ReadValue();
            var hits = GraphicRaycaster.ScreenHits(point);
            pointerOver = hits.Count > 0;
            // The click fires on the press, whereas Unity clicks on release over the same handler.
            if (hits.Count == 0 || !mouse.leftButton.wasPressedThisFrame) return;
            var target = ExecuteEvents.GetEventHandler<IPointerClickHandler>(hits[0].gameObject);
            var e = new PointerEventData(system) { position = point, pointerPress = target, pointerPressRaycast = hits[0] };
            ExecuteEvents.Execute(target, e, ExecuteEvents.pointerClickHandler);
        }
    }
}
