// Stand-in for the Unity engine (UI geometry): written for this project, not Unity's code.
namespace UnityEngine
{
    public static partial class RectTransformUtility
    {
        // The screen point's ray (straight into the screen when cam is null: overlay canvases are in pixels)
        // meets the rect's plane; the meeting point in the rect's local space.
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = default;
            rect.Sync();
            var ray = cam == null ? new Ray(new Vector3(screenPoint.x, screenPoint.y), Vector3.forward) : cam.ScreenPointToRay(screenPoint);
            var n = rect.TransformDirection(Vector3.forward);
            float d = Vector3.Dot(ray.direction, n);
            if (Mathf.Abs(d) < 1e-6f) return false;
            float t = Vector3.Dot(rect.position - ray.origin, n) / d;
            if (t < 0 && cam != null) return false;
            localPoint = rect.InverseTransformPoint(ray.GetPoint(t));
            return true;
        }

        internal static bool Contains(RectTransform rect, Vector2 screenPoint, Camera cam) =>
            ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out var p) && rect.rect.Contains(p);
    }

    // Host helper for the example's `click` and `set` commands.
    public static partial class UIHost
    {
        // Screen point of the object's rect centre (world-space canvases through their camera).
        public static Vector2 ScreenCentreOf(GameObject go)
        {
            var rt = (RectTransform)go.transform;
            var world = rt.TransformPoint(rt.rect.center);
            var canvas = go.GetComponentInParent<Canvas>(true);
            if (canvas == null || canvas.renderMode != RenderMode.WorldSpace) return world;
            var cam = canvas.worldCamera != null ? canvas.worldCamera : Camera.main;
            return cam.WorldToScreenPoint(world);
        }

        public static void Set(GameObject go, float v)
        {
            if (go.GetComponent<UI.Slider>() is UI.Slider s) s.value = v;
            else if (go.GetComponent<TMPro.TMP_Dropdown>() is TMPro.TMP_Dropdown d) d.value = (int)v;
            else if (go.GetComponent<UI.Toggle>() is UI.Toggle t) t.isOn = v != 0;
        }
    }
}
