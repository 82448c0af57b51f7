using Microsoft.Xna.Framework;
using TeltaZo;
using System;
using UtilityLibrary;
using UtilityLibrary.Matematics;
using UtilityLibrary.Tipi;

namespace ModelLibrary.Wizard.Bridge
{
    /// <summary>
    /// Span della struttura di tutta la struttura
    /// </summary>
    [Serializable()]
    public class Span : Objects.BridgeBaseElement
    {

        /// <summary>
        /// Chiave univoca del Span
        /// </summary>
        [SavedToDb("dbo.Span")]
        [Name("Key"), IndexDb(true)]
        public int Key { get; set; }

        /// <summary>
        /// Chiave del materiale usato per il Span
        /// </summary>
        [SavedToDb("dbo.Span")]
        [Serialize(nameof(MaterialKey))]
        public int MaterialKey { get; set; }

        /// <summary>
        /// Chiave del materiale usato per il Riempimento
        /// </summary>
        [SavedToDb("dbo.Span")]
        [Serialize(nameof(MaterialPulvinoKey))]
        public int MaterialPulvinoKey { get; set; }

        /// <summary>
        /// L (mm): larghezza arco
        /// </summary>
        [SavedToDb("dbo.Span")]
        [Serialize(nameof(L))]
        public float L { get; set; }

        /// <summary>
        /// W (mm) Larghezza Ponte
        /// </summary>
        [SavedToDb("dbo.Span")]
        [Serialize(nameof(W))]
        public float W { get; set; }

        /// <summary>
        /// Circolare
        /// </summary>
        [SavedToDb("dbo.Span")]
        [Serialize("Circolare")]
        public bool circolare { get; set; }

        /// <summary>
        /// IsChkSpanL
        /// </summary>
        [SavedToDb("dbo.Span")]
        [Serialize(nameof(IsChkSpanL))]
        public bool IsChkSpanL { get; set; }

        /// <summary>
        /// IsChkSpanf
        /// </summary>
        [SavedToDb("dbo.Span")]
        [Serialize(nameof(IsChkSpanf))]
        public bool IsChkSpanf { get; set; }

        /// <summary>
        /// IsChkSpanTb
        /// </summary>
        [SavedToDb("dbo.Span")]
        [Serialize(nameof(IsChkSpanTb))]
        public bool IsChkSpanTb { get; set; }

        /// <summary>
        /// IsChkSpanAlfa
        /// </summary>
        [SavedToDb("dbo.Span")]
        [Serialize(nameof(IsChkSpanAlfa))]
        public bool IsChkSpanAlfa { get; set; }

        /// <summary>
        /// IsChkSpanS1
        /// </summary>
        [SavedToDb("dbo.Span")]
        [Serialize(nameof(IsChkSpanS1))]
        public bool IsChkSpanS1 { get; set; }

        /// <summary>
        /// IsChkSpanS2
        /// </summary>
        [SavedToDb("dbo.Span")]
        [Serialize(nameof(IsChkSpanS2))]
        public bool IsChkSpanS2 { get; set; }

        /// <summary>
        /// IsChkSpanDz
        /// </summary>
        [SavedToDb("dbo.Span")]
        [Serialize(nameof(IsChkSpanDz))]
        public bool IsChkSpanDz { get; set; }

        /// <summary>
        /// IsChkSpanTr
        /// </summary>
        [SavedToDb("dbo.Span")]
        [Serialize(nameof(IsChkSpanTr))]
        public bool IsChkSpanTr { get; set; }

        /// <summary>
        /// IsChkSpanMat
        /// </summary>
        [SavedToDb("dbo.Span")]
        [Serialize(nameof(IsChkSpanMat))]
        public bool IsChkSpanMat { get; set; }

        /// <summary>
        /// IsChkSpanPMat
        /// </summary>
        [SavedToDb("dbo.Span")]
        [Serialize(nameof(IsChkSpanPMat))]
        public bool IsChkSpanPMat { get; set; }

        /// <summary>
        /// IsChkSpanL1Advanced
        /// </summary>
        [SavedToDb("dbo.Span")]
        [Serialize(nameof(IsChkSpanL1Advanced))]
        public bool IsChkSpanL1Advanced { get; set; }

        /// <summary>
        /// IsChkSpanL2Advanced
        /// </summary>
        [SavedToDb("dbo.Span")]
        [Serialize(nameof(IsChkSpanL2Advanced))]
        public bool IsChkSpanL2Advanced { get; set; }

        /// <summary>
        /// IsChkSpanf1Advanced
        /// </summary>
        [SavedToDb("dbo.Span")]
        [Serialize(nameof(IsChkSpanf1Advanced))]
        public bool IsChkSpanf1Advanced { get; set; }

        /// <summary>
        /// IsChkSpanf2Advanced
        /// </summary>
        [SavedToDb("dbo.Span")]
        [Serialize(nameof(IsChkSpanf2Advanced))]
        public bool IsChkSpanf2Advanced { get; set; }

        /// <summary>
        /// IsChkSpanTbAdvanced
        /// </summary>
        [SavedToDb("dbo.Span")]
        [Serialize(nameof(IsChkSpanTbAdvanced))]
        public bool IsChkSpanTbAdvanced { get; set; }

        /// <summary>
        /// IsChkSpanTb2Advanced
        /// </summary>
        [SavedToDb("dbo.Span")]
        [Serialize(nameof(IsChkSpanTb2Advanced))]
        public bool IsChkSpanTb2Advanced { get; set; }

        /// <summary>
        /// IsChkSpanTtAdvanced
        /// </summary>
        [SavedToDb("dbo.Span")]
        [Serialize(nameof(IsChkSpanTtAdvanced))]
        public bool IsChkSpanTtAdvanced { get; set; }

        /// <summary>
        /// IsChkSpanAlfa1Advanced
        /// </summary>
        [SavedToDb("dbo.Span")]
        [Serialize(nameof(IsChkSpanAlfa1Advanced))]
        public bool IsChkSpanAlfa1Advanced { get; set; }

        /// <summary>
        /// IsChkSpanAlfa2Advanced
        /// </summary>
        [SavedToDb("dbo.Span")]
        [Serialize(nameof(IsChkSpanAlfa2Advanced))]
        public bool IsChkSpanAlfa2Advanced { get; set; }

        /// <summary>
        /// IsChkSpanS1Advanced
        /// </summary>
        [SavedToDb("dbo.Span")]
        [Serialize(nameof(IsChkSpanS1Advanced))]
        public bool IsChkSpanS1Advanced { get; set; }

        /// <summary>
        /// IsChkSpanS2Advanced
        /// </summary>
        [SavedToDb("dbo.Span")]
        [Serialize(nameof(IsChkSpanS2Advanced))]
        public bool IsChkSpanS2Advanced { get; set; }

        /// <summary>
        /// IsChkSpanDzAdvanced
        /// </summary>
        [SavedToDb("dbo.Span")]
        [Serialize(nameof(IsChkSpanDzAdvanced))]
        public bool IsChkSpanDzAdvanced { get; set; }

        /// <summary>
        /// IsChkSpanMatAdvanced
        /// </summary>
        [SavedToDb("dbo.Span")]
        [Serialize(nameof(IsChkSpanMatAdvanced))]
        public bool IsChkSpanMatAdvanced { get; set; }

        /// <summary>
        /// IsChkSpanPMatAdvanced
        /// </summary>
        [SavedToDb("dbo.Span")]
        [Serialize(nameof(IsChkSpanPMatAdvanced))]
        public bool IsChkSpanPMatAdvanced { get; set; }

        /// <summary>
        ///  f (mm): luce arco
        /// </summary>
        [SavedToDb("dbo.Span")]
        [Serialize(nameof(f))]
        public float f { get; set; }
        /// <summary>
        /// (mm) luce di intradosso in asse
        /// </summary>
        public float Lintradosso { get { return L + S1 + S2; } }

        /// <summary>
        /// L1 (mm): Sinistro
        /// </summary>
        [SavedToDb("dbo.Span")]
        [Serialize(nameof(L1))]
        public float L1 { get; set; }

        /// <summary>
        /// L2 (mm): Destro
        /// </summary>
        [Serialize(nameof(L2))]
        public float L2 { get { return L - L1; } }


        /// <summary>
        /// f1 (mm): freccia arco: (è uguale a f)
        /// </summary>
        public float f1 { get { return f; } set { f = value; } }

        /// <summary>
        /// freccia arco (f) destro in mezzeria
        /// </summary>
        [SavedToDb("dbo.Span")]
        [Serialize(nameof(f2))]
        public float f2 { get; set; }

        /// <summary>
        /// ThicknessRiempimento (mm) descrive lo spessore di riempimento in chiave di  volta
        /// </summary>
        [SavedToDb("dbo.Span")]
        [Serialize(nameof(ThicknessRiempimento))]
        public float ThicknessRiempimento { get; set; }

        /// <summary>
        /// IsChkSpanLAdvanced
        /// </summary>
        [SavedToDb("dbo.Span")]
        [Serialize(nameof(IsChkSpanLAdvanced))]
        public bool IsChkSpanLAdvanced { get; set; }

        /// <summary>
        /// IsChkSpanTrAdvanced
        /// </summary>
        [SavedToDb("dbo.Span")]
        [Serialize(nameof(IsChkSpanTrAdvanced))]
        public bool IsChkSpanTrAdvanced { get; set; }

        /// <summary>
        /// IsChkAdvancedMode
        /// </summary>
        [SavedToDb("dbo.Span")]
        [Serialize(nameof(IsChkAdvancedMode))]
        public bool IsChkAdvancedMode { get; set; }

        /// <summary>
        /// Raggio di curvatura in chiave del profilo di intradosso
        /// </summary>
        public float RzIntradosso
        {
            get
            {
                // Tand takes degrees (the properties pass Asx in degrees); with Asx = 0 the
                // tangent is 0 and the ratio reduces to Lintradosso / Lintradosso, so Rz equals f,
                // e.g. f = 2000 gives RzIntradosso = 2000.
                float c = UtilityLibrary.Matematics.Operations.Tand(Asx);
                // The denominator is zero when 2·f·tan(Asx) equals Lintradosso, and the result is
                // then infinite or NaN; the value is recomputed on every read, so callers should
                // cache it in loops.
                return (f * c - Lintradosso) / (2 * f * c - Lintradosso) * f;
            }
        }

        /// <summary>
        /// Semiasse lungo x del profilo di intradosso
        /// </summary>
        public float RxIntradosso
        {
            get
            {
                float x = RzIntradosso;
                float y = Lintradosso / 2;
                float c = x - f;
                // When Rz equals f the curve is treated as a circle-like case and the semi-axis is
                // just half the intrados span, e.g. Lintradosso = 6000 gives 3000; the next line
                // gives the same value in that case.
                if (c == 0) return y;
                // The ellipse passes through the springing (y, 0) and the crown, as for the extrados.
                return UtilityLibrary.Matematics.Operations.sqrt(y * y * x * x / (x * x - c * c));
            }
        }

        /// <summary>
        /// Raggio di curvatura in chiave del profilo di estradosso
        /// </summary>
        public float RzEstradosso
        {
            get
            {
                // The extrados rise adds the fill thickness Tt to the intrados rise, and its span
                // adds the key thickness Tb on both sides, e.g. f = 2000, Tt = 100, L = 6000, Tb =
                // 100 gives c1 = 2100 and x1 = 6200.
                float c1 = f + Tt;
                float x1 = L + 2 * Tb + S1 + S2;
                float c = UtilityLibrary.Matematics.Operations.Tand(Asx);
                return (c1 * c - x1) / (2 * c1 * c - x1) * c1;
            }
        }

        /// <summary>
        /// Semiasse lungo x del profilo di estradosso
        /// </summary>
        public float RxEstradosso
        {
            get
            {
                float c2 = f + Tt;
                float x2 = L + 2 * Tb + S1 + S2;
                float x = RzEstradosso;
                float xSquared = x * x;
                float d = x - c2;
                // When RzEstradosso equals c2 then d = 0 and the result is x2 / 2; when |d|
                // reaches |x| the denominator is zero or negative and the root is infinite or NaN.
                return UtilityLibrary.Matematics.Operations.sqrt(x2 * x2 / 4 * xSquared / (xSquared - d * d));
            }
        }

        /// <summary>
        /// Raggio di curvatura in chiave del profilo di intradosso Sinistro
        /// </summary>
        public float RzIntradossoSX
        {
            get
            {
                // A zero left rise returns 0, and every left-side property below returns 0 in turn
                // through its own zero check.
                if (f1 == 0) return 0;
                float c = UtilityLibrary.Matematics.Operations.Tand(Asx);
                // This is the full-span formula applied to the left half: the span term is
                // doubled, 2·(L1 + S1), because L1 + S1 is only a half span.
                return (f1 * c - 2 * (L1 + S1)) / (2 * f1 * c - 2 * (L1 + S1)) * f1;
            }
        }

        /// <summary>
        /// Semiasse lungo x del profilo di intradosso Sinistro
        /// </summary>
        public float RxIntradossoSX
        {
            get
            {
                float c = RzIntradossoSX;
                if (c == 0) return 0;
                // The ellipse passes through the springing (L1 + S1, 0) and the crown, so Rx =
                // (L1+S1)·Rz / sqrt(Rz² − (Rz − f1)²); when Rz equals f1 this gives Rx = L1 + S1.
                return Convert.ToSingle(Math.Sqrt(Math.Pow(L1 + S1, 2) * Math.Pow(c, 2) / (Math.Pow(c, 2) - Math.Pow(c - f1, 2))));
            }
        }

        /// <summary>
        /// Raggio di curvatura in chiave del profilo di estradosso Sinistro
        /// </summary>
        public float RzEstradossoSX
        {
            get
            {
                if (RzIntradossoSX == 0) return 0;
                float x1 = RzIntradossoSX + Tt;
                float x2 = L1 + S1;
                // x is the intrados height at the springing abscissa x2; the expression under the
                // root is 1 − x2²/Rx², which is zero at the springing, so x comes out near 0.
                float x = RzIntradossoSX * Convert.ToSingle(Math.Sqrt(1 - Convert.ToSingle(Math.Pow(x2, 2)) / Convert.ToSingle(Math.Pow(RxIntradossoSX, 2))));
                // This is the ellipse normal (x/Rx², z/Rz²); after normalising, it is used to
                // offset the springing point outward by the springing thickness Tb1.
                Vector2 y = new Vector2(x2 / Convert.ToSingle(Math.Pow(RxIntradossoSX, 2)), x / Convert.ToSingle(Math.Pow(RzIntradossoSX, 2)));
                // Normalizza il vettore
                y = Vector2.Normalize(y);
                x2 = x2 + y.X * Tb1;
                x = x + y.Y * Tb1;
                // This getter reads RxEstradossoSX, which repeats the same offset and does not
                // read this property back, so there is no recursion between the two.
                return RxEstradossoSX * Convert.ToSingle(Math.Sqrt((Convert.ToSingle(Math.Pow(x1, 2)) - Convert.ToSingle(Math.Pow(x, 2))) / Convert.ToSingle(Math.Pow(x2, 2))));
            }
        }

        /// <summary>
        /// Semiasse lungo x del profilo di estradosso Sinistro
        /// </summary>
        public float RxEstradossoSX
        {
            get
            {
                if (RzIntradossoSX == 0) return 0;
                float x3 = RzIntradossoSX + Tt;
                float x2 = L1 + S1;
                float x = RzIntradossoSX * Convert.ToSingle(Math.Sqrt(1 - Convert.ToSingle(Math.Pow(x2, 2)) / Convert.ToSingle(Math.Pow(RxIntradossoSX, 2))));
                Vector2 y = new Vector2(x2 / Convert.ToSingle(Math.Pow(RxIntradossoSX, 2)), x / Convert.ToSingle(Math.Pow(RzIntradossoSX, 2)));
                // Normalizza il vettore
                y = Vector2.Normalize(y);
                x2 = x2 + y.X * Tb1;
                x = x + y.Y * Tb1;
                // Rx is solved so the ellipse with vertical semi-axis x3 = Rz + Tt passes through
                // the offset springing point (x2, x); if x reaches x3 the division blows up.
                return Convert.ToSingle(Math.Sqrt(Convert.ToSingle(Math.Pow(x2, 2)) * Convert.ToSingle(Math.Pow(x3, 2)) / (Convert.ToSingle(Math.Pow(x3, 2)) - Convert.ToSingle(Math.Pow(x, 2)))));
            }
        }

        /// <summary>
        /// Raggio di curvatura in chiave del profilo di intradosso Destro
        /// </summary>
        public float RzIntradossoDX
        {
            get
            {
                // This mirrors the left side using f2, L2 + S2 and the right skew angle Adx.
                if (f2 == 0) return 0;
                float c = UtilityLibrary.Matematics.Operations.Tand(Adx);
                return (f2 * c - 2 * (L2 + S2)) / (2 * f2 * c - 2 * (L2 + S2)) * f2;
            }
        }

        /// <summary>
        /// Semiasse lungo x del profilo di intradosso Destro
        /// </summary>
        public float RxIntradossoDX
        {
            get
            {
                float z = RzIntradossoDX;
                if (z == 0) return 0;
                return Convert.ToSingle(Math.Sqrt(Math.Pow(L2 + S2, 2) * Math.Pow(z, 2) / (Math.Pow(z, 2) - Math.Pow(z - f2, 2))));
            }
        }

        /// <summary>
        /// Raggio di curvatura in chiave del profilo di estradosso Destro
        /// </summary>
        public float RzEstradossoDX
        {
            get
            {
                if (RzIntradossoDX == 0) return 0;
                float x3 = RzIntradossoDX + Tt;
                float x2 = L2 + S2;
                // This mirrors RzEstradossoSX with Tb2 in place of Tb1; it reads RxEstradossoDX,
                // which does not call back.
                float x = RzIntradossoDX * Convert.ToSingle(Math.Sqrt(1 - Math.Pow(x2, 2) / Math.Pow(RxIntradossoDX, 2)));
                Vector2 y = new Vector2(x2 / Convert.ToSingle(Math.Pow(RxIntradossoDX, 2)), x / Convert.ToSingle(Math.Pow(RzIntradossoDX, 2)));
                // Normalizza il vettore
                y = Vector2.Normalize(y);
                x2 = x2 + y.X * Tb2;
                x = x + y.Y * Tb2;
                return RxEstradossoDX * Convert.ToSingle(Math.Sqrt((Math.Pow(x3, 2) - Math.Pow(x, 2)) / Math.Pow(x2, 2)));
            }
        }

        /// <summary>
        /// Semiasse lungo x del profilo di estradosso Destro
        /// </summary>
        public float RxEstradossoDX
        {
            get
            {
                if (RzIntradossoDX == 0) return 0;
                float x3 = RzIntradossoDX + Tt;
                float x2 = L2 + S2;
                float x = RzIntradossoDX * Convert.ToSingle(Math.Sqrt(1 - Math.Pow(x2, 2) / Math.Pow(RxIntradossoDX, 2)));
                Vector2 y = new Vector2(x2 / Convert.ToSingle(Math.Pow(RxIntradossoDX, 2)), x / Convert.ToSingle(Math.Pow(RzIntradossoDX, 2)));
                // Normalizza il vettore
                y = Vector2.Normalize(y);
                x2 = x2 + y.X * Tb2;
                x = x + y.Y * Tb2;
                return Convert.ToSingle(Math.Sqrt(Math.Pow(x2, 2) * Math.Pow(x3, 2) / (Math.Pow(x3, 2) - Math.Pow(x, 2))));
            }
        }

        /// <summary>
        /// Semiluce sinistra dell'arco di intradosso
        /// </summary>
        public float L1i
        {
            get { return L1 + S1; }
        }

        /// <summary>
        /// Semiluce destra dell'arco di intradosso
        /// </summary>
        public float L2i
        {
            get { return L2 + S2; }
        }

        /// <summary>
        /// Semiluce sinistra dell'arco di estradosso
        /// </summary>
        public float L1e
        {
            get
            {
                float c = Operations.Cosd(Asx, 6);
                // Cosd takes the angle in degrees; the second argument 6 is passed through as it
                // stands. With Adx or Asx at 0 the cosine is 1, so the half span grows by the
                // whole springing thickness.
                return L1 + S1 + Tb1 * c;
            }
        }

        /// <summary>
        /// Semiluce destra dell'arco di estradosso
        /// </summary>
        public float L2e
        {
            get
            {
                float c = Operations.Cosd(Adx, 6);
                return L2 + S2 + Tb2 * c;
            }
        }

        /// <summary>
        /// Freccia sinistra dell'arco di estradosso
        /// </summary>
        public float f1e
        {
            get { return f1 + Tt; }
        }

        /// <summary>
        /// Freccia destra dell'arco di estradosso
        /// </summary>
        public float f2e
        {
            get { return f2 + Tt; }
        }

        /// <summary>
        /// Z del punto di tangenza sull'estradosso di sinistra rispetto l'intradosso, con un certo angolo beta di tangenza (in radanti), e spessore costante
        /// </summary>
        /// <param name="beta">angolo rispetto l'orizzontale in gradanti</param>
        /// <returns>Z in mm rispetto l'intradosso</returns>
        public float ZtSX(float beta)
        {
            float Zt = 0;
            // With a zero angle a fixed offset of 5 mm above the extrados crown f1 + Tt is
            // returned rather than evaluating the ellipse.
            if (beta == 0)
                Zt = f1 + Tt + 5;
            else
            {
                // b is the drop from the ellipse centre to the span reference: the local Z is
                // measured from the centre, so subtracting b moves it to the intradosso reference.
                var b = RzEstradossoSX - (f1 + Tt);
                Zt = Zt_localeSX(beta) - b;
            }

            // Dz is subtracted on every path, including the zero-angle case.
            Zt = Zt - Dz;//differenza di Z con Appoggio Sinistro
            return Zt;
        }

        /// <summary>
        /// Z del punto di tangenza sull'estradosso di destra rispetto l'intradosso, con un certo angolo beta di tangenza (in radanti), e spessore costante
        /// </summary>
        /// <param name="beta">angolo rispetto l'orizzontale in gradanti</param>
        /// <returns>Z in mm rispetto l'intradosso</returns>
        public float ZtDX(float beta)
        {
            float Zt = 0;
            if (beta == 0)
                Zt = f2 + Tt + 5;
            else
            {
                var b = RzEstradossoDX - (f2 + Tt);
                Zt = Zt_localeDX(beta) - b;
            }
            Zt = Zt - Dz;

            return Zt;
        }

        /// <summary>
        /// Z del punto di tangenza sull'estradosso di Sinistro rispetto l'intradosso, con un certo angolo beta , e spessore variabile
        /// </summary>
        /// <param name="beta">angolo rispetto l'orizzontale in gradanti</param>
        /// <param name="Xloc">Ascissa sull'arco di estradosso espressa in coordinata locale</param>
        /// <returns>Z in mm rispetto l'intradosso</returns>
        public float ZtSX(float beta, float Xloc)
        {
            float Xt, Zt;
            //1- calcola l'ascissa di tangenza
            if (Xloc == 0)
            {
                Xt = Xt_localeSX(beta);
                // With Xloc = 0, Xloc − Xt is just −Xt, so Zt rises by tan(beta)·Xt along the
                // tangent line.
                Zt = ZtSX(beta) - Operations.Tand(beta) * (Xloc - Xt);
            }
            else
            {
                // The sign of Xloc mirrors the tangent point to the same side of the crown, and
                // the second sign makes Z fall away from the tangent point on both sides.
                Xt = Math.Sign(Xloc) * Xt_localeSX(beta);
                Zt = ZtSX(beta) - Math.Sign(Xloc - Xt) * Operations.Tand(beta) * (Xloc - Xt);
            }
            return Zt;
        }

        /// <summary>
        /// Z del punto di tangenza sull'estradosso di destra rispetto l'intradosso, con un certo angolo beta, e spessore variabile
        /// </summary>
        /// <param name="beta">angolo rispetto l'orizzontale in gradanti</param>
        /// <param name="Xloc">Ascissa sull'arco di estradosso espressa in coordinata locale</param>
        /// <returns>Z in mm rispetto l'intradosso</returns>
        public float ZtDX(float beta, float Xloc)
        {
            float Xt, Zt;
            //1- calcola l'ascissa di tangenza
            if (Xloc == 0)
            {
                Xt = Xt_localeDX(beta);
                Zt = ZtDX(beta) - Operations.Tand(beta) * (Xloc - Xt);
            }
            else
            {
                Xt = Math.Sign(Xloc) * Xt_localeDX(beta);
                Zt = ZtDX(beta) - Math.Sign(Xloc - Xt) * Operations.Tand(beta) * (Xloc - Xt);
            }
            return Zt;
        }

        /// <summary>
        /// Ascissa del punto di estradosso con cui l'angolo di tangenza è beta (locale)
        /// </summary>
        /// <param name="beta">angolo di tangenza rispetto la verticale</param>
        /// <returns>ascissa nel riferimento dell'arco di estradosso</returns>
        public float Xt_localeDX(float beta)
        {
            if (beta == 0) return 0;
            float c1 = UtilityLibrary.Matematics.Operations.sq(RzEstradossoDX);
            float x = RxEstradossoDX;
            float Zt_loc = Zt_localeDX(beta);
            return x * UtilityLibrary.Matematics.Operations.sqrt(1 - Zt_loc * Zt_loc / c1);
        }


        /// <summary>
        /// Ascissa del punto di estradosso con cui l'angolo di tangenza è beta (locale)
        /// </summary>
        /// <param name="beta">angolo di tangenza rispetto la verticale</param>
        /// <returns>ascissa nel riferimento dell'arco di estradosso</returns>
        public float Xt_localeSX(float beta)
        {
            if (beta == 0) return 0;
            float c1 = UtilityLibrary.Matematics.Operations.sq(RzEstradossoSX);
            float x = RxEstradossoSX;
            float Zt_loc = Zt_localeSX(beta);
            return x * UtilityLibrary.Matematics.Operations.sqrt(1 - Zt_loc * Zt_loc / c1);
        }

        /// <summary>
        /// verifica se il valore dell'angolo beta è consentito, se no si assegna il più grande consentito
        /// </summary>
        /// <param name="beta">input at which a resistant section must be built</param>
        /// <returns>beta congruente al ponte in gradi!</returns>
        public float CheckBeta(float beta)
        {
            // Phia is the largest tangent angle the extrados ellipse reaches, measured at its
            // springing; beta is clamped to it in degrees. The side-specific methods also use this
            // full-span limit.
            float c1 = f + Tt;
            float x1 = RzEstradosso;
            float x2 = RxEstradosso;

            float x2Squared = x2 * x2;
            float x1Squared = x1 * x1;
            float x1Fourth = Operations.pow(x1, 4);

            float t = x1 - c1;
            float tSquared = t * t;

            // When x1Fourth equals tSquared·x1Squared (Rz = 0 or |t| = |Rz|) the root divides by zero.
            float Phia = (float)Math.PI / 2 - Operations.Atan(Operations.sqrt(tSquared * x2Squared / (x1Fourth - tSquared * x1Squared)));
            Phia = Phia * 180 / (float)Math.PI;
            beta = Math.Min(beta, Phia);
            return beta;
        }

        /// <summary>
        /// Z del punto di tangenza sull'estradosso rispetto l'intradosso, con un certo angolo beta (in gradanti), e spessore costante
        /// </summary>
        /// <param name="beta">angolo rispetto l'orizzontale in gradanti</param>
        /// <returns>Z in mm rispetto l'intradosso</returns>
        public float Zt_locale(float beta)
        {
            //verifica se il valore dell'angolo beta è consentito, se no lo assegna:
            beta = CheckBeta(beta);

            // This uses tan²(90 − beta), the slope taken from the vertical, in the tangent-point
            // formula z = Rz²·sqrt(a / (Rx² + Rz²·a)).
            float alpha = Operations.sq(Operations.Tand(90 - beta));
            float zfin = Operations.sq(RzEstradosso);
            float xfin = Operations.sq(RxEstradosso);

            return Operations.sqrt(Operations.sq(zfin) * alpha / (xfin + zfin * alpha));
        }

        /// <summary>
        /// Z del punto di tangenza sull'estradosso Sinistro rispetto l'intradosso, con un certo angolo beta (in gradanti), e spessore costante
        /// </summary>
        /// <param name="beta">angolo rispetto l'orizzontale in gradanti</param>
        /// <returns>Z in mm rispetto l'intradosso</returns>
        public float Zt_localeSX(float beta)
        {
            //verifica se il valore dell'angolo beta è consentito, se no lo assegna:
            beta = CheckBeta(beta);
            float alpha = Operations.sq(Operations.Tand(90 - beta));
            float zfin = Operations.sq(RzEstradossoSX);
            float xfin = Operations.sq(RxEstradossoSX);
            return Operations.sqrt(Operations.sq(zfin) * alpha / (xfin + zfin * alpha));
        }

        /// <summary>
        /// Z del punto di tangenza sull'estradosso Destro rispetto l'intradosso, con un certo angolo beta (in gradanti), e spessore costante
        /// </summary>
        /// <param name="beta">angolo rispetto l'orizzontale in gradanti</param>
        /// <returns>Z in mm rispetto l'intradosso</returns>
        public float Zt_localeDX(float beta)
        {
            //verifica se il valore dell'angolo beta è consentito, se no lo assegna:
            beta = CheckBeta(beta);
            float alpha = Operations.sq(Operations.Tand(90 - beta));
            float zfin = Operations.sq(RzEstradossoDX);
            float xfin = Operations.sq(RxEstradossoDX);
            return Operations.sqrt(Operations.sq(zfin) * alpha / (xfin + zfin * alpha));
        }

        /// <summary>
        /// Z del punto di tangenza sull'estradosso rispetto l'intradosso, con un certo angolo beta (in radanti), e spessore costante
        /// </summary>
        /// <param name="beta">angolo rispetto l'orizzontale in gradanti</param>
        /// <returns>Z in mm rispetto l'intradosso</returns>
        public float Zt(float beta)
        {
            float Zt = 0;
            // A zero angle returns a fixed 5 mm above the extrados crown instead of the ellipse
            // point.
            if (beta == 0)
                Zt = f + Tt + 5;
            else
            {
                var b = RzEstradosso - (f + Tt);
                Zt = Zt_locale(beta) - b;
            }
            // Dz is subtracted on both paths.
            Zt = Zt - Dz;//differenza di Z con Appoggio , Il delta è inverso, quindi -
            return Zt;
        }

        /// <summary>
        /// Z del punto di tangenza sull'estradosso rispetto l'intradosso, con un certo angolo beta (in gradanti), e spessore variabile
        /// </summary>
        /// <param name="beta">angolo rispetto l'orizzontale in gradanti</param>
        /// <param name="Xloc">Ascissa sull'arco di estradosso espressa in coordinata locale</param>
        /// <returns>Z in mm rispetto l'intradosso</returns>
        public float Zt(float beta, float Xloc)
        {
            float Xt, zt;
            //1- calcola l'ascissa di tangenza
            if (Xloc == 0)
            {
                Xt = Xt_locale(beta);
                zt = Zt(beta) - Operations.Tand(beta) * (Xloc - Xt);
            }
            else
            {
                Xt = Math.Sign(Xloc) * Xt_locale(beta);
                zt = Zt(beta) - Math.Sign(Xloc - Xt) * Operations.Tand(beta) * (Xloc - Xt);
            }
            return zt;
        }

        /// <summary>
        /// Ascissa del punto di estradosso con cui l'angolo di tangenza è beta (locale)
        /// </summary>
        /// <param name="beta">angolo di tangenza rispetto la verticale</param>
        /// <returns>ascissa nel riferimento dell'arco di estradosso</returns>
        public float Xt_locale(float beta)
        {
            // At zero angle the tangent point is the crown, at abscissa 0.
            if (beta == 0) return 0;
            float c1 = UtilityLibrary.Matematics.Operations.sq(RzEstradosso);
            float x = RxEstradosso;
            float Zt_loc = Zt_locale(beta);
            // This follows the ellipse x = Rx·sqrt(1 − z²/Rz²); if z exceeds Rz the root is NaN.
            return x * UtilityLibrary.Matematics.Operations.sqrt(1 - Zt_loc * Zt_loc / c1);
        }

        /// <summary>
        /// Spessore dell'arco nella sezone di chiave 
        /// </summary>
        [SavedToDb("dbo.Span")]
        [Serialize(nameof(Tb))]
        public float Tb { get; set; }

        /// <summary>
        /// Spessore del riempimento nella sezone di chiave 
        /// </summary>
        [SavedToDb("dbo.Span")]
        [Serialize(nameof(Treinf))]
        public float Treinf { get; set; }

        /// <summary>
        /// Spessore dell'arco nella sezone d'imposta Sinistra
        /// </summary>
        [SavedToDb("dbo.Span")]
        [Serialize(nameof(Tb1))]
        public float Tb1 { get; set; }

        /// <summary>
        /// Spessore dell'arco nella sezone d'imposta Destra
        /// </summary>
        [SavedToDb("dbo.Span")]
        [Serialize(nameof(Tb2))]
        public float Tb2 { get; set; }


        /// <summary>
        /// Spessore del pulvino
        /// </summary>
        [SavedToDb("dbo.Span")]
        [Serialize(nameof(Tt))]
        public float Tt { get; set; }


        /// <summary>
        /// Legge di variazione lungo l'asse dell'arco del riempimento
        /// </summary>
        [SavedToDb("dbo.Span")]
        [Serialize(nameof(LawS))]
        public ThicknessLawEnum LawS { get; set; }

        /// <summary>
        /// dcMax (mm): copriferro massimo
        /// </summary>
        [SavedToDb("dbo.Span")]
        [Serialize(nameof(dcMax))]
        public float dcMax { get; set; }

        /// <summary>
        /// Angolo di sbieco di sinistra
        /// </summary>
        [SavedToDb("dbo.Span")]
        [Serialize(nameof(Asx))]
        public float Asx { get; set; }

        /// <summary>
        /// Angolo di sbieco di destra
        /// </summary>
        [SavedToDb("dbo.Span")]
        [Serialize(nameof(Adx))]
        public float Adx { get; set; }

        /// <summary>
        /// Spessore protezione sinistra
        /// </summary>
        [SavedToDb("dbo.Span")]
        [Serialize(nameof(S1))]
        public float S1 { get; set; }

        /// <summary>
        /// Spessore protezione destra
        /// </summary>
        [SavedToDb("dbo.Span")]
        [Serialize(nameof(S2))]
        public float S2 { get; set; }

        /// <summary>
        /// DZ (mm): spessore elemento di sostegno superiore
        /// </summary>
        [SavedToDb("dbo.Span")]
        [Serialize(nameof(Dz))]
        public float Dz { get; set; }

        /// <summary>
        ///  Calcola il differenziale di Z tra l'intradosso dell'arco di sinistra e l'arco precedente
        /// </summary>
        /// <returns>valore in mm</returns>
        public float Dz1()
        {
            // This depends on the global Model instance holding a WizardBridge; otherwise the cast
            // yields null and the call throws.
            return (Model.GetIstance().WizardData as WizardBridge).getAppoggioZSpanSX(this);
        }

        /// <summary>
        ///  Calcola il differenziale di Z tra l'intradosso dell'arco di destra e l'arco succesivo
        /// </summary>
        /// <returns>valore in mm</returns>
        [SavedToDb("dbo.Span")]
        public float Dz2()
        {
            return (Model.GetIstance().WizardData as WizardBridge).getAppoggioZSpanDX(this);
        }

        /// <summary>
        /// Numero di discretizzazioni a destra
        /// </summary>
        public int DiscrRight { get; set; }

        /// <summary>
        /// Numero di discretizzazioni a sinistra
        /// </summary>
        public int DiscrLeft { get; set; }


        /// <summary>
        /// Chiave del materiale usato per il rinforzo
        /// </summary>
        [SavedToDb("dbo.Span")]
        [Serialize(nameof(MaterialReinforcementKey))]
        public int MaterialReinforcementKey { get; set; } = 24;

        /// <summary>
        /// Inizializza una nuova istanza della classe <see cref="Span"/>.
        /// </summary>
        public Span()
        {
        }

        /// <summary>
        /// Sets defaults in mm; L and f come from the bridge definition only when one exists, so
        /// they stay 0 otherwise. The two halves start equal (L1 = L / 2, f2 = f, Tb1 = Tb2 = Tb),
        /// as the masonry rail bridge's mesher reads them; Treinf is not set here.
        /// </summary>
        public void Init(float w)
        {
            // f (mm): luce arco
            BridgeDefinition T = ((Model.GetIstance().WizardData as WizardBridge).GetBridgeDefinition());
            if (T != null)
            {
                L = T.LengthLuceR;
                f = T.Freccia;
            }
            W = w;

            // Spessore dell'arco nella sezone di chiave 
            Tb = 100f;

            // Spessore di chiave nella sezone d'imposta Sinistra e Destra
            Tb1 = Tb2 = Tb;
            L1 = L / 2;
            f2 = f;

            // Spessore del riempimento
            Tt = 100f;

            // Spessore protezione sinistra
            S1 = 0;

            // Spessore protezione destra
            S2 = 0;

            // Legge di variazione lungo l'asse dell'arco del riempimento
            LawS = ThicknessLawEnum.Constant;

            // dcMax (mm): copriferro massimo
            dcMax = 100f;

            // Angolo di sbieco di sinistra
            Asx = 0;

            // Angolo di sbieco di destra
            Adx = 0;

            // Chiave del materiale usato per l'arco
            MaterialKey = 18;

            // Chiave del materiale usato per il riempimento
            MaterialPulvinoKey = 22;
        }

        public Span(float w)
        {
            Init(w);
        }

        /// <summary>
        /// Costruttore di copia
        /// </summary>
        /// <param name="other"></param>
        public Span(Span other)
        {
            // A null source falls back to defaults with W = 1000; the flags are not copied and
            // stay at their defaults.
            if (other != null)
            {
                L = other.L;
                W = other.W;
                f = other.f;
                L1 = other.L1;
                f2 = other.f2;
                Tb1 = other.Tb1;
                Dz = other.Dz;

                Tb = other.Tb;  ////rel 3.0.1
                Tb2 = other.Tb2; ////rel 3.0.1
                Tt = other.Tt;    ////rel 3.0.1

                S1 = other.S1;/*Spessore protezione sinistra rel 3.0.1*/
                S2 = other.S2;/*Spessore protezione destra rel 3.0.1*/



                LawS = other.LawS;
                dcMax = other.dcMax;
                Asx = other.Asx;
                Adx = other.Adx;
                MaterialPulvinoKey = other.MaterialPulvinoKey;
                MaterialKey = other.MaterialKey;
                MaterialReinforcementKey = other.MaterialReinforcementKey;
                Treinf = other.Treinf;
            }
            else Init(1000);
        }
    }
}
