/*
 * Abstract base for a section along a frame element, holding its position, a 4x4 section stiffness
 * K with an initial counterpart Ko, and ten-entry arrays B, Ndisp and Nrot that the Read methods
 * expose as sparse matrices. Stiffness terms come from virtual getters that derived section types
 * override; each has an initial (0-suffixed) and a current form, and the alfa overloads blend the
 * two linearly. ComputeK assembles K from those getters, GetK blends Ko and K the same way, and
 * SetInitial resets K to Ko together with the state object. The base bodies of Incr, Update and
 * updateDomain change no state.
 */
using System;
using System.Windows.Forms;
using UtilityLibrary.CSML;
using Matrix = UtilityLibrary.CSML.Matrix;
using UtilityLibrary;
using UtilityLibrary.Tipi;
using Objects.Material;
using TeltaZo;
using System.Windows;
using System.Windows.Media.Media3D;

namespace Objects.Section
{
   [Serializable, TeltaZo.Serialize("HiStrA.Objects.FrameSection", null, true, int.MaxValue, false, 0, false, false, false)]
   public abstract class FrameSection : BaseObject
   {
      /// <summary>
      /// Init is virtual, so an override runs here before any derived constructor body; _status
      /// already exists by then through its field initializer.
      /// </summary>
      public FrameSection()
      {
         Init();
      }

      #region Variables
      /// <summary>
      /// _abscissa backs both Abscissa and X.
      /// </summary>
      protected double _abscissa;
      protected double _length;
      protected int _ParentKey;
      protected ElementTypeEnum _ParentType;
      protected FrameSectionTypeEnum _FrameSectionType;
      /// <summary>
      /// Init sizes these: B, Ndisp and Nrot get ten entries each, and K and Ko are 4x4.
      /// </summary>
      private double[] _B;
      private double[] _Ndisp;
      private double[] _Nrot;
      private Matrix _K;
      private Matrix _Ko;
      #endregion

      #region Properties

      #region ScopeAnalysis

      public FrameSectionState Status { get => _status; set => _status = value; }

      /// <summary>
      /// These analysis arrays and matrices carry no serialize or table attributes, unlike the
      /// properties below.
      /// </summary>
      public double[] B { get => _B; set => _B = value; }
      public double[] Ndisp { get => _Ndisp; set => _Ndisp = value; }
      public double[] Nrot { get => _Nrot; set => _Nrot = value; }
      public Matrix Ko { get => _Ko; set => _Ko = value; }
      public Matrix K { get => _K; set => _K = value; }
      #endregion

      #region Common

      [TeltaZo.Serialize("ParentKey", null, true, int.MaxValue, false, 0, false, false, false), UtilityLibrary.Tipi.SavedToDb("FrameSection")]
      public int ParentKey { get => _ParentKey; set => _ParentKey = value; }
      [TeltaZo.Serialize("ParentType", null, true, int.MaxValue, false, 0, false, false, false), UtilityLibrary.Tipi.SavedToDb("FrameSection")]
      public ElementTypeEnum ParentType { get => _ParentType; set => _ParentType = value; }

      [TeltaZo.Serialize("FrameSectionType", null, true, int.MaxValue, false, 0, false, false, false), UtilityLibrary.Tipi.SavedToDb("FrameSection")]
      public FrameSectionTypeEnum FrameSectionType { get => _FrameSectionType; set => _FrameSectionType = value; }

      #endregion

      #region Dialog

      [TeltaZo.Serialize("Abscissa", null, true, int.MaxValue, false, 0, false, false, false), UtilityLibrary.Tipi.SavedToDb("FrameSection")]
      public double Abscissa { get => _abscissa; set => _abscissa = value; }
      /// <summary>
      /// X is a second name for Abscissa with the same backing field, but only Abscissa carries the
      /// serialize and table attributes.
      /// </summary>
      public double X { get => _abscissa; set => _abscissa = value; }
      [TeltaZo.Serialize("Length", null, true, int.MaxValue, false, 0, false, false, false), UtilityLibrary.Tipi.SavedToDb("FrameSection")]
      public double Length { get => _length; set => _length = value; }
      #endregion

      #endregion

      #region Functions

      /// <summary>
      /// Linear blend from the initial to the current axial stiffness: alfa 0 gives GetEA0 and 1
      /// gives GetEA. With EA0 = 100, EA = 60 and alfa = 0.25 the result is 100 - 40 * 0.25 = 90.
      /// The other alfa overloads follow the same rule.
      /// </summary>
      public double GetEA(double alfa)
      {
         return GetEA0() + (GetEA() - GetEA0()) * alfa;
      }
      public double GetEIy(double alfa)
      {
         return GetEIy0() + (GetEIy() - GetEIy0()) * alfa;
      }
      public double GetEIz(double alfa)
      {
         return GetEIz0() + (GetEIz() - GetEIz0()) * alfa;
      }
      public double GetGJt(double alfa)
      {
         return GetGJt0() + (GetGJt() - GetGJt0()) * alfa;
      }
      /// <summary>
      /// Every base getter returns 0, so a derived section contributes only the terms it overrides.
      /// </summary>
      public virtual double GetEA() { return 0.0; }
      public virtual double GetEIy() { return 0.0; }
      public virtual double GetEIz() { return 0.0; }
      public virtual double GetGJt() { return 0.0; }
      public virtual double GetEA0() { return 0.0; }
      public virtual double GetEIy0() { return 0.0; }
      public virtual double GetEIz0() { return 0.0; }
      public virtual double GetGJt0() { return 0.0; }
      public virtual double GetESy() { return 0.0; }
      public virtual double GetESz() { return 0.0; }
      public virtual double GetESy0() { return 0.0; }
      public virtual double GetESz0() { return 0.0; }
      public virtual double GetESy(double alfa)
      {
         return GetESy0() + (GetESy() - GetESy0()) * alfa;
      }
      public virtual double GetESz(double alfa)
      {
         return GetESz0() + (GetESz() - GetESz0()) * alfa;
      }
      public virtual double GetEIyz() { return 0.0; }

      #region ScopeAnalysis

      /// <summary>
      /// Allocates new objects each time, so calling it again discards any K, Ko and arrays already
      /// filled.
      /// </summary>
      public virtual void Init()
      {
         _K = new Matrix(4);
         _Ko = new Matrix(4);

         _B = new double[10];
         _Ndisp = new double[10];
         _Nrot = new double[10];
      }
      /// <summary>
      /// The upper triangle is filled first, because the lower entries copy the upper ones, so this
      /// order decides which values the off-diagonal terms see.
      /// </summary>
      public void ComputeK(double alfa)
      {
         // Rows and columns 0 to 2 are coupled through ESy, ESz and EIyz, while the fourth row and
         // column hold only GJt on the diagonal.
         K.Set(0, 0, GetEA(alfa));
         K.Set(0, 1, GetESy(alfa));
         K.Set(0, 2, GetESz(alfa));
         K.Set(0, 3, 0.0);

         // Off-diagonal lower terms are copied from the K entries at the mirrored
         // position, not recomputed from the section.
         K.Set(1, 0, K.Read(0, 1));
         K.Set(1, 1, GetEIy(alfa));
         // GetEIyz has no alfa form, so this coupling term is the same whatever alfa is passed.
         K.Set(1, 2, GetEIyz());
         K.Set(1, 3, 0.0);

         K.Set(2, 0, K.Read(0, 2));
         K.Set(2, 1, K.Read(1, 2));
         K.Set(2, 2, GetEIz(alfa));
         K.Set(2, 3, 0.0);

         K.Set(3, 0, 0.0);
         K.Set(3, 1, 0.0);
         K.Set(3, 2, 0.0);
         K.Set(3, 3, GetGJt(alfa));


      }
      /// <summary>
      /// Entry-wise form of the alfa blend: alfa 0 returns Ko(i, j) and 1 returns K(i, j).
      /// </summary>
      public double GetK(int i, int j, double alfa)
      {
         return Ko.Read(i, j) + (K.Read(i, j) - Ko.Read(i, j)) * alfa;
      }
      /// <summary>
      /// Reads B as a matrix with four non-zero rows and twelve columns without storing one. Row 2,
      /// columns 0-3 give B[0..3]; row 1, columns 4-7 give B[4..7]; row 0 gives B[8] at column 8
      /// and -B[8] at column 9; row 3 gives B[9] at column 10 and -B[9] at column 11; every other
      /// cell reads 0. For example, ReadBf(0, 9) = -B[8].
      /// </summary>
      public double ReadBf(int i, int j)
      {
         if (i == 2 && j < 4)
            return this.B[j];
         else if (i == 1 && j > 3 && j < 8)
            return B[j];
         else if (i == 0 && j > 7 && j < 10)
            if (j == 8)
               return B[8];
            else
               return -B[8];
         else if (i == 3 && j > 9 && j < 12)
            if (j == 10)
               return B[9];
            else
               return -B[9];
         else
            return 0.0;
      }
      /// <summary>
      /// Same mapping as ReadBf, over this section's B.
      /// </summary>
      public double ReadB(int i, int j)
      {
         if (i == 2 && j < 4)
            return this.B[j];
         else if (i == 1 && j > 3 && j < 8)
            return this.B[j];
         else if (i == 0 && j > 7 && j < 10)
            if (j == 8)
               return this.B[8];
            else
               return -this.B[8];
         else if (i == 3 && j > 9 && j < 12)
            if (j == 10)
               return this.B[9];
            else
               return -this.B[9];
         else
            return 0.0;
      }
      /// <summary>
      /// Same mapping applied to a caller-supplied array, which needs at least ten entries.
      /// </summary>
      public double ReadB(double[] B, int i, int j)
      {
         if (i == 2 && j < 4)
            return B[j];
         else if (i == 1 && j > 3 && j < 8)
            return B[j];
         else if (i == 0 && j > 7 && j < 10)
            if (j == 8)
               return B[8];
            else
               return -B[8];
         else if (i == 3 && j > 9 && j < 12)
            if (j == 10)
               return B[9];
            else
               return -B[9];
         else
            return 0.0;
      }
      /// <summary>
      /// Reads Nd, or Ndisp when no array is passed, as a sparse matrix. Row 1 takes columns 0-3
      /// and row 2 takes columns 4-7, the reverse of the B layout. Row 0 gives Nd[8] at column 8
      /// and Nd[9] at column 9 with no sign change. Row 3 and all other cells read 0.
      /// </summary>
      public double ReadN(int i, int j, double[] Nd = null)
      {
         if (Nd == null)
            Nd = this.Ndisp;
         if (i == 1 && j < 4)
            return Nd[j];
         else if (i == 2 && j > 3 && j < 8)
            return Nd[j];
         else if (i == 0 && j > 7 && j < 10)
            if (j == 8)
               return Nd[8];
            else
               return Nd[9];
         else
            return 0;
      }
      /// <summary>
      /// Same layout as the optional-array ReadN, with the array passed first.
      /// </summary>
      public double ReadN(double[] Ndisp, int i, int j)
      {
         if (i == 1 && j < 4)
            return Ndisp[j];
         else if (i == 2 && j > 3 && j < 8)
            return Ndisp[j];
         else if (i == 0 && j > 7 && j < 10)
            if (j == 8)
               return Ndisp[8];
            else
               return Ndisp[9];
         else
            return 0;
      }
      /// <summary>
      /// Nrot uses the B row order (row 2 for columns 0-3, row 1 for columns 4-7), but its row-0
      /// entries sit at columns 10 and 11 and read Nr[8] and Nr[9] unsigned; e.g. ReadNrot(0, 11) =
      /// Nr[9].
      /// </summary>
      public double ReadNrot(int i, int j, double[] Nr = null)
      {
         if (Nr == null) Nr = this.Nrot;
         if (i == 2 && j < 4)
            return Nr[j];
         else if (i == 1 && j > 3 && j < 8)
            return Nr[j];
         else if (i == 0 && j > 9 && j < 12)
            if (j == 10)
               return Nr[8];
            else
               return Nr[9];
         else
            return 0;
      }
      /// <summary>
      /// Same layout as the optional-array ReadNrot, with the array passed first.
      /// </summary>
      public double ReadNrot(double[] Nrot, int i, int j)
      {
         if (i == 2 && j < 4)
            return Nrot[j];
         else if (i == 1 && j > 3 && j < 8)
            return Nrot[j];
         else if (i == 0 && j > 9 && j < 12)
            if (j == 10)
               return Nrot[8];
            else
               return Nrot[9];
         else
            return 0;
      }
      /// <summary>
      /// The base step reports the elastic phase and returns false, leaving every ref argument as
      /// passed.
      /// </summary>
      public virtual bool Incr(double[] _def, ref Frame f, ref double err, ref double m, out PhaseEnum phase_new, ref EventList eventList, AnalysisMethodEnum method)
      {
         phase_new = PhaseEnum.Elastic;
         return false;
      }
      public virtual void Update(ref Frame f, double m, AnalysisMethodEnum method)
      { }

      /// <summary>
      /// The frame operations call this form; the section types override the ref form, so this
      /// one hands on to it.
      /// </summary>
      public virtual void updateDomain(Frame f)
      { updateDomain(ref f); }
      #endregion

      /// <summary>
      /// Euclidean norm of the first four deformation increments in Status; e.g. 3, 4, 0, 0 gives
      /// 5.
      /// </summary>
      private double Modulo_def()
      {
         int i;
         double Temp;

         Temp = 0;
         for (i = 0; i < 4; i++)
         {
            Temp = Temp + Math.Pow(Status.DeltaDeformations[i], 2);
         }
         Temp = Math.Sqrt(Temp);
         return Temp;
      }
      /// <summary>
      /// Overwrites the first four increments with du, which must have at least four entries.
      /// </summary>
      private void Set_def(double[] du)
      { int i; for (i = 0; i < 4; i++)Status.DeltaDeformations[i] = du[i]; }
      /// <summary>
      /// Adds du scaled by m to the increments; e.g. m = 0.5 adds half of each entry.
      /// </summary>
      private void Sum_def(double[] du, double m)
      { int i; for (i = 0; i < 4; i++)Status.DeltaDeformations[i] = Status.DeltaDeformations[i] + du[i] * m; }
      /// <summary>
      /// Scales the four increments in place by m.
      /// </summary>
      private void Red_def(double m)
      { int i; for (i = 0; i < 4; i++)Status.DeltaDeformations[i] = Status.DeltaDeformations[i] * m; }

      /// <summary>
      /// Takes copies of the source arrays, and of Ko through its Clone method, so later edits to
      /// the source arrays do not reach this section; K, Nrot and the remaining fields keep this
      /// section's own values.
      /// </summary>
      private void CopyFrom(FrameSection source)
      {
         this._Ko = source.Ko.Clone();
         this._B = source.B.Clone() as double[];
         this._Ndisp = source.Ndisp.Clone() as double[];
         this.Status.Deformations = source.Status.Deformations.Clone() as double[];
         this.Status.Forces = source.Status.Forces.Clone() as double[];
         this.Status.DisplacementsSx = source.Status.DisplacementsSx.Clone() as double[];
         this.Status.RotationsSx = source.Status.RotationsSx.Clone() as double[];
      }

      #region Variabili
      /// <summary>
      /// The field initializer creates this, so Status exists before the constructor calls Init.
      /// </summary>
      private FrameSectionState _status = new FrameSectionState();
      #endregion

      #region Accessi

      /// <summary>
      /// Returns K to the initial stiffness Ko and resets the state object, so the section starts
      /// again from its initial stiffness.
      /// </summary>
      public virtual void SetInitial()
      {
         K.CopyFrom(this.Ko);
         this.Status.SetInitial();
      }

      /// <summary>
      /// Picks the current bending stiffness for plane j: 0 gives GetEIz and any other value gives
      /// GetEIy, with no alfa blend.
      /// </summary>
      public double GetEICurrentPlan(int j)
      {
         if (j == 0)
            return GetEIz();
         else
            return GetEIy();
      }

      /// <summary>
      /// Empty in the base; the non-ref updateDomain reaches derived overrides through this method.
      /// </summary>
      public virtual void updateDomain(ref Frame f)
      { }

      #endregion

      #endregion
   }
}
