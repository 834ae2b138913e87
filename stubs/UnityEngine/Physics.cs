// Stand-in for plain physics: Rigidbody (gravity, forces, velocities), box colliders as oriented boxes, contact/trigger messages, joints hold bodies.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

        static HashSet<long> touching = new HashSet<long>();

        internal static void Step(float dt)
        {
            var bodies = World.components.OfType<Rigidbody>().Where(b => !b.destroyed && b.gameObject.activeInHierarchy).ToList();
            float maxMove = 0f;
            foreach (var b in bodies)
                if (b.Moves) maxMove = Math.Max(maxMove, (b.velocity.magnitude + b.PendingSpeed) * dt);
            int n = Math.Max(1, Math.Min(10, (int)Math.Ceiling(maxMove / 0.2f)));
            float h = dt / n;
            for (int i = 0; i < n; i++)
            {
                foreach (var b in bodies) if (!b.destroyed) b.Integrate(h, i == 0);
                Contacts();
            }
            foreach (var b in bodies) b.EndStep();
        }

        static long Key(Collider a, Collider b) { return a.id < b.id ? ((long)a.id << 32) | (uint)b.id : ((long)b.id << 32) | (uint)a.id; }

        /// <summary>
        /// Overlaps only produce messages: solid bodies are never pushed apart, so unlike in Unity
        /// they pass through each other, and OnCollisionStay and OnTriggerStay are never sent.
        /// </summary>
        static void Contacts()
        {
            var cols = World.components.OfType<Collider>().Where(c => !c.destroyed && c.enabled && c.gameObject.activeInHierarchy).ToList();
            var now = new HashSet<long>();
            var enter = new List<KeyValuePair<Collider, Collider>>();
            var byId = new Dictionary<int, Collider>();
            foreach (var c in cols) byId[c.id] = c;
            for (int i = 0; i < cols.Count; i++)
            {
                var a = cols[i];
                var ra = a.attachedRigidbody;
                for (int j = i + 1; j < cols.Count; j++)
                {
                    var b = cols[j];
                    var rb = b.attachedRigidbody;
                    if (ra == null && rb == null) continue;
                    if (ra != null && ra == rb) continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (!trigger && !(ra != null && !ra.isKinematic) && !(rb != null && !rb.isKinematic)) continue;
                    if (!Overlap(a.Box(), b.Box())) continue;
                    long k = Key(a, b);
                    now.Add(k);
                    if (!touching.Contains(k)) enter.Add(new KeyValuePair<Collider, Collider>(a, b));
                }
            }
            var exits = touching.Where(k => !now.Contains(k)).ToList();
            touching = now;
            foreach (var p in enter)
            {
                var a = p.Key; var b = p.Value;
                if (a.isTrigger || b.isTrigger)
                {
                    SendBoth(a, "OnTriggerEnter", b);
                    SendBoth(b, "OnTriggerEnter", a);
                }
                else
                {
                    var point = ContactPointBetween(a.Box(), b.Box());
                    SendBoth(a, "OnCollisionEnter", MakeCollision(a, b, point));
                    SendBoth(b, "OnCollisionEnter", MakeCollision(b, a, point));
                }
            }
            foreach (var k in exits)
            {
                byId.TryGetValue((int)(k >> 32), out var a);
                byId.TryGetValue((int)(k & 0xffffffff), out var b);
                // Only trigger pairs get an exit message here; Unity also sends OnCollisionExit
                // when two solid colliders separate.
                if (a == null || b == null || !(a.isTrigger || b.isTrigger)) continue;
                SendBoth(a, "OnTriggerExit", b);
                SendBoth(b, "OnTriggerExit", a);
            }
        }

        static Collision MakeCollision(Collider self, Collider other, Vector3 point)
        {
            var rs = self.attachedRigidbody; var ro = other.attachedRigidbody;
            return new Collision
            {
                collider = other,
                relativeVelocity = (ro != null ? ro.velocity : Vector3.zero) - (rs != null ? rs.velocity : Vector3.zero),
                contacts = new[] { new ContactPoint { point = point, thisCollider = self, otherCollider = other, normal = (self.Box().c - point).normalized } },
            };
        }

        /// <summary>To the collider's object, and to its rigidbody's object when that is another one.</summary>
        static void SendBoth(Collider self, string msg, object arg)
        {
            if (self.destroyed || self.gameObject == null) return;
            SendTo(self.gameObject, msg, arg);
            var rb = self.attachedRigidbody;
            if (rb != null && rb.gameObject != self.gameObject) SendTo(rb.gameObject, msg, arg);
        }

        static void SendTo(GameObject go, string msg, object arg)
        {
            foreach (var c in go.comps.ToArray())
                if (c is MonoBehaviour && c.awoken && !c.destroyed && go.activeInHierarchy) Lifecycle.Send(c, msg, arg);
        }

        internal struct Obb { public Vector3 c; public Vector3[] u; public Vector3 e; }

        static bool Overlap(Obb a, Obb b)
        {
            var axes = new List<Vector3>(15);
            axes.AddRange(a.u); axes.AddRange(b.u);
            foreach (var x in a.u) foreach (var y in b.u)
                {
                    var cr = Vector3.Cross(x, y);
                    if (cr.sqrMagnitude > 1e-8f) axes.Add(cr.normalized);
                }
            var d = b.c - a.c;
            foreach (var ax in axes)
            {
                float ra = Proj(a, ax), rb = Proj(b, ax);
                if (Math.Abs(Vector3.Dot(d, ax)) > ra + rb) return false;
            }
            return true;
        }

        static float Proj(Obb o, Vector3 ax)
        {
            return o.e.x * Math.Abs(Vector3.Dot(o.u[0], ax)) + o.e.y * Math.Abs(Vector3.Dot(o.u[1], ax)) + o.e.z * Math.Abs(Vector3.Dot(o.u[2], ax));
        }

        static Vector3 Closest(Obb o, Vector3 p)
        {
            var d = p - o.c;
            var r = o.c;
            for (int i = 0; i < 3; i++)
            {
                float dist = Mathf.Clamp(Vector3.Dot(d, o.u[i]), -o.e[i], o.e[i]);
                r += o.u[i] * dist;
            }
            return r;
        }

        static Vector3 ContactPointBetween(Obb a, Obb b)
        {
            return (Closest(a, b.c) + Closest(b, a.c)) * 0.5f;
        }

        internal static void Clear() { touching = new HashSet<long>(); }
    }

    public class Rigidbody : Component
    {
        public float mass = 1f;
        public bool useGravity = true;
        public bool isKinematic;
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public float maxAngularVelocity = 7f;
        public float drag;

        [NonSerialized] Vector3 force, torque, impulse, angImpulse;

        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

        /// <summary>
        /// A Joint on the body's own object holds the body fixed: Integrate zeroes its speeds and
        /// never moves it, whereas Unity simulates a jointed body under the joint's constraint.
        /// </summary>
        internal bool Moves { get { return !isKinematic && gameObject.GetComponent<Joint>() == null; } }
        internal float PendingSpeed { get { return (impulse.magnitude + force.magnitude * Engine.FixedStep) / Math.Max(mass, 1e-4f); } }

        public void AddForce(Vector3 f, ForceMode mode = ForceMode.Force)
        {
            switch (mode)
            {
                case ForceMode.Force: force += f; break;
                case ForceMode.Acceleration: force += f * mass; break;
                case ForceMode.Impulse: impulse += f; break;
                case ForceMode.VelocityChange: impulse += f * mass; break;
            }
        }

        public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force) { AddForce(new Vector3(x, y, z), mode); }

        public void AddTorque(Vector3 t, ForceMode mode = ForceMode.Force)
        {
            // Acceleration torque is divided by the box inertia as Force is, and VelocityChange
            // torque as Impulse is; Unity ignores inertia for both of these modes.
            if (mode == ForceMode.Force || mode == ForceMode.Acceleration) torque += t; else angImpulse += t;
        }

        public void AddTorque(float x, float y, float z, ForceMode mode = ForceMode.Force) { AddTorque(new Vector3(x, y, z), mode); }

        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
        {
            var d = position - explosionPosition;
            float dist = d.magnitude;
            if (explosionRadius > 0f && dist > explosionRadius) return;
            float scale = explosionRadius > 0f ? 1f - dist / explosionRadius : 1f;
            var dir = dist > 1e-4f ? d / dist : Vector3.up;
            // Unity applies upwardsModifier by moving the explosion centre down by that amount,
            // and pushes at the body's nearest point, which can add spin; here the modifier bends
            // the push direction, and no torque is added.
            if (upwardsModifier != 0f) dir = (dir + Vector3.up * upwardsModifier).normalized;
            AddForce(dir * explosionForce * scale, mode);
        }

        public void Sleep() { velocity = Vector3.zero; angularVelocity = Vector3.zero; }

        /// <summary>From the box colliders (m*(a^2+b^2)/12 per axis), else 1.</summary>
        Vector3 Inertia()
        {
            var box = gameObject.GetComponent<BoxCollider>() ?? gameObject.GetComponentInChildren<BoxCollider>();
            if (box == null) return Vector3.one;
            var s = Vector3.Scale(box.size, box.transform.lossyScale);
            float x = s.x * s.x, y = s.y * s.y, z = s.z * s.z;
            return new Vector3(Math.Max(mass * (y + z) / 12f, 1e-3f), Math.Max(mass * (x + z) / 12f, 1e-3f), Math.Max(mass * (x + y) / 12f, 1e-3f));
        }

        internal void Integrate(float h, bool first)
        {
            if (!Moves)
            {
                // A kinematic or held body keeps no speed (as PhysX does), so a body let go again starts at rest.
                force = torque = impulse = angImpulse = Vector3.zero;
                velocity = Vector3.zero; angularVelocity = Vector3.zero;
                return;
            }
            float m = Math.Max(mass, 1e-4f);
            var I = Inertia();
            if (first)
            {
                velocity += impulse / m;
                angularVelocity += new Vector3(angImpulse.x / I.x, angImpulse.y / I.y, angImpulse.z / I.z);
                impulse = angImpulse = Vector3.zero;
            }
            velocity += force / m * h;
            angularVelocity += new Vector3(torque.x / I.x, torque.y / I.y, torque.z / I.z) * h;
            if (useGravity) velocity += Physics.gravity * h;
            if (drag > 0f) velocity *= Mathf.Clamp01(1f - drag * h);
            if (angularVelocity.magnitude > maxAngularVelocity) angularVelocity = angularVelocity.normalized * maxAngularVelocity;
            transform.position += velocity * h;
            float w = angularVelocity.magnitude;
            if (w > 1e-6f) transform.rotation = Quaternion.AngleAxis(w * h * Mathf.Rad2Deg, angularVelocity / w) * transform.rotation;
        }

        internal void EndStep() { force = torque = Vector3.zero; }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        public Collider() { }

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (var t = transform; t != null; t = t.par)
                {
                    var rb = t.gameObject.GetComponent<Rigidbody>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        public Bounds bounds
        {
            get
            {
                var o = Box();
                var ext = new Vector3(Proj(o, Vector3.right), Proj(o, Vector3.up), Proj(o, Vector3.forward));
                return new Bounds(o.c, ext * 2f);
            }
        }

        static float Proj(Physics.Obb o, Vector3 ax)
        {
            return o.e.x * Math.Abs(Vector3.Dot(o.u[0], ax)) + o.e.y * Math.Abs(Vector3.Dot(o.u[1], ax)) + o.e.z * Math.Abs(Vector3.Dot(o.u[2], ax));
        }

        /// <summary>World-space box; a plain Collider is a unit box.</summary>
        internal virtual Physics.Obb Box() { return MakeBox(Vector3.zero, Vector3.one); }

        internal Physics.Obb MakeBox(Vector3 center, Vector3 size)
        {
            var t = transform;
            var r = t.rotation;
            var s = t.lossyScale;
            return new Physics.Obb
            {
                c = t.TransformPoint(center),
                u = new[] { r * Vector3.right, r * Vector3.up, r * Vector3.forward },
                e = new Vector3(Math.Abs(size.x * s.x) / 2f, Math.Abs(size.y * s.y) / 2f, Math.Abs(size.z * s.z) / 2f),
            };
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override Physics.Obb Box() { return MakeBox(center, size); }
    }

    public class Collision
    {
        public Collider collider;
        public ContactPoint[] contacts;
        public Vector3 relativeVelocity;
        /// <summary>
        /// In Unity, gameObject and transform give the other collider's attached rigidbody's object
        /// when there is one; here they always give the collider's own object.
        /// </summary>
        public GameObject gameObject { get { return collider == null ? null : collider.gameObject; } }
        public Transform transform { get { return collider == null ? null : collider.transform; } }
    }

    public struct ContactPoint
    {
        public Vector3 point;
        public Vector3 normal;
        public Collider thisCollider;
        public Collider otherCollider;
    }

    public class Joint : Component
    {
        public Rigidbody connectedBody;
        public Vector3 connectedAnchor;
        public Vector3 anchor;
        public Vector3 axis = Vector3.right;
    }

    public class HingeJoint : Joint { }
}
