// Stand-in for Unity's 2D colliders: Collider2D, CircleCollider2D and BoxCollider2D as shapes for Physics2D's queries.
namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }
        public bool isTrigger { get; set; }

        /// <summary>World centre of the shape.</summary>
        internal Vector2 Center { get { return transform.TransformPoint(offset); } }
        internal float Angle { get { return transform.rotation.eulerAngles.z * Mathf.Deg2Rad; } }
        public abstract Bounds bounds { get; }

        internal abstract bool OverlapsCircle(Vector2 p, float r);
        /// <summary>Distance along the unit direction d from o to the shape's edge, or -1; 0 if o is inside.</summary>
        internal abstract float RayDistance(Vector2 o, Vector2 d);
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        internal float WorldRadius
        {
            get { var s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y)); }
        }
        public override Bounds bounds { get { float r = WorldRadius; return new Bounds(Center, new Vector3(2 * r, 2 * r, 0)); } }

        internal override bool OverlapsCircle(Vector2 p, float r)
        {
            return (p - Center).magnitude <= r + WorldRadius;
        }
        internal override float RayDistance(Vector2 o, Vector2 d)
        {
            Vector2 m = o - Center;
            float r = WorldRadius;
            float c = m.x * m.x + m.y * m.y - r * r;
            if (c <= 0) return 0;
            float b = m.x * d.x + m.y * d.y;
            if (b > 0) return -1;
            float disc = b * b - c;
            if (disc < 0) return -1;
            return -b - Mathf.Sqrt(disc);
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1f, 1f);

        internal Vector2 Half
        {
            get { var s = transform.lossyScale; return new Vector2(Mathf.Abs(size.x * s.x) / 2, Mathf.Abs(size.y * s.y) / 2); }
        }
        public override Bounds bounds
        {
            get
            {
                Vector2 h = Half; float a = Angle;
                float c = Mathf.Abs(Mathf.Cos(a)), s = Mathf.Abs(Mathf.Sin(a));
                return new Bounds(Center, new Vector3(2 * (h.x * c + h.y * s), 2 * (h.x * s + h.y * c), 0));
            }
        }

        // Into the box's own frame (centre at 0, axes along its sides).
        Vector2 ToLocal(Vector2 p)
        {
            Vector2 v = p - Center; float a = -Angle;
            return new Vector2(v.x * Mathf.Cos(a) - v.y * Mathf.Sin(a), v.x * Mathf.Sin(a) + v.y * Mathf.Cos(a));
        }
        Vector2 RotateLocal(Vector2 v)
        {
            float a = -Angle;
            return new Vector2(v.x * Mathf.Cos(a) - v.y * Mathf.Sin(a), v.x * Mathf.Sin(a) + v.y * Mathf.Cos(a));
        }

        internal override bool OverlapsCircle(Vector2 p, float r)
        {
            Vector2 l = ToLocal(p), h = Half;
            var q = new Vector2(Mathf.Clamp(l.x, -h.x, h.x), Mathf.Clamp(l.y, -h.y, h.y));
            return (l - q).magnitude <= r;
        }
        internal override float RayDistance(Vector2 o, Vector2 d)
        {
            Vector2 lo = ToLocal(o), ld = RotateLocal(d), h = Half;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            for (int i = 0; i < 2; i++)
            {
                float oi = i == 0 ? lo.x : lo.y, di = i == 0 ? ld.x : ld.y, hi = i == 0 ? h.x : h.y;
                if (Mathf.Abs(di) < 1e-9f) { if (oi < -hi || oi > hi) return -1; continue; }
                float t1 = (-hi - oi) / di, t2 = (hi - oi) / di;
                if (t1 > t2) { float tt = t1; t1 = t2; t2 = tt; }
                tmin = Mathf.Max(tmin, t1); tmax = Mathf.Min(tmax, t2);
                if (tmin > tmax) return -1;
            }
            if (tmax < 0) return -1;
            return tmin < 0 ? 0 : tmin;
        }
    }
}
