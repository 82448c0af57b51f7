using System;

namespace TeltaZo
{
    /// <summary>Plane angle, kept in radians.</summary>
    public class Angle
    {
        public enum NormalizationType { V0_360, Pm180 }

        public double rad;

        public Angle() { }
        public Angle(double radians) { rad = radians; }
        /// <summary>value measured in unit (Angle.Rad or Angle.Deg).</summary>
        public Angle(double value, Angle unit) { rad = value * unit.rad; }
        public Angle(Angle a) { rad = a.rad; }
        /// <summary>Direction of the vector v.</summary>
        public Angle(Point2d v) { rad = v.Angle.rad; }

        public static Angle Rad => new Angle(1.0);
        public static Angle Deg => new Angle(Math.PI / 180.0);
        public static Angle Pi => new Angle(Math.PI);
        public static Angle PI => new Angle(Math.PI);
        public static Angle HALF_PI => new Angle(Math.PI / 2);
        public static Angle TWO_PI => new Angle(2 * Math.PI);
        public static Angle D90 => new Angle(Math.PI / 2);
        public static Angle D180 => new Angle(Math.PI);
        public static Angle Radians(double v) => new Angle(v);

        public double degrees => rad * 180.0 / Math.PI;
        public double sin => Math.Sin(rad);
        public double cos => Math.Cos(rad);
        public double Sin => sin;
        public double Cos => cos;
        public double _sin => sin;
        public double _cos => cos;

        /// <summary>Same direction brought into [0, 2pi) or (-pi, pi].</summary>
        public Angle Normalized(NormalizationType type)
        {
            double r = rad % (2 * Math.PI);
            if (r < 0) r += 2 * Math.PI;
            if (type == NormalizationType.Pm180 && r > Math.PI) r -= 2 * Math.PI;
            return new Angle(r);
        }

        public static implicit operator double(Angle a) => a.rad;
        public static Angle operator +(Angle a, Angle b) => new Angle(a.rad + b.rad);
        public static Angle operator -(Angle a, Angle b) => new Angle(a.rad - b.rad);
        public static Angle operator -(Angle a) => new Angle(-a.rad);
        public static Angle operator *(Angle a, double k) => new Angle(a.rad * k);
        public static Angle operator *(double k, Angle a) => new Angle(a.rad * k);
        public static Angle operator /(Angle a, double k) => new Angle(a.rad / k);
        public static bool operator <(Angle a, Angle b) => a.rad < b.rad;
        public static bool operator >(Angle a, Angle b) => a.rad > b.rad;
        public static bool operator ==(Angle a, Angle b) => ReferenceEquals(a, b) || (!ReferenceEquals(a, null) && !ReferenceEquals(b, null) && Math.Abs(a.rad - b.rad) < 1e-12);
        public static bool operator !=(Angle a, Angle b) => !(a == b);
        public override bool Equals(object obj) => obj is Angle a && this == a;
        public override int GetHashCode() => 0;
    }
}
