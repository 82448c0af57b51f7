using Microsoft.Xna.Framework;
using Matrix = Microsoft.Xna.Framework.Matrix;
using TeltaZo;
using System;
using UtilityLibrary.Matematics;
using UtilityLibrary;

namespace Objects
{
    /// <summary>
    /// Class that represent an immutable reference system
    /// </summary>
    [Serializable]
    public class ReferenceSystem
    {
        #region SerializeMethods
        [Serialize("E1", null, true, int.MaxValue, false, 0, false, false, false)]
        private TeltaZo.Point3d e1Serialize
        {
            get { return _e1.ToPlot(); }
            set { _e1 = value.ToXNA(); }
        }
        [Serialize("E2", null, true, int.MaxValue, false, 0, false, false, false)]
        private TeltaZo.Point3d e2Serialize
        {
            get { return _e2.ToPlot(); }
            set { _e2 = value.ToXNA(); }
        }
        [Serialize("E3", null, true, int.MaxValue, false, 0, false, false, false)]
        private TeltaZo.Point3d e3Serialize
        {
            get { return _e3.ToPlot(); }
            set { _e3 = value.ToXNA(); }
        }
        [Serialize("Origin", null, true, int.MaxValue, false, 0, false, false, false)]
        private TeltaZo.Point3d originSerialize
        {
            get { return Origin.ToPlot(); }
            set { _Origin = value.ToXNA(); }
        }
        #endregion
        /// <summary>
        /// ReferenceSystem unitary
        /// </summary>
        public Vector3 e1 { get { return _e1; } set { _e1 = value; } }
        /// <summary>
        /// ReferenceSystem unitary
        /// </summary>
        public Vector3 e2 { get { return _e2; } set { _e2 = value; } }
        /// <summary>
        /// ReferenceSystem unitary
        /// </summary>
        public Vector3 e3 { get { return _e3; } set { _e3 = value; } }

        /// <summary>
        /// Origin of the reference system
        /// </summary>
        public Vector3 Origin { get { return _Origin; } set { _Origin = value; } }

        Vector3 _e1 = Vector3.UnitX;
        Vector3 _e2 = Vector3.UnitY;
        Vector3 _e3 = Vector3.UnitZ;
        Vector3 _Origin = Vector3.Zero;

        /// <summary>
        /// Returns true if the sistem has not origin or unitary vectors in NaN
        /// </summary>
        /// <returns></returns>
        public bool IsValid()
        {
            // A NaN in any component of the origin or of an axis makes the frame invalid.
            // Infinities are not checked.
            return !float.IsNaN(_Origin.X) && !float.IsNaN(_e1.X) && !float.IsNaN(_e2.X) && !float.IsNaN(_e3.X)
                && !float.IsNaN(_e1.Y) && !float.IsNaN(_e2.Y) && !float.IsNaN(_e3.Y)
                && !float.IsNaN(_e1.Z) && !float.IsNaN(_e2.Z) && !float.IsNaN(_e3.Z);
        }

        /// <summary>
        /// Sets the Y coordinate of the origin
        /// </summary>
        /// <param name="Y"></param>
        public void SetOriginY(float Y)
        {
            _Origin.Y = Y;
        }

        /// <summary>
        /// Default ReferenceSystemBase
        /// </summary>
        public ReferenceSystem() { }

        /// <summary>
        /// Reference System Base
        /// </summary>
        /// <param name="referenceSystemBase"></param>
        public ReferenceSystem(ReferenceSystem referenceSystemBase)
        {
            // Copies axes and origin. Vector3 is a value type, so later changes to the source do
            // not reach this frame.
            _e1 = referenceSystemBase.e1;
            _e2 = referenceSystemBase.e2;
            _e3 = referenceSystemBase.e3;
            _Origin = referenceSystemBase.Origin;
        }

        /// <summary>
        /// Initialitazion of the reference system to the default value
        /// </summary>
        public void Init()
        {
            _e1 = Vector3.UnitX;
            _e2 = Vector3.UnitY;
            _e3 = Vector3.UnitZ;
            _Origin = Vector3.Zero;
        }

      

        /// <summary>
        /// Rotate the reference system with regard to the e3 axis
        /// </summary>
        /// <param name="alfa">rotation angle in degrees</param>
        public void RotateFrameAlfa(float alfa)
        {
            // Degrees to radians: 0.017453292 is pi/180, so 90 degrees becomes about 1.5708 rad.
            alfa *= 0.017453292f;

            // Compute e2 and e3 iff the frame e3 // e1 != UnitZ
            if (System.Math.Abs(Vector3.Dot(Vector3.UnitZ, e1)) < 1)
                e3 = Vector3.Cross(e1, Vector3.UnitZ); // The normal with the vector n1n2
            else
                e3 = Vector3.UnitY * -Math.Sign(e1.Z); // unit Y or its opposite

            // This must run after e3 is set. e2 = e3 x e1 closes a right-handed frame before the
            // alfa rotation is applied. The result is unit only if e1 and e3 are unit and
            // orthogonal.
            e2 = Vector3.Cross(e3, e1); // Complete the frame

            //MatrixAlfa
            var matrixAlfa_Rot_2d = new Vector3(0, Operations.Cos(alfa, 6), Operations.Sin(alfa, 6));
            // Together with the line above, these are the local coordinates of the e2 and e3 axes
            // rotated by alfa about e1. For alfa = 90 degrees they become (0,0,1) and (0,-1,0).
            // The 6 passed to Cos and Sin is kept as it stands.
            var matriXAlfa_Transp_2d = new Vector3(0, -Operations.Sin(alfa, 6), Operations.Cos(alfa, 6));

            // The rotation matrix is built from e1, e2, e3 as they stand here, so e2 and e3 must
            // be completed before this call. e1 is never changed by this method.
            var MatrixAlfa_Rot_3d = GetVector3RotatedToGlobalReferenceSystem(matrixAlfa_Rot_2d);
            var MatriXAlfa_Transp_3d = GetVector3RotatedToGlobalReferenceSystem(matriXAlfa_Transp_2d);
            // Renormalising absorbs the rounding error from the 6 passed to Cos and Sin and from
            // float arithmetic, so the axes stay unit length.
            e2 = Vector3.Normalize(MatrixAlfa_Rot_3d);
            e3 = Vector3.Normalize(MatriXAlfa_Transp_3d);
        }

        /// <summary>
        /// Rotate the reference system around the global X axis
        /// </summary>
        /// <param name="alfa">rotation angle in degrees</param>
        public void RotateX(float alfa)
        {
            // The angle is negated before the matrix is built. The files' own comments call the
            // frame rotation anti-clockwise, so the sign sets the direction. All three axes are
            // rotated, so the frame stays orthogonal whatever way it points.
            var rotation = Matrix.CreateRotationX(-alfa * 0.017453292f);
            _e1 = Operations.MatrixPerVector3(rotation, _e1);
            _e2 = Operations.MatrixPerVector3(rotation, _e2);
            _e3 = Operations.MatrixPerVector3(rotation, _e3);
        }

        /// <summary>
        /// Rotate the reference system around the global Y axis
        /// </summary>
        /// <param name="alfa">rotation angle in degrees</param>
        public void RotateY(float alfa)
        {
            // As in RotateX, all three axes are turned.
            var rotation = Matrix.CreateRotationY(-alfa * 0.017453292f);
            _e1 = Operations.MatrixPerVector3(rotation, _e1);
            _e2 = Operations.MatrixPerVector3(rotation, _e2);
            _e3 = Operations.MatrixPerVector3(rotation, _e3);
        }

        /// <summary>
        /// Rotate the reference system around the global Z axis
        /// </summary>
        /// <param name="alfa">rotation angle in degrees</param>
        public void RotateZ(float alfa)
        {
            // As in RotateX, all three axes are turned. The origin is left unchanged.
            var rotation = Matrix.CreateRotationZ(-alfa * 0.017453292f);
            _e1 = Operations.MatrixPerVector3(rotation, _e1);
            _e2 = Operations.MatrixPerVector3(rotation, _e2);
            _e3 = Operations.MatrixPerVector3(rotation, _e3);
        }

        /// <summary>
        /// Sets the unitary vectors (normalized) and the origin of the reference system
        /// </summary>
        /// <param name="e1"></param>
        /// <param name="e2"></param>
        /// <param name="e3"></param>
        /// <param name="origin"></param>
        public void Set(Vector3 e1, Vector3 e2, Vector3 e3, Vector3 origin)
        {
            // Normalize acts on the parameter copies, so the caller's vectors are not changed. A
            // zero vector would give NaN components, which IsValid reports. The method does not
            // enforce orthogonality.
            e1.Normalize();
            e2.Normalize();
            e3.Normalize();
            _e1 = e1;
            _e2 = e2;
            _e3 = e3;
            _Origin = origin;
        }

        /// <summary>
        /// Give the rotation matrix of the reference system (antiorario)
        /// </summary>
        /// <returns></returns>
        public Matrix GetRotationMatrix(bool transpose = false)
        {
            return Operations.GetRotationMatrix(_e1, _e2, _e3, transpose);
        }

        /// <summary>
        /// Give the Roto translation matrix of the reference system (antiorario)
        /// </summary>
        /// <returns></returns>
        public Matrix GetRotoTranslationMatrix()
        {
            return Operations.GetRotoTranslationMatrix(_e1, _e2, _e3, _Origin);
        }

        /// <summary>
        /// Gets the matrix in the global reference system
        /// </summary>
        /// <param name="matrice">a squared matrix, 2x2 or 3x3</param>
        /// <returns></returns>
        public double[,] GetMatrixInGlobalReferenceSystem(double[,] matrice)
        {
            var rows = matrice.GetLength(0);
            var columns = matrice.GetLength(1);
            double[,] m = null;
            // Only 3x3 input is handled. For any other shape, 2x2 included, the method returns
            // null, so callers must check the result.
            if (rows == columns && rows == 3)
            {
                m = new double[rows, columns];
                Matrix matrix2 = new Matrix();
                matrix2.M11 = Convert.ToSingle(matrice[0, 0]);
                matrix2.M12 = Convert.ToSingle(matrice[0, 1]);
                matrix2.M13 = Convert.ToSingle(matrice[0, 2]);
                matrix2.M21 = Convert.ToSingle(matrice[1, 0]);
                matrix2.M22 = Convert.ToSingle(matrice[1, 1]);
                matrix2.M23 = Convert.ToSingle(matrice[1, 2]);
                matrix2.M31 = Convert.ToSingle(matrice[2, 0]);
                matrix2.M32 = Convert.ToSingle(matrice[2, 1]);
                matrix2.M33 = Convert.ToSingle(matrice[2, 2]);
                // M44 is set to 1 so the 4x4 product does not collapse in the unused row and
                // column. Only the top-left 3x3 block is read back.
                matrix2.M44 = 1;
                var roto = GetRotationMatrix();
                // Computes R^T * M * R with R from GetRotationMatrix(). The values pass through
                // float, so double precision is lost.
                var matrixRotated = Matrix.Multiply(Matrix.Transpose(roto), matrix2);
                matrixRotated = Matrix.Multiply(matrixRotated, roto);
                m[0, 0] = matrixRotated.M11;
                m[0, 1] = matrixRotated.M12;
                m[0, 2] = matrixRotated.M13;
                m[1, 0] = matrixRotated.M21;
                m[1, 1] = matrixRotated.M22;
                m[1, 2] = matrixRotated.M23;
                m[2, 0] = matrixRotated.M31;
                m[2, 1] = matrixRotated.M32;
                m[2, 2] = matrixRotated.M33;
            }
            return m;
        }

        /// <summary>
        /// Copies only the three axes. The origin of this frame is kept, unlike the copy
        /// constructor.
        /// </summary>
        public void Set(ReferenceSystem other)
        {
            e1 = other.e1;
            e2 = other.e2;
            e3 = other.e3;
        }

        /// <summary>
        /// Gives the vector defined in the local coordinates as absolute coordinates (global reference system)
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public Vector3 GetVector3InGlobalReferenceSystem(Vector3 point)
        {
            // Uses the roto-translation matrix, so the origin is added. For pure directions use
            // GetVector3RotatedToGlobalReferenceSystem instead.
            return Operations.MatrixPerVector3(GetRotoTranslationMatrix(), point);
        }

        /// <summary>
        /// Gives the absolute vector reported as in local coordinates
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public Vector3 GetVector3InLocalReferenceSystem(Vector3 point)
        {
            //aggiorno le coordinate del punto passando al R.S. Locale
            point -= _Origin;
            //prendo la matrice rotazionale inversa
            return  Operations.MatrixPerVector3(GetRotationMatrix(true), point);
        }

        /// <summary>
        /// Rotates the given input vector assuming it is referenced to the global reference system, and gives as output the transformed vector that is still referenced to the global reference system
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public Vector3 GetVector3RotatedToGlobalReferenceSystem(Vector3 point)
        {
            return Operations.MatrixPerVector3(GetRotationMatrix(false), point);
        }

        /// <summary>
        /// As GetVector3RotatedToGlobalReferenceSystem but with the
        /// reference inverted. The rotation is always anti-clockwise!
        /// 
        /// NEVER USE A ROTATION MATRIX INVERTED! That's not the same of
        /// use transposed to point, since rotation matrices (and rototranslation too)
        /// has the property A^-1 == A^T; A^T * A = I = AA^T
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public Vector3 GetVector3RotatedToLocalReferenceSystem(Vector3 point)
        {
            //prendo la matrice rotazionale
            return Operations.MatrixPerVector3(GetRotationMatrix(true), point);
        }

       
        /// <summary>
        /// Funzione che dato un indice rispettivamente della direzione e della coordinata, ne restituisce il valore
        /// </summary>
        /// <param name="j"></param>
        /// <param name="r"></param>
        /// <returns></returns>
        public float GetVersorCoordinate(int j, int r)
        {
            float a = 0;
            Vector3 e123 = Vector3.Zero;
            // An index outside 0..2 for either j or r leaves the result at 0 without error.
            switch (j)
            {
                case 0:
                    {
                        e123 = _e1;
                        break;
                    }
                case 1:
                    {
                        e123 = _e2;
                        break;
                    }
                case 2:
                    {
                        e123 = _e3;
                        break;
                    }
            }
            switch (r)
            {
                case 0:
                    a = e123.X;
                    break;
                case 1:
                    a = e123.Y;
                    break;
                case 2:
                    a = e123.Z;
                    break;
            }
            return a;
        }
        /// <summary>
        /// Funzione che restituisce il versore del sistema di riferimento richiesto
        /// </summary>
        /// <param name="k"></param>
        /// <returns></returns>
        public Vector3 Get(int k)
        {
            switch (k)
            {
                case 0:
                    return e1;
                case 1:
                    return e2;
                case 2:
                    return e3;
                default:
                    // An index outside 0..2 gives a zero vector instead of throwing.
                    return Vector3.Zero;
            }
        }
    }
}
