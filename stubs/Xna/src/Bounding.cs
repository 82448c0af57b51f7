// Stand-in for Microsoft.Xna.Framework (XNA 4.0), not served for net48: Ray and the bounding volumes, real intersection math.
using System;

namespace Microsoft.Xna.Framework
{
    [Serializable]
    public struct Ray : IEquatable<Ray>
    {
        public Vector3 Position, Direction;
        public Ray(Vector3 position, Vector3 direction) { Position = position; Direction = direction; }
        /// <summary>Slab test: distance in units of Direction, 0 when the origin is inside, null on a miss.</summary>
        public float? Intersects(BoundingBox b)
        {
            float tmin = 0, tmax = float.MaxValue;
            float[] o = { Position.X, Position.Y, Position.Z }, d = { Direction.X, Direction.Y, Direction.Z }, lo = { b.Min.X, b.Min.Y, b.Min.Z }, hi = { b.Max.X, b.Max.Y, b.Max.Z };
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-6f) { if (o[i] < lo[i] || o[i] > hi[i]) return null; continue; }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                if (t1 > t2) { var t = t1; t1 = t2; t2 = t; }
                tmin = Math.Max(tmin, t1); tmax = Math.Min(tmax, t2);
                if (tmin > tmax) return null;
            }
            return tmin;
        }
        /// <summary>Nearest root of |P + tD - C| = r: 0 when the origin is inside, null on a miss or behind.</summary>
        public float? Intersects(BoundingSphere s)
        {
            Vector3 m = s.Center - Position;
            float r2 = s.Radius * s.Radius, l2 = m.LengthSquared();
            if (l2 <= r2) return 0;
            float b = Vector3.Dot(m, Direction);
            if (b < 0) return null;
            float dl = Direction.LengthSquared(), h = b * b - dl * (l2 - r2);
            if (h < 0) return null;
            return (b - (float)Math.Sqrt(h)) / dl;
        }
        public bool Equals(Ray o) => Position == o.Position && Direction == o.Direction;
        public override bool Equals(object o) => o is Ray r && Equals(r);
        public override int GetHashCode() => Position.GetHashCode() ^ Direction.GetHashCode();
        public static bool operator ==(Ray a, Ray b) => a.Equals(b);
        public static bool operator !=(Ray a, Ray b) => !a.Equals(b);
        public override string ToString() => "{Position:" + Position + " Direction:" + Direction + "}";
    }

    [Serializable]
    public struct BoundingBox
    {
        public Vector3 Min, Max;
        public BoundingBox(Vector3 min, Vector3 max) { Min = min; Max = max; }
        public float? Intersects(Ray r) => r.Intersects(this);
    }

    [Serializable]
    public struct BoundingSphere
    {
        public Vector3 Center;
        public float Radius;
        public BoundingSphere(Vector3 center, float radius) { Center = center; Radius = radius; }
        public float? Intersects(Ray r) => r.Intersects(this);
        public void Intersects(ref Ray r, out float? result) { result = r.Intersects(this); }
    }
}
