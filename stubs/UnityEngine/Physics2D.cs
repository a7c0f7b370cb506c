// Stand-in for Unity's Physics 2D: bodies, colliders, materials and effectors keep their values and
// nothing is simulated. Physics2D's casts and overlaps test the axis-aligned world bounds of the
// enabled Box and Circle colliders of active objects. Contacts are reported by the host through
// StandIn.Physics.Contact, which sends OnCollisionEnter2D / OnTriggerEnter2D as the engine would.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum CollisionDetectionMode2D { Discrete = 0, Continuous = 1 }
    public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }
    [Flags]
    public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezePosition = 3, FreezeRotation = 4, FreezeAll = 7 }
    public enum ForceMode2D { Force = 0, Impulse = 1 }

    /// <summary>Friction and bounciness shared by the colliders that hold it.</summary>
    public class PhysicsMaterial2D : Object
    {
        public float friction = 0.4f;
        public float bounciness;
        public PhysicsMaterial2D() { }
        public PhysicsMaterial2D(string name) { this.name = name; }
    }

    /// <summary>A body that keeps its values; velocity is stored, never integrated.</summary>
    public sealed class Rigidbody2D : Component
    {
        [field: SerializeField] public RigidbodyType2D bodyType { get; set; }
        [field: SerializeField] public RigidbodyConstraints2D constraints { get; set; }
        [field: SerializeField] public float mass { get; set; } = 1;
        [field: SerializeField] public float drag { get; set; }
        [field: SerializeField] public float angularDrag { get; set; } = 0.05f;
        [field: SerializeField] public CollisionDetectionMode2D collisionDetectionMode { get; set; }
        public Vector2 velocity { get; set; }
        /// <summary>Local to the body, as in Unity; the origin until set.</summary>
        public Vector2 centerOfMass { get; set; }
        public Vector2 worldCenterOfMass { get { return transform.TransformPoint(centerOfMass); } }

        public bool isKinematic
        {
            get { return bodyType == RigidbodyType2D.Kinematic; }
            set { bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
        }
        public bool freezeRotation
        {
            get { return (constraints & RigidbodyConstraints2D.FreezeRotation) != 0; }
            set { constraints = value ? constraints | RigidbodyConstraints2D.FreezeRotation : constraints & ~RigidbodyConstraints2D.FreezeRotation; }
        }

        /// <summary>The body's world position (the transform's).</summary>
        public Vector2 position
        {
            get { return transform.position; }
            set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
        }
        /// <summary>No simulation step to wait for: the body is placed at once.</summary>
        public void MovePosition(Vector2 p) { position = p; }
    }

    /// <summary>Base of the colliders: a Behaviour whose world bounds the queries test.</summary>
    public abstract class Collider2D : Behaviour
    {
        [field: SerializeField] public bool isTrigger { get; set; }
        [field: SerializeField] public bool usedByEffector { get; set; }
        [field: SerializeField] public Vector2 offset { get; set; }
        [field: SerializeField] public PhysicsMaterial2D sharedMaterial { get; set; }

        /// <summary>The body on this object or the nearest parent, as Unity attaches it.</summary>
        public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }

        /// <summary>Axis-aligned world bounds (z: the transform's, no depth).</summary>
        public Bounds bounds { get { return WorldBounds(); } }

        internal virtual Bounds WorldBounds() { return BoundsOf(LocalPoints()); }
        /// <summary>Points in local space whose world images the bounds enclose.</summary>
        internal virtual IEnumerable<Vector2> LocalPoints() { return new[] { offset }; }

        internal Bounds BoundsOf(IEnumerable<Vector2> local)
        {
            Vector3 p = transform.position;
            var world = local.Select(v => transform.TransformPoint(v)).ToList();
            if (world.Count == 0) return new Bounds(p, Vector3.zero);
            var b = new Bounds(new Vector3(world[0].x, world[0].y, p.z), Vector3.zero);
            foreach (Vector3 w in world) b.Encapsulate(new Vector3(w.x, w.y, p.z));
            return b;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        [field: SerializeField] public Vector2 size { get; set; } = Vector2.one;

        /// <summary>The four corners, so a rotated box gets the bounds around it.</summary>
        internal override IEnumerable<Vector2> LocalPoints()
        {
            Vector2 h = size * 0.5f;
            return new[] { offset - h, offset + new Vector2(h.x, -h.y), offset + h, offset + new Vector2(-h.x, h.y) };
        }
    }

    public class CircleCollider2D : Collider2D
    {
        [field: SerializeField] public float radius { get; set; } = 0.5f;

        /// <summary>Unity scales the radius by the larger of the x and y scales.</summary>
        internal override Bounds WorldBounds()
        {
            Vector3 s = transform.lossyScale;
            float r = radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
            Bounds b = BoundsOf(LocalPoints());
            b.extents = new Vector3(r, r, 0);
            return b;
        }
    }

    /// <summary>Paths of points; kept and bounded, not tested by the queries.</summary>
    public class PolygonCollider2D : Collider2D
    {
        [SerializeField] List<Vector2[]> paths = new List<Vector2[]>();

        /// <summary>Setting it adds empty paths or drops the last ones.</summary>
        public int pathCount
        {
            get { return paths.Count; }
            set
            {
                if (value < 0) throw new ArgumentOutOfRangeException("value");
                while (paths.Count < value) paths.Add(new Vector2[0]);
                if (paths.Count > value) paths.RemoveRange(value, paths.Count - value);
            }
        }
        /// <summary>Path 0; setting it makes it the only path.</summary>
        public Vector2[] points
        {
            get { return paths.Count == 0 ? new Vector2[0] : (Vector2[])paths[0].Clone(); }
            set { paths.Clear(); paths.Add((Vector2[])value.Clone()); }
        }
        public Vector2[] GetPath(int index) { return (Vector2[])paths[index].Clone(); }
        /// <summary>An index past the end grows pathCount to index + 1.</summary>
        public void SetPath(int index, Vector2[] points)
        {
            if (index >= pathCount) pathCount = index + 1;
            paths[index] = (Vector2[])points.Clone();
        }
        internal override IEnumerable<Vector2> LocalPoints() { return paths.SelectMany(p => p).Select(p => p + offset); }
    }

    /// <summary>A chain of points; kept and bounded, not tested by the queries.</summary>
    public class EdgeCollider2D : Collider2D
    {
        [SerializeField] Vector2[] edgePoints = { new Vector2(-0.5f, 0), new Vector2(0.5f, 0) };
        public Vector2[] points { get { return (Vector2[])edgePoints.Clone(); } set { edgePoints = (Vector2[])value.Clone(); } }
        public int pointCount { get { return edgePoints.Length; } }
        internal override IEnumerable<Vector2> LocalPoints() { return edgePoints.Select(p => p + offset); }
    }

    public abstract class Effector2D : Behaviour { }

    /// <summary>Keeps its force; applies none.</summary>
    public class AreaEffector2D : Effector2D
    {
        [field: SerializeField] public float forceMagnitude { get; set; }
    }

    /// <summary>Keeps its speed; moves nothing.</summary>
    public class SurfaceEffector2D : Effector2D
    {
        [field: SerializeField] public float speed { get; set; }
    }

    public struct ContactPoint2D
    {
        public Vector2 point { get; set; }
        /// <summary>Points from the other collider towards this one.</summary>
        public Vector2 normal { get; set; }
        public Collider2D collider { get; set; }
        public Collider2D otherCollider { get; set; }
        public Rigidbody2D rigidbody { get { return collider == null ? null : collider.attachedRigidbody; } }
        public Rigidbody2D otherRigidbody { get { return otherCollider == null ? null : otherCollider.attachedRigidbody; } }
    }

    /// <summary>What OnCollisionEnter2D receives: collider is the other object's, otherCollider this one's.</summary>
    public class Collision2D
    {
        public Collider2D collider { get; set; }
        public Collider2D otherCollider { get; set; }
        public Rigidbody2D rigidbody { get { return collider == null ? null : collider.attachedRigidbody; } }
        public Rigidbody2D otherRigidbody { get { return otherCollider == null ? null : otherCollider.attachedRigidbody; } }
        /// <summary>The other body's object, or the other collider's when it has no body.</summary>
        public GameObject gameObject { get { return rigidbody != null ? rigidbody.gameObject : collider?.gameObject; } }
        public Transform transform { get { return gameObject?.transform; } }
        public ContactPoint2D[] contacts { get; set; } = new ContactPoint2D[0];
        /// <summary>The other body's velocity minus this one's (a missing body counts as still).</summary>
        public Vector2 relativeVelocity { get; set; }
    }

    /// <summary>A query result; true when a collider was hit.</summary>
    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; set; }
        public Vector2 normal { get; set; }
        /// <summary>Where a circle cast's centre was at the hit (the point, for a ray).</summary>
        public Vector2 centroid { get; set; }
        public float distance { get; set; }
        /// <summary>distance over the query's length (0 for an unbounded ray).</summary>
        public float fraction { get; set; }
        public Transform transform { get { return collider == null ? null : collider.transform; } }
        public Rigidbody2D rigidbody { get { return collider == null ? null : collider.attachedRigidbody; } }
        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    /// <summary>
    /// Global settings (kept, unused) and geometric queries against the world bounds of enabled Box
    /// and Circle colliders of active objects. Triggers are hit; a query starting inside a collider
    /// hits it at distance 0 with the normal against the direction, as Unity's defaults do.
    /// </summary>
    public static class Physics2D
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;

        public static Vector2 gravity = new Vector2(0, -9.81f);
        public static float velocityThreshold = 1;
        public static float linearSleepTolerance = 0.01f;
        public static float angularSleepTolerance = 2;
        public static float timeToSleep = 0.5f;
        public static float maxLinearCorrection = 0.2f;
        public static float maxAngularCorrection = 8;
        public static float baumgarteScale = 0.2f;
        public static float baumgarteTOIScale = 0.75f;
        public static float minPenetrationForPenalty = 0.01f;

        /// <summary>The nearest hit along the ray, or a hit with no collider.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(origin, 0, direction, distance, layerMask).FirstOrDefault();
        }

        /// <summary>The hit nearest to start on the segment start-end.</summary>
        public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask = DefaultRaycastLayers)
        {
            Vector2 d = end - start;
            return Cast(start, 0, d, d.magnitude, layerMask).FirstOrDefault();
        }

        /// <summary>Fills results with the colliders whose bounds the circle touches; returns how many.</summary>
        public static int OverlapCircleNonAlloc(Vector2 point, float radius, Collider2D[] results, int layerMask = DefaultRaycastLayers)
        {
            int n = 0;
            foreach (Collider2D c in Candidates(layerMask))
            {
                if (n >= results.Length) break;
                Bounds b = c.bounds;
                if ((Clamp(point, b) - point).sqrMagnitude <= radius * radius) results[n++] = c;
            }
            return n;
        }

        /// <summary>Sweeps a circle; fills results nearest first; returns how many.</summary>
        public static int CircleCastNonAlloc(Vector2 origin, float radius, Vector2 direction, RaycastHit2D[] results, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            int n = 0;
            foreach (RaycastHit2D hit in Cast(origin, radius, direction, distance, layerMask))
            {
                if (n >= results.Length) break;
                results[n++] = hit;
            }
            return n;
        }

        static IEnumerable<Collider2D> Candidates(int layerMask)
        {
            return Object.FindObjectsOfType<Collider2D>()
                .Where(c => c.enabled && (c is BoxCollider2D || c is CircleCollider2D) && (layerMask & (1 << c.gameObject.layer)) != 0);
        }

        static Vector2 Clamp(Vector2 p, Bounds b)
        {
            return new Vector2(Mathf.Clamp(p.x, b.min.x, b.max.x), Mathf.Clamp(p.y, b.min.y, b.max.y));
        }

        /// <summary>A circle of the radius (0: a ray) swept from origin, against each candidate's bounds.</summary>
        static List<RaycastHit2D> Cast(Vector2 origin, float radius, Vector2 direction, float distance, int layerMask)
        {
            Vector2 d = direction.normalized;
            var hits = new List<RaycastHit2D>();
            foreach (Collider2D c in Candidates(layerMask))
            {
                Bounds b = c.bounds;
                Vector2 min = b.min, max = b.max;
                float t;
                Vector2 normal;
                if (!Sweep(origin, d, radius, min, max, out t, out normal) || t > distance) continue;
                Vector2 centroid = origin + d * t;
                Vector2 point = t == 0 ? Clamp(origin, b) : Clamp(centroid - normal * radius, b);
                float fraction = distance > 0 && !float.IsInfinity(distance) ? t / distance : 0;
                hits.Add(new RaycastHit2D { collider = c, point = point, normal = normal, centroid = centroid, distance = t, fraction = fraction });
            }
            return hits.OrderBy(h => h.distance).ToList();
        }

        /// <summary>
        /// When a circle of radius r moving along unit d (or standing, d zero) from o first touches
        /// the box: the box grown by r, with rounded corners.
        /// </summary>
        static bool Sweep(Vector2 o, Vector2 d, float r, Vector2 min, Vector2 max, out float t, out Vector2 normal)
        {
            Vector2 nearest = new Vector2(Mathf.Clamp(o.x, min.x, max.x), Mathf.Clamp(o.y, min.y, max.y));
            if ((nearest - o).sqrMagnitude <= r * r) { t = 0; normal = -d; return true; }
            t = float.PositiveInfinity;
            normal = Vector2.zero;
            float s;
            Vector2 n;
            if (RayBox(o, d, new Vector2(min.x - r, min.y), new Vector2(max.x + r, max.y), out s, out n) && s < t) { t = s; normal = n; }
            if (RayBox(o, d, new Vector2(min.x, min.y - r), new Vector2(max.x, max.y + r), out s, out n) && s < t) { t = s; normal = n; }
            if (r > 0)
                foreach (Vector2 corner in new[] { min, max, new Vector2(min.x, max.y), new Vector2(max.x, min.y) })
                    if (RayCircle(o, d, corner, r, out s) && s < t) { t = s; normal = (o + d * s - corner).normalized; }
            return !float.IsInfinity(t);
        }

        /// <summary>Entry of a ray starting outside the box (slab test).</summary>
        static bool RayBox(Vector2 o, Vector2 d, Vector2 min, Vector2 max, out float t, out Vector2 normal)
        {
            float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
            normal = Vector2.zero;
            for (int i = 0; i < 2; i++)
            {
                if (Math.Abs(d[i]) < 1e-9f)
                {
                    if (o[i] < min[i] || o[i] > max[i]) { t = 0; return false; }
                    continue;
                }
                float a = (min[i] - o[i]) / d[i], b = (max[i] - o[i]) / d[i];
                if (a > b) { float x = a; a = b; b = x; }
                if (a > enter)
                {
                    enter = a;
                    normal = Vector2.zero;
                    normal[i] = d[i] > 0 ? -1 : 1;
                }
                exit = Math.Min(exit, b);
            }
            t = enter;
            return enter <= exit && enter >= 0 && !float.IsInfinity(enter);
        }

        /// <summary>Entry of a ray starting outside the circle.</summary>
        static bool RayCircle(Vector2 o, Vector2 d, Vector2 c, float r, out float t)
        {
            Vector2 m = o - c;
            float b = Vector2.Dot(m, d), cc = m.sqrMagnitude - r * r;
            float disc = b * b - cc;
            t = -b - (float)Math.Sqrt(Math.Max(disc, 0));
            return d != Vector2.zero && disc >= 0 && t >= 0;
        }
    }
}

namespace UnityEngine.StandIn
{
    /// <summary>The host's side of the physics engine: it says which objects touched.</summary>
    public static class Physics
    {
        /// <summary>Reports a contact between the first enabled collider of each object.</summary>
        public static void Contact(GameObject a, GameObject b) { Contact(ColliderOf(a), ColliderOf(b)); }

        /// <summary>
        /// Reports a contact as the engine would: if either collider is a trigger, each side gets
        /// OnTriggerEnter2D with the other's collider; otherwise each gets OnCollisionEnter2D with a
        /// Collision2D describing the other (one contact point, midway between the two colliders'
        /// centres). Messages go to every MonoBehaviour of the collider's object and of its body's
        /// object when that is another one (disabled scripts too, as in Unity).
        /// </summary>
        public static void Contact(Collider2D a, Collider2D b)
        {
            if (a == null) throw new ArgumentNullException("a");
            if (b == null) throw new ArgumentNullException("b");
            if (a.isTrigger || b.isTrigger)
            {
                Send(a, "OnTriggerEnter2D", b);
                Send(b, "OnTriggerEnter2D", a);
            }
            else
            {
                Send(a, "OnCollisionEnter2D", Describe(a, b));
                Send(b, "OnCollisionEnter2D", Describe(b, a));
            }
        }

        static Collider2D ColliderOf(GameObject g)
        {
            if (g == null) throw new ArgumentNullException("g");
            Collider2D[] all = g.GetComponents<Collider2D>();
            Collider2D c = all.FirstOrDefault(x => x.enabled) ?? all.FirstOrDefault();
            if (c == null) throw new ArgumentException(g.name + " has no Collider2D");
            return c;
        }

        static Collision2D Describe(Collider2D self, Collider2D other)
        {
            Vector2 selfCentre = self.bounds.center, otherCentre = other.bounds.center;
            Rigidbody2D selfBody = self.attachedRigidbody, otherBody = other.attachedRigidbody;
            Vector2 selfVelocity = selfBody != null ? selfBody.velocity : Vector2.zero;
            Vector2 otherVelocity = otherBody != null ? otherBody.velocity : Vector2.zero;
            var contact = new ContactPoint2D
            {
                point = (selfCentre + otherCentre) * 0.5f,
                normal = (selfCentre - otherCentre).normalized,
                collider = other,
                otherCollider = self,
            };
            return new Collision2D { collider = other, otherCollider = self, contacts = new[] { contact }, relativeVelocity = otherVelocity - selfVelocity };
        }

        static void Send(Collider2D receiver, string message, object arg)
        {
            var targets = new List<GameObject> { receiver.gameObject };
            Rigidbody2D body = receiver.attachedRigidbody;
            if (body != null && body.gameObject != receiver.gameObject) targets.Add(body.gameObject);
            foreach (GameObject g in targets)
                foreach (MonoBehaviour mb in g.GetComponents<MonoBehaviour>())
                    Messages.Send(mb, message, arg);
        }
    }
}
