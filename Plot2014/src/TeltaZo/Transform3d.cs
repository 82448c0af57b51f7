/*
 * Represents a 4x4 transformation matrix for 3D points, kept in row-vector form. Translation sits
 * in row 3, and composition reads left to right, so A * B applies A first and then B. Static
 * factories build identity, rotation, scale, move, perspective and fitting matrices, and callers
 * chain them with the * operator. The inverse and transpose are computed fresh on every read. Two
 * serialization routes share the same row-major element order: the SerializationInfo pair with
 * keys "p" + row + column, and a separator-joined text value.
 */
using System;
using TeltaZo;
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace TeltaZo
{
    [Serialize("TeltaZo.Transform3d", null, true, int.MaxValue, false, 0, false, false, false)]
    [AlternateNames("Transform3d")]
    public partial class Transform3d : Matrix, ICopyable<Transform3d>, System.Runtime.Serialization.ISerializable, ICloneable<Transform3d>, ISerializableAsValue
    {

        /// <summary>
        /// Reads the 16 elements under the same keys GetObjectData writes (for example "p23" for
        /// row 2, column 3), so the two must stay in step.
        /// </summary>
        public Transform3d(SerializationInfo info,StreamingContext context) : base(4, 4) 
        {
            for(var i = 0;i < 4;i++)
            {
                for(var j = 0;j < 4;j++)
                {
                    this[i,j] = info.GetDouble("p"+i+""+j);
                }
            }
        }

        /// <summary>
        /// Starts from the identity matrix. Every factory below depends on this and overwrites only
        /// the elements it needs.
        /// </summary>
        public Transform3d() : base(4, 4)
        {
            this[0, 0] = 1;
            this[1, 1] = 1;
            this[2, 2] = 1;
            this[3, 3] = 1;
        }

        public Transform3d(Transform3d obj) : base(obj)
        {

        }

        /// <summary>
        /// Embeds a 3x3 2D transform into 4x4 form. The 2D homogeneous row and column (index 2)
        /// move to index 3, and the z row and column stay identity, so a 2D translation in row 2
        /// becomes row 3 here and z passes through unchanged.
        /// </summary>
        public Transform3d(Transform2d obj) : base(4, 4)
        {
            this[0, 0] = obj[0, 0];
            this[0, 1] = obj[0, 1];
            this[0, 3] = obj[0, 2];
            this[1, 0] = obj[1, 0];
            this[1, 1] = obj[1, 1];
            this[1, 3] = obj[1, 2];
            this[2, 2] = 1;
            this[3, 0] = obj[2, 0];
            this[3, 1] = obj[2, 1];
            this[3, 3] = obj[2, 2];
        }

        /// <summary>
        /// Copy and Clone both go through the copy constructor and return a new independent
        /// instance.
        /// </summary>
        public Transform3d Copy()
        {
            return new Transform3d(this);
        }

        public Transform3d Clone()
        {
            return new Transform3d(this);
        }

        public void Assign(Transform3d obj)
        {
            base.Assign(obj);
        }

        /// <summary>
        /// base.Clear is followed by restoring the diagonal, so a cleared transform is the identity
        /// and not the all-zero matrix.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            this[0, 0] = 1;
            this[1, 1] = 1;
            this[2, 2] = 1;
            this[3, 3] = 1;
        }

        /// <summary>
        /// Lets a Transform2d be passed wherever a Transform3d is expected, using the embedding
        /// constructor.
        /// </summary>
        public static implicit operator Transform3d(Transform2d obj)
        {
            return new Transform3d(obj);
        }

        /////<summary>Ritorna l'inversa della matrice di trasformazione</summary>
        [Obsolete("Usa la proprietà Transform3d.inverted")]
        public Transform3d Inverted()
        {
            // Thin wrapper over the property, so each call computes a new inverse.
            return this.inverted;
        }

        /////<summary>Ritorna l'inversa della matrice di trasformazione</summary>
        public Transform3d inverted
        {
            get
            {
                // Begins as identity, but every one of the 16 elements is overwritten below.
                var inverse = new Transform3d();
                
                double a11 = this[0, 0], a12 = this[0, 1], a13 = this[0, 2], a14 = this[0, 3];
                double a21 = this[1, 0], a22 = this[1, 1], a23 = this[1, 2], a24 = this[1, 3];
                double a31 = this[2, 0], a32 = this[2, 1], a33 = this[2, 2], a34 = this[2, 3];
                double a41 = this[3, 0], a42 = this[3, 1], a43 = this[3, 2], a44 = this[3, 3];
                // Determinant by full cofactor expansion over all 24 permutations of the four
                // rows, for example a11*a22*a33*a44 for the identity permutation.
                double d = 0 +a11*a22*a33*a44 -a11*a22*a34*a43 -a11*a32*a23*a44 +a11*a32*a24*a43 +a11*a42*a23*a34 -a11*a42*a24*a33
                    -a21*a12*a33*a44 +a21*a12*a34*a43 +a21*a32*a13*a44 -a21*a32*a14*a43 -a21*a42*a13*a34 +a21*a42*a14*a33
                    +a31*a12*a23*a44 -a31*a12*a24*a43 -a31*a22*a13*a44 +a31*a22*a14*a43 +a31*a42*a13*a24 -a31*a42*a14*a23
                    -a41*a12*a23*a34 +a41*a12*a24*a33 +a41*a22*a13*a34 -a41*a22*a14*a33 -a41*a32*a13*a24 +a41*a32*a14*a23;
                // The singular test scales d by 1000, so it throws once |d| < 1e-11. A Scale(1e-4)
                // matrix (d = 1e-12) is rejected this way.
                if (Math.Abs(1000 * d) < 1E-8) throw new Exception(Properties.Resources.PrSingularMatrix);
                // Each element is a 3x3 cofactor with checkerboard sign, transposed (the adjugate)
                // and then divided by d.
                inverse[0, 0] = ( +a22*a33*a44 -a22*a34*a43 -a32*a23*a44 +a32*a24*a43 +a42*a23*a34 -a42*a24*a33) / d;
                inverse[0, 1] = -(a12*a33*a44 -a12*a34*a43 -a32*a13*a44 +a32*a14*a43 +a42*a13*a34 -a42*a14*a33) / d;
                inverse[0, 2] = ( +a12*a23*a44 -a12*a24*a43 -a22*a13*a44 +a22*a14*a43 +a42*a13*a24 -a42*a14*a23) / d;
                inverse[0, 3] = -(a12*a23*a34 -a12*a24*a33 -a22*a13*a34 +a22*a14*a33 +a32*a13*a24 -a32*a14*a23) / d;
                inverse[1, 0] = -(a21*a33*a44 -a21*a34*a43 -a31*a23*a44 +a31*a24*a43 +a41*a23*a34 -a41*a24*a33) / d;
                inverse[1, 1] = ( +a11*a33*a44 -a11*a34*a43 -a31*a13*a44 +a31*a14*a43 +a41*a13*a34 -a41*a14*a33) / d;
                inverse[1, 2] = -(a11*a23*a44 -a11*a24*a43 -a21*a13*a44 +a21*a14*a43 +a41*a13*a24 -a41*a14*a23) / d;
                inverse[1, 3] = ( +a11*a23*a34 -a11*a24*a33 -a21*a13*a34 +a21*a14*a33 +a31*a13*a24 -a31*a14*a23) / d;
                inverse[2, 0] = ( +a21*a32*a44 -a21*a34*a42 -a31*a22*a44 +a31*a24*a42 +a41*a22*a34 -a41*a24*a32) / d;
                inverse[2, 1] = -(a11*a32*a44 -a11*a34*a42 -a31*a12*a44 +a31*a14*a42 +a41*a12*a34 -a41*a14*a32) / d;
                inverse[2, 2] = ( +a11*a22*a44 -a11*a24*a42 -a21*a12*a44 +a21*a14*a42 +a41*a12*a24 -a41*a14*a22) / d;
                inverse[2, 3] = -(a11*a22*a34 -a11*a24*a32 -a21*a12*a34 +a21*a14*a32 +a31*a12*a24 -a31*a14*a22) / d;
                inverse[3, 0] = -(a21*a32*a43 -a21*a33*a42 -a31*a22*a43 +a31*a23*a42 +a41*a22*a33 -a41*a23*a32) / d;
                inverse[3, 1] = ( +a11*a32*a43 -a11*a33*a42 -a31*a12*a43 +a31*a13*a42 +a41*a12*a33 -a41*a13*a32) / d;
                inverse[3, 2] = -(a11*a22*a43 -a11*a23*a42 -a21*a12*a43 +a21*a13*a42 +a41*a12*a23 -a41*a13*a22) / d;
                inverse[3, 3] = ( +a11*a22*a33 -a11*a23*a32 -a21*a12*a33 +a21*a13*a32 +a31*a12*a23 -a31*a13*a22) / d;
                return inverse;
            }
        }

        ///<summary>Ritorna la trasposta della matrice di trasformazione</summary>
        [Obsolete("Usa la proprietà Transform3d.transposed")]
        public Transform3d Transposed()
        {
            return this.transposed;
        }
        ///<summary>Ritorna la trasposta della matrice di trasformazione</summary>
        public Transform3d transposed
        {
            get
            {
                var transpose = new Transform3d();
                // Writes into a new matrix, so the source is never read after being changed.
                for (int i = 0; i < 4; i++)
                {
                    for (int j = 0; j < 4; j++)
                        transpose[i, j] = this[j, i];
                }
                return transpose;
            }
        }

        ///<summary>Prodotto di due matrici di trasformazione</summary>
        public static Transform3d operator *(Transform3d t1, Transform3d t2)
        {
            // Standard row-by-column product, m[i,j] = sum over k of t1[i,k]*t2[k,j]. Because the
            // result is a new object, `T *= X` is safe. Order matters: Move(1,0)*Scale(2,2,2)
            // leaves (2,0,0) in row 3, because the move is scaled as well.
            var m = new Transform3d();
            double a11 = t1[0, 0], a12 = t1[0, 1], a13 = t1[0, 2], a14 = t1[0, 3];
            double a21 = t1[1, 0], a22 = t1[1, 1], a23 = t1[1, 2], a24 = t1[1, 3];
            double a31 = t1[2, 0], a32 = t1[2, 1], a33 = t1[2, 2], a34 = t1[2, 3];
            double a41 = t1[3, 0], a42 = t1[3, 1], a43 = t1[3, 2], a44 = t1[3, 3];
            double b11 = t2[0, 0], b12 = t2[0, 1], b13 = t2[0, 2], b14 = t2[0, 3];
            double b21 = t2[1, 0], b22 = t2[1, 1], b23 = t2[1, 2], b24 = t2[1, 3];
            double b31 = t2[2, 0], b32 = t2[2, 1], b33 = t2[2, 2], b34 = t2[2, 3];
            double b41 = t2[3, 0], b42 = t2[3, 1], b43 = t2[3, 2], b44 = t2[3, 3];

            m[0, 0] = a11 * b11 + a12 * b21 + a13 * b31 + a14 * b41;
            m[0, 1] = a11 * b12 + a12 * b22 + a13 * b32 + a14 * b42;
            m[0, 2] = a11 * b13 + a12 * b23 + a13 * b33 + a14 * b43;
            m[0, 3] = a11 * b14 + a12 * b24 + a13 * b34 + a14 * b44;
            m[1, 0] = a21 * b11 + a22 * b21 + a23 * b31 + a24 * b41;
            m[1, 1] = a21 * b12 + a22 * b22 + a23 * b32 + a24 * b42;
            m[1, 2] = a21 * b13 + a22 * b23 + a23 * b33 + a24 * b43;
            m[1, 3] = a21 * b14 + a22 * b24 + a23 * b34 + a24 * b44;
            m[2, 0] = a31 * b11 + a32 * b21 + a33 * b31 + a34 * b41;
            m[2, 1] = a31 * b12 + a32 * b22 + a33 * b32 + a34 * b42;
            m[2, 2] = a31 * b13 + a32 * b23 + a33 * b33 + a34 * b43;
            m[2, 3] = a31 * b14 + a32 * b24 + a33 * b34 + a34 * b44;
            m[3, 0] = a41 * b11 + a42 * b21 + a43 * b31 + a44 * b41;
            m[3, 1] = a41 * b12 + a42 * b22 + a43 * b32 + a44 * b42;
            m[3, 2] = a41 * b13 + a42 * b23 + a43 * b33 + a44 * b43;
            m[3, 3] = a41 * b14 + a42 * b24 + a43 * b34 + a44 * b44;
            return m;
        }

        ///<summary>Prodotto di un vettore 3d per una matrice di trasformazione</summary>
        public static List<Point3d> operator *(List<Point3d> a, Transform3d t)
        {
            // Returns a new list in the same order, with each point multiplied by t; the input
            // list is left unchanged and an empty list gives an empty result.
            var r = new List<Point3d>();
            for (int i = 0; i < a.Count; i++)
                r.Add(a[i] * t);
            return r;
        }

        ///<summary>Restuisce lo scala media della matrice di proiezione</summary>
        public double scale
        {
            get
            {
                // Measures how far the images of the points (0,0) and (1,0) end up from each
                // other, so only stretching along the x axis is reflected.
                var q1 = new Point3d(0, 0);
                q1 = q1 * this;
                return ((new Point3d(1, 0))*this - q1).length;
            }
        }

        ///<summary> Legge l'angolo di rotazione degli assi della matrice</summary>
        public Angle angle
        {
            get
            {
                // Maps the unit segment along x through the matrix and reads its direction.
                var p1 = new Line3d(0, 0, 0, 1, 0, 0);
                p1 = p1 * this;
                // The result is the sum of two angles: the heading of the mapped segment in the XY
                // plane, and its tilt atan2(-dz, horizontal length). A pure RotateZ of 30 degrees
                // gives 30 degrees plus 0.
                return (new Angle(Math.Atan2(p1.p2.y - p1.p1.y, p1.p2.x - p1.p1.x)) +
                       new Angle(Math.Atan2(-(p1.p2.z - p1.p1.z), Math.Sqrt((p1.p2.x - p1.p1.x) * (p1.p2.x - p1.p1.x) + (p1.p2.y - p1.p1.y) * (p1.p2.y - p1.p1.y)))));
            }
        }
        ///<summary> Se la matrice è 3d ritorna falso</summary>
        public bool is2d
        {
            get
            {
                // Only off-diagonal elements of the upper 3x3 block are checked, and they must be
                // exactly zero. Translation in row 3 and column 3 is ignored, so Move(1,2,3) still
                // counts as 2D while any rotation about X or Y does not.
                for (int i = 0; i < 3; i++)
                {
                    for (int j = 0; j < 3; j++)
                    {
                        if (i != j)
                        {
                            if (!this[i, j].Equals(0))
                                return false;
                        }
                    }
                }
                return true;
            }
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Row-major order with keys matching the deserializing constructor.
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    info.AddValue("p" + i + "" + j, this[i, j]);
                }
            }
        }

        /// <summary>
        /// Conversion back to 2D is done entirely by the Transform2d constructor.
        /// </summary>
        public Transform2d To2d()
        {
            return new Transform2d(this);
        }

        /// <summary>
        /// The Angle overloads forward the angle's sine and cosine to the (s, c) overloads.
        /// </summary>
        public static Transform3d RotateX(Angle Angle)
        {
            return RotateX(Angle.Sin, Angle.Cos);
        }

        public static Transform3d RotateY(Angle Angle)
        {
            return RotateY(Angle.Sin, Angle.Cos);
        }

        public static Transform3d RotateZ(Angle Angle)
        {
            return RotateZ(Angle.Sin, Angle.Cos);
        }

        public static Transform3d RotateX(double s,double c)
        {
            var rot = new Transform3d();
            // When both s and c are zero there is no direction, and the identity is returned
            // unchanged.
            if (!s.Equals(0) || !c.Equals(0))
            {
                // Normalizing makes any (s, c) pair usable. For example s=3 and c=4 give n=5, cos
                // 0.8 and sin 0.6.
                double n = Math.Sqrt(s * s + c * c);
                rot[1, 1] =  c / n;
                rot[2, 2] =  c / n;
                // With row vectors, (0,1,0) maps to (0,c,s), turning y toward z.
                rot[1, 2] =  s / n;
                rot[2, 1] = -s / n;
            }
            return rot;
        }

        public static Transform3d RotateY(double s, double c)
        {
            var rot = new Transform3d();
            if (!s.Equals(0) || !c.Equals(0))
            {
                double n = Math.Sqrt(s * s + c * c);
                rot[0, 0] =  c / n;
                rot[2, 2] =  c / n;
                // With row vectors, (1,0,0) maps to (c,0,s), turning x toward z.
                rot[0, 2] =  s / n;
                rot[2, 0] = -s / n;
            }
            return rot;
        }

        public static Transform3d RotateZ(double s, double c)
        {
            var rot = new Transform3d();
            if (!s.Equals(0) || !c.Equals(0))
            {
                double n = Math.Sqrt(s * s + c * c);
                rot[0, 0] =  c / n;
                rot[1, 1] =  c / n;
                // With row vectors, (1,0,0) maps to (c,s,0), turning x toward y.
                rot[0, 1] =  s / n;
                rot[1, 0] = -s / n;
            }
            return rot;
        }

        public static void GetRotationAngles(Point3d p, out Angle AngleZ, out Angle AngleX)
        {
            // A point without a z component is rejected, because the second angle needs it.
            if (p.zIsNull) throw new Exception(Properties.Resources.PrNullInstanceness);
            AngleZ = new Angle(0);
            AngleX = new Angle(0);
            // r is created but not read in this method.
            var r = new Transform3d();
            //Calcola la rotazione sul piano XY poi, di traverso, la rotazione sul nuovo piano XZ per ottenere la direzione voluta
            var p1 = new Point2d(-p.x, p.y);
            // If p's XY projection has length 1e-8 or less, AngleZ stays 0.
            if (p1.Length > 1E-8) AngleZ = Angle.Radians(p1.Angle + (new Point2d(0, 1)).Angle);
            // The second step uses the XY length as the horizontal leg and z as the vertical leg.
            // For p=(0,0,1) both angles come out 0, because (0,1) minus the angle of (0,1) is
            // zero.
            p1 = new Point2d(p1.Length, p.z);
            if (p1.Length > 1E-8) AngleX = Angle.Radians(p1.Angle - (new Point2d(0, 1)).Angle);
        }

        public static Transform3d Rotate(Point3d p)
        {
            Angle az, ax;
            GetRotationAngles(p, out az, out ax);
            // The leading identity makes no difference to the product; Z is applied before X. For
            // p=(0,0,1) the result is the identity.
            return new Transform3d() * RotateZ(az) * RotateX(ax);
        }

        public static Transform3d Rotate(double x,double y,double z)
        {
            return Rotate(new Point3d(x, y, z));
        }

        public static Transform3d Perspective(double Lambda)
        {
            Transform3d P = new Transform3d();
            // Only column 3 of the z row changes, so a row vector's w becomes 1 - Lambda*z, with
            // x, y and z left as they are.
            P[2, 3] = -Lambda;
            return P;
        }

        public static Transform3d Scale(double x, double y, double z)
        {
            Transform3d A = new Transform3d();
            A[0, 0] = x; A[1, 1] = y; A[2, 2] = z;
            return A;
        }

        public static Transform3d Scale(Point3d p)
        {
            // Like Move(Point3d), this refuses points that have no z value.
            if (p.zIsNull) throw new Exception(Properties.Resources.PrNullInstanceness);
            return Scale(p.x, p.y, p.z);
        }

        public static Transform3d Scale(double scale)
        {
            return Scale(scale, scale, scale);
        }

        /// <summary>
        /// z defaults to 0, so 2D callers can pass x and y only. The offsets go in row 3 to match
        /// the row-vector convention.
        /// </summary>
        public static Transform3d Move(double x,double y,double z = 0)
        {
            var T = new Transform3d();
            T[3, 0] = x;
            T[3, 1] = y;
            T[3, 2] = z;
            return T;
        }

        public static Transform3d Move(Point3d p)
        {
            if (p.zIsNull) throw new Exception(Properties.Resources.PrNullInstanceness);
            return Move(p.x, p.y, p.z);
        }

        /////<summary>Matrice di identità</summary>
        public static Transform3d identity
        {
            // Returns a new matrix on every read, so callers may change it without affecting other
            // users.
            get
            {
                return new Transform3d();
            }
        }


        /////<summary>Matrice di roto traslazione a partire dagli angoli pianta, elevazione e brandeggio. 
        /////         Si ricorda che i gradi di libertà diminuiscono di uno quando l'elevazione non è compresa tra -90 e 90</summary>
        public static Transform3d Rotate(Angle plan, Angle elevation, Angle aperture)
        {
            // Applied to row vectors in the order plan (Z), then aperture (Y), then elevation (X).
            return RotateZ(plan) * RotateY(aperture) * RotateX(elevation);
        }

        /////<summary>Matrice generica con le componenti specificate</summary>
        public static Transform3d Generic(double a11 = double.NaN, double a12 = double.NaN, double a13 = double.NaN, double a14 = double.NaN, double a21 = double.NaN, double a22 = double.NaN, double a23 = double.NaN, double a24 = double.NaN, double a31 = double.NaN, double a32 = double.NaN, double a33 = double.NaN, double a34 = double.NaN, double a41 = double.NaN, double a42 = double.NaN, double a43 = double.NaN, double a44 = double.NaN)
        {
            // NaN acts as a "not given" marker, so any element left out keeps its identity value;
            // a NaN element itself can't be set here. Generic(a14: 5) gives identity with [0,3]=5.
            var m = new Transform3d();
            if (!double.IsNaN(a11)) m[0, 0] = a11;
            if (!double.IsNaN(a12)) m[0, 1] = a12;
            if (!double.IsNaN(a13)) m[0, 2] = a13;
            if (!double.IsNaN(a14)) m[0, 3] = a14;
            if (!double.IsNaN(a21)) m[1, 0] = a21;
            if (!double.IsNaN(a22)) m[1, 1] = a22;
            if (!double.IsNaN(a23)) m[1, 2] = a23;
            if (!double.IsNaN(a24)) m[1, 3] = a24;
            if (!double.IsNaN(a31)) m[2, 0] = a31;
            if (!double.IsNaN(a32)) m[2, 1] = a32;
            if (!double.IsNaN(a33)) m[2, 2] = a33;
            if (!double.IsNaN(a34)) m[2, 3] = a34;
            if (!double.IsNaN(a41)) m[3, 0] = a41;
            if (!double.IsNaN(a42)) m[3, 1] = a42;
            if (!double.IsNaN(a43)) m[3, 2] = a43;
            if (!double.IsNaN(a44)) m[3, 3] = a44;
            return m;
        }

        string ISerializableAsValue.SerializableValue
        {
            get
            {
                // There are 32 slots: each of the 16 row-major values is followed by a separator,
                // so the text ends with a trailing separator.
                string[] vals = new string[32];
                vals[0] = this[0, 0].ToString(SSBaseMath.Plot2d.Culture); vals[1] = SSHelper.Resources.Utility.CommaString;
                vals[2] = this[0, 1].ToString(SSBaseMath.Plot2d.Culture); vals[3] = SSHelper.Resources.Utility.CommaString;
                vals[4] = this[0, 2].ToString(SSBaseMath.Plot2d.Culture); vals[5] = SSHelper.Resources.Utility.CommaString;
                vals[6] = this[0, 3].ToString(SSBaseMath.Plot2d.Culture); vals[7] = SSHelper.Resources.Utility.CommaString;
                vals[8] = this[1, 0].ToString(SSBaseMath.Plot2d.Culture); vals[9] = SSHelper.Resources.Utility.CommaString;
                vals[10] = this[1, 1].ToString(SSBaseMath.Plot2d.Culture); vals[11] = SSHelper.Resources.Utility.CommaString;
                vals[12] = this[1, 2].ToString(SSBaseMath.Plot2d.Culture); vals[13] = SSHelper.Resources.Utility.CommaString;
                vals[14] = this[1, 3].ToString(SSBaseMath.Plot2d.Culture); vals[15] = SSHelper.Resources.Utility.CommaString;
                vals[16] = this[2, 0].ToString(SSBaseMath.Plot2d.Culture); vals[17] = SSHelper.Resources.Utility.CommaString;
                vals[18] = this[2, 1].ToString(SSBaseMath.Plot2d.Culture); vals[19] = SSHelper.Resources.Utility.CommaString;
                vals[20] = this[2, 2].ToString(SSBaseMath.Plot2d.Culture); vals[21] = SSHelper.Resources.Utility.CommaString;
                vals[22] = this[2, 3].ToString(SSBaseMath.Plot2d.Culture); vals[23] = SSHelper.Resources.Utility.CommaString;
                vals[24] = this[3, 0].ToString(SSBaseMath.Plot2d.Culture); vals[25] = SSHelper.Resources.Utility.CommaString;
                vals[26] = this[3, 1].ToString(SSBaseMath.Plot2d.Culture); vals[27] = SSHelper.Resources.Utility.CommaString;
                vals[28] = this[3, 2].ToString(SSBaseMath.Plot2d.Culture); vals[29] = SSHelper.Resources.Utility.CommaString;
                vals[30] = this[3, 3].ToString(SSBaseMath.Plot2d.Culture); vals[31] = SSHelper.Resources.Utility.CommaString;
                return string.Concat(vals);
            }
            set
            {
                try
                {
                    // The text is split on ';' and the first 16 items are read in row-major order;
                    // any items after that are ignored.
                    string[] items = value.Split(';');
                    int i = 0;
                    this[0, 0] = double.Parse(items[i++], SSBaseMath.Plot2d.Culture);
                    this[0, 1] = double.Parse(items[i++], SSBaseMath.Plot2d.Culture);
                    this[0, 2] = double.Parse(items[i++], SSBaseMath.Plot2d.Culture);
                    this[0, 3] = double.Parse(items[i++], SSBaseMath.Plot2d.Culture);
                    this[1, 0] = double.Parse(items[i++], SSBaseMath.Plot2d.Culture);
                    this[1, 1] = double.Parse(items[i++], SSBaseMath.Plot2d.Culture);
                    this[1, 2] = double.Parse(items[i++], SSBaseMath.Plot2d.Culture);
                    this[1, 3] = double.Parse(items[i++], SSBaseMath.Plot2d.Culture);
                    this[2, 0] = double.Parse(items[i++], SSBaseMath.Plot2d.Culture);
                    this[2, 1] = double.Parse(items[i++], SSBaseMath.Plot2d.Culture);
                    this[2, 2] = double.Parse(items[i++], SSBaseMath.Plot2d.Culture);
                    this[2, 3] = double.Parse(items[i++], SSBaseMath.Plot2d.Culture);
                    this[3, 0] = double.Parse(items[i++], SSBaseMath.Plot2d.Culture);
                    this[3, 1] = double.Parse(items[i++], SSBaseMath.Plot2d.Culture);
                    this[3, 2] = double.Parse(items[i++], SSBaseMath.Plot2d.Culture);
                    this[3, 3] = double.Parse(items[i++], SSBaseMath.Plot2d.Culture);
                }
                catch { }
            }
        }

        /////<summary>Crea la matrice di trasformazione che posiziona ina area all'interno di un'altra area. I bordi sono espressi in percentuale all'areea di destinazione</summary>
        public static Transform3d Reposition(DRect rSource, DRect rDest, double Border, bool Centered)
        {
            //Dimensioni dell'area sorgente e dell'area destinazione
            double SXSource = rSource.Size.W;
            double SYSource = rSource.Size.H;
            double SXDest = rDest.Size.W;
            double SYDest = rDest.Size.H;
            //Se una delle aree è invalida ritorna la matrice identità
            if (Math.Abs(SXSource) < 1e-8 || Math.Abs(SYSource) < 1e-8 || Math.Abs(SXDest) < 1e-8 || Math.Abs(SYDest) < 1e-8) return new Transform3d();
            //Rapporti di scala
            double sX = SXSource / (Math.Abs(SXDest)-2*Border);
            double sY = SYSource / (Math.Abs(SYDest)-2*Border);
            //Seleziona la scala più piccola
            double Scale = (sX > sY) ? 1.0/sX : 1.0/sY;
            // X and Y use the same Scale, which already maps the source size to the destination.
            double tSX = Scale;
            double tSY = Scale;
            //Sottrae i minimi e scala
            var T = new Transform3d();
            // Order matters: shift the source minimum to the origin, scale, add the inner offset,
            // and only then move to the destination minimum.
            T *= Transform3d.Move(-rSource.pMin.x, -rSource.pMin.y);
            T *= Transform3d.Scale(tSX, tSY, Scale);
             if (Centered)
            {
                // Sizes are truncated to whole units before centering. In the example above
                // XTrasl=200 and YTrasl=100, so DX=0 and DY=50, which centers the 100-high image
                // vertically.
                int XTrasl = (int)(SXSource * tSX);
                int YTrasl = (int)(SYSource * tSY);
                int DX = (int)((rDest.Size.W - XTrasl) / 2);
                int DY = (int)((rDest.Size.H - YTrasl) / 2);
                T *= Transform3d.Move(DX, DY);
            }
            else
            {
                // Without centering, the offset is Border times the destination size on each axis.
                T *= Transform3d.Move(Border * rDest.Size.W, Border * rDest.Size.H);
            }
            T *= Transform3d.Move(rDest.pMin.x, rDest.pMin.y);
            return T;
        }

        public static Transform3d Project(Point3d p1, Point3d p2, Point3d p3)
        {
            // The three points are packed into an array for BestFitMatrix, and its result is
            // passed to another Project overload.
            Point3d[] p = new Point3d[3];
            p[0] = p1;
            p[1] = p2;
            p[2] = p3;
            return Project(Transform3d.BestFitMatrix(p));

        }

        public static Transform3d Project(Polyg3d polyg)
        {
            var t = RotateZ(polyg.rotationAngle(true, true));
            // The first vertex is taken after rotation, so the translation that follows is
            // measured in the rotated frame and can be appended after t.
            Point3d p0 = (polyg[0])*t;
            t = t * Transform3d.Move(-p0);                    // Porta il primo vertice nell'origine
            return t;
        }

    }
}
