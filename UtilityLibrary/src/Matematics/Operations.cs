using System;
using System.Collections.Generic;
using System.Globalization;
using System.Numerics;
using System.Text;
using UtilityLibrary.Tipi;
using XNA = Microsoft.Xna.Framework;

namespace UtilityLibrary.Matematics
{
    public static partial class Operations
    {
        public static float ToleranceNode
        {
            get { return DefaultValues.ToleranceNode; }
            set { DefaultValues.ToleranceNode = value; }
        }

        public const float MaxValue = 1E30f;
        public const float MinValue = -1E+30f;

        public const float deg2rad = (float)Math.PI / 180.0f;
        public const float rad2deg = 180.0f / (float)Math.PI;
        public const float PI = (float)Math.PI;

        public static string ArrayToString(double[] array)
        {
            StringBuilder sb = new StringBuilder();

            for (int i = 0; i < array.Length; ++i)
            {
                sb.AppendLine(array[i].ToString());
            }

            return sb.ToString();
        }

        public static bool IsValid(float val)
        {
            return (!float.IsNaN(val) && !float.IsInfinity(val));
        }

        public static bool IsValid(double val)
        {
            return (!double.IsNaN(val) && !double.IsInfinity(val));
        }

        /// <summary>
        /// a bool allows you to determine if the _toParse_ parameter has been parsed
        /// </summary>
        public static bool TryParseFloat(string txt, out float val)
        {
            bool isPercent = false;
            bool isPerMille = false;

            // Both markers are stripped before parsing. If both are present, neither scale is
            // applied, because the two conditions below exclude each other.
            if (txt.Contains("%"))
            {
                isPercent = true;
                txt = txt.Replace("%", "");
            }
            if (txt.Contains("‰"))
            {
                isPerMille = true;
                txt = txt.Replace("‰", "");
            }
            // Every comma becomes a dot before the invariant-culture parse, so "1,5" reads as 1.5.
            // A comma meant as a thousands separator is read as a decimal point instead.
            txt = txt.Replace(',', '.');

            bool success = float.TryParse(txt, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out val);

            // The scaling happens even when parsing failed. In that case val is 0 and stays 0.
            // Example: "12.5%" gives 0.125 and "5‰" gives 0.005.
            if (isPercent && !isPerMille) val /= 100.0f;
            if (!isPercent && isPerMille) val /= 1000.0f;

            return success;
        }

        /// <summary>
        /// a bool allows you to determine if the _toParse_ parameter has been parsed
        /// </summary>
        public static bool TryParseDouble(string txt, out double val)
        {
            bool isPercent = false;
            bool isPerMille = false;

            if (txt.Contains("%"))
            {
                isPercent = true;
                txt = txt.Replace("%", "");
            }
            if (txt.Contains("‰"))
            {
                isPerMille = true;
                txt = txt.Replace("‰", "");
            }
            txt = txt.Replace(',', '.');

            bool success = double.TryParse(txt, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out val);

            // The double is divided by float literals. 100.0f and 1000.0f are exact, so the result
            // is the same as dividing by double constants.
            if (isPercent && !isPerMille) val /= 100.0f;
            if (!isPercent && isPerMille) val /= 1000.0f;

            return success;
        }

        #region ArrotondaNumero

        public static bool HasDecimal(float val)
        {
            // Zero returns true here, so callers treat 0 as having decimals. In ArrotondaNumero,
            // the branch with a negative MaxDecimal formats 0 with the plain format rather than
            // "F0".
            if (val == 0) return true;
            // se il float è un reale continuo e si estrae la parte intera ottenendo un valore intero con modulo 1, allora la cifra decimale non esiste
            return (val % 1) != 0;
        }

        public static bool HasDecimal(double val)
        {
            if (val == 0.0) return true;
            // se il float è un reale continuo e si estrae la parte intera ottenendo un valore intero con modulo 1, allora la cifra decimale non esiste
            return (val % 1) != 0;
        }

        public static string ArrotondaNumero(float val, int MaxDecimal, string format = "F")
        {
            string stringaArrotondata;

            if (MaxDecimal >= 0)
            {
                val = (float)Math.Round(val, MaxDecimal);
                //verifica se la stringa arrotondata contiene numeri non nulli dopo l'ultimo zero
                if ((val != 0) && HasDecimal(val) && (Convert.ToInt32((val - Math.Truncate(val)).ToString(format + MaxDecimal).Replace(",", "").Replace(".", "")) == 0)) //verifica che dopo l'ultimo zero non ci siano solo zeri
                {
                    stringaArrotondata = val.ToString("e" + MaxDecimal);
                }
                else
                {
                    stringaArrotondata = val.ToString(format + MaxDecimal);
                }
            }
            else
            {
                if (HasDecimal(val))
                {
                    stringaArrotondata = val.ToString(format);
                }
                else
                {
                    stringaArrotondata = val.ToString("F0");
                }
            }
            return stringaArrotondata;
        }


        public static string ArrotondaNumero(double val, int MaxDecimal, string format = "F")
        {
            if (Double.IsNaN(val)) return "NaN";
            if (Double.IsInfinity(val)) return "Infinity";

            string stringaArrotondata;

            if (MaxDecimal >= 0)
            {

                val = Math.Round(val, MaxDecimal);
                //verifica se la stringa arrotondata contiene numeri non nulli dopo l'ultimo zero
                if ((val != 0) && HasDecimal(val) && (Convert.ToInt32((val - Math.Truncate(val)).ToString(format + MaxDecimal).Replace(",", "").Replace(".", "")) == 0)) //verifica che dopo l'ultimo zero non ci siano solo zeri
                {
                    stringaArrotondata = val.ToString("e" + MaxDecimal);
                }
                else
                {
                    stringaArrotondata = val.ToString(format + MaxDecimal);
                }
            }
            else
            {
                if (HasDecimal(val))
                {
                    stringaArrotondata = val.ToString(format);
                }
                else
                {
                    stringaArrotondata = val.ToString("F0");
                }
            }
            return stringaArrotondata;
        }
        #endregion

        #region GenerateCycles
        public static double[] GenerateCycles(int NumCycle, int NumStepsPerSegment, double w0, double wf)
        {
            // The array has one extra slot after the 4 × NumCycle × NumStepsPerSegment samples.
            // This method never writes it, so it stays 0.0. That matches the return to zero that
            // ends each cycle.
            double[] v = new double[4 * NumCycle * NumStepsPerSegment + 1];
            double theta_in = 0.0;
            double theta_fin = 0.0;
            // NumCycle must be at least 2. With 1 the divisor is zero and the step becomes
            // infinite or NaN, which then reaches theta_current after the first cycle.
            double step_external_cicle = (wf - w0) / (NumCycle - 1);// valore incrementale della prossima circonferenza

            double theta_current = w0; // raggio corrente di lavoro in questa singola istanza del metodo di calcolo
            for (int cc = 0; cc < NumCycle; cc++)//eseguirà NumCycle come numero di giri
            {
                for (int p = 0; p < 4; p++)// è il parametro di progressione sul diagramma cartesiano, 4 punti da cui si toccano i 4 locali massimi e planimetrici
                {
                    switch (p)
                    {
                        case 0: theta_in = 0.0; theta_fin = theta_current; break;//genere coordinate nel 1° quadrante start: 0.0
                        case 1: theta_in = theta_current; theta_fin = 0.0; break;//genere coordinate nel 2° quadrante start: 90°
                        case 2: theta_in = 0.0; theta_fin = -theta_current; break;//genere coordinate nel 3° quadrante start: 180.0°
                        case 3: theta_in = -theta_current; theta_fin = 0.0; break;//genere coordinate nel 4° quadrante start: -90°
                    }
                    for (int i = 0; i < NumStepsPerSegment; i++)//genera i punti intermedi per ognuno dei 4 tratti 
                    {
                        // Each of the four segments holds NumStepsPerSegment samples and leaves
                        // out its end value, because the next segment starts there. Example:
                        // theta_current = 10 with 2 steps gives 0, 5, 10, 5, 0, -5, -10, -5.
                        v[4 * cc * NumStepsPerSegment + p * NumStepsPerSegment + i] = theta_in + i * (theta_fin - theta_in) / NumStepsPerSegment;
                    }
                }
                theta_current += step_external_cicle;// si prepara al giro successivo
            }

            return v;
        }
        #endregion

        #region GenerateLinear
        public static double[] GenerateLinear(int NumCycle, int NumStepsPerSegment, double w0, double wf)
        {
            // The last slot is written explicitly below so that the sequence always ends exactly
            // at wf.
            double[] v = new double[4 * NumCycle * NumStepsPerSegment + 1];
            double theta_in = w0;
            double theta_fin = wf;

            for (int cc = 0; cc < NumCycle; cc++)//eseguirà NumCycle come numero di giri
            {
                for (int p = 0; p < 4; p++)// è il parametro di progressione sul diagramma cartesiano, 4 punti da cui si toccano i 4 locali massimi e planimetrici
                {
                    for (int i = 0; i < NumStepsPerSegment; i++)//genera i punti intermedi per ognuno dei 4 tratti 
                    {
                        // The divisor is the full array length, total + 1, not total. The samples
                        // therefore stop short of wf, and wf is put in the last slot afterwards.
                        // Example: 1 cycle, 1 step, 0 to 5 gives 0, 1, 2, 3, then 5. The four
                        // nested loops only walk indices 0 to total-1 in order.
                        v[4 * cc * NumStepsPerSegment + p * NumStepsPerSegment + i] = theta_in + (theta_fin - theta_in) * (4 * cc * NumStepsPerSegment + p * NumStepsPerSegment + i) / (4 * NumCycle * NumStepsPerSegment + 1);
                    }
                }
            }
            v[4 * NumCycle * NumStepsPerSegment] = wf;
            return v;
        }
        #endregion

        #region Goniometric
        /// <summary>
        /// Euleriana in radianti da 0 a 2Pi
        /// precision se negativo non fa rounding
        /// </summary>
        public static float Cos(float X, int precision = 6)
        {
            if (precision < 0) return Convert.ToSingle(Math.Cos(X));
            return Convert.ToSingle(Math.Round(Math.Cos(X), precision));
        }

        /// <summary>
        /// Euleriana in gradi piu' semplice
        /// </summary>
        public static float Cosd(float X, int precision = 6)
        {
            if (precision < 0) return Convert.ToSingle(Math.Cos(X * deg2rad));
            return Convert.ToSingle(Math.Round(Math.Cos(X * deg2rad), precision));
        }

        /// <summary>
        /// dal risultato di Acos() si ottiene la Euleriana in radianti da 0 a 2Pi
        /// </summary>
        public static float Acos(float X, int precision = 6)
        {
            if (precision < 0) return Convert.ToSingle(Math.Acos(X));
            return Convert.ToSingle(Math.Round(Math.Acos(X), precision));
        }


        /// <summary>
        /// porta in Euleriana
        /// </summary>
        public static float Sin(float X, int precision = 6)
        {
            if (precision < 0) return Convert.ToSingle(Math.Sin(X));
            return Convert.ToSingle(Math.Round(Math.Sin(X), precision));
        }

        /// <summary>
        /// porta in Euleriana da gradi
        /// </summary>
        public static float Sind(float X, int precision = 6)
        {
            if (precision < 0) return Convert.ToSingle(Math.Sin(X * deg2rad));
            return Convert.ToSingle(Math.Round((Math.Sin(X * deg2rad)), precision));
        }

        /// <summary>
        /// converte da euleriana in radianti da 0 a 2Pi
        /// </summary>
        public static float Asin(float X, int precision = 6)
        {
            if (precision < 0) return Convert.ToSingle(Math.Asin(Convert.ToDouble(X)));
            return Convert.ToSingle(Math.Round(Math.Asin(Convert.ToDouble(X)), precision));
        }

        /// <summary>
        /// converte da euleriana in gradi
        /// precision se negativo non fa rounding
        /// </summary>
        public static float Asind(float X, int precision = 6)
        {
            if (precision < 0) return Convert.ToSingle(Math.Asin(X) * rad2deg);
            return Convert.ToSingle(Math.Round(Math.Asin(X) * rad2deg, precision));
        }

        /// <summary>
        /// precision se negativo non fa rounding
        /// </summary>
        public static float Acosd(float X, int precision = 6)
        {
            if (precision < 0) return Convert.ToSingle(Math.Acos(X) * rad2deg);
            return Convert.ToSingle(Math.Round(Math.Acos(X) * rad2deg, precision));
        }
        #endregion

        #region ComputeG
        /// <summary>
        /// calcola il baricentro del poligono piano
        /// </summary>
        public static XNA.Vector3 ComputeG(XNA.Vector3[] points)
        {

            XNA.Vector2[] nv = new XNA.Vector2[points.Length];



            // The first three points set up a local frame, so they must not be collinear and
            // points 0 and 1 must be distinct. Otherwise Normalize or Cross gives NaN.
            XNA.Vector3 v1 = XNA.Vector3.Normalize(points[1] - points[0]);
            XNA.Vector3 v2 = XNA.Vector3.Normalize(points[2] - points[0]);
            XNA.Vector3 v3 = XNA.Vector3.Normalize(XNA.Vector3.Cross(v1, v2));
            // v2 is recomputed as v3 × v1 so the frame is orthonormal even when the first three
            // points do not form a right angle.
            v2 = XNA.Vector3.Cross(v3, v1);
            // The transposed matrix has the axes as its rows. Multiplying by it projects each
            // point, taken relative to points[0], onto v1 and v2, which gives in-plane 2D
            // coordinates.
            XNA.Matrix M = Operations.GetRotationMatrix(v1, v2, v3, true);

            int i;

            //il calcolo si esegue in 2D su XY
            for (i = 0; i < points.Length; ++i)
            {
                nv[i] = MatrixPerVector3_2d(M, points[i] - points[0]);
            }


            float W = 0;

            XNA.Vector3 P;
            P = default(XNA.Vector3);
            XNA.Vector2 G;
            G = default(XNA.Vector2);
            float w;
            float x1;
            float y1;
            float x2;
            float y2;
            // This is the shoelace sum over consecutive vertices. After the loop, i equals
            // nv.Length - 1, and the statements below add the closing edge from the last vertex
            // back to the first.
            for (i = 0; i < nv.Length - 1; ++i)
            {
                x1 = nv[i].X;
                y1 = nv[i].Y;
                x2 = nv[i + 1].X;
                y2 = nv[i + 1].Y;
                w = (x1 * y2 - x2 * y1);



                W = W + w;
                G.X = G.X + (x1 + x2) * w;
                G.Y = G.Y + (y1 + y2) * w;
            }
            x1 = nv[i].X;
            y1 = nv[i].Y;
            x2 = nv[0].X;
            y2 = nv[0].Y;
            w = (x1 * y2 - x2 * y1);


            W = W + w;
            G.X = G.X + (x1 + x2) * w;
            G.Y = G.Y + (y1 + y2) * w;
            // W becomes the signed area. The centroid is then sum((xi + xi+1)·wi) / (6A). Example:
            // unit square (0,0),(1,0),(1,1),(0,1) gives A = 1 and G = (3/6, 3/6) = (0.5, 0.5).
            // Zero area divides by zero.
            W = W / 2;
            G.X = G.X / (6.0F * W);
            G.Y = G.Y / (6.0F * W);



            // G is in the local 2D frame of the first three points and is mapped back to 3D with
            // those same three points.
            ConvertVector2ToVector3(points[0], points[1], points[2], G, out P);

            return P;
        }
        #endregion

        #region Vector3PerMatrix
        public static XNA.Vector3 Vector3PerMatrix(XNA.Vector3 V, XNA.Matrix M)
        {
            XNA.Vector3 V3 = new XNA.Vector3();
            // The vector is treated as a row vector times the matrix, and the translation is read
            // from row 4 (M41 to M43). MatrixPerVector3 uses the column form instead.
            V3.X = V.X * M.M11 + V.Y * M.M21 + V.Z * M.M31 + M.M41;
            V3.Y = V.X * M.M12 + V.Y * M.M22 + V.Z * M.M32 + M.M42;
            V3.Z = V.X * M.M13 + V.Y * M.M23 + V.Z * M.M33 + M.M43;
            return V3;
        }
        #endregion

        #region SetZeroMatrix
        public static void SetZeroMatrix(ref XNA.Matrix M)
        {
            M.M11 = 0.0f; M.M12 = 0.0f; M.M13 = 0.0f; M.M14 = 0.0f;
            M.M21 = 0.0f; M.M22 = 0.0f; M.M23 = 0.0f; M.M24 = 0.0f;
            M.M31 = 0.0f; M.M32 = 0.0f; M.M33 = 0.0f; M.M34 = 0.0f;
            M.M41 = 0.0f; M.M42 = 0.0f; M.M43 = 0.0f; M.M44 = 0.0f;
        }

        public static void SetZeroMatrix3D(ref XNA.Matrix M)
        {
            M.M11 = 0.0f; M.M12 = 0.0f; M.M13 = 0.0f; M.M14 = 0.0f;
            M.M21 = 0.0f; M.M22 = 0.0f; M.M23 = 0.0f; M.M24 = 0.0f;
            M.M31 = 0.0f; M.M32 = 0.0f; M.M33 = 0.0f; M.M34 = 0.0f;
            M.M41 = 0.0f; M.M42 = 0.0f; M.M43 = 0.0f; M.M44 = 1.0f;
        }
        #endregion

        #region MatrixPerVector3
        public static XNA.Vector3 MatrixPerVector3(XNA.Matrix M, XNA.Vector3 V)
        {
            XNA.Vector3 V3 = new XNA.Vector3();
            // The vector is treated as a column vector, and the translation is read from column 4
            // (M14 to M34), where GetRotoTranslationMatrix stores the origin.
            V3.X = V.X * M.M11 + V.Y * M.M12 + V.Z * M.M13 + M.M14;
            V3.Y = V.X * M.M21 + V.Y * M.M22 + V.Z * M.M23 + M.M24;
            V3.Z = V.X * M.M31 + V.Y * M.M32 + V.Z * M.M33 + M.M34;
            return V3;
        }

        public static XNA.Vector2 MatrixPerVector3_2d(XNA.Matrix M, XNA.Vector3 V)
        {
            XNA.Vector2 v2 = new XNA.Vector2();
            // This is the same as MatrixPerVector3 with the Z row dropped. ComputeG relies on this
            // to get in-plane coordinates.
            v2.X = V.X * M.M11 + V.Y * M.M12 + V.Z * M.M13 + M.M14;
            v2.Y = V.X * M.M21 + V.Y * M.M22 + V.Z * M.M23 + M.M24;
            return v2;
        }
        #endregion

        #region Rotazioni
        public static XNA.Matrix GetRotationMatrixFrom3Points(XNA.Vector3 v1, XNA.Vector3 v2, XNA.Vector3 v3)
        {
            XNA.Vector3 vEX = XNA.Vector3.Normalize((v2 - v1));
            // The Z axis is normal to the plane through the three points. vEY is then rebuilt so
            // that the frame is right-handed and orthonormal even if v3 - v1 is not perpendicular
            // to vEX.
            XNA.Vector3 vEY; XNA.Vector3 vEZ = XNA.Vector3.Normalize(XNA.Vector3.Cross(vEX, (v3 - v1)));
            vEY = XNA.Vector3.Cross(vEZ, vEX);
            // new Matrix() is all zeros, so M44 has to be set explicitly. Without it the matrix
            // would not be affine.
            XNA.Matrix M = new XNA.Matrix();
            // The axes are stored as columns, so the matrix matches GetRotationMatrix with
            // transpose false.
            M.M11 = vEX.X; M.M21 = vEY.X; M.M31 = vEZ.X;
            M.M12 = vEX.Y; M.M22 = vEY.Y; M.M32 = vEZ.Y;
            M.M13 = vEX.Z; M.M23 = vEY.Z; M.M33 = vEZ.Z;
            M.M44 = 1.0f;
            return M;
        }

        /// <summary>
        /// la stessa funzione gemella riceve cmq i vettori e poi fa calcoli come sotto in un passaggio che non fa molta differenza.
        /// </summary>
        public static XNA.Matrix GetRotationMatrix(XNA.Vector3 e1, XNA.Vector3 e2, XNA.Vector3 e3, bool transpose = false)
        {
            XNA.Matrix R = new XNA.Matrix();
            // With transpose set, e1 to e3 become rows, and the matrix maps world vectors into the
            // local frame. Otherwise they are columns, and the matrix maps local vectors to world.
            if (transpose)
            {
                R.M11 = e1.X; R.M12 = e1.Y; R.M13 = e1.Z;
                R.M21 = e2.X; R.M22 = e2.Y; R.M23 = e2.Z;
                R.M31 = e3.X; R.M32 = e3.Y; R.M33 = e3.Z;
                R.M44 = 1.0f;
            }
            else// semplicemente inverto lo scambio per facilitarmi i conti
            {
                R.M11 = e1.X; R.M12 = e2.X; R.M13 = e3.X;
                R.M21 = e1.Y; R.M22 = e2.Y; R.M23 = e3.Y;
                R.M31 = e1.Z; R.M32 = e2.Z; R.M33 = e3.Z;
                R.M44 = 1.0f;
            }
            return R;
        }

        public static XNA.Matrix GetRotoTranslationMatrix(XNA.Vector3 e1, XNA.Vector3 e2, XNA.Vector3 e3, XNA.Vector3 Origin)
        {
            XNA.Matrix M = new XNA.Matrix();
            M = GetRotationMatrix(e1, e2, e3, false);

            // The origin goes in column 4, so it only applies when the matrix is used through
            // MatrixPerVector3. Vector3PerMatrix would ignore it.
            M.M14 = Origin.X;
            M.M24 = Origin.Y;
            M.M34 = Origin.Z;

            return M;
        }
        #endregion

        #region DistanceBetween
        public static double DistanceBetween(XNA.Vector3 A, XNA.Vector3 B)
        {
            return (A - B).Length();
        }

        public static float DistanceBetween(float x1, float y1, float x2, float y2)
        {
            return sqrt(sq(x1 - x2) + sq(y1 - y2));
        }
        #endregion

        #region VERIFICHE SU PUNTI, RETTE E PIANI
        /// <summary>
        /// ricevuta una lista di punti verifica che tra loro siano tutti distinti (distanza >= _toll)
        /// </summary>
        public static int CheckIfPointsAreDistinct(List<XNA.Vector3> points, float toll, out List<int> chiaviDeiPuntiDistinti)
        {
            int nDistinct = 0;
            chiaviDeiPuntiDistinti = new List<int>();
            for (int i = 0; i < points.Count; ++i)
            {
                chiaviDeiPuntiDistinti.Add(i);
            }

            for (int i = 0; i < points.Count; ++i)
            {
                for (int ii = 0; ii < points.Count; ++ii)
                {
                    if (i != ii)
                    {
                        // A point is dropped only when both it and its neighbour are still kept.
                        // So in a cluster of near-coincident points, one survives. The returned
                        // value counts the removed duplicates, not the distinct points.
                        if ((points[i] - points[ii]).Length() < toll && chiaviDeiPuntiDistinti.Contains(i) && chiaviDeiPuntiDistinti.Contains(ii))
                        {
                            chiaviDeiPuntiDistinti.Remove(i); ++nDistinct;
                        }
                    }
                }
            }

            // This overwrites the running counter with points removed = total − kept.
            nDistinct = points.Count - chiaviDeiPuntiDistinti.Count;

            return nDistinct;
        }




        /// <summary>
        /// cerca l'intersezione di 2 cerchi su piano XY usando i raggi
        /// </summary>
        public static bool FindIntersectionTwoCircles(float x1, float y1, float R1, float x2, float y2, float R2, out float Xa, out float Ya, out float Xb, out float Yb)
        {
            bool bOk = false;
            Xa = Ya = Xb = Yb = 0.0f;
            try
            {
                // When the centres share an X value within ToleranceNode, the common Y value is
                // solved first and Xa, Xb are then placed either side of x1. The general formula below multiplies by
                // Sign(x1 - x2), which would be zero here.
                if (Math.Abs(x1 - x2) < ToleranceNode)// allora il calcolo delle 2 soluzioni va fatto in maniera diversa
                {
                    Xa = Xb = x1;
                    // The repeated group (x1-x2)² + (y1-y2)² is the squared distance between
                    // centres. Coincident centres make the denominator zero. Disjoint circles make
                    // the sqrt argument negative and give NaN without throwing, and bOk then
                    // returns false.
                    Ya = -(sqrt(-sq(sq(R1)) + 2 * sq(R1) * (sq(R2) + sq(x1) - 2 * x1 * x2 + sq(x2) + sq(y1) - 2 * y1 * y2 + sq(y2)) - sq(sq(R2)) + (sq(x1) - 2 * x1 * x2 + sq(x2) + sq(y1) - 2 * y1 * y2 + sq(y2)) * (2 * sq(R2) - sq(x1) + 2 * x1 * x2 - sq(x2) - sq(y1) + y2 * (2 * y1 - y2))) * (Math.Abs(x1 - x2)) + sq(R1) * (y1 - y2) + sq(R2) * (y2 - y1) - (sq(x1) - 2 * x1 * x2 + sq(x2) + sq(y1) - 2 * y1 * y2 + sq(y2)) * (y1 + y2)) / (2 * (sq(x1) - 2 * x1 * x2 + sq(x2) + sq(y1) - 2 * y1 * y2 + sq(y2)));
                    Yb = (sqrt(-sq(sq(R1)) + 2 * sq(R1) * (sq(R2) + sq(x1) - 2 * x1 * x2 + sq(x2) + sq(y1) - 2 * y1 * y2 + sq(y2)) - sq(sq(R2)) + (sq(x1) - 2 * x1 * x2 + sq(x2) + sq(y1) - 2 * y1 * y2 + sq(y2)) * (2 * sq(R2) - sq(x1) + 2 * x1 * x2 - sq(x2) - sq(y1) + y2 * (2 * y1 - y2))) * (Math.Abs(x1 - x2)) + sq(R1) * (y2 - y1) + sq(R2) * (y1 - y2) + (sq(x1) - 2 * x1 * x2 + sq(x2) + sq(y1) - 2 * y1 * y2 + sq(y2)) * (y1 + y2)) / (2 * (sq(x1) - 2 * x1 * x2 + sq(x2) + sq(y1) - 2 * y1 * y2 + sq(y2)));
                    float h = sqrt(sq(R1) - sq(Ya - y1));
                    Xa = x1 - h;
                    Xb = x1 + h;
                }
                else
                {
                    Xa = -((y1 - y2) * sqrt(-sq(sq(R1)) + 2 * sq(R1) * (sq(R2) + sq(x1) - 2 * x1 * x2 + sq(x2) + sq(y1) - 2 * y1 * y2 + sq(y2)) - sq(sq(R2)) + (sq(x1) - 2 * x1 * x2 + sq(x2) + sq(y1) - 2 * y1 * y2 + sq(y2)) * (2 * sq(R2) - sq(x1) + 2 * x1 * x2 - sq(x2) - sq(y1) + y2 * (2 * y1 - y2))) * (Math.Sign(x1 - x2)) + sq(R1) * (x1 - x2) + sq(R2) * (x2 - x1) - (x1 + x2) * (sq(x1) - 2 * x1 * x2 + sq(x2) + sq(y1) - 2 * y1 * y2 + sq(y2))) / (2 * (sq(x1) - 2 * x1 * x2 + sq(x2) + sq(y1) - 2 * y1 * y2 + sq(y2)));
                    Ya = (sqrt(-sq(sq(R1)) + 2 * sq(R1) * (sq(R2) + sq(x1) - 2 * x1 * x2 + sq(x2) + sq(y1) - 2 * y1 * y2 + sq(y2)) - sq(sq(R2)) + (sq(x1) - 2 * x1 * x2 + sq(x2) + sq(y1) - 2 * y1 * y2 + sq(y2)) * (2 * sq(R2) - sq(x1) + 2 * x1 * x2 - sq(x2) - sq(y1) + y2 * (2 * y1 - y2))) * (Math.Abs(x1 - x2)) + sq(R1) * (y2 - y1) + sq(R2) * (y1 - y2) + (sq(x1) - 2 * x1 * x2 + sq(x2) + sq(y1) - 2 * y1 * y2 + sq(y2)) * (y1 + y2)) / (2 * (sq(x1) - 2 * x1 * x2 + sq(x2) + sq(y1) - 2 * y1 * y2 + sq(y2)));
                    Xb = ((y1 - y2) * sqrt(-sq(sq(R1)) + 2 * sq(R1) * (sq(R2) + sq(x1) - 2 * x1 * x2 + sq(x2) + sq(y1) - 2 * y1 * y2 + sq(y2)) - sq(sq(R2)) + (sq(x1) - 2 * x1 * x2 + sq(x2) + sq(y1) - 2 * y1 * y2 + sq(y2)) * (2 * sq(R2) - sq(x1) + 2 * x1 * x2 - sq(x2) - sq(y1) + y2 * (2 * y1 - y2))) * (Math.Sign(x1 - x2)) + sq(R1) * (x2 - x1) + sq(R2) * (x1 - x2) + (x1 + x2) * (sq(x1) - 2 * x1 * x2 + sq(x2) + sq(y1) - 2 * y1 * y2 + sq(y2))) / (2 * (sq(x1) - 2 * x1 * x2 + sq(x2) + sq(y1) - 2 * y1 * y2 + sq(y2)));
                    Yb = -(sqrt(-sq(sq(R1)) + 2 * sq(R1) * (sq(R2) + sq(x1) - 2 * x1 * x2 + sq(x2) + sq(y1) - 2 * y1 * y2 + sq(y2)) - sq(sq(R2)) + (sq(x1) - 2 * x1 * x2 + sq(x2) + sq(y1) - 2 * y1 * y2 + sq(y2)) * (2 * sq(R2) - sq(x1) + 2 * x1 * x2 - sq(x2) - sq(y1) + y2 * (2 * y1 - y2))) * (Math.Abs(x1 - x2)) + sq(R1) * (y1 - y2) + sq(R2) * (y2 - y1) - (sq(x1) - 2 * x1 * x2 + sq(x2) + sq(y1) - 2 * y1 * y2 + sq(y2)) * (y1 + y2)) / (2 * (sq(x1) - 2 * x1 * x2 + sq(x2) + sq(y1) - 2 * y1 * y2 + sq(y2)));
                }
                bOk = IsValid(Xa) && IsValid(Ya) && IsValid(Xb) && IsValid(Yb);


            }
            catch (Exception e)
            {
                EventLoggerAndDebug.Logger.Log(e.Message + "Stack: " + e.StackTrace, EventLoggerAndDebug.DebugLevel.Alert);
                bOk = false;
            }
            return bOk;
        }
        /// <summary>
        /// finds intersection between a plane being defined by the Phi equation unitary norm, and a ray defined by Far - Near
        /// </summary>
        public static XNA.Vector3 FindIntersectWithPlane(XNA.Vector4 Phi, XNA.Vector3 Far, XNA.Vector3 Near)
        {
            // The ray runs from Near in the direction Far − Near. It is not normalized, so any
            // distance it reports is in units of that length.
            XNA.Ray R = new XNA.Ray(Near, XNA.Vector3.Subtract(Far, Near));
            XNA.Vector3 V;
            FindIntersectionRayAndPlane(Phi, R, out V);
            return V;


        }
        /// <summary>
        /// finds intersection between a plane being defined by the Phi equation unitary norm, and a ray defined by Far - Near
        /// </summary>
        public static bool IsIntersectWithPlane(XNA.Vector4 Phi, XNA.Vector3 Far, XNA.Vector3 Near)
        {
            XNA.Ray R = new XNA.Ray(Near, XNA.Vector3.Subtract(Far, Near));
            XNA.Vector3 V;
            return FindIntersectionRayAndPlane(Phi, R, out V);
        }

        /// <summary>
        /// noto il vettore della normale al piano possono trovare il punto proiezione lungo una retta normale al piano ed avere il punto proiezione
        /// </summary>
        public static XNA.Vector3 ProjectVector3ToPlane(XNA.Vector4 Phi, XNA.Vector3 p)
        {
            // The ray direction is the plane normal taken from Phi's XYZ. A point on the far side
            // of the plane may have no hit along this direction, and then ip is whatever the
            // ray-plane routine leaves.
            XNA.Ray ray = new XNA.Ray(p, new XNA.Vector3(Phi.X, Phi.Y, Phi.Z));

            XNA.Vector3 ip;
            FindIntersectionRayAndPlane(Phi, ray, out ip);
            return ip;
        }

        /// <summary>
        /// analizza se il nodo è vicino al segmento
        /// </summary>
        public static bool IsNear(XNA.Vector3 p1, XNA.Vector3 p2, XNA.Vector3 p, out XNA.Vector3 near, float toll = 0.5f)
        {
            bool ok = false;
            near = XNA.Vector3.Zero;
            // v keeps its length for the range check, and vUnit is its normalized copy.
            XNA.Vector3 v = p2 - p1;                  // Vector from p1 to p2
            XNA.Vector3 vUnit = v;                    // Same vector, normalized below
            XNA.Vector3 w = p - p1;                  // Vector from p1 to p

            vUnit.Normalize();
            float proj = XNA.Vector3.Dot(w, vUnit);
            // The projection must lie between p1 and p2 inclusive, so points beyond the segment
            // ends are rejected even if they are close to the line.
            if (proj >= 0 && proj <= v.Length())
            {
                XNA.Vector3 cp1 = XNA.Vector3.Cross(vUnit, w);
                // Since vUnit is a unit vector, |vUnit × w| is the perpendicular distance from
                // p to the line.
                float distance = cp1.Length();
                if (distance < toll)
                {
                    ok = true;
                    // Distance from P to r
                    XNA.Vector3 cp2 = XNA.Vector3.Cross(vUnit, cp1);
                    if (distance > 0) cp2.Normalize();

                    cp2 *= distance;
                    near = p + cp2;
                }
            }
            return ok;
        }

        /// <summary>
        /// cerca intersezione fra 2 segmenti in spazio 2D
        /// </summary>
        /// <param name="PointOutIsInternalFirstSegment">indica se il punto di intersezione deve appartenere al primo segmento oppure no. Il valore di default è il più restrittivo: il punto INTERNO al primo segmento</param>
        /// <param name="PointOutIsInternalSecondSegment">indica se il punto di intersezione deve appartenere al secondo segmento oppure no. Il valore di default è il più restrittivo: il punto INTERNO al primo segmento</param>
        /// <returns>restituisce valido solo se pointout appartiene anche ai segmenti</returns>
        public static bool FindIntersectionTwoLines(XNA.Vector2 P1, XNA.Vector2 P2, XNA.Vector2 R1, XNA.Vector2 R2, out XNA.Vector2 PointOut, IntervalEnum PointOutIsInternalFirstSegment = IntervalEnum.Internal, IntervalEnum PointOutIsInternalSecondSegment = IntervalEnum.Internal, float toll = -1)
        {
            XNA.Vector3 p1 = new XNA.Vector3(P1, 0);
            XNA.Vector3 p2 = new XNA.Vector3(P2, 0);
            XNA.Vector3 r1 = new XNA.Vector3(R1, 0);
            XNA.Vector3 r2 = new XNA.Vector3(R2, 0);

            XNA.Vector3 pointOut;
            bool ok = FindIntersectionTwoLines(p1, p2, r1, r2, out pointOut, PointOutIsInternalFirstSegment, PointOutIsInternalSecondSegment, toll);
            // Only X and Y are copied back. Z is always 0, because the inputs were lifted onto the
            // plane z = 0.
            PointOut = new XNA.Vector2(pointOut.X, pointOut.Y);
            return ok;
        }


        /// <summary>
        /// verifica se 2 segmenti hanno almeno un punto di incrocio (definiti su 2 piani paralleli)
        /// </summary>
        /// <param name="PointOutIsInternalFirstSegment">indica se il punto di intersezione deve appartenere al primo segmento oppure no. Il valore di default è il più restrittivo: il punto INTERNO al primo segmento</param>
        /// <param name="PointOutIsInternalSecondSegment">indica se il punto di intersezione deve appartenere al secondo segmento oppure no. Il valore di default è il più restrittivo: il punto INTERNO al primo segmento</param>
        /// <returns>restituisce valido solo se PointOut appartiene anche ai segmenti</returns>
        public static bool FindIntersectionTwoLines(XNA.Vector3 P1, XNA.Vector3 P2, XNA.Vector3 R1, XNA.Vector3 R2, out XNA.Vector3 PointOut, IntervalEnum PointOutIsInternalFirstSegment = IntervalEnum.Internal, IntervalEnum PointOutIsInternalSecondSegment = IntervalEnum.Internal, float toll = -1)
        {
            bool bOk = false;
            PointOut = XNA.Vector3.Zero;

            bool segmentsOK = false;
            XNA.Vector3 normalOnPlaneParallels;
            normalOnPlaneParallels = XNA.Vector3.UnitZ;
            // Perpendicular directions take their plane normal from their cross product. Otherwise
            // R1, or failing that R2, must be non-collinear with P1P2 (AlignNodes == 0) to define
            // the common plane.
            if (XNA.Vector3.Dot(P2 - P1, R2 - R1) == 0)
            {
                normalOnPlaneParallels = XNA.Vector3.Cross(P2 - P1, R2 - R1);
                segmentsOK = true;
            }
            else if ((P1 - P2).Length() > 0.0f)
            {
                if ((P2 - R1).Length() > 0.0f)
                {
                    if ((P1 - R1).Length() > 0.0f)
                    {
                        if (AlignNodes(P1, P2, R1, toll) == 0)
                        {
                            normalOnPlaneParallels = XNA.Vector3.Cross(P2 - P1, R1 - P1);
                            segmentsOK = true;
                        }
                    }
                }
            }
            if (!segmentsOK && (P1 - P2).Length() > 0.0f)
            {
                if ((P2 - R2).Length() > 0.0f)
                {
                    if ((P1 - R2).Length() > 0.0f)
                    {
                        if (AlignNodes(P1, P2, R2, toll) == 0)
                        {
                            normalOnPlaneParallels = XNA.Vector3.Cross(P2 - P1, R2 - P1);
                            segmentsOK = true;
                        }
                    }
                }
            }
            if (segmentsOK)
            {
                normalOnPlaneParallels.Normalize();
                //iperpiano dei piani paralleli rispetto alla base che li contiene
                XNA.Vector4 Phi = GetPlane(P1, P2, normalOnPlaneParallels + P1);

                //iperretta lunga a piacere per l'intersezione
                XNA.Ray ray = new XNA.Ray(R1, R2 - R1);
                //ora che abbiamo iperpiano ed iperretta si trovi l'intersezione e si veda se il punto appartiene ad entrambi i segmenti
                if (FindIntersectionRayAndPlane(Phi, ray, out PointOut))
                {
                    //a questo punto è stato trovato il punto di intersezione e adesso va verificato che appartenga a entrambi i segmenti
                    int align = AlignNodes(PointOut, P1, P2, toll);
                    // The AlignNodes codes are used as follows: 1 means strictly inside, 2 and 3
                    // mean at an endpoint, above 0 means on the closed segment, 0 means on the
                    // line outside, and negative means off the line.
                    switch (PointOutIsInternalFirstSegment)
                    {
                        case IntervalEnum.Internal:
                            if (align == 1) { bOk = true; }
                            break;
                        case IntervalEnum.Closed:
                            if (align > 0) { bOk = true; }
                            break;
                        case IntervalEnum.LeftOpen:
                            if (align == 1 || align == 3) { bOk = true; }
                            break;
                        case IntervalEnum.RightOpen:
                            if (align == 1 || align == 2) { bOk = true; }
                            break;
                        case IntervalEnum.External:
                            if (align == 0) { bOk = true; }
                            break;
                        case IntervalEnum.NotIncluded:
                            if (align < 0) { bOk = true; }
                            break;
                        case IntervalEnum.None:
                        default:
                            bOk = true;
                            break;
                    }
                    //secondo segmento, controlla se siamo ancora ok col seo punto di intersezione
                    align = AlignNodes(PointOut, R1, R2, toll);
                    // This check can only keep or clear the result from the first segment. It
                    // never sets it to true.
                    switch (PointOutIsInternalSecondSegment)
                    {
                        case IntervalEnum.Internal:
                            if (align == 1) { bOk = bOk; } else { bOk = false; }
                            break;
                        case IntervalEnum.Closed:
                            if (align > 0) { bOk = bOk; } else { bOk = false; }
                            break;
                        case IntervalEnum.LeftOpen:
                            if (align == 1 || align == 3) { bOk = bOk; } else { bOk = false; }
                            break;
                        case IntervalEnum.RightOpen:
                            if (align == 1 || align == 2) { bOk = bOk; } else { bOk = false; }
                            break;
                        case IntervalEnum.External:
                            if (align == 0) { bOk = bOk; } else { bOk = false; }
                            break;
                        case IntervalEnum.NotIncluded:
                            if (align < 0) { bOk = bOk; } else { bOk = false; }
                            break;
                        case IntervalEnum.None:
                        default:
                            bOk = bOk;
                            break;
                    }
                }

            }
            return bOk;
        }


        #endregion
    }
}
