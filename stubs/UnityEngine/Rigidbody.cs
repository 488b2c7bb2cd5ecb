// Stand-in for the Unity engine (physics): written for this project, not Unity's code.
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Rigidbody : Component
    {
        public float mass = 1f;
        public bool useGravity = true, isKinematic;
        Vector3 _velocity, _accel, _dv;
        static readonly List<Rigidbody> all = new();
        static HashSet<(Collider, Collider)> _contacts = new();

        public Rigidbody() => all.Add(this);

        public Vector3 linearVelocity { get => _velocity; set => _velocity = value; }
        public Vector3 position { get => transform.position; set => transform.position = value; }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (mode == ForceMode.Force) _accel += force * (1f / mass);
            else if (mode == ForceMode.Acceleration) _accel += force;
            else if (mode == ForceMode.Impulse) _dv += force * (1f / mass);
            else _dv += force;
        }

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Hook()
        {
            Engine.PhysicsStep += Step;
            Engine.Resetting += () => _contacts.Clear();
        }

        static void Step(float dt)
        {
            all.RemoveAll(r => r.IsDestroyed);
            var bodies = all.FindAll(r => r.gameObject.activeInHierarchy && !r.gameObject.IsPrefab);
            foreach (var rb in bodies)
            {
                if (!rb.isKinematic)
                {
                    // Gravity is a fixed -9.81 on y here; Unity uses the adjustable
                    // Physics.gravity.
                    rb._velocity += rb._accel * dt + rb._dv + (rb.useGravity ? new Vector3(0f, -9.81f * dt, 0f) : Vector3.zero);
                    rb.transform.position += rb._velocity * dt;
                }
                rb._accel = rb._dv = Vector3.zero;
            }
            // Contacts are found only from overlapping axis-aligned bounds, and only the moving
            // body is pushed out along the shallowest axis without turning; Unity tests real
            // collider shapes and rotates bodies.
            var cols = Physics.Colliders().FindAll(c => !c.isTrigger);
            var rbs = cols.ConvertAll(c => c.attachedRigidbody);
            var bs = cols.ConvertAll(c => c.bounds);
            var now = new HashSet<(Collider, Collider)>();
            var events = new List<(GameObject, Collision)>();
            foreach (var rb in bodies)
            {
                if (rb.isKinematic) continue;
                for (int i = 0; i < cols.Count; i++)
                {
                    if (rbs[i] != rb) continue;
                    for (int j = 0; j < cols.Count; j++)
                    {
                        if (rbs[j] == rb) continue;
                        Bounds a = bs[i], b = bs[j];
                        int axis = -1;
                        float pen = float.MaxValue;
                        for (int k = 0; k < 3; k++)
                        {
                            float d = Mathf.Min(a.max[k], b.max[k]) - Mathf.Max(a.min[k], b.min[k]);
                            if (d <= 0f) { axis = -1; break; }
                            if (d < pen) (pen, axis) = (d, k);
                        }
                        if (axis < 0) continue;
                        var n = Collider.Axis(axis, a.center[axis] < b.center[axis] ? -1f : 1f);
                        var v = rb._velocity;
                        var move = n * (pen + 0.001f);
                        rb.transform.position += move;
                        for (int k = 0; k < cols.Count; k++)
                            if (rbs[k] == rb) bs[k] = new Bounds(bs[k].center + move, bs[k].size);
                        float into = Vector3.Dot(v, n);
                        if (into < 0f) rb._velocity = v - n * into;
                        var (c, o, orb) = (cols[i], cols[j], rbs[j]);
                        if (now.Add((c, o)) && !_contacts.Contains((c, o)))
                        {
                            var rel = v - (orb != null ? orb._velocity : Vector3.zero);
                            events.Add((rb.gameObject, new Collision { gameObject = o.gameObject, collider = o, relativeVelocity = rel }));
                            events.Add((orb != null ? orb.gameObject : o.gameObject, new Collision { gameObject = rb.gameObject, collider = c, relativeVelocity = -rel }));
                        }
                    }
                }
            }
            _contacts = now;
            // Only OnCollisionEnter is sent here; Unity also sends OnCollisionStay and
            // OnCollisionExit.
            foreach (var (go, col) in events)
                if (go != null) Engine.SendMessage(go, "OnCollisionEnter", col);
        }
    }
}
