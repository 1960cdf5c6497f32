// Stand-in for Unity's Rigidbody, SpringJoint, Collider, SphereCollider and BoxCollider, written from
// the project's callers: bodies are moved by Physics' step; colliders give the shapes (with their
// transform's position, rotation for boxes, and lossy scale) that queries and contacts use.
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        internal Vector3 m_acceleration;

        public Vector3 velocity { get; set; }
        public float mass { get; set; } = 1f;
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        /// <summary>
        /// Reads and writes go straight to the transform's position. Unity's Rigidbody.position
        /// moves the transform only after the next physics step.
        /// </summary>
        public Vector3 position { get => transform.position; set => transform.position = value; }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            switch (mode)
            {
                case ForceMode.Force: m_acceleration += force / mass; break;
                case ForceMode.Acceleration: m_acceleration += force; break;
                case ForceMode.Impulse: velocity += force / mass; break;
                default: velocity += force; break;
            }
        }

        public void SetDensity(float density)
            => mass = density * GetComponentsInChildren<Collider>(true).Where(c => c.attachedRigidbody == this).Sum(c => c.Volume);

        internal bool IsDynamic => !isKinematic;
    }

    public class SpringJoint : Component
    {
        public Vector3 anchor { get; set; }
        public bool autoConfigureConnectedAnchor { get; set; } = true;
        public Vector3 connectedAnchor { get; set; }
        public Rigidbody connectedBody { get; set; }
        public float spring { get; set; } = 10f;
    }

    public abstract class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>(true);
        internal Vector3 WorldCenter => transform.TransformPoint(Center);
        internal abstract Vector3 Center { get; }
        internal abstract float Volume { get; }

        public abstract Vector3 ClosestPoint(Vector3 position);

        // Distance along the unit direction to where the ray enters the shape; a ray starting inside misses.
        internal abstract bool Ray(Vector3 origin, Vector3 dir, out float distance, out Vector3 normal);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        internal override Vector3 Center => center;

        internal float WorldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
            }
        }

        internal override float Volume => 4f / 3f * Mathf.PI * Mathf.Pow(WorldRadius, 3f);

        public override Vector3 ClosestPoint(Vector3 position)
        {
            Vector3 d = position - WorldCenter;
            return d.magnitude <= WorldRadius ? position : WorldCenter + d.normalized * WorldRadius;
        }

        internal override bool Ray(Vector3 origin, Vector3 dir, out float distance, out Vector3 normal)
        {
            Vector3 oc = origin - WorldCenter;
            float r = WorldRadius, b = Vector3.Dot(oc, dir), c = oc.sqrMagnitude - r * r;
            float disc = b * b - c;
            distance = -b - Mathf.Sqrt(Mathf.Max(disc, 0f));
            normal = (origin + dir * distance - WorldCenter) / r;
            return c > 0f && disc >= 0f && distance >= 0f;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        internal override Vector3 Center => center;

        internal Vector3 HalfExtents
        {
            get
            {
                Vector3 s = Vector3.Scale(size, transform.lossyScale) * 0.5f;
                return new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z));
            }
        }

        internal override float Volume => HalfExtents.x * HalfExtents.y * HalfExtents.z * 8f;

        internal Vector3 ToLocal(Vector3 p) => Quaternion.Inverse(transform.rotation) * (p - WorldCenter);

        public override Vector3 ClosestPoint(Vector3 position)
        {
            Vector3 l = ToLocal(position), h = HalfExtents;
            return WorldCenter + transform.rotation * Vector3.Min(Vector3.Max(l, -h), h);
        }

        internal override bool Ray(Vector3 origin, Vector3 dir, out float distance, out Vector3 normal)
        {
            Vector3 o = ToLocal(origin), d = Quaternion.Inverse(transform.rotation) * dir, h = HalfExtents;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            normal = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(d[i]) < 1e-9f)
                {
                    if (Mathf.Abs(o[i]) > h[i]) { near = float.PositiveInfinity; }
                    continue;
                }
                float t1 = (-h[i] - o[i]) / d[i], t2 = (h[i] - o[i]) / d[i];
                if (Mathf.Min(t1, t2) > near)
                {
                    near = Mathf.Min(t1, t2);
                    normal = Vector3.zero;
                    normal[i] = d[i] > 0f ? -1f : 1f;
                }
                far = Mathf.Min(far, Mathf.Max(t1, t2));
            }
            distance = near;
            normal = transform.rotation * normal;
            return near >= 0f && near <= far && !float.IsInfinity(near);
        }
    }
}
