// Stand-in for UnityEngine's physics (engine not available here): Rigidbody, Collider, BoxCollider,
// Collision, ContactPoint, ForceMode and Physics.Simulate, which the frame loop calls after each
// FixedUpdate pass. Plain rules: forces, gravity (for bodies that use it) and velocities integrate explicitly;
// colliders are axis-aligned world boxes (rotation ignored); a dynamic body is pushed out of what it
// touches along the axis of least penetration and loses its velocity into the surface (no bounce, no
// friction); contacts and triggers send Enter/Exit messages to both sides.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    public class Rigidbody : Component
    {
        public float mass = 1f;
        public bool isKinematic;
        public bool useGravity = true;

        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public float maxAngularVelocity { get; set; } = 7f;
        public Quaternion inertiaTensorRotation { get; set; } = Quaternion.identity;

        Vector3 accel, deltaV, angAccel, deltaW;
        Vector3? movePos;
        Quaternion? moveRot;

        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }

        public void MovePosition(Vector3 p) => movePos = p;
        public void MoveRotation(Quaternion q) => moveRot = q;
        public void ResetInertiaTensor() => inertiaTensorRotation = Quaternion.identity;

        public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force) =>
            AddForce(new Vector3(x, y, z), mode);

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) =>
            Accumulate(ref accel, ref deltaV, force, Vector3.one / mass, mode);

        // Inertia of a solid box filling the bounds of the body's colliders, about world axes.
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            Vector3 min = Vector3.zero, max = Vector3.zero;
            bool any = false;
            foreach (var c in GetComponentsInChildren<Collider>())
            {
                if (c.attachedRigidbody != this) continue;
                c.GetBox(out var a, out var b);
                min = any ? new Vector3(Math.Min(min.x, a.x), Math.Min(min.y, a.y), Math.Min(min.z, a.z)) : a;
                max = any ? new Vector3(Math.Max(max.x, b.x), Math.Max(max.y, b.y), Math.Max(max.z, b.z)) : b;
                any = true;
            }
            var s = any ? max - min : Vector3.one;
            var k = mass / 12f;
            var inv = new Vector3(1f / Mathf.Max(k * (s.y * s.y + s.z * s.z), 1e-6f),
                1f / Mathf.Max(k * (s.x * s.x + s.z * s.z), 1e-6f), 1f / Mathf.Max(k * (s.x * s.x + s.y * s.y), 1e-6f));
            Accumulate(ref angAccel, ref deltaW, torque, inv, mode);
        }

        static void Accumulate(ref Vector3 perSecond, ref Vector3 now, Vector3 v, Vector3 inverseMass, ForceMode mode)
        {
            if (mode == ForceMode.Force || mode == ForceMode.Impulse) v = Vector3.Scale(v, inverseMass);
            if (mode == ForceMode.Force || mode == ForceMode.Acceleration) perSecond += v;
            else now += v;
        }

        internal void Step(float dt)
        {
            if (movePos.HasValue) transform.position = movePos.Value;
            if (moveRot.HasValue) transform.rotation = moveRot.Value;
            if (!isKinematic)
            {
                velocity += (useGravity ? accel + Physics.gravity : accel) * dt + deltaV;
                // Unity's Rigidbody has a default angular drag that slows the spin each step. This
                // stub applies no drag, so angular velocity stays until torque or the cap changes
                // it.
                var w = angularVelocity + angAccel * dt + deltaW;
                var max = Mathf.Abs(maxAngularVelocity);
                angularVelocity = w = w.sqrMagnitude > max * max ? w.normalized * max : w;
                transform.position += velocity * dt;
                if (w.sqrMagnitude > 0)
                    transform.rotation = Quaternion.AngleAxis(w.magnitude * dt * Mathf.Rad2Deg, w) * transform.rotation;
            }
            movePos = null;
            moveRot = null;
            accel = deltaV = angAccel = deltaW = Vector3.zero;
        }
    }

    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;
        public bool isTrigger;
        int id;
        static int lastId;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

        internal int Id => id != 0 ? id : (id = ++lastId);
        internal virtual Vector3 LocalCenter => Vector3.zero;
        internal virtual Vector3 LocalSize => Vector3.one;

        internal void GetBox(out Vector3 min, out Vector3 max)
        {
            var s = transform.lossyScale;
            var c = transform.position + Vector3.Scale(LocalCenter, s);
            var half = Vector3.Scale(LocalSize, new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z))) * 0.5f;
            min = c - half;
            max = c + half;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override Vector3 LocalCenter => center;
        internal override Vector3 LocalSize => size;
    }

    public struct ContactPoint
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
    }

    public class Collision
    {
        internal Collision(Collider other, Rigidbody body, ContactPoint[] contacts)
        {
            collider = other;
            rigidbody = body;
            this.contacts = contacts;
        }

        public Collider collider { get; }
        public Rigidbody rigidbody { get; }
        public ContactPoint[] contacts { get; }
        public GameObject gameObject => rigidbody != null ? rigidbody.gameObject : collider.gameObject;
        public Transform transform => gameObject.transform;
    }

    public static class Physics
    {
        const float ContactOffset = 0.01f;

        public static Vector3 gravity = new Vector3(0, -9.81f, 0);

        // A pair of colliders in touch, lower collider id first; Contact is null for a trigger pair, else the
        // contact as A sees it (normal toward A).
        class Pair
        {
            public Collider A, B;
            public Rigidbody BodyA, BodyB;
            public ContactPoint? Contact;
        }

        static Dictionary<(int, int), Pair> pairs = new();

        static Physics()
        {
            Host.OnReset += () => pairs.Clear();
        }

        public static void Simulate(float step)
        {
            foreach (var body in Object.FindObjectsOfType<Rigidbody>())
            {
                if (body.gameObject.activeInHierarchy) body.Step(step);
            }

            // Here any collider on a layer named IgnoreCollision is left out of all contacts and
            // triggers. In Unity, which layers touch is set by the layer collision matrix, not by
            // a layer's name.
            int ignore = LayerMask.NameToLayer("IgnoreCollision");
            var cols = new List<(Collider col, Rigidbody body)>();
            foreach (var c in Object.FindObjectsOfType<Collider>())
            {
                if (c.enabled && c.gameObject.activeInHierarchy && c.gameObject.layer != ignore)
                    cols.Add((c, c.attachedRigidbody));
            }
            cols.Sort((p, q) => p.col.Id.CompareTo(q.col.Id));

            var now = new Dictionary<(int, int), Pair>();
            for (int i = 0; i < cols.Count; i++)
            {
                for (int j = i + 1; j < cols.Count; j++)
                {
                    var (a, ra) = cols[i];
                    var (b, rb) = cols[j];
                    // This stub creates collision contacts and OnCollision messages for a
                    // kinematic body touching a static or another kinematic collider. In Unity,
                    // such pairs send no collision messages unless other contact settings are
                    // changed, though triggers still fire.
                    if ((ra == null && rb == null) || ra == rb) continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    var contact = Touch(a, ra, b, rb, trigger);
                    if (contact.HasValue)
                        now[(a.Id, b.Id)] = new Pair { A = a, B = b, BodyA = ra, BodyB = rb, Contact = trigger ? null : contact };
                }
            }

            var old = pairs;
            pairs = now;
            foreach (var p in old)
            {
                if (!now.ContainsKey(p.Key)) Send(p.Value, "Exit");
            }
            foreach (var p in now)
            {
                if (!old.ContainsKey(p.Key)) Send(p.Value, "Enter");
            }
        }

        // The contact seen from a when the boxes overlap (collisions: within the contact offset) on every axis;
        // for a collision, dynamic bodies are pushed apart and lose their velocity into each other.
        static ContactPoint? Touch(Collider a, Rigidbody ra, Collider b, Rigidbody rb, bool trigger)
        {
            a.GetBox(out var aMin, out var aMax);
            b.GetBox(out var bMin, out var bMax);
            int axis = 0;
            float depth = float.MaxValue, lo = 0, hi = 0;
            var point = Vector3.zero;
            for (int k = 0; k < 3; k++)
            {
                float l = Math.Max(Get(aMin, k), Get(bMin, k)), h = Math.Min(Get(aMax, k), Get(bMax, k));
                if (h - l <= (trigger ? 0 : -ContactOffset)) return null;
                Set(ref point, k, (l + h) * 0.5f);
                if (h - l < depth) { depth = h - l; axis = k; lo = l; hi = h; }
            }
            bool aAbove = Get(aMin, axis) + Get(aMax, axis) > Get(bMin, axis) + Get(bMax, axis);
            var n = Vector3.zero;
            Set(ref n, axis, aAbove ? 1 : -1);
            if (!trigger)
            {
                bool da = ra != null && !ra.isKinematic, db = rb != null && !rb.isKinematic;
                float shareA = da == db ? 0.5f : da ? 1 : 0;
                if (da) PushOut(ra, n, depth * shareA);
                if (db) PushOut(rb, Vector3.zero - n, depth * (1 - shareA));
                // The point lies where the faces meet after the push.
                Set(ref point, axis, aAbove ? lo + (hi - lo) * shareA : hi - (hi - lo) * shareA);
            }
            return new ContactPoint { point = point, normal = n };
        }

        static void PushOut(Rigidbody body, Vector3 n, float depth)
        {
            if (depth > 0) body.transform.position += n * depth;
            float into = Vector3.Dot(body.velocity, n);
            if (into < 0) body.velocity -= n * into;
        }

        static float Get(Vector3 v, int k) => k == 0 ? v.x : k == 1 ? v.y : v.z;

        static void Set(ref Vector3 v, int k, float f)
        {
            if (k == 0) v.x = f;
            else if (k == 1) v.y = f;
            else v.z = f;
        }

        static void Send(Pair p, string phase)
        {
            if (p.Contact == null)
            {
                Deliver(p.A, p.BodyA, "OnTrigger" + phase, p.B);
                Deliver(p.B, p.BodyB, "OnTrigger" + phase, p.A);
                return;
            }
            var c = p.Contact.Value;
            bool enter = phase == "Enter";
            var flipped = new ContactPoint { point = c.point, normal = Vector3.zero - c.normal };
            Deliver(p.A, p.BodyA, "OnCollision" + phase, new Collision(p.B, p.BodyB, enter ? new[] { c } : new ContactPoint[0]));
            Deliver(p.B, p.BodyB, "OnCollision" + phase, new Collision(p.A, p.BodyA, enter ? new[] { flipped } : new ContactPoint[0]));
        }

        // A message goes to the collider's object and, if different, to the object of its Rigidbody.
        static void Deliver(Collider to, Rigidbody body, string message, object arg)
        {
            if (to == null) return;
            to.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            if (body != null && body.gameObject != to.gameObject)
                body.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
        }
    }
}
