// Stand-in for the Unity engine (physics): written for this project, not Unity's code.
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Collider : Component
    {
        public bool enabled = true, isTrigger;
        internal static readonly List<Collider> all = new();

        public Collider() => all.Add(this);

        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
        public virtual Bounds bounds => default;
        public virtual Vector3 ClosestPoint(Vector3 position) => bounds.ClosestPoint(position);

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) =>
            Cast(ray.origin, ray.direction.normalized, maxDistance, out hitInfo);

        internal virtual bool Cast(Vector3 o, Vector3 d, float max, out RaycastHit hit)
        {
            hit = default;
            return false;
        }

        internal static Vector3 Axis(int i, float s)
        {
            var v = Vector3.zero;
            v[i] = s;
            return v;
        }

        // The transform's affine frame: columns c0..c2 and origin t; r0..r2 are the rows of the inverse.
        internal readonly struct Frame
        {
            readonly Vector3 t, c0, c1, c2, r0, r1, r2;

            public Frame(Transform tr)
            {
                var m = tr.localToWorldMatrix;
                c0 = new Vector3(m[0, 0], m[1, 0], m[2, 0]);
                c1 = new Vector3(m[0, 1], m[1, 1], m[2, 1]);
                c2 = new Vector3(m[0, 2], m[1, 2], m[2, 2]);
                t = new Vector3(m[0, 3], m[1, 3], m[2, 3]);
                float det = Vector3.Dot(c0, Vector3.Cross(c1, c2));
                r0 = Vector3.Cross(c1, c2) / det;
                r1 = Vector3.Cross(c2, c0) / det;
                r2 = Vector3.Cross(c0, c1) / det;
            }

            public Vector3 InDir(Vector3 v) => new Vector3(Vector3.Dot(r0, v), Vector3.Dot(r1, v), Vector3.Dot(r2, v));
            public Vector3 In(Vector3 p) => InDir(p - t);
            public Vector3 Out(Vector3 p) => t + c0 * p.x + c1 * p.y + c2 * p.z;
            public Vector3 Normal(Vector3 n) => (r0 * n.x + r1 * n.y + r2 * n.z).normalized;

            public Bounds Box(Vector3 c, Vector3 s)
            {
                var e = Vector3.zero;
                for (int i = 0; i < 3; i++) e[i] = Mathf.Abs(c0[i] * s.x) + Mathf.Abs(c1[i] * s.y) + Mathf.Abs(c2[i] * s.z);
                return new Bounds(Out(c), e);
            }
        }

        internal RaycastHit Hit(Vector3 o, Vector3 d, float t, Frame f, Vector3 localNormal, Vector2 uv)
        {
            var n = f.Normal(localNormal);
            if (Vector3.Dot(n, d) > 0f) n = -n;
            return new RaycastHit { point = o + d * t, normal = n, distance = t, collider = this, textureCoord = uv };
        }
    }

    public partial class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;

        /// <summary>
        /// Computed even when the collider is disabled or its object inactive; Unity gives an empty
        /// box in those cases.
        /// </summary>
        public override Bounds bounds => new Frame(transform).Box(center, size);

        public override Vector3 ClosestPoint(Vector3 position)
        {
            var f = new Frame(transform);
            var p = f.In(position) - center;
            for (int i = 0; i < 3; i++) p[i] = Mathf.Clamp(p[i], -Mathf.Abs(size[i]) * 0.5f, Mathf.Abs(size[i]) * 0.5f);
            return f.Out(p + center);
        }

        internal override bool Cast(Vector3 o, Vector3 d, float max, out RaycastHit hit)
        {
            hit = default;
            var f = new Frame(transform);
            Vector3 lo = f.In(o) - center, ld = f.InDir(d);
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity, sign = 0f;
            int axis = 0;
            for (int i = 0; i < 3; i++)
            {
                float p = lo[i], v = ld[i], h = Mathf.Abs(size[i]) * 0.5f;
                if (Mathf.Abs(v) < 1e-12f)
                {
                    if (p < -h || p > h) return false;
                    continue;
                }
                float t1 = (-h - p) / v, t2 = (h - p) / v, s = -1f;
                if (t1 > t2) (t1, t2, s) = (t2, t1, 1f);
                if (t1 > tmin) (tmin, axis, sign) = (t1, i, s);
                tmax = Mathf.Min(tmax, t2);
            }
            if (tmin > tmax || tmin < 0f || tmin > max) return false;
            hit = Hit(o, d, tmin, f, Axis(axis, sign), default);
            return true;
        }
    }

    public partial class MeshCollider : Collider
    {
        public Mesh sharedMesh;
        /// <summary>
        /// Never read here: the cast below always tests the mesh's triangles, while Unity raycasts
        /// a convex MeshCollider against its convex hull.
        /// </summary>
        public bool convex;

        public override Bounds bounds => sharedMesh == null ? default : new Frame(transform).Box(sharedMesh.bounds.center, sharedMesh.bounds.size);

        internal override bool Cast(Vector3 o, Vector3 d, float max, out RaycastHit hit)
        {
            hit = default;
            if (sharedMesh == null) return false;
            var f = new Frame(transform);
            Vector3 lo = f.In(o), ld = f.InDir(d);
            Vector3[] v = sharedMesh.vertices;
            Vector2[] uv = sharedMesh.uv;
            int[] tr = sharedMesh.triangles;
            bool any = false;
            for (int i = 0; i + 2 < tr.Length; i += 3)
            {
                Vector3 a = v[tr[i]], e1 = v[tr[i + 1]] - a, e2 = v[tr[i + 2]] - a, p = Vector3.Cross(ld, e2);
                float det = Vector3.Dot(e1, p);
                if (Mathf.Abs(det) < 1e-12f) continue;
                Vector3 s = lo - a, q = Vector3.Cross(s, e1);
                float u = Vector3.Dot(s, p) / det, w = Vector3.Dot(ld, q) / det, t = Vector3.Dot(e2, q) / det;
                if (u < 0f || w < 0f || u + w > 1f || t < 0f || t > max) continue;
                max = t;
                any = true;
                hit = Hit(o, d, t, f, Vector3.Cross(e1, e2),
                    uv.Length == v.Length ? uv[tr[i]] * (1f - u - w) + uv[tr[i + 1]] * u + uv[tr[i + 2]] * w : default);
            }
            return any;
        }
    }
}
