// Stand-in for the Unity engine (UnityEngine): colliders, raycasts and rigidbody state; plain, no collision solving.
using System;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    [Flags] public enum CollisionFlags { None = 0, Above = 2, Below = 4 }

    /// <summary>Raycasts against the shapes of active, enabled colliders (triggers too, as Unity's default); gravity goes back to default on EngineHost.Reset.</summary>
    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        static Physics() { EngineHost.Resetting += () => gravity = new Vector3(0f, -9.81f, 0f); }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(origin, direction, maxDistance, layerMask, true, null, out hitInfo);
        }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(ray.origin, ray.direction, maxDistance, layerMask, true, null, out hitInfo);
        }

        internal static bool Cast(Vector3 origin, Vector3 direction, float max, int mask, bool triggers, Collider skip, out RaycastHit hit)
        {
            hit = default(RaycastHit);
            Vector3 d = direction.normalized;
            if (d == Vector3.zero) return false;
            bool found = false;
            foreach (var c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.enabled || c == skip || (c.isTrigger && !triggers) || (mask & (1 << c.gameObject.layer)) == 0) continue;
                float t; Vector3 n;
                if (c.Cast(origin, d, out t, out n) && t <= max && (!found || t < hit.distance))
                {
                    hit = new RaycastHit { point = origin + d * t, normal = n, distance = t, collider = c };
                    found = true;
                }
            }
            return found;
        }

        // Entry distance of a ray into a box that it starts outside of; axis and side of the face entered.
        internal static bool Slab(Vector3 o, Vector3 d, Vector3 min, Vector3 max, out float t, out int axis, out float side)
        {
            t = float.NegativeInfinity; axis = 0; side = 0f;
            float far = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-9f) { if (o[i] < min[i] || o[i] > max[i]) return false; continue; }
                float a = (min[i] - o[i]) / d[i], b = (max[i] - o[i]) / d[i];
                float s = -Math.Sign(d[i]);
                if (a > b) { float x = a; a = b; b = x; }
                if (a > t) { t = a; axis = i; side = s; }
                far = Math.Min(far, b);
            }
            return t >= 0f && t <= far;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; internal set; }
        /// <summary>
        /// This always gives the collider's transform, whereas Unity gives the transform of the hit
        /// collider's rigidbody when it has one.
        /// </summary>
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public class PhysicMaterial : Object
    {
        public PhysicMaterial() : this("") { }
        public PhysicMaterial(string name) { this.name = name; }
    }

    public class Collider : Component
    {
        public bool enabled = true, isTrigger;
        PhysicMaterial _material;
        bool _instanced;
        public PhysicMaterial sharedMaterial { get { return _material; } set { _material = value; _instanced = false; } }
        // Reading material gives this collider its own copy once, as Unity does.
        public PhysicMaterial material
        {
            get
            {
                if (!_instanced)
                {
                    var m = _material;
                    _material = m == null ? new PhysicMaterial() : new PhysicMaterial(m.name + " (Instance)");
                    _instanced = true;
                }
                return _material;
            }
            set { _material = value; _instanced = true; }
        }
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        // Distance and normal where a ray (unit direction) enters this shape; the world box by default.
        internal virtual bool Cast(Vector3 o, Vector3 d, out float t, out Vector3 n)
        {
            Bounds b = bounds;
            int a; float s;
            bool hit = Physics.Slab(o, d, b.min, b.max, out t, out a, out s);
            n = Vector3.zero; n[a] = s;
            return hit;
        }

        internal float MaxScale { get { Vector3 s = transform.lossyScale; return Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;
        public override Bounds bounds { get { return Geo.Transform(new Bounds(center, size), transform.localToWorldMatrix); } }
        internal override bool Cast(Vector3 o, Vector3 d, out float t, out Vector3 n)
        {
            Matrix4x4 inv = transform.localToWorldMatrix.inverse;
            int a; float s;
            bool hit = Physics.Slab(inv.MultiplyPoint3x4(o), inv.MultiplyVector(d), center - size * 0.5f, center + size * 0.5f, out t, out a, out s);
            n = (new Vector3(inv[a, 0], inv[a, 1], inv[a, 2]) * s).normalized;
            return hit;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public override Bounds bounds { get { return new Bounds(transform.localToWorldMatrix.MultiplyPoint3x4(center), Vector3.one * (2f * radius * MaxScale)); } }
        internal override bool Cast(Vector3 o, Vector3 d, out float t, out Vector3 n)
        {
            Vector3 c = transform.localToWorldMatrix.MultiplyPoint3x4(center), oc = o - c;
            float r = radius * MaxScale, b = Vector3.Dot(oc, d), q = oc.sqrMagnitude - r * r, disc = b * b - q;
            t = -b - (float)Math.Sqrt(Math.Max(disc, 0f));
            n = (o + d * t - c).normalized;
            return q > 0f && disc >= 0f && t >= 0f;
        }
    }

    /// <summary>Raycasts hit its mesh's triangles from either side.</summary>
    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;
        public override Bounds bounds { get { return sharedMesh == null ? base.bounds : Geo.Transform(sharedMesh.bounds, transform.localToWorldMatrix); } }
        internal override bool Cast(Vector3 o, Vector3 d, out float t, out Vector3 n)
        {
            t = float.PositiveInfinity; n = Vector3.zero;
            if (sharedMesh == null) return false;
            Matrix4x4 m = transform.localToWorldMatrix;
            Vector3[] v = Array.ConvertAll(sharedMesh.vertices, p => m.MultiplyPoint3x4(p));
            int[] tri = sharedMesh.triangles;
            for (int i = 0; i + 2 < tri.Length; i += 3)
            {
                Vector3 a = v[tri[i]], e1 = v[tri[i + 1]] - a, e2 = v[tri[i + 2]] - a, p = Vector3.Cross(d, e2);
                float det = Vector3.Dot(e1, p);
                if (Math.Abs(det) < 1e-9f) continue;
                Vector3 s = o - a, q = Vector3.Cross(s, e1);
                float u = Vector3.Dot(s, p) / det, w = Vector3.Dot(d, q) / det, dist = Vector3.Dot(e2, q) / det;
                if (u < 0f || w < 0f || u + w > 1f || dist < 0f || dist >= t) continue;
                t = dist;
                n = Vector3.Cross(e1, e2).normalized;
                // Back faces are hit too, with the normal flipped to face the ray. Unity by
                // default (Physics.queriesHitBackfaces is false) misses mesh triangles seen from
                // behind.
                if (Vector3.Dot(n, d) > 0f) n = -n;
            }
            return n != Vector3.zero;
        }
    }

    /// <summary>Move moves the transform; only the vertical part meets other colliders (landing on them or stopping under them).</summary>
    public class CharacterController : Collider
    {
        public float radius = 0.5f, height = 2f, skinWidth = 0.08f;
        public Vector3 center;
        float Half { get { return Math.Max(height * 0.5f, radius); } }
        public override Bounds bounds
        {
            get { Vector3 s = transform.lossyScale; return new Bounds(transform.position + center, new Vector3(2f * radius * Math.Abs(s.x), 2f * Half * Math.Abs(s.y), 2f * radius * Math.Abs(s.z))); }
        }

        /// <summary>
        /// Horizontal motion goes straight through other colliders here, whereas Unity's capsule
        /// sweep stops or slides along them and can report CollisionFlags.Sides. This stub never
        /// sets Sides and sends OnControllerColliderHit at most once per call.
        /// </summary>
        public CollisionFlags Move(Vector3 motion)
        {
            Vector3 start = transform.position, pos = start + new Vector3(motion.x, 0f, motion.z);
            var flags = CollisionFlags.None;
            float half = Half * Math.Abs(transform.lossyScale.y), dy = motion.y;
            RaycastHit hit;
            if (Physics.Cast(pos + center, dy > 0f ? Vector3.up : Vector3.down, half + Math.Abs(dy) + skinWidth, -1, false, this, out hit))
            {
                pos.y = hit.point.y - center.y + (dy > 0f ? -half : half);
                flags = dy > 0f ? CollisionFlags.Above : CollisionFlags.Below;
            }
            else pos.y += dy;
            transform.position = pos;
            if (flags != CollisionFlags.None)
                gameObject.SendMessage("OnControllerColliderHit", new ControllerColliderHit(hit.collider, hit.point));
            return flags;
        }
    }

    public class ControllerColliderHit
    {
        public Collider collider { get; private set; }
        public Vector3 point { get; private set; }
        public GameObject gameObject { get { return collider.gameObject; } }
        public ControllerColliderHit(Collider collider, Vector3 point) { this.collider = collider; this.point = point; }
    }

    /// <summary>Velocities change by force and mode (torque uses mass as its inertia); nothing integrates them.</summary>
    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity, centerOfMass;
        public float mass = 1f;
        public bool useGravity = true, isKinematic;
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }

        Vector3 Change(Vector3 f, ForceMode mode)
        {
            switch (mode)
            {
                case ForceMode.Force: return f / mass * Time.fixedDeltaTime;
                case ForceMode.Acceleration: return f * Time.fixedDeltaTime;
                case ForceMode.Impulse: return f / mass;
                default: return f;
            }
        }
        /// <summary>
        /// Velocity changes at once here, whereas Unity applies the force in the next physics step,
        /// so in Unity velocity read right after AddForce still shows the old value.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) { if (!isKinematic) velocity += Change(force, mode); }
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { if (!isKinematic) angularVelocity += Change(torque, mode); }
        public void AddTorque(float x, float y, float z, ForceMode mode = ForceMode.Force) { AddTorque(new Vector3(x, y, z), mode); }
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            AddForce(force, mode);
            AddTorque(Vector3.Cross(position - (transform.position + transform.rotation * centerOfMass), force), mode);
        }
    }

    public class Rigidbody2D : Component
    {
        public bool isKinematic;
    }

    public class HingeJoint : Component
    {
        public Vector3 anchor, connectedAnchor;
    }

    public struct ContactPoint
    {
        public Vector3 point { get; private set; }
        public Vector3 normal { get; private set; }
        public ContactPoint(Vector3 point, Vector3 normal) : this() { this.point = point; this.normal = normal; }
    }

    /// <summary>Built by the host, as the physics engine would: new Collision(otherCollider, contacts...).</summary>
    public class Collision
    {
        public Collider collider { get; private set; }
        public ContactPoint[] contacts { get; private set; }
        /// <summary>
        /// Here gameObject and transform always come from the collider, whereas Unity gives those
        /// of the other rigidbody when it has one.
        /// </summary>
        public GameObject gameObject { get { return collider.gameObject; } }
        public Transform transform { get { return collider.transform; } }
        public Collision(Collider collider, params ContactPoint[] contacts) { this.collider = collider; this.contacts = contacts; }
    }
}
