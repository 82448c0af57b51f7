/*
 * Models an interface patch that joins two parent elements at two nodes. It stores the patch
 * geometry: four 3D corners, their 2D projection, parent thicknesses, faces and storey indexes.
 * Private wrapper properties expose single array entries so the serializer can save and load them.
 * The spring grid has Nrow rows and Ncol columns, and each spring's lever arms come from bilinear
 * interpolation of the 2D corners. SetResistingForce sums the spring forces into the 12-entry
 * vector F, laid out as the static Get…Gdl methods give. Picking, visibility, Excel export and
 * lookup of the connected parent work on the same keys and corners.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using System.ComponentModel;
using System.Drawing.Design;
using System.Xml.Serialization;
using MatrixManager;
using UtilityLibrary.Tipi;
using UtilityLibrary;
using Matematics = UtilityLibrary.Matematics;
using TeltaZo;
using ModelManagement;
using ModelLibrary;
using ExcelLibrary.Excel;
using XNALibrary.Geometry;

namespace Objects
{
    public partial class Interface : ComputationalElement
    {
        #region Properties
        /// <summary>
        /// Masonry Material adopted to customize the input data (e.g. Thickness, Masonry type etc) of the patches.
        /// </summary>
        [TemplateAttribute(PurposeTypeEnum.MasonryMaterial, true)]
        [EnabledAttribute(true)]
        [SavedToDbAttribute("dbo.Interfaces")]
        [Serialize("MaterialKey")]
        [Category("Material"), DisplayName("Custom Material"), Description("Masonry Material adopted to customize the interface properties. If nothing the interface is calibrated adopting standard procedure, otherwise it is calibrated according to this material"), ReadOnly(false), Browsable(true)]
        public int MaterialKey
        {
            get { return _materialKey; }
            set
            {
                _materialKey = value;
                // The earlier suspension state is saved and restored, not reset to false. A caller
                // that had already suspended events keeps them suspended once the property is
                // marked modified.
                bool hold_events = Element.SuspendEvents;
                Element.SuspendEvents = true;
                IsPropertyModified = true;
                Element.SuspendEvents = hold_events;
            }
        }

        /// <summary>
        /// Vector containing the indices of the two Nodes of the Interface.
        /// </summary>
        protected int[] _nodeKeys = new int[2];


        /// <summary>
        /// Vector containing the indices of the two Parent Elements of the Interface.
        /// </summary>
        protected int[] _parentElementKey = new int[2];


        /// <summary>
        /// Vector containing the ElementTypeEnum of the two elements connected by this Interface.
        /// </summary>
        protected ElementTypeEnum[] _parentTypeElement = new ElementTypeEnum[2];

        /// <summary>
        /// Vect. saving the parent face connected to the interface.
        /// </summary>
        protected int[] _faces = new int[2];

        /// <summary>
        /// Points of the internal face of the Interface Patch,in local coordinates.
        /// </summary>
        protected Vector3[] _vInt3D = new Vector3[4];


        /// <summary>
        /// Points of the internal face of the Interface Patch, projected on the plane passing through v[0] and v[1], y axis parallel to Plane Of Normal direction.
        /// </summary>
        protected Vector2[] _vInt2D = new Vector2[4];


        /// <summary>
        /// Vector containing the Thickness of the two Parent Elements.
        /// </summary>
        protected double[] _thickness = new double[2];


        /// <summary>
        /// Vector containing the storey-indexes where parent elements are resident.
        /// </summary>
        protected int[] _dimAff = new int[3];


        /// <summary>
        /// The factor containing both elastic and kinematic models.
        /// </summary>
        protected double[] _kf = new double[2];


        /// <summary>
        /// List of Afference Matrix at Oriented Nodes.
        /// </summary>
        protected List<AfferenceMatrix> _aff = new List<AfferenceMatrix>();


        /// <summary>
        /// Aff Memory.
        /// </summary>
        [SerializeList("AfferenceMatrices", false, false, 0, "AfferenceMatrix", false)]
        public override List<AfferenceMatrix> Aff { get => _aff; set => _aff = value; }


        /// <summary>
        /// Number of Resident Storey.
        /// </summary>
        [Serialize("DimAff1")]
        public int DimAff1 { get => _dimAff[0]; set => _dimAff[0] = value; }
        /// <summary>
        /// Number of Resident Storey.
        /// </summary>
        [Serialize("DimAff2")]
        public int DimAff2 { get => _dimAff[1]; set => _dimAff[1] = value; }
        /// <summary>
        /// Number of Resident Storey.
        /// </summary>
        [Serialize("DimAff3")]
        public int DimAff3 { get => _dimAff[2]; set => _dimAff[2] = value; }


        /// <summary>
        /// These private wrapper properties let the serializer store each fixed-size array entry
        /// under its own name. Loading writes straight back into the backing arrays.
        /// </summary>
        [Serialize("Thickness1")]
        private double thickness1 { get => _thickness[0]; set => _thickness[0] = value; }
        [Serialize("Thickness2")]
        private double thickness2 { get => _thickness[1]; set => _thickness[1] = value; }


        /// <summary>
        /// Corners are converted with ToPlot when saved and with ToXNA when loaded, so the stored
        /// type differs from the in-memory Vector3.
        /// </summary>
        [Serialize("VInt3D1")]
        private Point3d vInt3D1 { get => _vInt3D[0].ToPlot(); set => _vInt3D[0] = value.ToXNA(); }
        [Serialize("VInt3D2")]
        private Point3d vInt3D2 { get => _vInt3D[1].ToPlot(); set => _vInt3D[1] = value.ToXNA(); }
        [Serialize("VInt3D3")]
        private Point3d vInt3D3 { get => _vInt3D[2].ToPlot(); set => _vInt3D[2] = value.ToXNA(); }
        [Serialize("VInt3D4")]
        private Point3d vInt3D4 { get => _vInt3D[3].ToPlot(); set => _vInt3D[3] = value.ToXNA(); }


        [Serialize("VInt2D1")]
        private Point2d vInt2D1 { get => _vInt2D[0].ToPlot(); set => _vInt2D[0] = value.ToXNA(); }
        [Serialize("VInt2D2")]
        private Point2d vInt2D2 { get => _vInt2D[1].ToPlot(); set => _vInt2D[1] = value.ToXNA(); }
        [Serialize("VInt2D3")]
        private Point2d vInt2D3 { get => _vInt2D[2].ToPlot(); set => _vInt2D[2] = value.ToXNA(); }
        [Serialize("VInt2D4")]
        private Point2d vInt2D4 { get => _vInt2D[3].ToPlot(); set => _vInt2D[3] = value.ToXNA(); }

        [Serialize("Kf1")]
        private double kf1 { get => _kf[0]; set => _kf[0] = value; }
        [Serialize("Kf2")]
        private double kf2 { get => _kf[1]; set => _kf[1] = value; }

        [Serialize("Face1")]
        private int face1 { get => _faces[0]; set => _faces[0] = value; }
        [Serialize("Face2")]
        private int face2 { get => _faces[1]; set => _faces[1] = value; }
        #endregion

        #region Events
        public event ProgressEventHandler ProgressEvent;
        public event LogEventHandler LogEvent;
        #endregion

        #region Constructors
        public Interface()
        {
            // The constructor's only step is Init, so every new interface starts with the same
            // type tag, reference system, force vector and grid defaults.
            Init();
        }
        #endregion

        #region Methods

        private void Init()
        {
            this.TypeElem = UtilityLibrary.Tipi.ElementTypeEnum.Interface;
            this.ReferenceSystem = new ReferenceSystem();
            // F has 12 entries, one for each index from 0 to 11 returned by the static Get…Gdl
            // methods. SetResistingForce writes all of them.
            F = new Vector(12);
            _status = new InterfaceState();
            _nrow = DefaultValues.InterfaceNrow;
            _imax = DefaultValues.InterfaceImax;
        }

        public ComputationalElement GetParent(int i)
        {
            // An index of 0 selects parent 1, and any other value selects parent 2. The as cast
            // yields null when the element found is not a ComputationalElement.
            return Model.GetIstance().Collections.TryGetElement((i == 0) ? ParentElementKey1 : ParentElementKey2, (i == 0) ? ParentTypeElement1 : ParentTypeElement2) as ComputationalElement;
        }

        /// <summary>
        /// Fills FlexDu[0..2] with three relative displacements built from Status.Compute_du
        /// components 0 to 5 of the interface I. The branch is chosen by this interface's
        /// InterfacciaVincolata.
        /// </summary>
        public virtual void ComputeFlexdef(ref Interface I, ref LinearSystem A, ref double[] FlexDu)
        {
            if (InterfacciaVincolata())
            {
                // Against a column, component 1 is multiplied by half the length and added here
                // but subtracted in the next line. For example, with Length 2, du0=0.1, du1=0.05
                // and du3=0.3, FlexDu[0] = 0.3-0.1+0.05 = 0.25.
                FlexDu[0] = I.Status.Compute_du(ref I, ref A, 3) - I.Status.Compute_du(ref I, ref A, 0) + I.Status.Compute_du(ref I, ref A, 1) * I.Length / 2;
                FlexDu[1] = I.Status.Compute_du(ref I, ref A, 2) - I.Status.Compute_du(ref I, ref A, 0) - I.Status.Compute_du(ref I, ref A, 1) * I.Length / 2;
                FlexDu[2] = I.Status.Compute_du(ref I, ref A, 5) - I.Status.Compute_du(ref I, ref A, 4);
            }
            else
            {
                FlexDu[0] = I.Status.Compute_du(ref I, ref A, 3) - I.Status.Compute_du(ref I, ref A, 0);
                FlexDu[1] = I.Status.Compute_du(ref I, ref A, 2) - I.Status.Compute_du(ref I, ref A, 1);
                FlexDu[2] = I.Status.Compute_du(ref I, ref A, 5) - I.Status.Compute_du(ref I, ref A, 4);
            }
        }

        /// <summary>
        /// Compute the area of the patch.
        /// </summary>
        /// <returns></returns>
        public virtual float Area()
        {
            // The second argument is passed as true to the library routine, and the result depends
            // only on the projected corners in _vInt2D.
            return Matematics.Operations.Area(_vInt2D, true);
        }

        /// <summary>
        /// Recomputes a 2D corner from the 3D one instead of reading _vInt2D. It maps corner i into
        /// the local system, keeps X and Z, and drops Y.
        /// </summary>
        public virtual Vector2 GetVint2D(int i)
        {
            Vector3 v = ReferenceSystem.GetVector3InLocalReferenceSystem(_vInt3D[i]);
            return new Vector2(v.X, v.Z);
        }

        public virtual bool InterfacciaVincolata()
        {
            // Either parent being a Column makes the interface constrained, which switches the
            // formulas in ComputeFlexdef and SetResistingForce.
            if (_parentTypeElement[0] == ElementTypeEnum.Column) return true;
            if (_parentTypeElement[1] == ElementTypeEnum.Column) return true;
            else return false;
        }

        #region GEOMETRIA NON DEFORMATA
        /********************************************************************************************/
        /**  si determina la lunghezza del braccio e la posizione in senso trasversale              **/
        /**  l'eccentricita della molla posta nel punto i, j, m di indice riga ed indice colonna     **/
        /**  valori ritornati sono calcolati secondo la geometria indeformata                        **/
        /********************************************************************************************/
        public virtual void GeometrySpring(int row, int index, ref double di, ref double dj, ref double dm)
        {
            di = Getdi(row, index);
            dj = Getdj(row, index);
            dm = Getdm(row, index);
        }

        public virtual double Getdi(int row, int index)
        {
            // epsX and epsY are the centres of grid cell (row, index) in natural coordinates from
            // -1 to 1. With Ncol=4 and index 0, epsX = -1+0+0.25 = -0.75. Ncol and Nrow must be
            // non-zero.
            double epsX = -1.0 + 2.0 / Ncol * index + 1.0 / Ncol;
            double epsY = -1.0 + 2.0 / Nrow * row + 1.0 / Nrow;
            // Bilinear interpolation of the corner X values. With corners 0 and 3 at X=0, corners
            // 1 and 2 at X=2, and epsX=-0.75, the result is 2*(1-0.75)/2 = 0.25 whatever epsY is.
            return (_vInt2D[0].X * (1.0 - epsX) * (1.0 - epsY) / 4.0 +
                    _vInt2D[1].X * (1.0 + epsX) * (1.0 - epsY) / 4.0 +
                    _vInt2D[2].X * (1.0 + epsX) * (1.0 + epsY) / 4.0 +
                    _vInt2D[3].X * (1.0 - epsX) * (1.0 + epsY) / 4.0);
        }

        public virtual double Getdj(int row, int index)
        {
            // The distance from the spring to the opposite end, so di+dj always equals Length. For
            // example, Length 2 and di 0.25 give dj 1.75.
            return Length - Getdi(row, index);
        }

        public virtual double Getdm(int row, int index)
        {
            // A signed distance from the patch midpoint. With Length 2 and di 0.25 it is 0.75, and
            // springs past the middle give negative values.
            return (0.5 * Length - Getdi(row, index));
        }

        /// <summary>
        /// Uses the same cell-centre interpolation as Getdi but on the Y values, giving the
        /// transverse eccentricity of each spring. SetResistingForce uses it for F[4] and F[5].
        /// </summary>
        public virtual double EccSpring(int row, int index)
        {
            double epsX = -1.0 + 2.0 / Ncol * index + 1.0 / Ncol;
            double epsY = -1.0 + 2.0 / Nrow * row + 1.0 / Nrow;
            return (_vInt2D[0].Y * (1.0 - epsX) * (1.0 - epsY) / 4.0 +
                    _vInt2D[1].Y * (1.0 + epsX) * (1.0 - epsY) / 4.0 +
                    _vInt2D[2].Y * (1.0 + epsX) * (1.0 + epsY) / 4.0 +
                    _vInt2D[3].Y * (1.0 - epsX) * (1.0 + epsY) / 4.0);
        }

        /// <summary>
        /// The parameters thickness1 and thickness2 hide the private properties of the same name,
        /// so the caller's values are used here, not the stored _thickness entries.
        /// </summary>
        public virtual void ComputeBarycenter(double thickness1, double thickness2, int NodeKey1, int NodeKey2, Vector3 n1, ref Vector3 nG, ref double braccio)
        {
            double sp1 = thickness1, sp2;
            int JN_cg = NodeKey1;
            sp2 = thickness2;
            // After this swap sp1 is the larger thickness and JN_cg is its node. On a tie node 1
            // stays, and the result is then Length/2 either way.
            if (thickness2 > thickness1)
            {
                sp1 = thickness2;
                JN_cg = NodeKey2;
                sp2 = thickness1;
            }
            // The centroid of a trapezoid measured from its thicker end. With Length 3, sp1 0.4
            // and sp2 0.2, lf = 3*0.8/(3*0.6) = 1.333. Equal thicknesses give Length/2.
            double lf = (float)Length * (sp1 + 2.0 * sp2) / (3.0 * (sp1 + sp2));
            // The offset is measured from n1 along e1. If the first node is not the thicker one,
            // the complement Length-lf is used, and braccio gets the same value.
            if (NodeKeys[0] == JN_cg)
                nG = n1 + (float)lf * ReferenceSystem.e1;
            else
                nG = n1 + (float)(Length - lf) * ReferenceSystem.e1;
            braccio = NodeKeys[0] == JN_cg ? lf : Length - lf;
        }

        public virtual void GetFiberVertexesByPosition(ref Vector3[] punti_fibra, int idxSpr, int idxRow)
        {
            //Vertici del patch iesimo, costruito sul piano normale alla congiungente i nodi i e j del link
            int i;
            float[] sire = new float[4];
            float[] siri = new float[4];
            // sire and siri hold the natural coordinates of the four corners of cell (idxRow,
            // idxSpr), in the same corner order as the patch. With Ncol=4 and idxSpr=1, sire takes
            // the values -0.5 and 0.
            sire[0] = 2.0f * idxSpr / Ncol - 1.0f;
            siri[0] = 2.0f * idxRow / Nrow - 1.0f;
            sire[1] = 2.0f * (idxSpr + 1) / Ncol - 1.0f;
            siri[1] = 2.0f * idxRow / Nrow - 1.0f;
            sire[2] = 2.0f * (idxSpr + 1) / Ncol - 1.0f;
            siri[2] = 2.0f * (idxRow + 1) / Nrow - 1.0f;
            sire[3] = 2.0f * idxSpr / Ncol - 1.0f;
            siri[3] = 2.0f * (idxRow + 1) / Nrow - 1.0f;
            float sire_i = (sire[0] + sire[1] + sire[2] + sire[3]) / 4.0f;
            float siri_i = (siri[0] + siri[1] + siri[2] + siri[3]) / 4.0f;

            // The corners are rotated by one place, so the first reordered point is VInt3D[1].
            // Each natural-coordinate pair is then mapped onto this reordered quadrilateral.
            // punti_fibra must have at least four slots.
            Vector3[] vInt3DReoriented = new Vector3[] { VInt3D[1], VInt3D[2], VInt3D[3], VInt3D[0] };

            for (i = 0; i < 4; i++)
            {
                Matematics.Operations.GetValueFromIntrinsecSystem(sire[i], siri[i], vInt3DReoriented, out punti_fibra[i]);
            }
        }
        #endregion
        public override void SetResistingForce()
        {
            // F is cleared first because every entry below is built by accumulation.
            F.Zero();

            int i, j;
            Spring spr;

            for (i = 0; i < Nrow; i++)
            {
                for (j = 0; j < Ncol; j++)
                {
                    // Trasv_1 is read in row-major order through idx, so it must hold at least
                    // Nrow*Ncol springs. Trasv_2 does not contribute here.
                    spr = Trasv_1[idx(i, j)];

                    if (!InterfacciaVincolata())
                    {
                        // Each spring force N is split between the two ends by lever ratio. With
                        // Length 2, di 0.5 and N 10, F[3] gets 7.5, F[2] gets 2.5, F[0] gets -7.5
                        // and F[1] gets -2.5.
                        F[3] += spr.GetForce() * Getdj(i, j) / Length;
                        F[2] += spr.GetForce() * Getdi(i, j) / Length;
                        F[0] += -spr.GetForce() * Getdj(i, j) / Length;
                        F[1] += -spr.GetForce() * Getdi(i, j) / Length;
                    }
                    else
                    {
                        F[3] += spr.GetForce() * Getdj(i, j) / Length;
                        F[2] += spr.GetForce() * Getdi(i, j) / Length;
                        // Because di+dj equals Length, this adds exactly -N to F[0].
                        F[0] += -spr.GetForce() * Getdi(i, j) / Length - spr.GetForce() * Getdj(i, j) / Length;
                        // This reduces to N*(dj-di)/2, which is N*Getdm. With Length 2, di 0.5 and
                        // N 10, it adds 5, a moment about the midpoint.
                        F[1] += 0.5 * Length * (spr.GetForce() * Getdj(i, j) / Length - spr.GetForce() * Getdi(i, j) / Length);
                    }
                    F[4] += spr.GetForce() * EccSpring(i, j);
                    F[5] += (-spr.GetForce() * EccSpring(i, j));
                }
            }

            // Only the first in-plane sliding spring is used, with equal and opposite force on
            // F[6] and F[7].
            spr = Slid[0];
            F[6] += spr.GetForce();
            F[7] += -spr.GetForce();
            double di, dj;
            ComputeDistSpring(out di, out dj);
            // di and dj are fractions that sum to 1. They weight the two out-of-plane sliding
            // springs crosswise into F[8] and F[9], and F[10] and F[11] get the negatives of those
            // sums.
            F[8] += dj * SlidOutPlan[0].GetForce() + di * SlidOutPlan[1].GetForce();
            F[9] += di * SlidOutPlan[0].GetForce() + dj * SlidOutPlan[1].GetForce();
            F[10] -= dj * SlidOutPlan[0].GetForce() + di * SlidOutPlan[1].GetForce();
            F[11] -= di * SlidOutPlan[0].GetForce() + dj * SlidOutPlan[1].GetForce();
        }

        public virtual void ComputeDistSpring(out double di, out double dj)
        {
            // tj is the smaller and ti the larger of the first thickness and the length. Because
            // ti is at least tj, ti/tj-0.63 is at least 0.37, which keeps the bracket positive
            // when tj is greater than 0.
            double tj = Matematics.Operations.Min(Thickness[0], Length);
            double ti = Matematics.Operations.Max(Thickness[0], Length);
            float dKappa = (float)(3 * ti / (tj * (ti / tj - 0.63)));
            dKappa = Matematics.Operations.sqrt(dKappa);
            double dTau = 2 * tj / dKappa;
            // For example, thickness 0.3 and Length 3 give 9/(0.3*9.37) = 3.20 and a square root
            // of 1.79. dTau is then 0.6/1.79 = 0.335, so di = 0.5-0.056 = 0.444 and dj = 0.556.
            di = 0.5 - 0.5 * dTau / Length;
            dj = 1.0 - di;
        }

        /// <summary>
        /// Only the four base response types are handled, and any other response, including the
        /// Phase variants, returns null. p must be a valid index into the chosen list.
        /// </summary>
        public virtual Spring GetSpringByResponse(ResponseTypeEnum response, int p)
        {
            Spring return_value = null;
            switch (response)
            {
                case ResponseTypeEnum.InterfaceTransversal1:
                    return_value = _trasv_1[p];
                    break;
                case ResponseTypeEnum.InterfaceTransversal2:
                    return_value = _trasv_2[p];
                    break;
                case ResponseTypeEnum.InterfaceSlid:
                    return_value = _slid[p];
                    break;
                case ResponseTypeEnum.InterfaceSlidOutOfPlan:
                    return_value = _slidOutPlan[p];
                    break;
            }
            return return_value;
        }

        /// <summary>
        /// Phase variants share the spring list of their base response, and PierCrackingIndex
        /// counts the first transverse list. An unset list or an unrelated response gives 0.
        /// </summary>
        public virtual int GetNumberOfSprings(ResponseTypeEnum response)
        {
            int return_value = 0;
            switch (response)
            {
                case ResponseTypeEnum.InterfaceTransversal1:
                case ResponseTypeEnum.InterfaceTransversal1Phase:
                case ResponseTypeEnum.PierCrackingIndex:
                    if (_trasv_1 != null)
                        return_value = _trasv_1.Count;
                    break;
                case ResponseTypeEnum.InterfaceTransversal2:
                case ResponseTypeEnum.InterfaceTransversal2Phase:
                    if (_trasv_2 != null)
                        return_value = _trasv_2.Count;
                    break;
                case ResponseTypeEnum.InterfaceSlid:
                case ResponseTypeEnum.InterfaceSlidPhase:
                    if (_slid != null)
                        return_value = _slid.Count;
                    break;
                case ResponseTypeEnum.InterfaceSlidOutOfPlan:
                case ResponseTypeEnum.InterfaceSlidOutOfPlanPhase:
                    if (_slidOutPlan != null)
                        return_value = _slidOutPlan.Count;
                    break;
            }
            return return_value;
        }

        /// <summary>
        /// The twelve entries of F are grouped as 6 flexural (0–5), 2 in-plane sliding (6–7) and 4
        /// out-of-plane sliding (8–11). The group sizes returned here match those ranges.
        /// </summary>
        public static int GetFlexionalGdl()
        {
            return 6;
        }

        public static int GetSlidingInplaneGdl()
        {
            return 2;
        }

        public static int GetSlidingOutOfplaneGdl()
        {
            return 4;
        }

        public static int GetFirstFlexionalGdl()
        {
            return 0;
        }

        public static int GetSecondFlexionalGdl()
        {
            return 1;
        }

        public static int GetThirdFlexionalGdl()
        {
            return 2;
        }

        public static int GetFourthFlexionalGdl()
        {
            return 3;
        }

        public static int GetFirstOutOfPlaneFlexionalGdl()
        {
            return 4;
        }

        public static int GetSecondOutOfPlaneFlexionalGdl()
        {
            return 5;
        }
        public static int GetFirstSlidingGdl()
        {
            return 6;
        }

        public static int GetSecondSlidingGdl()
        {
            return 7;
        }
        public static int GetFirstOutOfPlaneSlidingGdl()
        {
            return 8;
        }
        public static int GetSecondOutOfPlaneSlidingGdl()
        {
            return 9;
        }

        public static int GetThirdOutOfPlaneSlidingGdl()
        {
            return 10;
        }

        public static int GetFourthOutOfPlaneSlidingGdl()
        {
            return 11;
        }

        /// <summary>
        /// Row-major flattening: with Ncol 4, row 2 and column 1 give 9.
        /// </summary>
        public virtual int idx(int riga, int colonna)
        {
            return riga * Ncol + colonna;
        }

        /// <summary>
        /// The inverse of the index form: with Ncol 4, index 9 gives row 2 and column 1.
        /// </summary>
        public virtual void idx(int index, ref int row, ref int col)
        {
            row = index / Ncol;
            col = index - row * Ncol;
        }

        /// <summary>
        /// A linear search of Trasv_1 keys over the first Ncol*Nrow entries. If no key matches, row
        /// and col keep whatever values the caller passed in.
        /// </summary>
        public virtual void idxByKey(int key, ref int row, ref int col)
        {
            int i = 0;
            bool ending = false;
            while (i < Ncol * Nrow && !ending)
            {
                if (Trasv_1[i].Key != key)
                    i++;
                else
                    ending = true;
            }
            if (ending)
                idx(i, ref row, ref col);
        }

        public override int[] GetNodeKeysList()
        {
            // The backing array itself is returned, so a caller that writes to it changes this
            // interface's node keys. GetVInt3D and GetVInt2D behave the same way.
            return _nodeKeys;
        }

        public override Spring[] GetTrasv()
        {
            return _trasv_1.ToArray();
        }

        public override Spring[] GetSlid()
        {
            return _slid.ToArray();
        }

        public override Spring[] GetSlidOutPlan()
        {
            return _slidOutPlan.ToArray();
        }

        public override Vector3[] GetVInt3D()
        {
            return _vInt3D;
        }

        public override Vector2[] GetVInt2D()
        {
            return _vInt2D;
        }

        /// <summary>
        /// There are fourteen columns. Their order must match GetExcelHeadersDimensionStressEdges
        /// and GetExcelValuesStressEdges position by position.
        /// </summary>
        public static List<ExcelHeader> GetExcelHeadersStressEdges()
        {
            return new List<ExcelHeader>() {
                    new ExcelHeader("Analysis", ExcelHeaderTypeEnum.String),
                    new ExcelHeader("Interface", ExcelHeaderTypeEnum.String),
                    new ExcelHeader("Fx",ExcelHeaderTypeEnum.String),
                    new ExcelHeader("Fy",ExcelHeaderTypeEnum.String),
                    new ExcelHeader("Fz",ExcelHeaderTypeEnum.String),
                    new ExcelHeader("Mx",ExcelHeaderTypeEnum.String),
                    new ExcelHeader("My",ExcelHeaderTypeEnum.String),
                    new ExcelHeader("Mz",ExcelHeaderTypeEnum.String),
                    new ExcelHeader("R1",ExcelHeaderTypeEnum.String),
                    new ExcelHeader("R2",ExcelHeaderTypeEnum.String),
                    new ExcelHeader("R3",ExcelHeaderTypeEnum.String),
                    new ExcelHeader("M1",ExcelHeaderTypeEnum.String),
                    new ExcelHeader("M2",ExcelHeaderTypeEnum.String),
                    new ExcelHeader("M3",ExcelHeaderTypeEnum.String),
                    };
        }

        public static List<object> GetExcelHeadersDimensionStressEdges()
        {
            string unitsF = UtilityLibrary.Units.UnitsManagement.UnitSetDefault.GetSymbol(DimensionalFigureEnum.Force);
            string unitsM = UtilityLibrary.Units.UnitsManagement.UnitSetDefault.GetSymbol(DimensionalFigureEnum.Moment);
            // The first two columns (analysis and interface name) carry no unit, followed by three
            // force and three moment units, twice over.
            return new List<object>() { DefaultValues.Unitless,DefaultValues.Unitless,unitsF, unitsF, unitsF, unitsM, unitsM, unitsM,
                unitsF,unitsF,unitsF,unitsM,unitsM,unitsM };
        }
        public List<object> GetExcelValuesStressEdges(string analysisName)
        {
            // Global forces and moments fill columns 3 to 8, and the Status Forces and
            // BendingMoments fill columns 9 to 14. Each value is converted from base units to the
            // default unit set.
            Vector3 forces = Status.GlobalForces;
            Vector3 bmoments = Status.GlobalBendingMoments;
            return new List<object>() {
                    analysisName,Name,
                    UtilityLibrary.Units.UnitsManagement.UnitSetDefault.ConvertFromBase(forces.X, DimensionalFigureEnum.Force),
                    UtilityLibrary.Units.UnitsManagement.UnitSetDefault.ConvertFromBase(forces.Y, DimensionalFigureEnum.Force),
                    UtilityLibrary.Units.UnitsManagement.UnitSetDefault.ConvertFromBase(forces.Z, DimensionalFigureEnum.Force),
                    UtilityLibrary.Units.UnitsManagement.UnitSetDefault.ConvertFromBase(bmoments.X, DimensionalFigureEnum.Moment),
                    UtilityLibrary.Units.UnitsManagement.UnitSetDefault.ConvertFromBase(bmoments.Y, DimensionalFigureEnum.Moment),
                    UtilityLibrary.Units.UnitsManagement.UnitSetDefault.ConvertFromBase(bmoments.Z, DimensionalFigureEnum.Moment),
                    UtilityLibrary.Units.UnitsManagement.UnitSetDefault.ConvertFromBase(Status.Forces.X, DimensionalFigureEnum.Force),
                    UtilityLibrary.Units.UnitsManagement.UnitSetDefault.ConvertFromBase(Status.Forces.Y, DimensionalFigureEnum.Force),
                    UtilityLibrary.Units.UnitsManagement.UnitSetDefault.ConvertFromBase(Status.Forces.Z, DimensionalFigureEnum.Force),
                    UtilityLibrary.Units.UnitsManagement.UnitSetDefault.ConvertFromBase(Status.BendingMoments.X, DimensionalFigureEnum.Moment),
                    UtilityLibrary.Units.UnitsManagement.UnitSetDefault.ConvertFromBase(Status.BendingMoments.Y, DimensionalFigureEnum.Moment),
                    UtilityLibrary.Units.UnitsManagement.UnitSetDefault.ConvertFromBase(Status.BendingMoments.Z, DimensionalFigureEnum.Moment)
            };
        }


        /// <summary>
        /// A parent matches only when both key and element type agree, and the other parent is
        /// returned. It returns null when e is neither parent, and parent 2 when both parents
        /// match.
        /// </summary>
        public Element TryGetElementConnected(Collections Collections, Element e)
        {
            if (ParentElementKey1 == e.Key && ParentTypeElement1 == e.TypeElem)
            {
                return Collections.TryGetElement(ParentElementKey2, ParentTypeElement2);
            }
            else if (ParentElementKey2 == e.Key && ParentTypeElement2 == e.TypeElem)
            {
                return Collections.TryGetElement(ParentElementKey1, ParentTypeElement1);
            }
            return null;
        }

        public override bool IsVisible(ViewDirectionEnum ViewDirection, ViewTypeEnum ViewType)
        {
            Collections collections = Model.GetIstance().Collections;
            // The global interface display setting and this element's own flag must both be on
            // before any plane check runs.
            bool visible = ModelDrawer.InterfaceSettings.IsVisible && Visible;
            if (visible)
            {
                int count = NodeKeys.Count();
                // Mode7 and every non-3D view run the same test, which counts the nodes that fall
                // outside the band between the bottom and top drawing planes.
                if (ViewDirection == ViewDirectionEnum.Mode7)
                {
                    bool bottomFlag = true;
                    int counter = 0;
                    for (int i = 0; i < count; i++)
                    {
                        if (XNALibrary.UIDeviceControl.DrawingPlane.PointIsBetwenBottomAndTopDrawingPlane(collections.Nodes.Collection[NodeKeys[i]].Point, false, false))
                            bottomFlag = bottomFlag && true;
                        else
                        {
                            bottomFlag = bottomFlag && false;
                            counter++;
                        }
                    }

                    // counter above 1 already implies bottomFlag is false. With two node keys, the
                    // interface is hidden only when both nodes lie outside the band.
                    if (!bottomFlag && counter > 1)
                        visible = false;
                }
                else if (!ViewDirectionManager.Is3Dview(ViewDirection))
                {
                    bool bottomFlag = true;
                    int counter = 0;
                    for (int i = 0; i < count; i++)
                    {
                        if (XNALibrary.UIDeviceControl.DrawingPlane.PointIsBetwenBottomAndTopDrawingPlane(collections.Nodes.Collection[NodeKeys[i]].Point, false, false))
                            bottomFlag = bottomFlag && true;
                        else
                        {
                            bottomFlag = bottomFlag && false;
                            counter++;
                        }
                    }

                    if (!bottomFlag && counter > 1)
                        visible = false;
                }

            }
            return visible;
        }

        public override bool CheckFindElementSelectableByName(Collections collections, string[] nameSplitted)
        {
            Interface self = this;
            Element parent1 = collections.TryGetElement(self.ParentElementKey1, self.ParentTypeElement1);
            Element parent2 = collections.TryGetElement(self.ParentElementKey2, self.ParentTypeElement2);


            // nameSplitted[1] and nameSplitted[2] are matched to the parent names in either order,
            // and nameSplitted[0] is not read. Both parents must exist before the array is
            // indexed.
            return parent1 != null && parent2 != null && ((parent1.Name.Equals(nameSplitted[1]) && parent2.Name.Equals(nameSplitted[2])) || (parent1.Name.Equals(nameSplitted[2]) && parent2.Name.Equals(nameSplitted[1])));

        }

        public override bool IsRayIntersect(Ray ray, out float? Distance)
        {
            var self = this;

            bool return_value = false;
            Distance = null;
            float? dist = null;

            Vector3[] punti = new Vector3[4];
            Vector3[] puntiDeformati = new Vector3[4];
            Vector3 di, dj, dm, fi, fj, fm;
            // With no response shown, every displacement and rotation vector is zero, so both
            // quadrilaterals below equal the undeformed patch.
            if (ModelDrawer.ResponseType != ResponseTypeEnum.None)
                GetDisplacementVectors(out di, out dj, out dm, out fi, out fj, out fm);
            else
            {
                Vector3 zero = Vector3.Zero;
                fm = zero; fj = zero; fi = zero; dm = zero; dj = zero; di = zero;
            }
            for (int j = 0; j < 4; j++)
            {
                puntiDeformati[j] = self.ReferenceSystem.GetVector3InLocalReferenceSystem(self.VInt3D[j]);
                // punti is copied before displacement, so both sets start from the same local
                // corner. One set then moves with the d vectors and the other with the f vectors.
                punti[j] = puntiDeformati[j];
                // Each corner is shifted by a translation plus the cross product of a rotation
                // vector with its local position, scaled by ScaleFactorResponse, before it goes
                // back to global coordinates.
                puntiDeformati[j] += ModelDrawer.ScaleFactorResponse * (di + Vector3.Cross(dm, puntiDeformati[j]));
                punti[j] += ModelDrawer.ScaleFactorResponse * (fi + Vector3.Cross(fm, punti[j]));
                puntiDeformati[j] = self.ReferenceSystem.GetVector3InGlobalReferenceSystem(puntiDeformati[j]);
                punti[j] = self.ReferenceSystem.GetVector3InGlobalReferenceSystem(punti[j]);
            }

            // The ray is tested against both quadrilaterals, and each hit distance is folded into
            // Distance through CheckDistance.
            PickingEngine.RayIntersectsPatch(ref ray,
                                             ref puntiDeformati[0],
                                             ref puntiDeformati[1],
                                             ref puntiDeformati[2],
                                             ref puntiDeformati[3],
                                             ref dist);
            ModelOperations.CheckDistance(ref Distance, dist);

            PickingEngine.RayIntersectsPatch(ref ray,
                                             ref punti[0],
                                             ref punti[1],
                                             ref punti[2],
                                             ref punti[3],
                                             ref dist);

            ModelOperations.CheckDistance(ref Distance, dist);
            puntiDeformati = null; punti = null;
            // A hit on either quadrilateral leaves Distance non-null, and that alone decides the
            // result.
            if (Distance != null)
                return_value = true;
            return return_value;
        }
        #region Internal Vars
        /// <summary>
        /// A lock object visible to code in the same assembly; nothing here takes it.
        /// </summary>
        internal object oLock = new object();
        #endregion
        #endregion
    }
}
