// Stand-in for the Unity engine (UnityEngine): rigid bodies, colliders, casts and a plain collision
// step. Not the engine's physics: everything is computed in the table plane (x, z), spheres as
// circles and boxes as rectangles, with no gravity and no toppling.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Impulse }

    public class Collision
    {
        public GameObject gameObject;
    }

    public abstract class Collider : Behaviour
    {
        internal static readonly List<Collider> all = new List<Collider>();

        protected Collider() { all.Add(this); }

        internal bool Live
        {
            get { return enabled && !gameObject.destroyed && gameObject.activeInHierarchy; }
        }

        internal float cx { get { return transform.position.x; } }
        internal float cz { get { return transform.position.z; } }

        /// <summary>
        /// Distance from the point (x, z) to the shape, negative inside, and the outward normal.
        /// </summary>
        internal abstract float Distance(float x, float z, out float nx, out float nz);

        /// <summary>
        /// Where a circle of radius r moving from (ox, oz) along the unit (dx, dz) first touches
        /// the shape; false when it misses or already overlaps at its start.
        /// </summary>
        internal abstract bool Cast(float ox, float oz, float dx, float dz, float r, out float t, out float nx, out float nz);

        /// <summary>
        /// Ray against a circle; the entering root only.
        /// </summary>
        internal static bool CastCircle(float ox, float oz, float dx, float dz, float px, float pz, float radius, out float t)
        {
            float fx = ox - px, fz = oz - pz;
            float b = fx * dx + fz * dz;
            float c = fx * fx + fz * fz - radius * radius;
            float disc = b * b - c;
            t = -b - (float)Math.Sqrt(Math.Max(disc, 0f));
            return c > 0f && disc >= 0f && t >= 0f;
        }
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;

        internal override float Distance(float x, float z, out float nx, out float nz)
        {
            float dx = x - cx, dz = z - cz;
            float d = (float)Math.Sqrt(dx * dx + dz * dz);
            nx = d > 1e-6f ? dx / d : 1f;
            nz = d > 1e-6f ? dz / d : 0f;
            return d - radius;
        }

        internal override bool Cast(float ox, float oz, float dx, float dz, float r, out float t, out float nx, out float nz)
        {
            bool hit = CastCircle(ox, oz, dx, dz, cx, cz, radius + r, out t);
            nx = (ox + dx * t - cx) / (radius + r);
            nz = (oz + dz * t - cz) / (radius + r);
            return hit;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = new Vector3(1, 1, 1);

        internal override float Distance(float x, float z, out float nx, out float nz)
        {
            float hx = size.x / 2, hz = size.z / 2;
            float qx = x - cx, qz = z - cz;
            float ex = Math.Abs(qx) - hx, ez = Math.Abs(qz) - hz;
            if (ex <= 0f && ez <= 0f)
            {
                // Inside: out through the nearest side.
                nx = ex > ez ? Mathf.Sign(qx) : 0f;
                nz = ex > ez ? 0f : Mathf.Sign(qz);
                return Math.Max(ex, ez);
            }
            float ax = Math.Max(ex, 0f) * Mathf.Sign(qx), az = Math.Max(ez, 0f) * Mathf.Sign(qz);
            float d = (float)Math.Sqrt(ax * ax + az * az);
            nx = ax / d;
            nz = az / d;
            return d;
        }

        /// <summary>
        /// The box grown by r has four straight sides and four rounded corners; the first of them
        /// that the ray enters is the hit.
        /// </summary>
        internal override bool Cast(float ox, float oz, float dx, float dz, float r, out float t, out float nx, out float nz)
        {
            float hx = size.x / 2, hz = size.z / 2;
            float ux, uz;
            t = float.MaxValue;
            nx = nz = 0f;
            if (Distance(ox, oz, out ux, out uz) <= r + 1e-4f)
                return false;
            for (int s = -1; s <= 1; s += 2)
            {
                // Sides facing x, then sides facing z.
                float tx = (cx + s * (hx + r) - ox) / dx;
                float hz2 = oz + dz * tx - cz;
                if (dx * s < 0f && tx >= 0f && tx < t && Math.Abs(hz2) <= hz)
                {
                    t = tx; nx = s; nz = 0f;
                }
                float tz = (cz + s * (hz + r) - oz) / dz;
                float hx2 = ox + dx * tz - cx;
                if (dz * s < 0f && tz >= 0f && tz < t && Math.Abs(hx2) <= hx)
                {
                    t = tz; nx = 0f; nz = s;
                }
                for (int k = -1; k <= 1 && r > 0f; k += 2)
                {
                    float tc;
                    float px = cx + s * hx, pz = cz + k * hz;
                    if (CastCircle(ox, oz, dx, dz, px, pz, r, out tc) && tc < t)
                    {
                        t = tc;
                        nx = (ox + dx * tc - px) / r;
                        nz = (oz + dz * tc - pz) / r;
                    }
                }
            }
            return t < float.MaxValue;
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        /// <summary>
        /// Never applied to the rotation or capped by maxAngularVelocity in this stub, so bodies do
        /// not spin; in Unity it turns the body each step.
        /// </summary>
        public Vector3 angularVelocity;
        public float mass = 1f;
        public float drag;
        public float maxAngularVelocity = 7f;
        public float sleepThreshold = 0.005f;
        internal int slowSteps;

        public Vector3 position
        {
            get { return transform.position; }
            set { transform.position = value; }
        }

        public Quaternion rotation
        {
            get { return transform.rotation; }
            set { transform.rotation = value; }
        }

        public void AddForce(Vector3 force, ForceMode mode)
        {
            velocity += force / mass;
        }
    }

    public static class Physics
    {
        /// <summary>
        /// Fixed restitution here, one for body against body and one against static colliders;
        /// Unity takes bounciness from the colliders' physic materials.
        /// </summary>
        const float BounceBodies = 0.95f;
        const float BounceStatic = 0.8f;
        static readonly HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            return Cast(ray.origin, 0f, ray.direction, out hitInfo, maxDistance);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            return Cast(origin, 0f, direction, out hitInfo, maxDistance);
        }

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            return Cast(origin, radius, direction, out hitInfo, maxDistance);
        }

        /// <summary>
        /// The nearest live collider that a circle of radius r meets along the direction, within
        /// maxDistance; colliders it overlaps at its start are not reported.
        /// </summary>
        static bool Cast(Vector3 origin, float r, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            float len = (float)Math.Sqrt(direction.x * direction.x + direction.z * direction.z);
            // A direction with no x or z part finds nothing here, where Unity would cast straight
            // up or down; the origin's height is ignored too.
            if (len < 1e-6f)
                return false;
            float dx = direction.x / len, dz = direction.z / len;
            float best = maxDistance, bx = 0f, bz = 0f;
            Collider found = null;
            for (int i = 0; i < Collider.all.Count; i++)
            {
                Collider c = Collider.all[i];
                float t, nx, nz;
                if (c.Live && c.Cast(origin.x, origin.z, dx, dz, r, out t, out nx, out nz) && t <= best)
                {
                    best = t; bx = nx; bz = nz; found = c;
                }
            }
            if (found == null)
                return false;
            hitInfo.collider = found;
            hitInfo.distance = best;
            hitInfo.normal = new Vector3(bx, 0f, bz);
            hitInfo.point = new Vector3(origin.x + dx * best - bx * r, origin.y, origin.z + dz * best - bz * r);
            return true;
        }

        internal static void Clear()
        {
            Collider.all.Clear();
            contacts.Clear();
        }

        /// <summary>
        /// Moves the bodies in sub-steps short enough that nothing passes through a pin, resolves
        /// the contacts, sends OnCollisionEnter and OnCollisionExit, then applies drag and sleep.
        /// </summary>
        internal static void Step(float dt)
        {
            Collider.all.RemoveAll(c => c.gameObject.destroyed);
            List<Collider> live = Collider.all.Where(c => c.Live).ToList();
            List<Rigidbody> bodies = live.Select(c => c.GetComponent<Rigidbody>())
                .Where(b => b != null).Distinct().ToList();
            float fastest = bodies.Count == 0 ? 0f : bodies.Max(b => b.velocity.magnitude);
            int steps = Math.Max(1, (int)Math.Ceiling(fastest * dt / 0.04f));
            float h = dt / steps;
            for (int s = 0; s < steps; s++)
            {
                foreach (Rigidbody b in bodies)
                    b.position += b.velocity * h;
                for (int i = 0; i < live.Count; i++)
                    for (int j = i + 1; j < live.Count; j++)
                        Contact(live[i], live[j]);
            }
            foreach (var pair in contacts.Where(p => !p.Item1.Live || !p.Item2.Live).ToList())
                contacts.Remove(pair);
            foreach (Rigidbody b in bodies)
            {
                b.velocity *= Math.Max(0f, 1f - b.drag * dt);
                b.slowSteps = 0.5f * b.velocity.sqrMagnitude < b.sleepThreshold ? b.slowSteps + 1 : 0;
                if (b.slowSteps >= 20)
                {
                    b.velocity = Vector3.zero;
                    b.angularVelocity = Vector3.zero;
                }
            }
        }

        static void Contact(Collider a, Collider b)
        {
            Rigidbody ra = a.GetComponent<Rigidbody>(), rb = b.GetComponent<Rigidbody>();
            bool movesA = ra != null, movesB = rb != null;
            if (!movesA && !movesB)
                return;
            if (!movesA)
            {
                Contact(b, a);
                return;
            }
            // a is a moving sphere; the normal points from b to a.
            var sphere = a as SphereCollider;
            float nx, nz;
            float depth = sphere.radius - b.Distance(a.cx, a.cz, out nx, out nz);
            var key = (a, b);
            if (depth < -1e-3f)
            {
                if (contacts.Remove(key))
                    Notify(a, b, "OnCollisionExit");
                return;
            }
            Vector3 n = new Vector3(nx, 0f, nz);
            float ia = 1f / ra.mass, ib = movesB ? 1f / rb.mass : 0f;
            if (depth > 0f)
            {
                ra.position += n * (depth * ia / (ia + ib));
                if (movesB)
                    rb.position -= n * (depth * ib / (ia + ib));
            }
            Vector3 vb = movesB ? rb.velocity : Vector3.zero;
            float closing = Vector3.Dot(ra.velocity - vb, n);
            if (closing < 0f)
            {
                float j = -(1f + (movesB ? BounceBodies : BounceStatic)) * closing / (ia + ib);
                ra.velocity += n * (j * ia);
                if (movesB)
                    rb.velocity -= n * (j * ib);
            }
            if (contacts.Add(key))
                Notify(a, b, "OnCollisionEnter");
        }

        static void Notify(Collider a, Collider b, string message)
        {
            foreach (MonoBehaviour m in a.gameObject.components.OfType<MonoBehaviour>().ToList())
                PlayerLoop.Send(m, message, new Collision { gameObject = b.gameObject });
            foreach (MonoBehaviour m in b.gameObject.components.OfType<MonoBehaviour>().ToList())
                PlayerLoop.Send(m, message, new Collision { gameObject = a.gameObject });
        }
    }
}
