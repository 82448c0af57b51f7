using Microsoft.Xna.Framework;
using TeltaZo;
using System;
using UtilityLibrary.Matematics;
using UtilityLibrary.Tipi;

namespace ModelLibrary.Wizard.Bridge
{
    /// <summary>
    /// Geometry of one bridge element: wall and slab widths built from partial widths, spring
    /// stiffnesses, restraint flags, backfill reinforcement and the cutwater wedge that getAbscissa
    /// uses.
    /// </summary>
    [Serializable()]
    public class BridgeElement : Objects.BridgeBaseElement
    {
        #region private fields

        /// <summary>
        /// Created with the instance, so ReferenceSystem is non-null after construction. Init
        /// replaces it with a fresh one, and the setter accepts any value, null included.
        /// </summary>
        private Objects.ReferenceSystem _referenceSystem = new Objects.ReferenceSystem();

        #endregion private fields

        #region Instance

        /// <summary>
        /// Backing field for H, which getAbscissa divides by. A zero H does not throw there,
        /// because the arithmetic is float; it yields infinities or NaN instead.
        /// </summary>
        private float f_H;

        public CutWaterTypeEnum CutWaterType;

        /// <summary>
        /// H ordinata massima del sistema di riferimento
        /// </summary>
        public virtual float H
        {
            get { return f_H; }
            set { f_H = value; }
        }

        /// <summary>
        /// Larghezza paramanto a monte parole chiave: Paraghiaia, ascissa finale - ascissa iniziale
        /// </summary>
        public float W
        {
            // Derived only, so change the parts: w1 = 50, w2 = 100, w3 = 30 gives W = 180.
            get { return w1 + w2 + w3; }
        }

        /// <summary>
        /// Larghezza paramanto a monte parole chiave: Paraghiaia, ascissa finale - ascissa iniziale
        /// </summary>
        public float B
        {
            // Same rule as W for the b zones. getAbscissa takes B as the element width at zp = 0.
            get { return b1 + b2 + b3; }
        }

        /// <summary>
        /// Larghezza zona Paraghiaia monte parole chiave: Paraghiaia, ascissa finale - ascissa iniziale
        /// </summary>
        public virtual float b1 { get; set; }

        /// <summary>
        /// Larghezza zona Fronte  parole chiave: Paraghiaia, ascissa finale - ascissa iniziale
        /// </summary>
        public virtual float b2 { get; set; }

        /// <summary>
        /// Larghezza zona Paraghiaia valle  parole chiave: Paraghiaia, ascissa finale - ascissa iniziale
        /// </summary>
        public virtual float b3 { get; set; }

        /// <summary>
        /// Larghezza zona Paramento orizzontale parole chiave: paramento orizzontale, ascissa finale - ascissa iniziale
        /// </summary>
        public virtual float w1 { get; set; }

        /// <summary>
        /// Larghezza zona Paramento variabile parole chiave: paramento a doppia inclinazione, ascissa finale - ascissa iniziale
        /// </summary>
        public virtual float w2 { get; set; }

        /// <summary>
        /// Larghezza zona Paramento verticale parole chiave: paramento verticale, ascissa finale - ascissa iniziale
        /// </summary>
        public virtual float w3 { get; set; }

        public virtual VerticalAlignmentEnum VerticalAllignment { get; set; }

        /// <summary>
        /// pendenza paramento esterno verso monte, la pendenza di default è fissata ad 1/3, pari a 18.43°
        /// </summary>
        public virtual float beta1 { get; set; }

        /// <summary>
        /// pendenza paramento esterno verso valle, la pendenza di default è fissata ad 1/3, pari a 18.43°
        /// </summary>
        public virtual float beta2 { get; set; }

        /// <summary>
        /// autogenerati all'imposta delle fondazioni: valore calcolato di default , a partire dalla Z dell'imposta. Per i file vecchi dove non è definito è pari a 0
        /// </summary>
        public float ex { get; set; }

        /// <summary>
        /// Profondità della base di fondazione
        /// </summary>
        public virtual float Hf { get; set; }

        /// <summary>
        /// Larghezza piedritto monte
        /// </summary>
        public virtual float B1f { get; set; }

        /// <summary>
        /// The central slab part always equals B, so Bf follows every change to b1, b2 or b3.
        /// </summary>
        public virtual float B2f
        {
            get { return B; }
        }

        /// <summary>
        /// Larghezza piedritto valle
        /// </summary>
        public virtual float B3f { get; set; }

        /// <summary>
        /// Larghezza platea (monte-valle)
        /// </summary>
        public float Bf
        {
            // Example: B1f = 50, b1 + b2 + b3 = 160 and B3f = 60 give Bf = 270.
            get { return B1f + B2f + B3f; }
        }

        /// <summary>
        /// Larghezza piedritto monte in allungamento
        /// </summary>
        public virtual float W1f { get; set; }

        /// <summary>
        /// The central part always equals W, so Wf follows w1, w2 and w3.
        /// </summary>
        public float W2f
        {
            get { return W; }
        }

        /// <summary>
        /// Larghezza piedritto valle in allungamento
        /// </summary>
        public virtual float W3f { get; set; }

        /// <summary>
        /// Larghezza platea (monte-valle)
        /// </summary>
        public float Wf
        {
            // Same composition as Bf: W1f + W + W3f.
            get { return W1f + W2f + W3f; }
        }

        /// <summary>
        /// Rigidezza direzione X
        /// </summary>
        public virtual float Kx { get; set; }

        /// <summary>
        /// Rigidezza direzione Y
        /// </summary>
        public virtual float Ky { get; set; }

        /// <summary>
        /// Rigidezza direzione Z
        /// </summary>
        public virtual float Kz { get; set; }

        /// <summary>
        /// Rigidezza rotazionale direzione X
        /// </summary>
        public virtual float Krx { get; set; }

        /// <summary>
        /// Rigidezza rotazionale direzione Y
        /// </summary>
        public virtual float Kry { get; set; }

        /// <summary>
        /// Rigidezza rotazionale direzione Z
        /// </summary>
        public virtual float Krz { get; set; }

        /// <summary>
        /// Se true la spinta a sinistra è calcolata come spinta passiva.
        /// </summary>
        public virtual bool SpintaPassivaSX
        {
            get; set;
        }

        /// <summary>
        /// Se true la spinta a diestra è calcolata come spinta passiva.
        /// </summary>
        public virtual bool SpintaPassivaDX
        {
            get; set;
        }

        /// <summary>
        /// Elevation difference al di sopra del quale si reputa non presente un riempimento a monte dell’opera in calcestruzzo ( D245 da verificare)
        /// Definito tra il piano campagna ed il sotto trave
        /// </summary>
        public virtual float Hsp1 { get; set; }

        /// <summary>
        /// Elevation difference al di sopra del quale si reputa presente nel rilevato un secondo riempimento ( D113 da verificare)
        /// Definito tra il piano campagna ed il sotto trave
        /// </summary>
        public virtual float Hsp2 { get; set; }

        /// <summary>
        /// Ascissa iniziale tratto
        /// Serve per la modellazione grafica in 3d dell opera con piedritto e platee descritte (†) .modello sfruttare la funzione getAbscissa in modo da calcolare le ascisse effettive in base al nodo operativo
        /// </summary>
        public virtual float Xstart { get; set; }

        /// <summary>
        /// Ascissa finale tratto
        /// Serve per la modellazione grafica in 3d dell opera con piedritto e platee descritte (†) .modello sfruttare la funzione getAbscissa in modo da calcolare le ascisse effettive in base al nodo operativo
        /// </summary>
        public virtual float Xend { get; set; }

        /// <summary>
        /// Lunghezza dell impalcato (tratto)
        /// Serve per la modellazione grafica in 3d dell opera con piedritto e platee descritte
        /// </summary>
        public virtual float Blength { get; set; }

        [Serialize("ReferenceSystem", null, false)]
        public Objects.ReferenceSystem ReferenceSystem
        {
            get { return _referenceSystem; }
            set { _referenceSystem = value; }
        }

        /// <summary>
        /// Attiva tutti i vincoli nelle tre direzioni
        /// </summary>
        public virtual bool IsFixDirX { get; set; }

        /// <summary>
        /// Attiva tutti i vincoli nelle tre direzioni
        /// </summary>
        public virtual bool IsFixDirY { get; set; }

        /// <summary>
        /// Attiva tutti i vincoli nelle tre direzioni
        /// </summary>
        public virtual bool IsFixDirZ { get; set; }

        /// <summary>
        /// Attiva tutti i vincoli nelle Direzioni di Rotazione
        /// </summary>
        public virtual bool IsFixRotDirX { get; set; }

        /// <summary>
        /// Attiva tutti i vincoli nelle Direzioni di Rotazione
        /// </summary>
        public virtual bool IsFixRotDirY { get; set; }

        /// <summary>
        /// Attiva tutti i vincoli nelle Direzioni di Rotazione
        /// </summary>
        public virtual bool IsFixRotDirZ { get; set; }

        public virtual int MaterialKey { get; set; }

        public virtual int MaterialFoundationKey { get; set; }

        #region reinforcement left

        public virtual int MaterialGeo1Key { get; set; }

        public virtual int MaterialGeo2Key { get; set; }

        /// <summary>
        /// Both reinforcement material keys start at 24, while the other material keys start at 0.
        /// </summary>
        public virtual int MaterialReinforcementLeftKey { get; set; } = 24;

        public virtual bool isReinfLeft { get; set; }

        public virtual float TreinfTopLeft { get; set; }

        public virtual float TreinfBotLeft { get; set; }

        #endregion reinforcement left

        #region reinforcement right

        public virtual int MaterialReinforcementRightKey { get; set; } = 24;

        public virtual bool isReinfRight { get; set; }

        public virtual float TreinfTopRight { get; set; }

        public virtual float TreinfBotRight { get; set; }

        #endregion reinforcement right

        #region CutWaterProperties

        //-----------------------------------------Parametri cuneo su sbalzi-------
        //Nel caso di paramenti monte-valle, parametri relativi ai cunei di competenza dei paramenti sul fronte destro dell'opera

        /// <summary>
        /// Lunghezza topCutWater sulla sinistra
        /// </summary>
        public float CutWaterLengthTopSx { get; set; } = 200;

        /// <summary>
        /// Lunghezza topCutWater sulla destra
        /// </summary>
        public float CutWaterLengthTopDx { get; set; } = 200;

        /// <summary>
        /// Lunghezza BottomCutWater sinistra
        /// </summary>
        public float CutWaterLengthBotSx { get; set; } = 200;

        /// <summary>
        /// Lunghezza BottomCutWater destra
        /// </summary>
        public float CutWaterLengthBotDx { get; set; } = 200;

        /// <summary>
        /// Tick1 TopCutWater Sinsitra
        /// </summary>
        public float CutWaterTick1TopSx { get; set; } = 40;

        /// <summary>
        /// Tick2 TopCutWater Sinistra
        /// </summary>
        public float CutWaterTick2TopSx { get; set; } = 40;

        /// <summary>
        /// Tick3 TopCutWater Sinistra
        /// </summary>
        public float CutWaterTick3TopSx { get; set; } = 40;

        /// <summary>
        /// Tick4 TopCutWater Sinistra
        /// </summary>
        public float CutWaterTick4TopSx { get; set; } = 40;

        /// <summary>
        /// Tick1 BotCutWater Sinsitra
        /// </summary>
        public float CutWaterTick1BotSx { get; set; } = 40;

        /// <summary>
        /// Tick2 BotCutWater Sinsitra
        /// </summary>
        public float CutWaterTick2BotSx { get; set; } = 40;

        /// <summary>
        /// Tick3 BotCutWater Sinsitra
        /// </summary>
        public float CutWaterTick3BotSx { get; set; } = 40;

        /// <summary>
        /// Tick4 BotCutWater Sinsitra
        /// </summary>
        public float CutWaterTick4BotSx { get; set; } = 40;

        /// <summary>
        /// Tick1 TopCutWater Dinsitra
        /// </summary>
        public float CutWaterTick1TopDx { get; set; } = 40;

        /// <summary>
        /// Tick2 TopCutWater Sinistra
        /// </summary>
        public float CutWaterTick2TopDx { get; set; } = 40;

        /// <summary>
        /// Tick3 TopCutWater Sinistra
        /// </summary>
        public float CutWaterTick3TopDx { get; set; } = 40;

        /// <summary>
        /// Tick4 TopCutWater Sinistra
        /// </summary>
        public float CutWaterTick4TopDx { get; set; } = 40;

        /// <summary>
        /// Tick1 BotCutWater Sinsitra
        /// </summary>
        public float CutWaterTick1BotDx { get; set; } = 40;

        /// <summary>
        /// Tick2 BotCutWater Sinsitra
        /// </summary>
        public float CutWaterTick2BotDx { get; set; } = 40;

        /// <summary>
        /// Tick3 BotCutWater Sinsitra
        /// </summary>
        public float CutWaterTick3BotDx { get; set; } = 40;

        /// <summary>
        /// Tick4 BotCutWater Sinsitra
        /// </summary>
        public float CutWaterTick4BotDx { get; set; } = 40;

        /// <summary>
        /// Distanza tra i due spigoli complessivi del cuneo
        /// </summary>
        public float CutWaterDelta { get; set; } = 40;

        /// <summary>
        /// Raggio raccordo cuneo sbalzi
        /// </summary>
        public float CutWaterR { get; set; } = 40;

        #endregion CutWaterProperties

        #endregion Instance

        #region Ctor

        public BridgeElement() : base()
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Maps a section point (xp, yp, zp) to its place after an outward move of _y_ along Y, on
        /// the side given by the sign of yp. Z never changes. X changes only for
        /// CutWaterTypeEnum.Straight, where it is pulled along the cutwater wedge. Points with yp
        /// &gt; 0 read the Sx parameters; all others, yp = 0 included, read the Dx ones.
        /// </summary>
        public void getAbscissa(float xp, float yp, float zp, float _y_, out float x, out float y, out float z)
        {
            //-------loading value of interest
            var _H_ = this.H;
            // B, b2 and H fix the width at height zp. It narrows linearly from B at zp = 0 to b2
            // at zp = H.
            var _B_ = this.B;
            var _b2_ = this.b2;

            var cutWaterType = this.CutWaterType;

            var cutWaterDelta = this.CutWaterDelta;
            var cutWaterLengthTopSx = this.CutWaterLengthTopSx;
            var cutWaterLengthBotSx = this.CutWaterLengthBotSx;
            var cutWaterLengthTopDx = this.CutWaterLengthTopDx;
            var cutWaterLengthBotDx = this.CutWaterLengthBotDx;

            var cutWaterTick1TopSx = this.CutWaterTick1TopSx;
            var cutWaterTick2TopSx = this.CutWaterTick2TopSx;
            var cutWaterTick3TopSx = this.CutWaterTick3TopSx;

            var cutWaterTick1TopDx = this.CutWaterTick1TopDx;
            var cutWaterTick2TopDx = this.CutWaterTick2TopDx;
            var cutWaterTick3TopDx = this.CutWaterTick3TopDx;

            var cutWaterTick1BotSx = this.CutWaterTick1BotSx;
            var cutWaterTick2BotSx = this.CutWaterTick2BotSx;
            var cutWaterTick3BotSx = this.CutWaterTick3BotSx;

            var cutWaterTick1BotDx = this.CutWaterTick1BotDx;
            var cutWaterTick2BotDx = this.CutWaterTick2BotDx;
            var cutWaterTick3BotDx = this.CutWaterTick3BotDx;

            //-------redefinition of the incoming variables passed by reference
            x = xp;
            int segno = Math.Sign(yp);
            // The offset points away from the axis: yp = -150 with _y_ = 30 gives y = -180. With
            // yp = 0 the sign is 0, so y stays 0.
            y = yp + segno * _y_;
            z = zp;

            //-------calculating dimension of slab projectile crossing with 3dpoint
            var LenghtBot = yp > 0 ? cutWaterLengthBotSx + (cutWaterLengthTopSx - cutWaterLengthBotSx) * zp / H : cutWaterLengthBotDx + (cutWaterLengthTopDx - cutWaterLengthBotDx) * zp / _H_;
            // Like the length, each thickness goes from its Bot value at zp = 0 to its Top value at
            // zp = H. With equal Top and Bot, as in the defaults of 40, it stays constant. t1Top is
            // taken from Tick1, t3Top from Tick2 and t1Bot from Tick3.
            var t1Top = yp > 0 ? cutWaterTick1BotSx + (cutWaterTick1TopSx - cutWaterTick1BotSx) * zp / H : cutWaterTick1BotDx + (cutWaterTick1TopDx - cutWaterTick1BotDx) * zp / _H_;
            var t3Top = yp > 0 ? cutWaterTick2BotSx + (cutWaterTick2TopSx - cutWaterTick2BotSx) * zp / H : cutWaterTick2BotDx + (cutWaterTick2TopDx - cutWaterTick2BotDx) * zp / _H_;

            var t1Bot = yp > 0 ? cutWaterTick3BotSx + (cutWaterTick3TopSx - cutWaterTick3BotSx) * zp / H : cutWaterTick3BotDx + (cutWaterTick3TopDx - cutWaterTick3BotDx) * zp / _H_;

            switch (cutWaterType)
            {
                case CutWaterTypeEnum.Straight:
                    {
                        // A point on the axis (yp = 0) is not moved, so x stays xp.
                        if (segno == 0) break;
                        //--ptA
                        var largh = _B_ + (_b2_ - _B_) * zp / _H_;
                        // Half-angle of a wedge that narrows from largh to cutWaterDelta over
                        // LenghtBot. With largh 130, delta 40 and LenghtBot 250: tan(a) = 45 / 250
                        // = 0.18, so a ≈ 0.178 rad.
                        var a = Operations.Atan((largh - cutWaterDelta) / 2 / LenghtBot);
                        // Edges are inset by thicknesses measured across the sloped face, hence
                        // the division by cos(a). 40 / cos(0.178) ≈ 40.6, so ptA.X ≈ 65 - 40.6 =
                        // 24.4 and ptB.X ≈ -24.4.
                        var ptA = new Vector3(largh / 2 - t1Top / Operations.Cos(a), yp, zp);
                        var ptB = new Vector3(-largh / 2 + t1Bot / Operations.Cos(a), yp, zp);
                        // xs lies midway between the inset edges, and sign tells which side of it
                        // xp is on.
                        var xs = (ptA.X + ptB.X) / 2;
                        // ptR is where the face through ptA meets the mid line xs. With the
                        // numbers above, ptA.X - xs ≈ 24.4 and 24.4 / 0.18 ≈ 135, so ptR.Y lies
                        // about 135 beyond yp on the side of segno.
                        var ptR = new Vector3(xs, ptA.Y + segno * (ptA.X - xs) / Operations.Tan(a), zp);
                        var sign = Math.Sign(xp - xs);
                        // Inside the inset band the Y offset used for scaling is capped at
                        // LenghtBot - t3Top. Outside the band the full _y_ is used.
                        if ((ptB.X <= xp) && (xp <= ptA.X))
                        {
                            if (_y_ <= (LenghtBot - t3Top))
                            {
                                // For yp ≠ 0, segno cancels against the sign of ptR.Y - yp. For xp
                                // > xs the factor is then 1 - _y_ / D, where D is the distance
                                // from yp to ptR.Y. With xp = 20, _y_ = 50 and D ≈ 135, the factor
                                // ≈ 0.63 and x ≈ 12.6. The factor reaches 0 when _y_ equals D.
                                x = xp * (1 - sign * segno * (_y_ / (ptR.Y - yp)));
                            }
                            else
                            {
                                // Past the cap x no longer changes as _y_ grows.
                                x = xp * (1 - sign * segno * ((LenghtBot - t3Top) / (ptR.Y - yp)));
                            }
                        }
                        else
                        {
                            x = xp * (1 - sign * segno * (_y_ / (ptR.Y - yp)));
                        }

                        break;
                    }
                // Other cutwater types keep x = xp; only y is shifted.
                default:

                    break;
            }
        }

        /// <summary>
        /// Replaces the reference system with a new default one, dropping any previous instance.
        /// </summary>
        internal void Init()
        {
            _referenceSystem = new Objects.ReferenceSystem();
        }

        #endregion Methods
    }
}
