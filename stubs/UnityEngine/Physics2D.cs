// Stand-in for the Unity engine: 2D physics with circle colliders only, and layer masks.
// Written from Unity's documented behaviour for the members that src/ calls; no Unity source.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public bool isTrigger;

        internal virtual float WorldRadius => 0;

        internal bool Overlaps(Collider2D other)
        {
            float r = WorldRadius + other.WorldRadius;
            return Physics2D.Distance2(transform.position, other.transform.position) < r * r;
        }

        public int OverlapCollider(ContactFilter2D contactFilter, Collider2D[] results)
        {
            int count = 0;
            foreach (Collider2D c in Engine.Components<Collider2D>())
            {
                if (count >= results.Length) break;
                if (c != this && c.enabled && contactFilter.Accepts(c) && Overlaps(c))
                    results[count++] = c;
            }
            return count;
        }

        public bool IsTouching(Collider2D collider)
        {
            return collider != null && isActiveAndEnabled && collider.isActiveAndEnabled && Overlaps(collider);
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override float WorldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return radius * Mathf.Max(System.Math.Abs(s.x), System.Math.Abs(s.y));
            }
        }
    }

    public struct ContactFilter2D
    {
        public bool useLayerMask;
        public LayerMask layerMask;

        internal bool Accepts(Collider2D c)
        {
            return !useLayerMask || ((1 << c.gameObject.layer) & layerMask.value) != 0;
        }
    }

    public struct LayerMask
    {
        // The project's layers, as its settings name them.
        private static readonly Dictionary<string, int> layers = new Dictionary<string, int>
        {
            { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 },
            { "Nodes", 8 }, { "Asteroid", 9 }, { "HomeShip", 10 }, { "Enemy", 13 }, { "EnemyProjectile", 16 }
        };

        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;

        public static implicit operator LayerMask(int intVal) => new LayerMask { value = intVal };

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames)
                if (layers.TryGetValue(n, out int layer)) mask |= 1 << layer;
            return mask;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;

        public Transform transform => collider == null ? null : collider.transform;
    }

    public static class Physics2D
    {
        private static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        internal static void Reset()
        {
            touching.Clear();
        }

        // Only a zero direction is used: the colliders that contain the point.
        public static int Raycast(Vector2 origin, Vector2 direction, ContactFilter2D contactFilter, RaycastHit2D[] results)
        {
            // The direction is never read in this stub: it only finds colliders whose circle
            // contains the origin. Unity casts a ray along the given direction.
            int count = 0;
            foreach (Collider2D c in Engine.Components<Collider2D>())
            {
                if (count >= results.Length) break;
                float r = c.WorldRadius;
                if (c.enabled && contactFilter.Accepts(c) && Distance2(origin, c.transform.position) <= r * r)
                    results[count++] = new RaycastHit2D { collider = c };
            }
            return count;
        }

        private static readonly Dictionary<System.Type, bool> listeners = new Dictionary<System.Type, bool>();

        // Squared distance in the plane.
        internal static float Distance2(Vector3 a, Vector3 b)
        {
            return (a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y);
        }

        // Only objects with a trigger message need their pairs followed.
        private static bool Listens(Collider2D c)
        {
            foreach (Component comp in c.gameObject.components)
            {
                System.Type t = comp.GetType();
                if (!listeners.TryGetValue(t, out bool listens))
                {
                    var flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic;
                    listeners[t] = listens = t.GetMethod("OnTriggerEnter2D", flags) != null || t.GetMethod("OnTriggerExit2D", flags) != null;
                }
                if (listens) return true;
            }
            return false;
        }

        // Sends OnTriggerEnter2D and OnTriggerExit2D to both objects when a pair with a trigger
        // starts or stops overlapping (or one of them goes away).
        internal static void SendTriggers()
        {
            // No Rigidbody2D is asked for here: any enabled pair with a trigger can get messages.
            // Unity sends trigger messages only when at least one collider of the pair has a
            // Rigidbody2D.
            var all = Engine.Components<Collider2D>().Where(c => c.enabled).ToList();
            bool[] listens = all.Select(Listens).ToArray();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < all.Count; i++)
            {
                if (!listens[i]) continue;
                for (int j = 0; j < all.Count; j++)
                {
                    Collider2D a = all[i], b = all[j];
                    if (i == j || (listens[j] && j < i) || !(a.isTrigger || b.isTrigger) || !a.Overlaps(b)) continue;
                    now.Add((a, b));
                }
            }
            foreach (var (a, b) in now.Where(p => !touching.Contains(p)).ToList())
                Notify(a, b, "OnTriggerEnter2D");
            foreach (var (a, b) in touching.Where(p => !now.Contains(p)).ToList())
                Notify(a, b, "OnTriggerExit2D");
            touching = now;
        }

        private static void Notify(Collider2D a, Collider2D b, string message)
        {
            foreach (var (self, other) in new[] { (a, b), (b, a) })
                if (self)
                    foreach (MonoBehaviour mb in self.gameObject.components.OfType<MonoBehaviour>().ToList()) Engine.Send(mb, message, other);
        }
    }
}
