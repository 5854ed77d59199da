// Stand-in for Unity's Physics2D queries and RaycastHit2D, computed against the enabled 2D colliders on active objects of the scene.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct RaycastHit2D
    {
        public Vector2 point { get; set; }
        public Vector2 normal { get; set; }
        public float distance { get; set; }
        public float fraction { get; set; }
        public Collider2D collider { get; set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }

        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public static class Physics2D
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;

        /// <summary>Whether a ray that starts inside a collider hits it (at distance 0). The game's project
        /// settings are not in the tree; the stand-in leaves it off so a shot does not hit its own shooter.</summary>
        public static bool queriesStartInColliders { get; set; } = false;
        public static bool queriesHitTriggers { get; set; } = true;

        static readonly HashSet<long> _ignored = new HashSet<long>();

        static IEnumerable<Collider2D> Colliders(int layerMask)
        {
            return Engine.ActiveComponents(typeof(Collider2D)).Cast<Collider2D>()
                .Where(c => c.enabled && (queriesHitTriggers || !c.isTrigger) && ((1 << c.gameObject.layer) & layerMask) != 0);
        }

        public static Collider2D OverlapCircle(Vector2 point, float radius)
        {
            return OverlapCircle(point, radius, DefaultRaycastLayers);
        }
        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask)
        {
            return Colliders(layerMask).FirstOrDefault(c => c.OverlapsCircle(point, radius));
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            return Raycast(origin, direction, float.PositiveInfinity, DefaultRaycastLayers);
        }
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance)
        {
            return Raycast(origin, direction, distance, DefaultRaycastLayers);
        }
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            return RaycastAll(origin, direction, distance, layerMask).FirstOrDefault();
        }
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = new List<RaycastHit2D>();
            if (direction.magnitude < 1e-9f) return hits.ToArray();
            Vector2 d = direction.normalized;
            foreach (var c in Colliders(layerMask))
            {
                float t = c.RayDistance(origin, d);
                if (t < 0 || t > distance) continue;
                if (t == 0 && !queriesStartInColliders) continue;
                // The normal is always the reversed ray direction here; Unity returns the
                // collider's surface normal at the hit point.
                hits.Add(new RaycastHit2D
                {
                    point = origin + d * t, normal = -d, distance = t,
                    fraction = float.IsInfinity(distance) ? 0 : t / distance, collider = c
                });
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            long key = ((long)System.Math.Min(layer1, layer2) << 32) | (uint)System.Math.Max(layer1, layer2);
            if (ignore) _ignored.Add(key); else _ignored.Remove(key);
        }
    }
}
