// Stand-in for the Unity engine (physics): written for this project, not Unity's code.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    public partial struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Vector2 textureCoord;
        public Collider collider;
    }

    public partial class Collision
    {
        public GameObject gameObject { get; internal set; }
        public Collider collider { get; internal set; }
        public Vector3 relativeVelocity { get; internal set; }
    }

    public static partial class Physics
    {
        internal static List<Collider> Colliders()
        {
            Collider.all.RemoveAll(c => c.IsDestroyed);
            return Collider.all.FindAll(c => c.enabled && c.gameObject.activeInHierarchy && !c.gameObject.IsPrefab);
        }

        static bool Skip(Collider c, int mask, QueryTriggerInteraction q) =>
            (mask & (1 << c.gameObject.layer)) == 0 || c.isTrigger && q == QueryTriggerInteraction.Ignore;

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            hitInfo = default;
            bool any = false;
            direction = direction.normalized;
            foreach (var c in Colliders())
                if (!Skip(c, layerMask, queryTriggerInteraction) && c.Cast(origin, direction, maxDistance, out var h))
                {
                    hitInfo = h;
                    maxDistance = h.distance;
                    any = true;
                }
            return any;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) =>
            Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask) =>
            Raycast(origin, direction, out _, maxDistance, layerMask);

        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            int n = 0;
            foreach (var c in Colliders())
                if (n < results.Length && !Skip(c, layerMask, queryTriggerInteraction) &&
                    (c.ClosestPoint(position) - position).sqrMagnitude <= radius * radius)
                    results[n++] = c;
            return n;
        }
    }
}
