// Stand-in for the engine's 3D physics, triggers only: colliders, rigidbodies moved by their velocity, trigger messages.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public partial class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        // The world box around the local box center +- half size.
        protected Bounds WorldBox(Vector3 center, Vector3 half)
        {
            var b = new Bounds(transform.TransformPoint(center), Vector3.zero);
            for (int i = 0; i < 8; i++)
                b.Encapsulate(transform.TransformPoint(center + new Vector3((i & 1) == 0 ? -half.x : half.x, (i & 2) == 0 ? -half.y : half.y, (i & 4) == 0 ? -half.z : half.z)));
            return b;
        }
    }

    public partial class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        public override Bounds bounds { get { return WorldBox(center, size * 0.5f); } }
    }

    public partial class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public bool isKinematic { get; set; }
        public bool freezeRotation { get; set; }
    }

    public static partial class Physics
    {
        static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        internal static void Reset() { touching.Clear(); }

        // The nearest enabled collider whose world box the ray enters within maxDistance.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default(RaycastHit);
            bool found = false;
            foreach (Collider c in World.LiveObjects().Where(World.Runs).SelectMany(g => g.GetComponents<Collider>()).Where(c => c.enabled))
            {
                float t = Enter(ray, c.bounds);
                if (t < 0f || t > maxDistance || (found && t >= hitInfo.distance)) continue;
                hitInfo = new RaycastHit { collider = c, distance = t, point = ray.GetPoint(t) };
                found = true;
            }
            return found;
        }

        static float Enter(Ray ray, Bounds b)
        {
            float near = 0f, far = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                float o = ray.origin[i], d = ray.direction[i], lo = b.min[i], hi = b.max[i];
                if (Mathf.Abs(d) < 1e-8f) { if (o < lo || o > hi) return -1f; continue; }
                float t1 = (lo - o) / d, t2 = (hi - o) / d;
                near = Mathf.Max(near, Mathf.Min(t1, t2));
                far = Mathf.Min(far, Mathf.Max(t1, t2));
                if (near > far) return -1f;
            }
            return near;
        }

        // One physics step: bodies move by their velocity, then triggers that began, go on or ended are told.
        internal static void Step()
        {
            var live = World.LiveObjects().Where(World.Runs).ToList();
            foreach (Rigidbody rb in live.SelectMany(g => g.GetComponents<Rigidbody>()))
                if (!rb.isKinematic)
                {
                    // Only velocity moves a body: no gravity, drag or collision is applied, where
                    // the engine pulls a body down by default through useGravity.
                    rb.transform.position += rb.velocity * Time.deltaTime;
                    if (!rb.freezeRotation && rb.angularVelocity.sqrMagnitude > 0f) rb.transform.Rotate(rb.angularVelocity * (Time.deltaTime * Mathf.Rad2Deg), Space.World);
                }
            Collider[] colliders = live.SelectMany(g => g.GetComponents<Collider>()).Where(c => c.enabled).ToArray();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Length; i++)
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    if (!(a.isTrigger || b.isTrigger) || (a.attachedRigidbody == null && b.attachedRigidbody == null)) continue;
                    if (a.bounds.Intersects(b.bounds)) now.Add((a, b));
                }
            foreach (var pair in now) Tell(pair, touching.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter");
            foreach (var pair in touching.Where(p => !now.Contains(p) && p.Item1 && p.Item2 && p.Item1.enabled && p.Item2.enabled && World.Runs(p.Item1.gameObject) && World.Runs(p.Item2.gameObject)).ToList())
                Tell(pair, "OnTriggerExit");
            touching.Clear();
            touching.UnionWith(now);
        }

        static void Tell((Collider, Collider) pair, string message)
        {
            Send(pair.Item1, pair.Item2, message);
            Send(pair.Item2, pair.Item1, message);
        }

        // The collider's object hears it, and the object of the rigidbody it belongs to.
        static void Send(Collider self, Collider other, string message)
        {
            if (!self || !other || !World.Runs(self.gameObject)) return;
            var targets = new List<GameObject> { self.gameObject };
            Rigidbody rb = self.attachedRigidbody;
            if (rb != null && rb.gameObject != self.gameObject) targets.Add(rb.gameObject);
            foreach (GameObject go in targets)
                foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>()) World.Call(mb, message, other);
        }
    }
}
