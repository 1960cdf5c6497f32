// Stand-in for Unity's Physics (Raycast, Linecast, OverlapSphere, gravity), LayerMask, RaycastHit,
// Collision and ContactPoint, written from the project's callers. Its step, run each frame, moves the
// dynamic bodies, pushes them out of solid colliders they touch (taking their speed into the contact),
// and sends OnCollisionEnter on first touch and OnTriggerEnter/Exit as trigger overlaps start and stop,
// only between two colliders of which at least one has a Rigidbody.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    public enum QueryTriggerInteraction { UseGlobal, Ignore }

    public struct LayerMask
    {
        public int value { get; set; }
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int mask) => new LayerMask { value = mask };
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
        public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
        public Transform transform => collider != null ? collider.transform : null;
    }

    public struct ContactPoint
    {
        public Vector3 normal { get; set; }
    }

    public class Collision
    {
        public Vector3 relativeVelocity { get; internal set; }
        public ContactPoint[] contacts { get; internal set; }
        public Collider collider { get; internal set; }
        public Rigidbody rigidbody => collider.attachedRigidbody;
    }

    public static class Physics
    {
        public const int AllLayers = ~0;
        public const int DefaultRaycastLayers = ~(1 << 2);

        private static HashSet<(Collider, Collider)> s_touching = new HashSet<(Collider, Collider)>();
        private static HashSet<(Collider, Collider)> s_triggers = new HashSet<(Collider, Collider)>();

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        private static IEnumerable<Collider> AllColliders()
            => StandInEngine.AllGameObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Collider>()).Where(c => c.enabled);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            hitInfo = default;
            bool found = false;
            if (direction.sqrMagnitude < 1e-12f) { return false; }
            foreach (Collider c in AllColliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0 || (c.isTrigger && queryTriggerInteraction == QueryTriggerInteraction.Ignore)) { continue; }
                if (c.Ray(origin, direction.normalized, out float t, out Vector3 n) && t <= maxDistance)
                {
                    maxDistance = t;
                    found = true;
                    hitInfo = new RaycastHit { point = origin + direction.normalized * t, normal = n, distance = t, collider = c };
                }
            }
            return found;
        }

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Raycast(start, end - start, out hitInfo, (end - start).magnitude, layerMask, queryTriggerInteraction);

        public static Collider[] OverlapSphere(Vector3 position, float radius)
            => AllColliders().Where(c => (c.ClosestPoint(position) - position).magnitude <= radius).ToArray();

        // How deep a is in b (negative: the gap between them); n is the way to push a out of b.
        private static float Contact(Collider a, Collider b, out Vector3 n)
        {
            if (a is SphereCollider sa)
            {
                Vector3 c = sa.WorldCenter;
                if (b is SphereCollider sb)
                {
                    Vector3 d = c - sb.WorldCenter;
                    n = d.sqrMagnitude > 1e-12f ? d.normalized : Vector3.up;
                    return sa.WorldRadius + sb.WorldRadius - d.magnitude;
                }
                var box = (BoxCollider)b;
                Vector3 point = box.ClosestPoint(c);
                if ((c - point).sqrMagnitude > 1e-12f)
                {
                    n = (c - point).normalized;
                    return sa.WorldRadius - (c - point).magnitude;
                }
                // The centre is inside the box: out through the nearest face.
                Vector3 l = box.ToLocal(c), h = box.HalfExtents, ln = Vector3.zero;
                int k = 0;
                for (int i = 1; i < 3; i++)
                {
                    if (h[i] - Mathf.Abs(l[i]) < h[k] - Mathf.Abs(l[k])) { k = i; }
                }
                ln[k] = l[k] < 0f ? -1f : 1f;
                n = box.transform.rotation * ln;
                return sa.WorldRadius + h[k] - Mathf.Abs(l[k]);
            }
            if (b is SphereCollider)
            {
                float depth = Contact(b, a, out n);
                n = -n;
                return depth;
            }
            // Two boxes: the least overlap over the face axes of both.
            BoxCollider ba = (BoxCollider)a, bb = (BoxCollider)b;
            Vector3 dist = ba.WorldCenter - bb.WorldCenter;
            float best = float.PositiveInfinity;
            n = Vector3.up;
            foreach (Vector3 axis in Axes(ba).Concat(Axes(bb)))
            {
                float overlap = Extent(ba, axis) + Extent(bb, axis) - Mathf.Abs(Vector3.Dot(dist, axis));
                if (overlap < best)
                {
                    best = overlap;
                    n = Vector3.Dot(dist, axis) < 0f ? -axis : axis;
                }
            }
            return best;
        }

        private static Vector3[] Axes(BoxCollider b)
            => new[] { b.transform.rotation * Vector3.right, b.transform.rotation * Vector3.up, b.transform.rotation * Vector3.forward };

        private static float Extent(BoxCollider b, Vector3 axis)
        {
            Vector3[] ax = Axes(b);
            Vector3 h = b.HalfExtents;
            return Mathf.Abs(Vector3.Dot(ax[0], axis)) * h.x + Mathf.Abs(Vector3.Dot(ax[1], axis)) * h.y + Mathf.Abs(Vector3.Dot(ax[2], axis)) * h.z;
        }

        private static Collision Hit(Collider other, Vector3 relativeVelocity, Vector3 normal)
            => new Collision
            {
                collider = other,
                relativeVelocity = relativeVelocity,
                contacts = new[] { new ContactPoint { normal = normal } },
            };

        private static void Step()
        {
            float dt = Time.deltaTime;
            foreach (Rigidbody body in StandInEngine.AllGameObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Rigidbody>()))
            {
                if (body.IsDynamic)
                {
                    body.velocity += ((body.useGravity ? gravity : Vector3.zero) + body.m_acceleration) * dt;
                    // Only position is integrated here, so bodies have no angular velocity and
                    // never turn, whereas Unity also rotates dynamic bodies under torque and from
                    // contacts.
                    body.transform.position += body.velocity * dt;
                }
                body.m_acceleration = Vector3.zero;
            }

            List<Collider> cols = AllColliders().ToList();
            var touching = new HashSet<(Collider, Collider)>();
            var triggers = new HashSet<(Collider, Collider)>();
            var messages = new List<(Collider to, string name, object arg)>();
            for (int i = 0; i < cols.Count; i++)
            {
                for (int j = i + 1; j < cols.Count; j++)
                {
                    Collider a = cols[i], b = cols[j];
                    Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    if (a.gameObject == b.gameObject || (ra != null && ra == rb)) { continue; }
                    bool da = ra != null && ra.IsDynamic, db = rb != null && rb.IsDynamic;
                    if (ra == null && rb == null) { continue; } // as in Unity: no messages without a Rigidbody
                    if (a.isTrigger || b.isTrigger)
                    {
                        if (Contact(a, b, out _) <= 0f) { continue; }
                        triggers.Add((a, b));
                        // Unity also sends OnTriggerStay for every step the overlap lasts; this
                        // stub sends only OnTriggerEnter here and OnTriggerExit further down.
                        if (!s_triggers.Contains((a, b))) { messages.Add((a, "OnTriggerEnter", b)); messages.Add((b, "OnTriggerEnter", a)); }
                        continue;
                    }
                    if (!da && !db) { continue; }
                    float depth = Contact(a, b, out Vector3 n);
                    if (depth < -1e-3f) { continue; }
                    touching.Add((a, b));
                    Vector3 va = da ? ra.velocity : Vector3.zero, vb = db ? rb.velocity : Vector3.zero;
                    // Touching pairs get only OnCollisionEnter; Unity also sends OnCollisionStay
                    // while the pair stays in contact and OnCollisionExit when it parts, and this
                    // stub sends neither.
                    if (!s_touching.Contains((a, b)))
                    {
                        messages.Add((a, "OnCollisionEnter", Hit(b, vb - va, n)));
                        messages.Add((b, "OnCollisionEnter", Hit(a, va - vb, -n)));
                    }
                    if (depth <= 0f) { continue; }
                    float wa = da ? 1f / ra.mass : 0f, wb = db ? 1f / rb.mass : 0f, w = wa + wb;
                    if (da) { ra.transform.position += n * (depth * wa / w); }
                    if (db) { rb.transform.position -= n * (depth * wb / w); }
                    // The response only takes away the part of the velocity that moves the two
                    // bodies towards each other along n, so contacts never bounce and have no
                    // friction; Unity applies the physic material, and its default material has
                    // friction.
                    float vn = Vector3.Dot(va - vb, n);
                    if (vn < 0f)
                    {
                        if (da) { ra.velocity -= n * (vn * wa / w); }
                        if (db) { rb.velocity += n * (vn * wb / w); }
                    }
                }
            }
            foreach ((Collider a, Collider b) in s_triggers)
            {
                if (!triggers.Contains((a, b)) && Live(a) && Live(b)) { messages.Add((a, "OnTriggerExit", b)); messages.Add((b, "OnTriggerExit", a)); }
            }
            s_touching = touching;
            s_triggers = triggers;
            foreach (var (to, name, arg) in messages)
            {
                if (!Live(to)) { continue; }
                Rigidbody body = to.attachedRigidbody;
                foreach (GameObject go in new[] { to.gameObject, body != null ? body.gameObject : null }.Distinct())
                {
                    if (go == null) { continue; }
                    foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>()) { StandInEngine.SendMessageTo(mb, name, arg); }
                }
            }
        }

        private static bool Live(Collider c) => c != null && c.enabled && c.gameObject.activeInHierarchy;

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void RegisterWithEngine()
        {
            StandInEngine.PhysicsStep += Step;
            StandInEngine.SceneReset += () =>
            {
                gravity = new Vector3(0f, -9.81f, 0f);
                s_touching.Clear();
                s_triggers.Clear();
            };
        }
    }
}
