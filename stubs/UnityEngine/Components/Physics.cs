// Stand-in for Unity's 2D physics (Physics2D, Collider2D and its shapes, Rigidbody2D, LayerMask, RaycastHit2D)
// (engine not available here): shapes are measured by their world bounds; each fixed step sends the trigger
// messages of the overlapping pairs; ray casts and point queries answer from the same shapes. No forces, no solver.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static partial class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2); // every layer but "Ignore Raycast"

        // Pairs (a before b in collider order) that overlapped at the last step, with at least one trigger.
        static List<KeyValuePair<Collider2D, Collider2D>> touching = new List<KeyValuePair<Collider2D, Collider2D>>();

        /// <summary>Active, enabled colliders of the scene, in the engine's object order.</summary>
        internal static List<Collider2D> ActiveColliders()
        {
            var list = new List<Collider2D>();
            foreach (var c in Object.FindObjectsOfType<Collider2D>())
                if (c.IsActive) list.Add(c);
            return list;
        }

        static partial void StepImpl()
        {
            var cols = ActiveColliders();
            var bounds = new Bounds[cols.Count];
            for (int i = 0; i < cols.Count; i++) bounds[i] = cols[i].bounds;
            var now = new List<KeyValuePair<Collider2D, Collider2D>>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    Collider2D a = cols[i], b = cols[j];
                    if (!a.isTrigger && !b.isTrigger) continue;
                    if (ReferenceEquals(a.gameObject, b.gameObject)) continue;
                    if (Overlap2D(bounds[i], bounds[j])) now.Add(new KeyValuePair<Collider2D, Collider2D>(a, b));
                }
            var before = touching;
            touching = now;
            var calls = new List<Action>();
            foreach (var p in now)
            {
                string msg = Contains(before, p.Key, p.Value) ? "OnTriggerStay2D" : "OnTriggerEnter2D";
                calls.Add(() => Send(p.Key, msg, p.Value));
                calls.Add(() => Send(p.Value, msg, p.Key));
            }
            foreach (var p in before)
                if (!Contains(now, p.Key, p.Value))
                {
                    calls.Add(() => Send(p.Key, "OnTriggerExit2D", p.Value));
                    calls.Add(() => Send(p.Value, "OnTriggerExit2D", p.Key));
                }
            foreach (var call in calls) call();
            // Colliding particles fall straight down from their emitter's circle: a playing system with its collision
            // module on (playing or stepped by Simulate) touches every collider below it, and its object gets OnParticleCollision, as in Unity.
            foreach (var ps in Object.FindObjectsOfType<ParticleSystem>())
                if (ps.IsAlive(false) && ps.collision.enabled)
                {
                    Vector3 at = ps.transform.position;
                    float r = ps.shape.radius * Math.Abs(ps.transform.lossyScale.x);
                    for (int i = 0; i < cols.Count; i++)
                        if (cols[i] && bounds[i].max.x >= at.x - r && bounds[i].min.x <= at.x + r && bounds[i].min.y <= at.y)
                            ps.gameObject.SendMessage("OnParticleCollision", cols[i].gameObject, SendMessageOptions.DontRequireReceiver);
                }
        }

        static bool Contains(List<KeyValuePair<Collider2D, Collider2D>> list, Collider2D a, Collider2D b)
        {
            foreach (var p in list)
                if ((ReferenceEquals(p.Key, a) && ReferenceEquals(p.Value, b)) || (ReferenceEquals(p.Key, b) && ReferenceEquals(p.Value, a)))
                    return true;
            return false;
        }

        static void Send(Collider2D to, string message, Collider2D other)
        {
            if (to == null) return; // destroyed
            to.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
        }

        internal static bool Overlap2D(Bounds a, Bounds b)
        {
            Vector3 amin = a.min, amax = a.max, bmin = b.min, bmax = b.max;
            return amin.x <= bmax.x && amax.x >= bmin.x && amin.y <= bmax.y && amax.y >= bmin.y;
        }

        /// <summary>First collider hit along the ray (by the colliders' world bounds); a ray starting inside a collider hits it at distance 0.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var hit = new RaycastHit2D();
            float len = Mathf.Sqrt(direction.x * direction.x + direction.y * direction.y);
            if (len == 0f) return hit;
            float dx = direction.x / len, dy = direction.y / len;
            float best = float.PositiveInfinity;
            foreach (var c in ActiveColliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                Bounds b = c.bounds;
                float tmin = 0f, tmax = distance;
                if (!Slab(origin.x, dx, b.min.x, b.max.x, ref tmin, ref tmax) || !Slab(origin.y, dy, b.min.y, b.max.y, ref tmin, ref tmax)) continue;
                if (tmin < best) { best = tmin; hit.collider = c; }
            }
            if (hit.collider != null)
            {
                hit.distance = best;
                hit.point = new Vector2(origin.x + dx * best, origin.y + dy * best);
                hit.fraction = float.IsInfinity(distance) ? 0f : best / distance;
            }
            return hit;
        }

        static bool Slab(float o, float d, float lo, float hi, ref float tmin, ref float tmax)
        {
            if (d == 0f) return o >= lo && o <= hi;
            float t1 = (lo - o) / d, t2 = (hi - o) / d;
            if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
            tmin = Math.Max(tmin, t1);
            tmax = Math.Min(tmax, t2);
            return tmin <= tmax;
        }

        /// <summary>The first active collider (in object order) on a layer of the mask that contains the point.</summary>
        public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers)
        {
            foreach (var c in ActiveColliders())
                if ((layerMask & (1 << c.gameObject.layer)) != 0 && c.OverlapPoint(point)) return c;
            return null;
        }

        internal static void ResetState() => touching = new List<KeyValuePair<Collider2D, Collider2D>>();
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        public float distance;
        public float fraction;
        public Transform transform => collider != null ? collider.transform : null;
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public struct LayerMask
    {
        // The layer names the game uses, at fixed numbers (Unity's built-in layers first).
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, "DeathCamera" };

        public int value;
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };

        public static int NameToLayer(string layerName) => Array.IndexOf(names, layerName);
        public static string LayerToName(int layer) => layer >= 0 && layer < names.Length ? names[layer] ?? "" : "";
        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (var n in layerNames) { int l = NameToLayer(n); if (l >= 0) mask |= 1 << l; }
            return mask;
        }
    }

    /// <summary>World bounds of shapes given by local points.</summary>
    internal static class Space2D
    {
        /// <summary>World axis-aligned bounds of local points (flat in z, at the transform's depth).</summary>
        internal static Bounds Of(Transform t, IList<Vector2> local, Vector2 offset)
        {
            if (local.Count == 0) return new Bounds(t.TransformPoint(offset), Vector3.zero);
            float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue, z = 0f;
            foreach (var q in local)
            {
                Vector3 w = t.TransformPoint(q + offset);
                minX = Math.Min(minX, w.x); maxX = Math.Max(maxX, w.x); minY = Math.Min(minY, w.y); maxY = Math.Max(maxY, w.y); z = w.z;
            }
            return new Bounds(new Vector3((minX + maxX) / 2f, (minY + maxY) / 2f, z), new Vector3(maxX - minX, maxY - minY, 0f));
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        internal bool IsActive => this != null && enabled && gameObject.activeInHierarchy;

        /// <summary>World axis-aligned bounds of the shape.</summary>
        public virtual Bounds bounds => new Bounds(transform.TransformPoint(offset), Vector3.zero);

        /// <summary>Whether the world point lies inside the shape (a disabled collider contains nothing).</summary>
        public bool OverlapPoint(Vector2 point) => IsActive && Contains(point);

        internal virtual bool Contains(Vector2 point)
        {
            Bounds b = bounds;
            return point.x >= b.min.x && point.x <= b.max.x && point.y >= b.min.y && point.y <= b.max.y;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1f, 1f);

        Vector2[] Corners()
        {
            float hx = size.x / 2f, hy = size.y / 2f;
            return new[] { new Vector2(-hx, -hy), new Vector2(hx, -hy), new Vector2(hx, hy), new Vector2(-hx, hy) };
        }

        public override Bounds bounds => Space2D.Of(transform, Corners(), offset);

        internal override bool Contains(Vector2 point)
        {
            Vector3 l = transform.InverseTransformPoint(point);
            return Math.Abs(l.x - offset.x) <= Math.Abs(size.x) / 2f && Math.Abs(l.y - offset.y) <= Math.Abs(size.y) / 2f;
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        float WorldRadius()
        {
            Vector3 s = transform.lossyScale;
            return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
        }

        public override Bounds bounds
        {
            get
            {
                float d = WorldRadius() * 2f;
                return new Bounds(transform.TransformPoint(offset), new Vector3(d, d, 0f));
            }
        }

        internal override bool Contains(Vector2 point)
        {
            Vector3 c = transform.TransformPoint(offset);
            float dx = point.x - c.x, dy = point.y - c.y, r = WorldRadius();
            return dx * dx + dy * dy <= r * r;
        }
    }

    public class PolygonCollider2D : Collider2D
    {
        // Unity gives a new polygon collider a small default shape; here it is the unit square.
        Vector2[] _points = { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) };

        public Vector2[] points
        {
            get => (Vector2[])_points.Clone();
            set => _points = value == null ? new Vector2[0] : (Vector2[])value.Clone();
        }

        public override Bounds bounds => Space2D.Of(transform, _points, offset);

        /// <summary>Even-odd test of the point against the polygon, in the collider's local space.</summary>
        internal override bool Contains(Vector2 point)
        {
            Vector3 l = transform.InverseTransformPoint(point);
            float px = l.x - offset.x, py = l.y - offset.y;
            bool inside = false;
            for (int i = 0, j = _points.Length - 1; i < _points.Length; j = i++)
            {
                Vector2 a = _points[i], b = _points[j];
                if ((a.y > py) != (b.y > py) && px < (b.x - a.x) * (py - a.y) / (b.y - a.y) + a.x) inside = !inside;
            }
            return inside;
        }
    }

    /// <summary>Kept as a component only: nothing in the game reads or drives a body.</summary>
    public class Rigidbody2D : Component
    {
    }
}
