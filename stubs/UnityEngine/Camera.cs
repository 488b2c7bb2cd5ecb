// Stand-in for the Unity engine (camera): written for this project, not Unity's code.
namespace UnityEngine
{
    public partial class Camera : Behaviour
    {
        public float fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f;

        /// <summary>
        /// Read-only here, computed from the full screen each time; Unity's aspect can also be
        /// assigned, overriding the computed ratio.
        /// </summary>
        public float aspect => (float)Screen.width / Screen.height;

        public static Camera main
        {
            get
            {
                foreach (var go in Engine.SceneObjects)
                    if (go.activeInHierarchy && go.CompareTag("MainCamera"))
                        foreach (var c in go.GetComponents<Camera>())
                            if (c.enabled) return c;
                return null;
            }
        }

        float Tan => Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var t = transform;
            var d = position - t.position;
            float z = Vector3.Dot(d, t.forward);
            return new Vector3(Vector3.Dot(d, t.right) / (z * Tan * aspect) * 0.5f + 0.5f, Vector3.Dot(d, t.up) / (z * Tan) * 0.5f + 0.5f, z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var v = WorldToViewportPoint(position);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }

        public Ray ViewportPointToRay(Vector3 position)
        {
            var t = transform;
            var d = t.forward + t.right * ((position.x * 2f - 1f) * Tan * aspect) + t.up * ((position.y * 2f - 1f) * Tan);
            return new Ray(t.position + d * nearClipPlane, d.normalized);
        }

        public Ray ScreenPointToRay(Vector3 position) =>
            ViewportPointToRay(new Vector3(position.x / Screen.width, position.y / Screen.height, 0f));
    }
}
