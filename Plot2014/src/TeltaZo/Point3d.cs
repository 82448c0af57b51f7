 /*
  * Represents a point or vector with three double coordinates, where Defs.Null in any coordinate
  * marks it as undefined. Mutators such as Set, Assign, Normalize, Abs, Invert and Transform
  * change the instance in place, while most operators and the abs, normalized and inverted
  * properties build a copy first through the copy constructor. Arithmetic, normalization and
  * transforms consult VectorMaster.IsCoherent before changing anything, and transforms treat the
  * point as a homogeneous row vector. The point also converts to and from Point2d, a
  * semicolon-separated string, a JSON dictionary and .NET ISerializable data keyed x, y and z.
  */
 using System;
using System.Collections.Generic;

using System.Globalization;
using System.Xml.Serialization;
using System.Runtime.Serialization;

namespace TeltaZo
{
    [Serializable]
    [AlternateNames("TeltaZo.TPoint3d")]
    [Serialize("TeltaZo.Point3d")]
    public partial class Point3d : ISerializableAsValue, ICloneable<Point3d>, IDeepCopy, System.Runtime.Serialization.ISerializable
    {
        #region PointFiberCore.cs
        /// <summary>
        /// Raw coordinates shared by every member and internal, so other types in the assembly can
        /// read them directly. The parameterless constructor leaves them at 0.0, and Defs.Null in
        /// any one of them makes isNull true.
        /// </summary>
        internal double _x, _y, _z;

        //Constructors
        //-------------------------------------------------------------------------
        public Point3d()
        {
        }

        /// <summary>
        /// The Defs.TNull argument only selects this overload; it builds a Null point with all
        /// three coordinates set to Defs.Null.
        /// </summary>
        public Point3d(Defs.TNull dummy)
        {
            this._x = Defs.Null;
            this._y = Defs.Null;
            this._z = Defs.Null;
        }

        /// <summary>
        /// 2D overload; z defaults to 0.0, so (2, 3) becomes (2, 3, 0).
        /// </summary>
        public Point3d(double x, double y)
        {
            this._x = x;
            this._y = y;
            this._z = 0.0;
        }

        public Point3d(double x, double y, double z)
        {
            this._x = x;
            this._y = y;
            this._z = z;
        }

        public Point3d(Point2d p, double _z = 0.0)
        {
            this._x = p.x;
            this._y = p.y;
            this._z = _z;
        }

        /// <summary>
        /// Copy constructor used by Copy, Clone and the arithmetic operators, so those operators
        /// return new points and leave their operands unchanged.
        /// </summary>
        public Point3d(Point3d obj)
        {
            this._x = obj._x;
            this._y = obj._y;
            this._z = obj._z;
        }

        /// <summary>
        /// Deserialization constructor for ISerializable; the keys x, y and z must match those
        /// written by GetObjectData.
        /// </summary>
        protected Point3d(SerializationInfo info, StreamingContext context)
        {
            this.x = info.GetDouble("x");
            this.y = info.GetDouble("y");
            this.z = info.GetDouble("z");
        }

        //Properties
        //-------------------------------------------------------------------------

        [Serialize("x")]
        public double x
        {
            get { return _x; }
            set { _x = value; }
        }

        [Serialize("y")]
        public double y
        {
            get { return _y; }
            set { _y = value; }
        }
        [Serialize("z")]
        public double z
        {
            get { return _z; }
            set { _z = value; }
        }

        //Operators
        //-------------------------------------------------------------------------
        public static implicit operator Point3d(Defs.TNull obj)
        {
            // Lets a Defs.TNull value be assigned directly, yielding a Null point just like the
            // TNull constructor.
            return new Point3d(Defs.Null, Defs.Null, Defs.Null);
        }

        public static implicit operator Point3d(Point2d obj)
        {
            // Widening from Point2d keeps x and y and sets z to 0.0 through the two-argument
            // constructor.
            return new Point3d(obj.x, obj.y);
        }

        /// <summary>
        /// Index 0, 1 and 2 map to x, y and z; any other index throws ArgumentException in both
        /// getter and setter. Abs and isPositive use it to read the dominant coordinate.
        /// </summary>
        public double this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0:
                        return _x;
                    case 1:
                        return _y;
                    case 2:
                        return _z;
                }
                throw new ArgumentException("Point3d[index]: Wrong index.");
            }

            set
            {
                switch (index)
                {
                    case 0:
                        _x = value;
                        break;
                    case 1:
                        _y = value;
                        break;
                    case 2:
                        _z = value;
                        break;
                    default:
                        throw new ArgumentException("Point3d[index]: Wrong index.");
                }

            }
        }

        public bool isNull
        {
            // A point counts as Null when any single coordinate equals Defs.Null, not only when
            // all three do.
            get { return _x == Defs.Null || _y == Defs.Null || _z == Defs.Null; }
        }

        //IsNull
        //-------------------------------------------------------------------------
        public bool IsNull()
        {
            return isNull;
        }

        //ToString
        //-------------------------------------------------------------------------
        public override string ToString()
        {
            // Null coordinates print as the word Null, so a point from the TNull constructor
            // prints (Null, Null, Null).
            string s = "(";
            s += _x == Defs.Null ? "Null" : _x.ToString("G", CultureInfo.InvariantCulture);
            s += ", ";
            s += _y == Defs.Null ? "Null" : _y.ToString("G", CultureInfo.InvariantCulture);
            s += ", ";
            s += _z == Defs.Null ? "Null" : _z.ToString("G");
            s += ")";
            return s;
        }

        //Copy
        //-------------------------------------------------------------------------
        public Point3d Copy()
        {
            return new Point3d(this);                   //return a copy of the object
        }

        //Set
        //-------------------------------------------------------------------------
        public Point3d Set(double x, double y, double z)
        {
            // Assigns through the properties and returns this so calls can be chained.
            this.x = x;
            this.y = y;
            this.z = z;
            return this;
        }

        public Point3d Set(Point3d p)
        {
            // A null argument turns this point into a Null point rather than throwing.
            return Set(p != null ? p.x : Defs.Null, p != null ? p.y : Defs.Null, p != null ? p.z : Defs.Null);
        }

        public Point3d Set(Point2d p, double z = 0.0)
        {
            // Takes x and y from the 2D point and z from the argument; a null point sets x and y
            // to Defs.Null, which is enough for isNull to be true.
            return Set(p != null ? p.x : Defs.Null, p != null ? p.y : Defs.Null, z);
        }

        public void Assign(Defs.TNull dummy)
        {            //self = Null
            _x = Defs.Null;
            _y = Defs.Null;
            _z = Defs.Null;
        }

        /// <summary>
        /// The Assign overloads forward to Set and drop its return value.
        /// </summary>
        public void Assign(Point3d p)
        {
            this.Set(p);
        }

        public void Assign(double x, double y, double z)
        {
            this.Set(x, y, z);
        }

        //isZero
        //-------------------------------------------------------------------------
        public bool isZero
        {
            // True when the distance to the origin is near zero according to AlmostZero.
            get { return Dist().AlmostZero() ? true : false; }
        }

        //length
        //-------------------------------------------------------------------------
        public double length
        {
            // Euclidean length, the same formula as Dist(); (3, 4, 0) gives 5.
            get { return Math.Sqrt(_x * _x + _y * _y + _z * _z); }
        }
        //lengthQ
        //-------------------------------------------------------------------------
        public double lengthQ
        {
            get { return Dist(new Point3d()); }
        }

        //DistQ
        //-------------------------------------------------------------------
        public double DistQ(Point3d p2)
        {
            // A Null point on either side, or a null p2, returns Defs.Null instead of a distance,
            // so callers must check for it.
            if (isNull || p2 == null || p2.isNull)
            {
                return Defs.Null;
            }

            else
            {
                double dx = (_x - p2._x), dy = (_y - p2._y), dz = (z - p2.z);
                // The result is the largest absolute coordinate difference, not a Euclidean
                // distance: (0, 0, 0) to (3, -4, 1) gives 4.
                return Math.Max(Math.Max(Math.Abs(dx), Math.Abs(dy)), Math.Abs(dz));
            }
        }

        //IsInside
        //-------------------------------------------------------------------
        public bool IsInside(PolygBoolean.PolygBoolean3D pb)
        {
            // Membership is decided entirely by the PolygBoolean3D instance.
            return pb.Contains(this);
        }

        //Normalize
        //-------------------------------------------------------------------
        public void Normalize()
        {
            // Points rejected by VectorMaster.IsCoherent are left as they are.
            if (!VectorMaster.IsCoherent(this))
            {
                return;
            }

            double L = length;
            // A near-zero length is skipped so it is never divided by; the vector then stays
            // unchanged, so the result is not guaranteed to have unit length.
            if (MathHelp.AlmostZero(L))
            {
                return;
            }

            // Example: (3, 4, 0) with L = 5 becomes (0.6, 0.8, 0).
            _x /= L;
            _y /= L;
            _z /= L;
        }

        //Abs
        //-------------------------------------------------------------------
        public void Abs()
        {
            if (!VectorMaster.IsCoherent(this)) return;

            // N is the index of the coordinate with the largest magnitude, ties going to x and
            // then y; (1, -3, 2) gives N = 1.
            int N = (Math.Abs(_x) >= Math.Abs(_y)) && (Math.Abs(_x) >= Math.Abs(_z)) ? 0 : (Math.Abs(_y) >= Math.Abs(_z)) ? 1 : 2;
            // If even the dominant coordinate is near zero, the whole vector is snapped to exactly
            // zero.
            if (MathHelp.AlmostZero(this[N]))
            {
                _x = 0;
                _y = 0;
                _z = 0;
                return;
            }
            // Otherwise the sign is flipped so the dominant coordinate ends positive: (1, -3, 2)
            // becomes (-1, 3, -2), which makes v and -v map to the same result.
            if (this[N] > 0) return;

            _x = -_x;
            _y = -_y;
            _z = -_z;
        }

        //isPositive
        //-------------------------------------------------------------------
        public bool isPositive
        {
            get
            {
                // Mirrors Abs: a point that IsCoherent rejects reports true, just as Abs leaves it
                // unflipped.
                if (!VectorMaster.IsCoherent(this)) return true;

                // Same dominant-coordinate choice as Abs, so isPositive is false exactly when Abs
                // would negate the vector.
                int N = (Math.Abs(_x) >= Math.Abs(_y)) && (Math.Abs(_x) >= Math.Abs(_z)) ? 0 : (Math.Abs(_y) >= Math.Abs(_z)) ? 1 : 2;
                if (MathHelp.AlmostZero(this[N]))
                {
                    _x = 0;
                    _y = 0;
                    _z = 0;
                    return true;
                }
                if (this[N] > 0) return true;

                return false;
            }
        }

        public Point3d abs
        {
            // abs, normalized and inverted work on a copy, so the original point is left as it
            // was.
            get { Point3d p = Copy(); p.Abs(); return p; }
        }

        public Point3d normalized
        {
            get { Point3d p = Copy(); p.Normalize(); return p; }
        }

        //Invert
        //-------------------------------------------------------------------
        public void Invert()
        {
            // Non-coherent points are left unchanged rather than negated.
            if (!VectorMaster.IsCoherent(this))
            {
                return;
            }
            _x = -_x;
            _y = -_y;
            _z = -_z;
        }

        public Point3d inverted
        {
            get { Point3d p = Copy(); p.Invert(); return p; }
        }

        //Dist
        //-------------------------------------------------------------------
        public double Dist()
        {
            return Math.Sqrt(_x * _x + _y * _y + _z * _z);          // distance to origin
        }

        public double Dist(Point3d p2)
        {
            double dx = _x - p2._x, dy = _y - p2._y, dz = _z - p2._z;
            return Math.Sqrt(dx * dx + dy * dy + dz * dz);          // point to point distance
        }

        //* -- transformation
        public static Point3d operator *(Point3d p, Transform2d t)
        {
            // Works on a clone, so it throws where Transform throws and yields a Null point when
            // the homogeneous weight is near zero.
            Point3d v = p.Clone();
            v.Transform(t);
            return v;
        }

        public static Point3d operator *(Point3d p, Transform3d t)
        {
            // Unlike the arithmetic operators, a non-coherent point throws ArgumentException
            // instead of passing through unchanged.
            if (!VectorMaster.IsCoherent(p))
            {
                throw new ArgumentException(Defs.UnexpectedError);
            }

            // Treats the point as the row vector (x, y, z, 1) multiplied by the 4x4 matrix t, so a
            // translation sits in row 3 at t[3,0], t[3,1] and t[3,2].
            double rx = p._x;
            double ry = p._y;
            double rz = p._z;
            double rw = 1;
            double x = t[0, 0]; //m_11;
            double y = t[0, 1]; //m_12;
            double z = t[0, 2]; //m_13;
            double w = t[0, 3]; //m_14;
            double x1 = t[1, 0]; //m_21;
            double y1 = t[1, 1]; //m_22;
            double z1 = t[1, 2]; //m_23;
            double w1 = t[1, 3]; //m_24;
            double x2 = t[2, 0]; //m_31;
            double y2 = t[2, 1]; //m_32;
            double z2 = t[2, 2]; //m_33;
            double w2 = t[2, 3]; //m_34;
            double x3 = t[3, 0]; //m_41;
            double y3 = t[3, 1]; //m_42;
            double z3 = t[3, 2]; //m_43;
            double w3 = t[3, 3]; //m_44;
            double x4 = rx * x + ry * x1 + rz * x2 + rw * x3;
            double y4 = rx * y + ry * y1 + rz * y2 + rw * y3;
            double z4 = rx * z + ry * z1 + rz * z2 + rw * z3;
            // w4 is the homogeneous weight; for an affine matrix whose last column is (0, 0, 0, 1)
            // it equals 1 and the division changes nothing.
            double w4 = rx * w + ry * w1 + rz * w2 + rw * w3;
            Point3d rv = new Point3d();
            if (Math.Abs(w4) > 1e-8)
            {
                rv.x = x4 / w4;
                rv.y = y4 / w4;
                rv.z = z4 / w4;
            }
            return rv;
        }

        public static implicit operator bool(Point3d p)
        {
            // Allows tests such as if (p): true only for a non-null reference with no Defs.Null
            // coordinate, the opposite of isNull for non-null points.
            return p != null && p._x != Defs.Null && p._y != Defs.Null && p._z != Defs.Null;
        }

        //* -- addition

        public static Point3d operator +(Point3d p, double v)
        {
            // Adds the scalar to each coordinate of a copy, so (1, 2, 3) + 1 gives (2, 3, 4); a
            // point that IsCoherent rejects comes back as an unchanged copy. The other scalar
            // operators follow the same pattern.
            Point3d pr = new Point3d(p);
            if (VectorMaster.IsCoherent(pr))
            {
                pr._x += v;
                pr._y += v;
                pr._z += v;
            }
            return pr;
        }

        public static Point3d operator -(Point3d p, double v)
        {
            Point3d pr = new Point3d(p);
            if (VectorMaster.IsCoherent(pr))
            {
                pr._x -= v;
                pr._y -= v;
                pr._z -= v;
            }
            return pr;
        }

        //* -- scale

        public static Point3d operator *(Point3d p, double v)
        {
            Point3d pr = new Point3d(p);
            if (VectorMaster.IsCoherent(pr))
            {
                pr._x *= v;
                pr._y *= v;
                pr._z *= v;
            }
            return pr;
        }

        public static Point3d operator *(double v, Point3d p)
        {
            Point3d pr = new Point3d(p);
            if (VectorMaster.IsCoherent(pr))
            {
                pr._x *= v;
                pr._y *= v;
                pr._z *= v;
            }
            return pr;
        }

        public static Point3d operator /(Point3d p, double v)
        {
            Point3d pr = new Point3d(p);
            if (VectorMaster.IsCoherent(pr))
            {
                // Division by zero follows IEEE rules: nonzero coordinates become infinite and
                // zero coordinates become NaN.
                pr._x /= v;
                pr._y /= v;
                pr._z /= v;
            }
            return pr;
        }

        //* -- addition

        public static Point3d operator +(Point3d p, Point3d p2)
        {
            // Only the left operand goes through IsCoherent; if it fails, the sum is skipped and a
            // copy of p is returned. Subtraction below works the same way.
            Point3d pr = new Point3d(p);
            if (VectorMaster.IsCoherent(pr))
            {
                pr._x += p2._x;
                pr._y += p2._y;
                pr._z += p2._z;
            }
            return pr;
        }
        //* -- subtraction

        public static Point3d operator -(Point3d p, Point3d p2)
        {
            Point3d pr = new Point3d(p);
            if (VectorMaster.IsCoherent(pr))
            {
                pr._x -= p2._x;
                pr._y -= p2._y;
                pr._z -= p2._z;
            }
            return pr;
        }

        //* -- negation

        public static Point3d operator -(Point3d p)
        {
            Point3d pr = new Point3d(p);
            if (VectorMaster.IsCoherent(pr))
            {
                pr._x = -pr._x;
                pr._y = -pr._y;
                pr._z = -pr._z;
            }
            return pr;
        }

        //* -- inner product -----------------
        public double DotProduct(Point3d p2)
        {
            // Dot product; (1, 2, 3) with (4, 5, 6) gives 4 + 10 + 18 = 32.
            return _x * p2._x + _y * p2._y + _z * p2._z;
        }

        public static double operator *(Point3d p1, Point3d p2)
        {
            // Point * point means the dot product, while ^ gives the cross product.
            return p1.DotProduct(p2);
        }

        //* -- outer product -----------------

        public static Point3d operator ^(Point3d v, Point3d w)
        {
            // Cross product, the same as CrossProduct: (1, 0, 0) ^ (0, 1, 0) gives (0, 0, 1).
            return new Point3d(v._y * w._z - v._z * w._y, v._z * w._x - v._x * w._z, v._x * w._y - v._y * w._x);
        }


        public Point3d CrossProduct(Point3d p2)
        {
            Point3d vRes = new Point3d();

            vRes._x = _y * p2._z - _z * p2._y;
            vRes._y = _z * p2._x - _x * p2._z;
            vRes._z = _x * p2._y - _y * p2._x;
            return vRes;
        }

        public Angle VectorAngle(Point3d p2)
        {
            double L1 = this.length;
            double L2 = p2.length;
            // A zero-length operand has no direction, so a default Angle is returned instead of
            // dividing by zero.
            if ((L1 * L2).AlmostZero())
            {
                return new Angle();
            }
            double cos = this.DotProduct(p2) / (L1 * L2);
            // Rounding can push cos just outside [-1, 1], where Math.Acos returns NaN; these
            // checks clamp it to the two end angles.
            if (cos <= -1)
            {
                return new Angle(Math.PI);
            }
            if (cos >= 1)
            {
                return new Angle();
            }
            // Example: (1, 0, 0) and (0, 1, 0) give cos = 0 and an angle of pi/2 radians.
            return new Angle(Math.Acos(cos), Angle.Rad);
        }

        public void Transform(Transform2d t)
        {
            if (!VectorMaster.IsCoherent(this))
            {
                throw new ArgumentException(Defs.UnexpectedError);
            }

            // Treats (x, y, 1) as a row vector times the 3x3 matrix t and leaves z untouched.
            // Example: the identity with t[2,0] = 5 moves (1, 2) to (6, 2) with w3 = 1.
            double rx = _x;
            double ry = _y;
            double rw = 1;
            double x = t[0, 0]; //m_11;
            double y = t[0, 1]; //m_21;
            double w = t[0, 2]; //m_31;
            double x1 = t[1, 0]; //m_12;
            double y1 = t[1, 1]; //m_22;
            double w1 = t[1, 2]; //m_32;
            double x2 = t[2, 0]; //m_13;
            double y2 = t[2, 1]; //m_23;
            double w2 = t[2, 2]; //m_33;
            double x3 = rx * x + ry * x1 + rw * x2;
            double y3 = rx * y + ry * y1 + rw * y2;
            double w3 = rx * w + ry * w1 + rw * w2;

            // A weight this close to zero cannot be divided by, so the point becomes Null; callers
            // should test isNull afterwards.
            if (Math.Abs(w3) > 1e-8)
            {
                _x = x3 / w3;
                _y = y3 / w3;
            }
            else
            {
                this.Assign(Defs.Null);
            }
        }

        public void Transform(Transform3d t)
        {
            if (!VectorMaster.IsCoherent(this))
            {
                throw new ArgumentException(Defs.UnexpectedError);
            }

            // Same row-vector convention as the Transform3d operator, but updates this point in
            // place.
            double rx = _x;
            double ry = _y;
            double rz = _z;
            double rw = 1;
            double x = t[0, 0]; //m_11;
            double y = t[0, 1]; //m_12;
            double z = t[0, 2]; //m_13;
            double w = t[0, 3]; //m_14;
            double x1 = t[1, 0]; //m_21;
            double y1 = t[1, 1]; //m_22;
            double z1 = t[1, 2]; //m_23;
            double w1 = t[1, 3]; //m_24;
            double x2 = t[2, 0]; //m_31;
            double y2 = t[2, 1]; //m_32;
            double z2 = t[2, 2]; //m_33;
            double w2 = t[2, 3]; //m_34;
            double x3 = t[3, 0]; //m_41;
            double y3 = t[3, 1]; //m_42;
            double z3 = t[3, 2]; //m_43;
            double w3 = t[3, 3]; //m_44;
            double x4 = rx * x + ry * x1 + rz * x2 + rw * x3;
            double y4 = rx * y + ry * y1 + rz * y2 + rw * y3;
            double z4 = rx * z + ry * z1 + rz * z2 + rw * z3;
            double w4 = rx * w + ry * w1 + rz * w2 + rw * w3;

            // As in the 2D case, a weight within 1e-8 of zero turns the point Null.
            if (Math.Abs(w4) > 1e-8)
            {
                _x = x4 / w4;
                _y = y4 / w4;
                _z = z4 / w4;
            }
            else
            {
                this.Assign(Defs.Null);
            }
        }

        /// <summary>
        /// Factory shorthand; z defaults to 0.0.
        /// </summary>
        public static Point3d New(double x, double y, double z = 0.0)
        {
            return new Point3d(x, y, z);
        }

        public Point2d as2d
        {
            // as2d, to2d and To2d all drop z and return a new Point2d.
            get { return To2d(); }
        }

        public Point2d to2d
        {
            get { return To2d(); }
        }

        public Point2d To2d()
        {
            return new Point2d(this.x, this.y);
        }

        //AsJS
        //-------------------------------------------------------------
        public string asJS
        {
            // Builds an object-literal style string of the form {x:…,y:…,z:…} from the
            // DefsLight.DtoS output.
            get { return "{x:" + DefsLight.DtoS(_x, false) + ",y:" + DefsLight.DtoS(_y, false) + ",z:" + DefsLight.DtoS(_z, false) + "}"; }
        }

        public string SerializableValue
        {
            // Three values separated by ';' in x, y, z order, which the setter splits back apart.
            get { return DefsLight.DtoS(_x, false) + ";" + DefsLight.DtoS(_y, false) + ";" + DefsLight.DtoS(_z, false); }
            set
            {
                // Failures are swallowed: with fewer than three parts the index error is caught
                // after the earlier fields are set, so "1;2" updates x and y and keeps the old z;
                // a null string changes nothing.
                try
                {
                    string[] P = value.Split(new char[] { ';' });
                    _x = DefsLight.StoD(P[0]);
                    _y = DefsLight.StoD(P[1]);
                    _z = DefsLight.StoD(P[2]);
                }
                catch { }
            }
        }

        /// <summary>
        /// Same as Copy; fulfils ICloneable&lt;Point3d&gt;.
        /// </summary>
        public Point3d Clone()
        {
            return new Point3d(this);
        }

        //ReadFromJSon
        //--------------------------------------------------------------
        public static Point3d ReadFromJSon(Dictionary<string, object> Data)
        {
            // Starts at (0, 0, 0), so a missing key leaves that coordinate at 0.
            Point3d p = new Point3d();
            foreach (string Name in Data.Keys)
            {
                object O = Data[Name];
                // Int32, double and decimal values are converted; a value of any other type is
                // read as 0.0.
                double Value = 0.0;
                if (O is Int32)
                {
                    Value = (Int32)O;
                }
                else if (O is double)
                {
                    Value = (double)O;
                }
                else if (O is decimal)
                {
                    Value = (double)((decimal)O);
                }

                // Keys other than x, y and z are ignored, and matching is case-sensitive.
                switch (Name)
                {
                    case "x":
                        p._x = Value;
                        break;
                    case "y":
                        p._y = Value;
                        break;
                    case "z":
                        p._z = Value;
                        break;
                }
            }
            return p;
        }

        void System.Runtime.Serialization.ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // These keys must match those read by the protected deserialization constructor.
            info.AddValue("x", _x);
            info.AddValue("y", _y);
            info.AddValue("z", _z);
        }
    }
    #endregion
}
