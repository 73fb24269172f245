// Stand-in for the Unity engine's 2D physics queries: Collider2D, BoxCollider2D,
// CircleCollider2D, Physics2D.CircleCast and RaycastHit2D. Shapes are axis-aligned; only the
// cast the scripts use is computed. Not the engine itself.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        internal Vector2 Center => transform.position;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
    }

    public struct RaycastHit2D
    {
        public Vector2 centroid, normal;
        public float distance;
        public Collider2D collider;
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D
    {
        /// <summary>
        /// The nearest collider that a circle of this radius meets when moved from origin along
        /// direction. A collider the circle already touches counts only if the move goes toward it.
        /// </summary>
        public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance = float.PositiveInfinity)
        {
            Vector2 d = direction.normalized;
            RaycastHit2D best = default;
            best.distance = distance;
            foreach (Collider2D c in Engine.Objects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Collider2D>()).Where(c => c.enabled))
            {
                Vector2 s = c.transform.lossyScale;
                Vector2 half = c is BoxCollider2D b ? new Vector2(b.size.x * Math.Abs(s.x), b.size.y * Math.Abs(s.y)) / 2f : Vector2.zero;
                float r = radius + (c is CircleCollider2D cc ? cc.radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)) : 0f);
                if (Cast(origin - c.Center, d, half, r, out float t, out Vector2 n) && t <= best.distance)
                {
                    Vector2 at = origin + d * t;
                    best = new RaycastHit2D { centroid = at, normal = n, distance = t, collider = c };
                }
            }
            return best;
        }

        // A circle of radius r from p (relative to the box centre) along d against a box of half
        // extents half (zero for a circle collider): the rounded box's first contact.
        static bool Cast(Vector2 p, Vector2 d, Vector2 half, float r, out float t, out Vector2 n)
        {
            Vector2 q = Closest(p, half);
            Vector2 away = p - q;
            t = 0f;
            n = away.normalized;
            if (away.sqrMagnitude <= r * r) return Vector2.Dot(d, away) < 0f;
            t = float.PositiveInfinity;
            // Faces, pushed out by r.
            for (int axis = 0; axis < 2; axis++)
                for (int sign = -1; sign <= 1; sign += 2)
                {
                    float pa = axis == 0 ? p.x : p.y, da = axis == 0 ? d.x : d.y;
                    float plane = sign * ((axis == 0 ? half.x : half.y) + r);
                    if (Math.Abs(da) < 1e-9f) continue;
                    float ft = (plane - pa) / da;
                    if (ft < 0f || ft >= t) continue;
                    Vector2 at = p + d * ft;
                    float other = axis == 0 ? at.y : at.x, otherHalf = axis == 0 ? half.y : half.x;
                    if (Math.Abs(other) > otherHalf) continue;
                    t = ft;
                    n = axis == 0 ? new Vector2(sign, 0) : new Vector2(0, sign);
                }
            // Corners, as circles of radius r.
            for (int cx = -1; cx <= 1; cx += 2)
                for (int cy = -1; cy <= 1; cy += 2)
                {
                    Vector2 corner = new Vector2(cx * half.x, cy * half.y);
                    Vector2 m = p - corner;
                    float bq = Vector2.Dot(m, d), cq = m.sqrMagnitude - r * r, disc = bq * bq - cq;
                    if (disc < 0f) continue;
                    float ct = -bq - (float)Math.Sqrt(disc);
                    if (ct < 0f || ct >= t) continue;
                    t = ct;
                    n = (m + d * ct).normalized;
                }
            return !float.IsPositiveInfinity(t);
        }

        static Vector2 Closest(Vector2 p, Vector2 half) =>
            new Vector2(Mathf.Clamp(p.x, -half.x, half.x), Mathf.Clamp(p.y, -half.y, half.y));
    }
}
