// Stand-in for the Unity engine's physics (UnityEngine): colliders as world boxes (centre and size scaled by
// lossyScale, rotation left out), trigger enters, raycasts and ClosestPoint. For trigger enters a SphereCollider,
// or a CapsuleCollider no taller than its diameter, is a sphere, which touches another sphere when their centres
// are nearer than the sum of their radii and a box when the box's closest point lies within its radius. No
// gravity and no forces: a Rigidbody only marks its object for triggers.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody : Component { }

    public abstract class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public Vector3 center;
        internal abstract Vector3 LocalSize { get; }

        internal (Vector3 min, Vector3 max) Box()
        {
            var c = transform.TransformPoint(center);
            var s = Vector3.Scale(LocalSize, transform.lossyScale) / 2;
            s = new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z));
            return (c - s, c + s);
        }

        /// <summary>
        /// For a SphereCollider this clamps to the box around the sphere, unlike Unity, which gives
        /// a point on the sphere's surface.
        /// </summary>
        public Vector3 ClosestPoint(Vector3 position) => Closest(Box(), position);

        internal static Vector3 Closest((Vector3 min, Vector3 max) box, Vector3 p) =>
            new Vector3(Mathf.Clamp(p.x, box.min.x, box.max.x), Mathf.Clamp(p.y, box.min.y, box.max.y), Mathf.Clamp(p.z, box.min.z, box.max.z));

        // A round collider's world centre and radius; none for a box.
        internal virtual (Vector3 centre, float radius)? Sphere() => null;

        internal (Vector3, float) Round(float radius)
        {
            var s = transform.lossyScale;
            return (transform.TransformPoint(center), radius * System.Math.Max(Mathf.Abs(s.x), System.Math.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))));
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        internal override Vector3 LocalSize => size;
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
        internal override Vector3 LocalSize => Vector3.one * radius * 2;
        internal override (Vector3 centre, float radius)? Sphere() => Round(radius);
    }

    public class CapsuleCollider : Collider
    {
        public float radius = 0.5f, height = 2f;
        public int direction = 1;
        internal override Vector3 LocalSize
        {
            get
            {
                var s = Vector3.one * radius * 2;
                float h = Mathf.Abs(height) > radius * 2 ? height : radius * 2;
                return direction == 0 ? new Vector3(h, s.y, s.z) : direction == 1 ? new Vector3(s.x, h, s.z) : new Vector3(s.x, s.y, h);
            }
        }
        internal override (Vector3 centre, float radius)? Sphere() => Mathf.Abs(height) <= radius * 2 ? Round(radius) : null;
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public float distance;
    }

    public static class Physics
    {
        internal static HashSet<(int, int)> pairs = new HashSet<(int, int)>();

        static List<Collider> Colliders() => Engine.Colliders().Where(c => c.enabled && !c.destroyed && c.gameObject.activeInHierarchy).ToList();

        static bool Overlap((Vector3 min, Vector3 max) a, (Vector3 min, Vector3 max) b) =>
            a.min.x < b.max.x && b.min.x < a.max.x && a.min.y < b.max.y && b.min.y < a.max.y && a.min.z < b.max.z && b.min.z < a.max.z;

        static bool Overlap((Vector3 min, Vector3 max) a, (Vector3 centre, float radius)? sa, (Vector3 min, Vector3 max) b, (Vector3 centre, float radius)? sb)
        {
            if (sa == null && sb == null) return Overlap(a, b);
            if (sa != null && sb != null) return Vector3.Distance(sa.Value.centre, sb.Value.centre) < sa.Value.radius + sb.Value.radius;
            var (centre, radius) = sa ?? sb.Value;
            return Vector3.Distance(Collider.Closest(sa == null ? a : b, centre), centre) < radius;
        }

        // Sends OnTriggerEnter to the scripts of both objects when a trigger starts to overlap another collider
        // and one of the two has a Rigidbody on its object or a parent.
        internal static void Step()
        {
            var cols = Colliders();
            var boxes = cols.Select(c => c.Box()).ToList();
            var spheres = cols.Select(c => c.Sphere()).ToList();
            var bodies = cols.Select(c => c.GetComponentInParent<Rigidbody>()).ToList();
            var now = new HashSet<(int, int)>();
            var entered = new List<(Collider, Collider)>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    Collider a = cols[i], b = cols[j];
                    if (!a.isTrigger && !b.isTrigger || bodies[i] == null && bodies[j] == null || a.gameObject == b.gameObject || bodies[i] == bodies[j]) continue;
                    if (!Overlap(boxes[i], spheres[i], boxes[j], spheres[j])) continue;
                    var key = a.id < b.id ? (a.id, b.id) : (b.id, a.id);
                    now.Add(key);
                    if (!pairs.Contains(key)) entered.Add((a, b));
                }
            pairs = now;
            foreach (var (a, b) in entered)
            {
                Send(a.gameObject, b);
                Send(b.gameObject, a);
            }
        }

        static void Send(GameObject target, Collider other)
        {
            foreach (var m in target.components.OfType<MonoBehaviour>().ToList())
                if (!m.destroyed) Engine.Call(m, "OnTriggerEnter", other);
        }

        /// <summary>
        /// The mask ~0 takes every layer here, unlike Unity, whose default mask leaves out the
        /// Ignore Raycast layer.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) =>
            Raycast(ray, out hitInfo, maxDistance, ~0, QueryTriggerInteraction.UseGlobal);

        // The nearest hit; a collider that the ray starts inside is skipped.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            hitInfo = default;
            float best = maxDistance;
            bool found = false;
            foreach (var c in Colliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0 || c.isTrigger && queryTriggerInteraction == QueryTriggerInteraction.Ignore) continue;
                // A sphere or capsule is hit at its box here, unlike Unity, which hits its curved
                // surface.
                var (min, max) = c.Box();
                float near = 0, far = float.MaxValue;
                bool inside = true, miss = false;
                for (int axis = 0; axis < 3 && !miss; axis++)
                {
                    float o = axis == 0 ? ray.origin.x : axis == 1 ? ray.origin.y : ray.origin.z;
                    float d = axis == 0 ? ray.direction.x : axis == 1 ? ray.direction.y : ray.direction.z;
                    float lo = axis == 0 ? min.x : axis == 1 ? min.y : min.z;
                    float hi = axis == 0 ? max.x : axis == 1 ? max.y : max.z;
                    if (o < lo || o > hi) inside = false;
                    if (Mathf.Abs(d) < 1e-8f) { miss = o < lo || o > hi; continue; }
                    float t1 = (lo - o) / d, t2 = (hi - o) / d;
                    near = System.Math.Max(near, System.Math.Min(t1, t2));
                    far = System.Math.Min(far, System.Math.Max(t1, t2));
                    if (near > far) miss = true;
                }
                if (miss || inside || near > best) continue;
                best = near;
                found = true;
                hitInfo = new RaycastHit { collider = c, point = ray.origin + ray.direction * near, distance = near };
            }
            return found;
        }
    }
}
