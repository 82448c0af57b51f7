/*
 * Models a one-dimensional hysteretic spring whose force follows a piecewise backbone envelope on
 * the tensile (positive) side and on the compressive (negative) side. Unloading and reloading
 * inside the envelope follow pinched branches, with stiffness that degrades and targets that are
 * pushed outward by damage. The setup methods fill the two-element Fy, Kt, Ur, Alfar and Alfau
 * arrays (index 0 tension, index 1 compression), then call initialize, which builds the envelope
 * points, their slopes and the reference energy. During analysis, setTrialStrain builds a trial
 * state from the last committed state, Commit promotes that trial state, and RevertToLastCommit
 * discards it. BackBoneCurve samples the same envelope for output.
 */
using System;
using System.Linq;
using UtilityLibrary;
using EventLoggerAndDebug;
using UtilityLibrary.Tipi;
using Microsoft.Xna.Framework;

namespace Objects
{
	/// <summary>
	/// State comes in pairs: fields prefixed T hold the trial step and fields prefixed C hold the
	/// last committed step. Every trial begins by copying the committed state, so a rejected trial
	/// never leaks into the next one.
	/// </summary>
	[Serializable]
	[TeltaZo.Serialize("HiStrA.Objects.SpringHysteretic")]
	public class SpringHysteretic : Spring
	{
		#region Variabili
		/// <summary>
		/// Exposed as F0; SetInitial sets it to zero and nothing else in this class reads it.
		/// </summary>
		private double _f0;
		/// <summary>
		/// Pinch factors for each side. X positions the pinch point between the zero-force strain
		/// and the elastic-return strain, and Y sets the fraction of the target envelope stress
		/// reached at that point.
		/// </summary>
		private double _pinchXp, _pinchYp, _pinchXn, _pinchYn;
		/// <summary>
		/// Damage factors for the ductility term. Each one enlarges the reloading target on its own
		/// side in proportion to how far the opposite side went past yield.
		/// </summary>
		private double _damfc1p, _damfc1n;
		/// <summary>
		/// Damage factors for the energy term, which scales dissipated energy by _energyA before it
		/// enlarges the reloading target.
		/// </summary>
		private double _damfc2p, _damfc2n;
		/// <summary>
		/// Exponents of the unloading-stiffness degradation law; initialize copies them from Alfau.
		/// </summary>
		private double _betap, _betan;

		/// <summary>
		/// Trial extreme strains reached; the damage rule can push them beyond the committed
		/// extremes.
		/// </summary>
		private double _TrotMax, _TrotMin;
		/// <summary>
		/// Trial strains where the last unloading branch crosses zero force: _TrotPu after
		/// unloading from tension, _TrotNu after unloading from compression.
		/// </summary>
		private double _TrotPu, _TrotNu;
		/// <summary>
		/// Trial dissipated energy, accumulated by the trapezoid rule in setTrialStrain.
		/// </summary>
		private double _TenergyD;
		/// <summary>
		/// Direction of loading: 0 before any movement, 1 while moving positively, 2 while moving
		/// negatively.
		/// </summary>
		private int _TloadIndicator;
		private double _Tstress, _Tstrain;

		/// <summary>
		/// Committed counterparts of _TrotPu and _TrotNu; the committed extremes live in _umax via
		/// CrotMax and CrotMin.
		/// </summary>
		private double _CrotPu, _CrotNu;
		private int _CloadIndicator;
		private double _Cstress, _Cstrain;

		/// <summary>
		/// Envelope points. Positive rotations must strictly increase from zero and negative
		/// rotations must strictly decrease from zero, because the envelope functions pick segments
		/// by comparing against them in that order.
		/// </summary>
		private double _mom1p, _rot1p;
		private double _mom2p, _rot2p;
		private double _mom3p, _rot3p;
		private double _mom1n, _rot1n;    /// primi 3 punti curva negativa
		private double _mom2n, _rot2n;
		private double _mom3n, _rot3n;
		/// <summary>
		/// _E1.._E3 are the slopes of the three envelope segments on each side; _Eup and _Eun are
		/// the largest of those slopes and serve as the base unloading stiffness.
		/// </summary>
		private double _E1p, _E1n, _E2p, _E2n, _E3p, _E3n, _Eup, _Eun;
		/// <summary>
		/// Sum of the trapezoid areas under both envelopes up to their third points; it normalises
		/// dissipated energy in the damage rule and must be nonzero when the damage branches run.
		/// </summary>
		private double _energyA;
		/// <summary>
		/// Used only by the Parabolic compressive curve, whose linear part ends at Fy/3. For
		/// example, Fy = -30 gives a first point at force -10.
		/// </summary>
		private double ElasticLimitParabolicRatio = 3.0;

		/// <summary>
		/// _umax also backs CrotMax (index 0) and CrotMin (index 1), so replacing or writing this
		/// array changes the committed extremes.
		/// </summary>
		private double[] _umax = new double[2];
		/// <summary>
		/// Holds the yield displacements Fy/K, which SetInitial writes; it is not reset by
		/// revertToStart.
		/// </summary>
		private double[] _uy_corr = new double[2];
		private double[] _fy = new double[2];
		private double[] _ur = new double[2];
		private double[] _kt = new double[2];
		private double[] _alfau = new double[2];
		private double[] _alfar = new double[2];

		/// <summary>
		/// Committed dissipated energy; Commit copies it from _TenergyD and revertToStart zeroes
		/// it.
		/// </summary>
		public double CenergyD;

		/// <summary>
		/// Overrides of the base class, returning the trial and committed stress and strain of this
		/// model.
		/// </summary>
		protected override double TrialStrain { get { return _Tstrain; } }
		protected override double TrialStress { get { return _Tstress; } }
		protected override double CommitStrain { get { return _Cstrain; } }
		protected override double CommitStress { get { return _Cstress; } }
		#endregion
		#region Proprietà
		[TeltaZo.Serialize("PinchXp")]
		[SavedToDb("dbo.SpringHysteretic")]
		public double PinchXp
		{
			get { return _pinchXp; }
			set { _pinchXp = value; }
		}

		[TeltaZo.Serialize("PinchYp")]
		[SavedToDb("dbo.SpringHysteretic")]
		public double PinchYp
		{
			get { return _pinchYp; }
			set { _pinchYp = value; }
		}

		[TeltaZo.Serialize("PinchXn")]
		[SavedToDb("dbo.SpringHysteretic")]
		public double PinchXn
		{
			get { return _pinchXn; }
			set { _pinchXn = value; }
		}

		[TeltaZo.Serialize("PinchYn")]
		[SavedToDb("dbo.SpringHysteretic")]
		public double PinchYn
		{
			get { return _pinchYn; }
			set { _pinchYn = value; }
		}

		[TeltaZo.Serialize("Damfc1p")]
		[SavedToDb("dbo.SpringHysteretic")]
		public double Damfc1p
		{
			get { return _damfc1p; }
			set { _damfc1p = value; }
		}

		[TeltaZo.Serialize("Damfc2p")]
		[SavedToDb("dbo.SpringHysteretic")]
		public double Damfc2p
		{
			get { return _damfc2p; }
			set { _damfc2p = value; }
		}

		[TeltaZo.Serialize("Damfc1n")]
		[SavedToDb("dbo.SpringHysteretic")]
		public double Damfc1n
		{
			get { return _damfc1n; }
			set { _damfc1n = value; }
		}

		[TeltaZo.Serialize("Damfc2n")]
		[SavedToDb("dbo.SpringHysteretic")]
		public double Damfc2n
		{
			get { return _damfc2n; }
			set { _damfc2n = value; }
		}

		[TeltaZo.Serialize("Betap")]
		[SavedToDb("dbo.SpringHysteretic")]
		public double Betap
		{
			get { return _betap; }
			set { _betap = value; }
		}

		[TeltaZo.Serialize("Betan")]
		[SavedToDb("dbo.SpringHysteretic")]
		public double Betan
		{
			get { return _betan; }
			set { _betan = value; }
		}

		[TeltaZo.Serialize("Rot1p")]
		[SavedToDb("dbo.SpringHysteretic")]
		public double Rot1p
		{
			get
			{
				return this._rot1p;
			}
			set
			{
				this._rot1p = value;
			}
		}

		[TeltaZo.Serialize("Mom1p")]
		[SavedToDb("dbo.SpringHysteretic")]
		public double Mom1p
		{
			get
			{
				return this._mom1p;
			}
			set
			{
				this._mom1p = value;
			}
		}

		[TeltaZo.Serialize("Rot2p")]
		[SavedToDb("dbo.SpringHysteretic")]
		public double Rot2p
		{
			get
			{
				return this._rot2p;
			}
			set
			{
				this._rot2p = value;
			}
		}

		[TeltaZo.Serialize("Mom2p")]
		[SavedToDb("dbo.SpringHysteretic")]
		public double Mom2p
		{
			get
			{
				return this._mom2p;
			}
			set
			{
				this._mom2p = value;
			}
		}

		[TeltaZo.Serialize("Rot3p")]
		[SavedToDb("dbo.SpringHysteretic")]
		public double Rot3p
		{
			get
			{
				return this._rot3p;
			}
			set
			{
				this._rot3p = value;
			}
		}

		[TeltaZo.Serialize("Mom3p")]
		[SavedToDb("dbo.SpringHysteretic")]
		public double Mom3p
		{
			get
			{
				return this._mom3p;
			}
			set
			{
				this._mom3p = value;
			}
		}

		[TeltaZo.Serialize("Mom1n")]
		[SavedToDb("dbo.SpringHysteretic")]
		public double Mom1n
		{
			get
			{
				return this._mom1n;
			}
			set
			{
				this._mom1n = value;
			}
		}

		[TeltaZo.Serialize("Rot1n")]
		[SavedToDb("dbo.SpringHysteretic")]
		public double Rot1n
		{
			get
			{
				return this._rot1n;
			}
			set
			{
				this._rot1n = value;
			}
		}

		[TeltaZo.Serialize("Rot2n")]
		[SavedToDb("dbo.SpringHysteretic")]
		public double Rot2n
		{
			get
			{
				return this._rot2n;
			}
			set
			{
				this._rot2n = value;
			}
		}

		[TeltaZo.Serialize("Mom2n")]
		[SavedToDb("dbo.SpringHysteretic")]
		public double Mom2n
		{
			get
			{
				return this._mom2n;
			}
			set
			{
				this._mom2n = value;
			}
		}

		[TeltaZo.Serialize("Rot3n")]
		[SavedToDb("dbo.SpringHysteretic")]
		public double Rot3n
		{
			get
			{
				return this._rot3n;
			}
			set
			{
				this._rot3n = value;
			}
		}

		[TeltaZo.Serialize("Mom3n")]
		[SavedToDb("dbo.SpringHysteretic")]
		public double Mom3n
		{
			get
			{
				return this._mom3n;
			}
			set
			{
				this._mom3n = value;
			}
		}

		[TeltaZo.Serialize("E1n")]
		[SavedToDb("dbo.SpringHysteretic")]
		public double E1n
		{
			get
			{
				return _E1n;
			}
			set
			{
				_E1n = value;
			}
		}

		[TeltaZo.Serialize("E1p")]
		[SavedToDb("dbo.SpringHysteretic")]
		public double E1p
		{
			get
			{
				return _E1p;
			}
			set
			{
				_E1p = value;
			}
		}

		[TeltaZo.Serialize("E2n")]
		[SavedToDb("dbo.SpringHysteretic")]
		public double E2n
		{
			get
			{
				return _E2n;
			}
			set
			{
				_E2n = value;
			}
		}

		[TeltaZo.Serialize("E2p")]
		[SavedToDb("dbo.SpringHysteretic")]
		public double E2p
		{
			get
			{
				return _E2p;
			}
			set
			{
				_E2p = value;
			}
		}

		[TeltaZo.Serialize("E3n")]
		[SavedToDb("dbo.SpringHysteretic")]
		public double E3n
		{
			get
			{
				return _E3n;
			}
			set
			{
				_E3n = value;
			}
		}

		[TeltaZo.Serialize("E3p")]
		[SavedToDb("dbo.SpringHysteretic")]
		public double E3p
		{
			get
			{
				return _E3p;
			}
			set
			{
				_E3p = value;
			}
		}

		[TeltaZo.Serialize("Eun")]
		[SavedToDb("dbo.SpringHysteretic")]
		public double Eun
		{
			get
			{
				return _Eun;
			}
			set
			{
				_Eun = value;
			}
		}

		[TeltaZo.Serialize("Eup")]
		[SavedToDb("dbo.SpringHysteretic")]
		public double Eup
		{
			get
			{
				return _Eup;
			}
			set
			{
				_Eup = value;
			}
		}

		[TeltaZo.Serialize("EnergyA")]
		[SavedToDb("dbo.SpringHysteretic")]
		public double EnergyA
		{
			get { return _energyA; }
			set { _energyA = value; }
		}

		[TeltaZo.Serialize("TensileCurveType")]
		[SavedToDb("dbo.SpringHysteretic")]
		public HystereticTensileCurveTypeEnum TensileCurveType { get => _tensileCurveType; set => _tensileCurveType = value; }
		private HystereticTensileCurveTypeEnum _tensileCurveType;

		[TeltaZo.Serialize("CompressiveCurveType")]
		[SavedToDb("dbo.SpringHysteretic")]
		public HystereticCompressiveCurveTypeEnum CompressiveCurveType { get => _compressiveCurveType; set => _compressiveCurveType = value; }
		private HystereticCompressiveCurveTypeEnum _compressiveCurveType;

		#region Implicite Proprietà
		/// <summary>
		/// Private wrappers that let the serializer store each element of the two-element arrays
		/// under its own name. They read and write the array currently assigned, so swapping an
		/// array through Kt, Fy and the like redirects them too.
		/// </summary>
		[TeltaZo.Serialize("Kt1")]
		private double kt1
		{
			get
			{
				return _kt[0];
			}
			set
			{
				_kt[0] = value;
			}
		}

		[TeltaZo.Serialize("Kt2")]
		private double kt2
		{
			get
			{
				return _kt[1];
			}
			set
			{
				_kt[1] = value;
			}
		}

		[TeltaZo.Serialize("Fy1")]
		private double fy1
		{
			get
			{
				return _fy[0];
			}
			set
			{
				_fy[0] = value;
			}
		}

		[TeltaZo.Serialize("Fy2")]
		private double fy2
		{
			get
			{
				return _fy[1];
			}
			set
			{
				_fy[1] = value;
			}
		}

		[TeltaZo.Serialize("Ur1")]
		private double ur1
		{
			get
			{
				return _ur[0];
			}
			set
			{
				_ur[0] = value;
			}
		}

		[TeltaZo.Serialize("Ur2")]
		private double ur2
		{
			get
			{
				return _ur[1];
			}
			set
			{
				_ur[1] = value;
			}
		}

		[TeltaZo.Serialize("AlfaU1")]
		private double alfaU1
		{
			get
			{
				return _alfau[0];
			}
			set
			{
				_alfau[0] = value;
			}
		}

		[TeltaZo.Serialize("AlfaU2")]
		private double alfaU2
		{
			get
			{
				return _alfau[1];
			}
			set
			{
				_alfau[1] = value;
			}
		}

		[TeltaZo.Serialize("AlfaR1")]
		private double alfaR1
		{
			get
			{
				return _alfar[0];
			}
			set
			{
				_alfar[0] = value;
			}
		}

		[TeltaZo.Serialize("AlfaR2")]
		private double alfaR2
		{
			get
			{
				return _alfar[1];
			}
			set
			{
				_alfar[1] = value;
			}
		}
		#endregion
		#region Variabili Membro
		/// <summary>
		/// Assigning one of these arrays stores the caller's reference, not a copy.
		/// </summary>
		[SavedToDb("dbo.SpringHysteretic")]
		public double[] Fy { get => _fy; set => _fy = value; }
		[SavedToDb("dbo.SpringHysteretic")]
		public double[] Kt { get => _kt; set => _kt = value; }
		[SavedToDb("dbo.SpringHysteretic")]
		public double[] Ur { get => _ur; set => _ur = value; }
		[SavedToDb("dbo.SpringHysteretic")]
		public double[] Alfau { get => _alfau; set => _alfau = value; }
		[SavedToDb("dbo.SpringHysteretic")]
		public double[] Alfar { get => _alfar; set => _alfar = value; }

		/// <summary>
		/// Trial state, exposed for external inspection and restore; setting these bypasses the
		/// commit logic.
		/// </summary>
		public double TrotMax
		{
			get { return _TrotMax; }
			set { _TrotMax = value; }
		}

		public double TrotMin
		{
			get { return _TrotMin; }
			set { _TrotMin = value; }
		}

		public double TrotPu
		{
			get { return _TrotPu; }
			set { _TrotPu = value; }
		}

		public double TrotNu
		{
			get { return _TrotNu; }
			set { _TrotNu = value; }
		}

		public double TenergyD
		{
			get { return _TenergyD; }
			set { _TenergyD = value; }
		}

		public int TloadIndicator
		{
			get { return _TloadIndicator; }
			set { _TloadIndicator = value; }
		}

		/// <summary>
		/// Tangent stiffness saved at the last Commit or revertToStart.
		/// </summary>
		public double K_tang_committed { get; set; }

		public double Tstress
		{
			get { return _Tstress; }
			set { _Tstress = value; }
		}

		public double Tstrain
		{
			get { return _Tstrain; }
			set { _Tstrain = value; }
		}

		/// <summary>
		/// Committed maximum strain, stored in Umax[0].
		/// </summary>
		public double CrotMax
		{
			get { return Umax[0]; }
			set { Umax[0] = value; }
		}

		public double CrotMin
		{
			get { return Umax[1]; }
			set { Umax[1] = value; }
		}

		public double CrotPu
		{
			get { return _CrotPu; }
			set { _CrotPu = value; }
		}

		public double CrotNu
		{
			get { return _CrotNu; }
			set { _CrotNu = value; }
		}

		public int CloadIndicator
		{
			get { return _CloadIndicator; }
			set { _CloadIndicator = value; }
		}

		public double Cstress
		{
			get { return _Cstress; }
			set { _Cstress = value; }
		}

		public double Cstrain
		{
			get { return _Cstrain; }
			set { _Cstrain = value; }
		}

		/// <summary>
		/// Writing Umax directly changes the committed extremes that setTrialStrain compares
		/// against.
		/// </summary>
		public double[] Umax
		{
			get { return _umax; }
			set { _umax = value; }
		}

		public double[] Uy_corr
		{
			get { return _uy_corr; }
			set { _uy_corr = value; }
		}

		public double F0
		{
			get { return _f0; }
			set { _f0 = value; }
		}

		public double F0_Target { get; set; }

		#endregion
		#endregion
		#region Metodi
		/// <summary>
		/// Shared first step of every constructor: it marks the spring type and clears U and F.
		/// </summary>
		public void Init()
		{
			Type = SpringTypeEnum.Hysteretic;
			U = 0;
			F = 0;
		}
		/// <summary>
		/// Leaves the envelope empty; one of the Set methods or initialize must run before
		/// setTrialStrain is called.
		/// </summary>
		public SpringHysteretic()
		{
			Init();
		}

		/// <summary>
		/// Builds a linear-hardening spring in both directions from yield forces, post-yield
		/// stiffnesses and ultimate displacements.
		/// </summary>
		public SpringHysteretic(double k, double kt_1, double kt_2, double Fy_1, double Fy_2,
			double Ur_1, double Ur_2, double alfa_r_1, double alfa_r_2, double alfa_u_1, double alfa_u_2)
		{
			Init();

			K = k;
			Fy[0] = Fy_1;
			Fy[1] = Fy_2;
			Ur[0] = Ur_1;
			Ur[1] = Ur_2;
			Alfar[0] = alfa_r_1;
			Alfar[1] = alfa_r_2;
			Alfau[0] = alfa_u_1;
			Alfau[1] = alfa_u_2;
			Kt[0] = kt_1;
			Kt[1] = kt_2;

			_tensileCurveType = HystereticTensileCurveTypeEnum.LinearHardening;
			_compressiveCurveType = HystereticCompressiveCurveTypeEnum.LinearHardening;
			// Raises Ur[0] to at least the tensile yield displacement, so the hardening segment
			// cannot have negative length. For example, K = 1000 and Fy[0] = 10 give 0.01, so an
			// Ur[0] of 0.005 becomes 0.01. The compressive check mirrors this for negative values.
			if (Ur[0] < Fy[0] / K)
			{
				Ur[0] = Fy[0] / K;
			}
			if (Ur[1] > Fy[1] / K)
			{
				Ur[1] = Fy[1] / K;
			}
			initialize();
		}

		/// <summary>
		/// Builds the spring from explicit backbone points, pinch, damage and beta values; all the
		/// work is done in Set.
		/// </summary>
		public SpringHysteretic(double m1p, double r1p, double m2p, double r2p, double m3p, double r3p,
			double m1n, double r1n, double m2n, double r2n, double m3n, double r3n, double pinchXp,
			double pinchYp, double pinchXn, double pinchYn, double d1p, double d2p, double d1n, double d2n, double Betap, double Betan,
			HystereticTensileCurveTypeEnum tesileCurveType, HystereticCompressiveCurveTypeEnum compressiveCurveType)
		{
			Init();
			Set(m1p, r1p, m2p, r2p, m3p, r3p, m1n, r1n, m2n,
				 r2n, m3n, r3n, pinchXp, pinchYp, pinchXn,
				 pinchYn, d1p, d2p, d1n, d2n, Betap, Betan, tesileCurveType, compressiveCurveType);
		}
		/// <summary>
		/// Stores the explicit points as given and sets Fy from the first point on each side.
		/// Unlike initialize, it does not derive the points from Fy, Kt and Ur.
		/// </summary>
		private void Set(double m1p, double r1p, double m2p, double r2p, double m3p, double r3p,
			double m1n, double r1n, double m2n, double r2n, double m3n, double r3n, double pinchXp,
			double pinchYp, double pinchXn, double pinchYn, double d1p, double d2p,
			double d1n, double d2n, double Betap, double Betan, HystereticTensileCurveTypeEnum tesileCurveType, HystereticCompressiveCurveTypeEnum compressiveCurveType)
		{
			_tensileCurveType = tesileCurveType;
			_compressiveCurveType = compressiveCurveType;
			_pinchXp = pinchXp;
			_pinchYp = pinchYp;
			_pinchXn = pinchXn;
			_pinchYn = pinchYn;
			_damfc1p = d1p;
			_damfc2p = d2p;
			_damfc1n = d1n;
			_damfc2n = d2n;
			_betap = Betap;
			_betan = Betan;
			_mom1p = m1p;
			_rot1p = r1p;
			_mom2p = m2p;
			_rot2p = r2p;
			_mom3p = m3p;
			_rot3p = r3p;
			_mom1n = m1n;
			_rot1n = r1n;
			_mom2n = m2n;
			_rot2n = r2n;
			_mom3n = m3n;
			_rot3n = r3n;

			_fy[0] = m1p;
			_fy[1] = m1n;

			// Each check enforces the ordering that the envelope functions rely on: positive
			// rotations increase from zero and negative rotations decrease from zero.
			bool errore = false;
			if (_rot1p <= 0.0)
			{
				errore = true;
			}

			if (_rot2p <= _rot1p)
			{
				errore = true;
			}

			if (_rot3p <= _rot2p)
			{
				errore = true;
			}

			if (_rot1n >= 0.0)
			{
				errore = true;
			}

			if (_rot2n >= _rot1n)
			{
				errore = true;
			}

			if (_rot3n >= _rot2n)
			{
				errore = true;
			}

			// An invalid backbone is only logged; construction carries on with the points as
			// given.
			if (errore)
				Logger.Log("HystereticMaterial::HystereticMaterial -- input backbone is not unique (one-to-one)", DebugLevel.Error);

			// Trapezoid areas of the three segments on each side. For example, positive points
			// (0.01, 10), (0.05, 15), (0.06, 0) contribute 0.5*(0.1 + 0.04*25 + 0.01*15) = 0.625.
			// Negative points contribute positive areas too, since both factors are negative.
			_energyA = 0.5 * (_rot1p * _mom1p + (_rot2p - _rot1p) * (_mom2p + _mom1p) + (_rot3p - _rot2p) * (_mom3p + _mom2p) + _rot1n * _mom1n + (_rot2n - _rot1n) * (_mom2n + _mom1n) + (_rot3n - _rot2n) * (_mom3n + _mom2n));

			// The order matters. Slopes must exist before revertToStart copies _E1p into the
			// tangent, and the committed state must be reset before RevertToLastCommit copies it
			// into the trial state.
			setEnvelope();
			revertToStart();
			RevertToLastCommit();
		}
		/// <summary>
		/// The law must be a ConstitutiveLawHysteretic, or the cast throws. The tensile yield force
		/// is area times Fy_t; the compressive yield force is negated so it is negative. Ur is not
		/// touched here and keeps its earlier value.
		/// </summary>
		public override void SetQuadTrasvSpring(double k, double area, double length, Objects.ConstitutiveLaw.ConstitutiveLawBase law)
		{
			K = k;
			Length = length;
			Area = area;

			_tensileCurveType = ((Objects.ConstitutiveLaw.ConstitutiveLawHysteretic)law).TensileCurveType;
			_compressiveCurveType = ((Objects.ConstitutiveLaw.ConstitutiveLawHysteretic)law).CompressiveCurveType;

			switch (_tensileCurveType)
			{
				// Rigid gets a yield force far above any working load and a post-yield stiffness
				// equal to K, so it stays on the elastic line in practice.
				case HystereticTensileCurveTypeEnum.Rigid:
					Fy[0] = K * 1e8;
					Kt[0] = K;
					break;
				case HystereticTensileCurveTypeEnum.LinearHardening:
					Fy[0] = area * ((Objects.ConstitutiveLaw.ConstitutiveLawHysteretic)law).Fy_t;
					Kt[0] = K * ((Objects.ConstitutiveLaw.ConstitutiveLawHysteretic)law).RatioEttrac;
					break;
				// These curve types set only the yield force; Kt keeps its previous value, and
				// SetUltimateDisplacement later derives Ur (and Kt for LinearParabolic) from
				// fracture energy.
				case HystereticTensileCurveTypeEnum.LinearParabolic:
				case HystereticTensileCurveTypeEnum.Exponential:
					Fy[0] = area * ((Objects.ConstitutiveLaw.ConstitutiveLawHysteretic)law).Fy_t;
					break;
			}
			// Mirror of the tensile switch, with negative yield forces.
			switch (_compressiveCurveType)
			{
				case HystereticCompressiveCurveTypeEnum.Rigid:

					Fy[1] = -K * 1e8;
					Kt[1] = K;
					break;
				case HystereticCompressiveCurveTypeEnum.LinearHardening:
					Fy[1] = -area * ((Objects.ConstitutiveLaw.ConstitutiveLawHysteretic)law).Fy_c;
					Kt[1] = K * ((Objects.ConstitutiveLaw.ConstitutiveLawHysteretic)law).RatioEtcomp;
					break;
				case HystereticCompressiveCurveTypeEnum.LinearParabolic:
				case HystereticCompressiveCurveTypeEnum.Parabolic:
					Fy[1] = -area * ((Objects.ConstitutiveLaw.ConstitutiveLawHysteretic)law).Fy_c;
					break;
			}


			Alfar[0] = ((Objects.ConstitutiveLaw.ConstitutiveLawHysteretic)law).Alfa_r[0];
			Alfar[1] = ((Objects.ConstitutiveLaw.ConstitutiveLawHysteretic)law).Alfa_r[1];
			Alfau[0] = ((Objects.ConstitutiveLaw.ConstitutiveLawHysteretic)law).Alfa_u[0];
			Alfau[1] = ((Objects.ConstitutiveLaw.ConstitutiveLawHysteretic)law).Alfa_u[1];
			initialize();

		}

		/// <summary>
		/// Same setup as SetQuadTrasvSpring, plus ultimate displacements taken from half the
		/// length.
		/// </summary>
		public override void SetFiberTrasvSpring(double k, double area, double length, Vector3[] punti_fibra, Objects.ConstitutiveLaw.ConstitutiveLawBase law, bool UseL = false)
		{
			K = k;
			Length = length;
			Area = area;

			_tensileCurveType = ((Objects.ConstitutiveLaw.ConstitutiveLawHysteretic)law).TensileCurveType;
			_compressiveCurveType = ((Objects.ConstitutiveLaw.ConstitutiveLawHysteretic)law).CompressiveCurveType;

			switch (_tensileCurveType)
			{
				case HystereticTensileCurveTypeEnum.Rigid:
					Fy[0] = K * 1e8;
					Kt[0] = K;
					break;
				case HystereticTensileCurveTypeEnum.LinearHardening:
					Fy[0] = area * ((Objects.ConstitutiveLaw.ConstitutiveLawHysteretic)law).Fy_t;
					Kt[0] = K * ((Objects.ConstitutiveLaw.ConstitutiveLawHysteretic)law).RatioEttrac;
					break;
				case HystereticTensileCurveTypeEnum.LinearParabolic:
				case HystereticTensileCurveTypeEnum.Exponential:
					Fy[0] = area * ((Objects.ConstitutiveLaw.ConstitutiveLawHysteretic)law).Fy_t;
					break;
			}
			switch (_compressiveCurveType)
			{
				case HystereticCompressiveCurveTypeEnum.Rigid:
					Fy[1] = -K * 1e8;
					Kt[1] = K;
					break;
				case HystereticCompressiveCurveTypeEnum.LinearHardening:
					Fy[1] = -area * ((Objects.ConstitutiveLaw.ConstitutiveLawHysteretic)law).Fy_c;
					Kt[1] = K * ((Objects.ConstitutiveLaw.ConstitutiveLawHysteretic)law).RatioEtcomp;
					break;
				case HystereticCompressiveCurveTypeEnum.LinearParabolic:
				case HystereticCompressiveCurveTypeEnum.Parabolic:
					Fy[1] = -area * ((Objects.ConstitutiveLaw.ConstitutiveLawHysteretic)law).Fy_c;
					break;
			}

			// Ultimate displacement is half the length times the ultimate strain; compression is
			// negated. For example, length 0.4 and Eps_u_t 0.002 give Ur[0] = 0.0004.
			Ur[0] = length / 2.0 * ((Objects.ConstitutiveLaw.ConstitutiveLawHysteretic)law).Eps_u_t;
			Ur[1] = -length / 2.0 * ((Objects.ConstitutiveLaw.ConstitutiveLawHysteretic)law).Eps_u_c;
			Alfar[0] = ((Objects.ConstitutiveLaw.ConstitutiveLawHysteretic)law).Alfa_r[0];
			Alfar[1] = ((Objects.ConstitutiveLaw.ConstitutiveLawHysteretic)law).Alfa_r[1];
			Alfau[0] = ((Objects.ConstitutiveLaw.ConstitutiveLawHysteretic)law).Alfa_u[0];
			Alfau[1] = ((Objects.ConstitutiveLaw.ConstitutiveLawHysteretic)law).Alfa_u[1];
			initialize();

		}
		/// <summary>
		/// Rebuilds only the positive envelope from fixed multiples of its first point. For
		/// example, (0.001, 10) becomes second point (0.00683, 24.5) and third point (0.007513, 0).
		/// It then recomputes the energy and resets the state in the same order as Set.
		/// </summary>
		public void CorrectENEA()
		{
			_mom2p = 2.45 * _mom1p;
			_rot2p = 6.83 * _rot1p;
			_mom3p = 0;
			_rot3p = _rot2p * 1.1;

			_energyA = 0.5 * (_rot1p * _mom1p + (_rot2p - _rot1p) * (_mom2p + _mom1p) + (_rot3p - _rot2p) * (_mom3p + _mom2p) + _rot1n * _mom1n + (_rot2n - _rot1n) * (_mom2n + _mom1n) + (_rot3n - _rot2n) * (_mom3n + _mom2n));

			setEnvelope();
			revertToStart();
			RevertToLastCommit();
		}

		/// <summary>
		/// Derives the envelope points from K, Fy, Kt and Ur according to each curve type, then
		/// resets all state. Every setup method ends here, so changing those arrays has no effect
		/// on the response until this runs again.
		/// </summary>
		public void initialize()
		{
			// Only logged; a zero K still reaches the divisions below.
			if (K <= 0)
			{
				Logger.Log("Error in SpringHysteretic.initialize: K=0", DebugLevel.Error);
			}

			switch (_tensileCurveType)
			{
				// Rigid puts all three positive points at one far-away point on the line of slope
				// K, so posEnvlpStress never leaves the elastic segment.
				case HystereticTensileCurveTypeEnum.Rigid:
					_mom1p = 1e19 * Fy[0];
					_rot1p = _mom1p / K;

					_rot3p = _rot2p = _rot1p;
					_mom3p = _mom2p = _mom1p;
					break;
				// Yield at (Fy/K, Fy), then a hardening segment of slope Kt up to Ur, then a drop
				// to zero force at 1.01*Ur. For example, K = 1000, Fy = 10, Kt = 50 and Ur = 0.05
				// give (0.01, 10), (0.05, 12) and (0.0505, 0).
				case HystereticTensileCurveTypeEnum.LinearHardening:
				case HystereticTensileCurveTypeEnum.LinearParabolic:
					// calcolo dell'inviluppo positivo
					_mom1p = Fy[0];
					_rot1p = Fy[0] / K;
					_mom2p = _mom1p + (Ur[0] - _rot1p) * Kt[0];
					_rot2p = Ur[0];

					_mom3p = 0.0;
					_rot3p = Ur[0] * 1.01;
					break;
				// Exponential sets only the yield point and rot2p = Ur; rot2p - rot1p becomes the
				// decay length used by posEnvlpStressExponential.
				case HystereticTensileCurveTypeEnum.Exponential:
					// calcolo dell'inviluppo positivo
					_mom1p = Fy[0];
					_rot1p = Fy[0] / K;
					_rot2p = Ur[0];
					break;
			}
			switch (_compressiveCurveType)
			{
				// Rigid compression sets only the first negative point, on the line of slope K.
				case HystereticCompressiveCurveTypeEnum.Rigid:
					// calcolo dell'inviluppo negativo
					_mom1n = 1e19 * Fy[1];
					_rot1n = _mom1n / K;
					break;
				case HystereticCompressiveCurveTypeEnum.LinearHardening:
				case HystereticCompressiveCurveTypeEnum.LinearParabolic:
					// calcolo dell'inviluppo negativo
					_mom1n = Fy[1];
					_rot1n = Fy[1] / K;
					// Mirror of the tensile linear case; the negative Fy and Ur give negative
					// points.
					_mom2n = _mom1n + (Ur[1] - _rot1n) * Kt[1];
					_rot2n = Ur[1];

					_mom3n = 0.0;
					_rot3n = Ur[1] * 1.01;
					break;
				// Linear up to Fy/3, peak Fy at 5Fy/(3K), zero at Ur. For example, Fy = -30 and K
				// = 1000 give (-0.01, -10) and (-0.05, -30); negEnvlpStressParabolic reaches
				// exactly 3*_mom1n at the peak.
				case HystereticCompressiveCurveTypeEnum.Parabolic:
					_mom1n = Fy[1] / ElasticLimitParabolicRatio;
					_rot1n = Fy[1] / (ElasticLimitParabolicRatio * K);
					_mom2n = Fy[1];
					_rot2n = (5.0 * Fy[1]) / (3.0 * K);
					_mom3n = 0.0;
					_rot3n = Ur[1];
					break;
			}

			// Same trapezoid-area formula as in Set, recomputed from the new points.
			_energyA = 0.5 * (_rot1p * _mom1p + (_rot2p - _rot1p) * (_mom2p + _mom1p) + (_rot3p - _rot2p) * (_mom3p + _mom2p) + _rot1n * _mom1n + (_rot2n - _rot1n) * (_mom2n + _mom1n) + (_rot3n - _rot2n) * (_mom3n + _mom2n));
			// The degradation exponents always come from Alfau here, overwriting values set
			// through Betap and Betan.
			_betap = Alfau[0];
			_betan = Alfau[1];

			// Same order as in Set: slopes first, then the full reset, then the copy into the
			// trial state.
			setEnvelope();
			revertToStart();
			RevertToLastCommit();
		}

		/// <summary>
		/// Same setup as SetQuadTrasvSpring, except Rigid uses the base-class MaxF in place of the
		/// fixed 1e8 factor.
		/// </summary>
		public override void SetSolidTrasvSpring(double k, double area, double length, Microsoft.Xna.Framework.Vector3[] punti_fibra, Objects.ConstitutiveLaw.ConstitutiveLawBase law)
		{
			K = k;
			Length = length;
			Area = area;

			_tensileCurveType = ((Objects.ConstitutiveLaw.ConstitutiveLawHysteretic)law).TensileCurveType;
			_compressiveCurveType = ((Objects.ConstitutiveLaw.ConstitutiveLawHysteretic)law).CompressiveCurveType;

			switch (_tensileCurveType)
			{
				// MaxF is multiplied by K, and initialize multiplies again by 1e19 for the Rigid
				// point.
				case HystereticTensileCurveTypeEnum.Rigid:
					Fy[0] = K * MaxF;
					Kt[0] = K;
					break;
				case HystereticTensileCurveTypeEnum.LinearHardening:
					Fy[0] = area * ((Objects.ConstitutiveLaw.ConstitutiveLawHysteretic)law).Fy_t;
					Kt[0] = K * ((Objects.ConstitutiveLaw.ConstitutiveLawHysteretic)law).RatioEttrac;
					break;
				case HystereticTensileCurveTypeEnum.LinearParabolic:
				case HystereticTensileCurveTypeEnum.Exponential:
					Fy[0] = area * ((Objects.ConstitutiveLaw.ConstitutiveLawHysteretic)law).Fy_t;
					break;
			}
			switch (_compressiveCurveType)
			{
				case HystereticCompressiveCurveTypeEnum.Rigid:
					Fy[1] = -K * MaxF;
					Kt[1] = K;
					break;
				case HystereticCompressiveCurveTypeEnum.LinearHardening:
					Fy[1] = -area * ((Objects.ConstitutiveLaw.ConstitutiveLawHysteretic)law).Fy_c;
					Kt[1] = K * ((Objects.ConstitutiveLaw.ConstitutiveLawHysteretic)law).RatioEtcomp;
					break;
				case HystereticCompressiveCurveTypeEnum.LinearParabolic:
				case HystereticCompressiveCurveTypeEnum.Parabolic:
					Fy[1] = -area * ((Objects.ConstitutiveLaw.ConstitutiveLawHysteretic)law).Fy_c;
					break;
			}


			Alfar[0] = ((Objects.ConstitutiveLaw.ConstitutiveLawHysteretic)law).Alfa_r[0];
			Alfar[1] = ((Objects.ConstitutiveLaw.ConstitutiveLawHysteretic)law).Alfa_r[1];
			Alfau[0] = ((Objects.ConstitutiveLaw.ConstitutiveLawHysteretic)law).Alfa_u[0];
			Alfau[1] = ((Objects.ConstitutiveLaw.ConstitutiveLawHysteretic)law).Alfa_u[1];

			initialize();
		}

		/// <summary>
		/// Same setup as SetSolidTrasvSpring; Ur is left at its previous value.
		/// </summary>
		public override void SetVertexTrasvSpring(double k, double area, double length, Microsoft.Xna.Framework.Vector3[] punti_fibra, Objects.ConstitutiveLaw.ConstitutiveLawBase law)
		{
			K = k;
			Area = area;
			Length = length;

			_tensileCurveType = ((Objects.ConstitutiveLaw.ConstitutiveLawHysteretic)law).TensileCurveType;
			_compressiveCurveType = ((Objects.ConstitutiveLaw.ConstitutiveLawHysteretic)law).CompressiveCurveType;

			switch (_tensileCurveType)
			{
				case HystereticTensileCurveTypeEnum.Rigid:
					Fy[0] = K * MaxF;
					Kt[0] = K;
					break;
				case HystereticTensileCurveTypeEnum.LinearHardening:
					Fy[0] = area * ((Objects.ConstitutiveLaw.ConstitutiveLawHysteretic)law).Fy_t;
					Kt[0] = K * ((Objects.ConstitutiveLaw.ConstitutiveLawHysteretic)law).RatioEttrac;
					break;
				case HystereticTensileCurveTypeEnum.LinearParabolic:
				case HystereticTensileCurveTypeEnum.Exponential:
					Fy[0] = area * ((Objects.ConstitutiveLaw.ConstitutiveLawHysteretic)law).Fy_t;
					break;
			}
			switch (_compressiveCurveType)
			{
				case HystereticCompressiveCurveTypeEnum.Rigid:
					Fy[1] = -K * MaxF;
					Kt[1] = K;
					break;
				case HystereticCompressiveCurveTypeEnum.LinearHardening:
					Fy[1] = -area * ((Objects.ConstitutiveLaw.ConstitutiveLawHysteretic)law).Fy_c;
					Kt[1] = K * ((Objects.ConstitutiveLaw.ConstitutiveLawHysteretic)law).RatioEtcomp;
					break;
				case HystereticCompressiveCurveTypeEnum.LinearParabolic:
				case HystereticCompressiveCurveTypeEnum.Parabolic:
					Fy[1] = -area * ((Objects.ConstitutiveLaw.ConstitutiveLawHysteretic)law).Fy_c;
					break;
			}

			Alfar[0] = ((Objects.ConstitutiveLaw.ConstitutiveLawHysteretic)law).Alfa_r[0];
			Alfar[1] = ((Objects.ConstitutiveLaw.ConstitutiveLawHysteretic)law).Alfa_r[1];
			Alfau[0] = ((Objects.ConstitutiveLaw.ConstitutiveLawHysteretic)law).Alfa_u[0];
			Alfau[1] = ((Objects.ConstitutiveLaw.ConstitutiveLawHysteretic)law).Alfa_u[1];

			initialize();
		}

		/// <summary>
		/// Builds a symmetric sliding spring from the already-set Area and Fy_t. Curve types are
		/// not changed here and keep whatever the spring had.
		/// </summary>
		public override void SetQuadSlidSpring(ReferenceSystem ReferenceSystem, double k, int n1Key, int n2Key, Vector3 n1, Vector3 n2, Element eI, Objects.ConstitutiveLaw.ConstitutiveLawBase Law, int idxm, TypeModelTorsionEnum model)
		{
			var E = ((ConstitutiveLaw.ConstitutiveLawHysteretic)Law).E;

			K = k;
			// Both branches are identical except for the final post-yield stiffness: 1E-6*K for
			// the listed collocations and 0.0001*K otherwise.
			if (Law.Collocation == ConstitutiveLawCollocation.CENTER || Law.Collocation == ConstitutiveLawCollocation.BASIC_FIBER_WITH_STEEL || Law.Collocation == ConstitutiveLawCollocation.FIBER_WITH_STEEL_REBAR)
			{
				Fy[0] = Area * ((Objects.ConstitutiveLaw.ConstitutiveLawHysteretic)Law).Fy_t;
				Fy[1] = -Fy[0];
				// Tension ultimate displacement is MaxU; compression uses a fixed large negative
				// value.
				Ur[0] = MaxU;
				Ur[1] = -100000;
				// The RatioEttrac values written first are replaced two lines later by the small
				// fixed fractions of K.
				Kt[0] = K * ((Objects.ConstitutiveLaw.ConstitutiveLawHysteretic)Law).RatioEttrac;
				Kt[1] = K * ((Objects.ConstitutiveLaw.ConstitutiveLawHysteretic)Law).RatioEttrac;
				//Update
				Kt[0] = 1E-6 * K;
				Kt[1] = 1E-6 * K;
			}
			else
			{
				Fy[0] = Area * ((Objects.ConstitutiveLaw.ConstitutiveLawHysteretic)Law).Fy_t;
				Fy[1] = -Fy[0];
				Ur[0] = MaxU;
				Ur[1] = -100000;
				Kt[0] = K * ((Objects.ConstitutiveLaw.ConstitutiveLawHysteretic)Law).RatioEttrac;
				Kt[1] = K * ((Objects.ConstitutiveLaw.ConstitutiveLawHysteretic)Law).RatioEttrac;
				//Update
				Kt[0] = 0.0001 * K;
				Kt[1] = 0.0001 * K;
			}

			initialize();
		}

		/// <summary>
		/// Same as SetQuadSlidSpring, with SOLID_SECTION and RECTANGULAR_SECTION added to the
		/// collocations that get 1E-6*K.
		/// </summary>
		public override void SetFiberSlidSpring(ReferenceSystem ReferenceSystem, double k, int n1Key, int n2Key, Vector3 n1, Vector3 n2, Element eI, Objects.ConstitutiveLaw.ConstitutiveLawBase Law, int idxm, TypeModelTorsionEnum model, bool UseL = false)
		{
			var E = ((ConstitutiveLaw.ConstitutiveLawHysteretic)Law).E;

			K = k;
			if (Law.Collocation == ConstitutiveLawCollocation.CENTER || Law.Collocation == ConstitutiveLawCollocation.SOLID_SECTION || Law.Collocation == ConstitutiveLawCollocation.BASIC_FIBER_WITH_STEEL ||
				Law.Collocation == ConstitutiveLawCollocation.FIBER_WITH_STEEL_REBAR || Law.Collocation == ConstitutiveLawCollocation.RECTANGULAR_SECTION)
			{
				Fy[0] = Area * ((Objects.ConstitutiveLaw.ConstitutiveLawHysteretic)Law).Fy_t;
				Fy[1] = -Fy[0];
				Ur[0] = MaxU;
				Ur[1] = -100000;
				Kt[0] = K * ((Objects.ConstitutiveLaw.ConstitutiveLawHysteretic)Law).RatioEttrac;
				Kt[1] = K * ((Objects.ConstitutiveLaw.ConstitutiveLawHysteretic)Law).RatioEttrac;
				//Update
				Kt[0] = 1E-6 * K;
				Kt[1] = 1E-6 * K;
			}
			else
			{
				Fy[0] = Area * ((Objects.ConstitutiveLaw.ConstitutiveLawHysteretic)Law).Fy_t;
				Fy[1] = -Fy[0];
				Ur[0] = MaxU;
				Ur[1] = -100000;
				Kt[0] = K * ((Objects.ConstitutiveLaw.ConstitutiveLawHysteretic)Law).RatioEttrac;
				Kt[1] = K * ((Objects.ConstitutiveLaw.ConstitutiveLawHysteretic)Law).RatioEttrac;
				//Update
				Kt[0] = 0.0001 * K;
				Kt[1] = 0.0001 * K;
			}

			initialize();
		}

		/// <summary>
		/// Sets symmetric yield and ultimate values only; Kt keeps its previous values, and both
		/// branches are identical.
		/// </summary>
		public override void SetVertexSlidSpring(ReferenceSystem ReferenceSystem, double k, int n1Key, int n2Key, Vector3 n1, Vector3 n2, Element I, Objects.ConstitutiveLaw.ConstitutiveLawBase Law)
		{
			var E = Law.E;

			K = k;
			if (Law.Collocation == ConstitutiveLawCollocation.CENTER || Law.Collocation == ConstitutiveLawCollocation.BASIC_FIBER_WITH_STEEL || Law.Collocation == ConstitutiveLawCollocation.FIBER_WITH_STEEL_REBAR)
			{
				Fy[0] = Area * ((Objects.ConstitutiveLaw.ConstitutiveLawHysteretic)Law).Fy_t;
				Fy[1] = -Fy[0];
				Ur[0] = MaxU;
				Ur[1] = -100000;
			}
			else
			{
				Fy[0] = Area * ((Objects.ConstitutiveLaw.ConstitutiveLawHysteretic)Law).Fy_t;
				Fy[1] = -Fy[0];
				Ur[0] = MaxU;
				Ur[1] = -100000;
			}

			initialize();
		}

		/// <summary>
		/// Builds a softening envelope that goes from the yield point straight down to zero force
		/// at Ur.
		/// </summary>
		public override void SetQuadDiagonal(double k, double[] fy, double mu, double[] ur, double PlasticStiffnessRatio, double ReloadStiffnessRatio, double MaxTensileStress, double PlasticStiffnessRatio2, double PlasticStrainRatio, ShearYieldingDomainEnum ConstitutiveLawMasonryShear, bool IsDuctilityFixed, double Bcacovic)
		{
			K = k;
			// Stores the caller's arrays by reference, so later writes to Fy or Ur also change
			// them.
			Fy = fy;
			Ur = ur;
			// Slope that brings the second segment to zero at Ur. For example, K = 1000, Fy = 10
			// and Ur = 0.05 give Kt = -10/0.04 = -250, so _mom2p = 10 + 0.04*(-250) = 0.
			Kt[0] = -Fy[0] / (Ur[0] - Fy[0] / K);
			Kt[1] = -Fy[1] / (Ur[1] - Fy[1] / K);
			// Zero Alfau makes both betas zero. Pow(x, 0) is then 1, so the degradation factor
			// stays 1 and unloading always uses the full slope.
			Alfar = new double[] { 0, 0 };
			Alfau = new double[] { 0, 0 };
			initialize();
		}

		/// <summary>
		/// Configures an axial truss spring from the law. Yield and ultimate values scale with the
		/// already-set Area and Length.
		/// </summary>
		public override void SetTrussSpring(double k, ConstitutiveLaw.ConstitutiveLawBase law, bool ResistsCompression)
		{
			K = k;
			ConstitutiveLaw.ConstitutiveLawHysteretic ConstLaw = (ConstitutiveLaw.ConstitutiveLawHysteretic)law;
			// A rigid law gets Rigid curves with yield at plus or minus MaxF and zero post-yield
			// stiffness.
			if (ConstLaw.Type == SpringTypeEnum.Rigid)
			{
				_tensileCurveType = HystereticTensileCurveTypeEnum.Rigid;
				_compressiveCurveType = HystereticCompressiveCurveTypeEnum.Rigid;

				Kt[0] = 0;
				Kt[1] = 0;
				Fy[0] = MaxF;
				Fy[1] = -MaxF;
				Ur[0] = MaxU;
				Ur[1] = -100000;
			}
			else
			{
				_tensileCurveType = HystereticTensileCurveTypeEnum.LinearHardening;
				_compressiveCurveType = HystereticCompressiveCurveTypeEnum.LinearHardening;
				// When compression is resisted, both sides take their ultimate forces, ultimate
				// strains times Length, and post-yield stiffness ratios from the law.
				if (ResistsCompression)
				{
					Fy[0] = ConstLaw.Fu_t * Area;
					Fy[1] = -ConstLaw.Fu_c * Area;
					Ur[0] = ConstLaw.Eps_u_t * Length;
					Ur[1] = -ConstLaw.Eps_u_c * Length;
					Alfar[0] = ConstLaw.Alfa_r[0];
					Alfar[1] = ConstLaw.Alfa_r[1];
					Alfau[0] = ConstLaw.Alfa_u[0];
					Alfau[1] = ConstLaw.Alfa_u[1];
					Kt[0] = ConstLaw.RatioEttrac * K;
					Kt[1] = ConstLaw.RatioEtcomp * K;
				}
				else
				{
					// Without compression resistance, the negative side yields at a tiny force
					// with zero post-yield stiffness and a far ultimate displacement; betan
					// becomes 1.
					Fy[0] = ConstLaw.Fu_t * Area;
					Fy[1] = -0.0001;
					Ur[0] = ConstLaw.Eps_u_t * Length;
					Ur[1] = -100000;
					Alfar[0] = 0.0;
					Alfar[1] = 0.0;
					Alfau[0] = ConstLaw.Alfa_u[0];
					Alfau[1] = 1.0;
					Kt[0] = ConstLaw.RatioEttrac * K;
					Kt[1] = 0;
				}
			}

			initialize();
		}
		/// <summary>
		/// Resets committed and trial state to the undeformed condition. CrotMax and CrotMin are
		/// zero afterwards, so the first move in either direction goes straight to the envelope.
		/// </summary>
		public override void revertToStart()
		{
			#region reset
			CrotMax = 0.0;
			CrotMin = 0.0;
			_CrotPu = 0.0;
			_CrotNu = 0.0;
			CenergyD = 0.0;
			_CloadIndicator = 0;
			Cstress = 0.0;
			Cstrain = 0.0;
			_Tstrain = 0.0;
			_Tstress = 0.0;
			// Requires setEnvelope to have run, because the initial tangent is the first positive
			// slope.
			K_tang = _E1p;
			K_tang_committed = _E1p;
			Phase = PhaseEnum.ELASTIC_RELOADING;
			TPhase = PhaseEnum.ELASTIC_RELOADING;
			#endregion
			// F takes the committed stress and U the trial strain, both zero at this point.
			F = Cstress;
			U = Tstrain;
		}

		/// <summary>
		/// Copies committed state into trial state. setTrialStrain calls this first, so each trial
		/// is measured from the last commit rather than from the previous trial.
		/// </summary>
		public override void RevertToLastCommit()
		{
			#region reset
			_TrotMax = CrotMax;
			_TrotMin = CrotMin;
			_TrotPu = _CrotPu;
			_TrotNu = _CrotNu;
			_TenergyD = CenergyD;
			_TloadIndicator = _CloadIndicator;
			_Tstress = Cstress;
			_Tstrain = Cstrain;
			TPhase = Phase;
			#endregion
		}
		/// <summary>
		/// Takes the current F and U as the committed stress and strain without touching the
		/// committed extremes, zero crossings or energy, then syncs the trial state with them.
		/// </summary>
		public override void SetLastCommit()
		{
			Cstress = F;
			Cstrain = U;
			RevertToLastCommit();
		}

		/// <summary>
		/// Promotes the trial state to committed. A spring that is off keeps its previous committed
		/// state.
		/// </summary>
		public override void Commit()
		{
			#region CommitState()
			if (this.isOn != true)
				return;
			// parte dal metodo commitState
			CrotMax = _TrotMax;
			// The committed extremes are written through CrotMax and CrotMin, which means into
			// Umax.
			CrotMin = _TrotMin;
			_CrotPu = _TrotPu;
			_CrotNu = _TrotNu;
			CenergyD = _TenergyD;
			_CloadIndicator = _TloadIndicator;
			Cstress = _Tstress;
			Cstrain = _Tstrain;

			// U takes _Tstrain, which matches the committed strain just copied.
			F = Cstress;
			U = Tstrain;
			K_tang = K_tang;
			// Records the tangent from the accepted trial so it can be read after the commit.
			K_tang_committed = K_tang;
			Phase = TPhase;
			#endregion

		}

		#region get di variabili
		public override double GetForce()
		{
			return _Tstress;
		}

		/// <summary>
		/// Change of force in the current trial relative to the committed step.
		/// </summary>
		public override double GetIncrForce()
		{
			return _Tstress - _Cstress;
		}

		public override double GetDisplacement()
		{
			return _Tstrain;
		}
		#endregion

		#region metodi principali
		/// <summary>
		/// Computes the trial stress and tangent for a total strain, starting from the committed
		/// state. Strains beyond the committed extremes follow the envelope, while strains in
		/// between go through positiveIncrement or negativeIncrement. It always returns 0, and the
		/// result is read from F, K_tang and the trial fields.
		/// </summary>
		public override int setTrialStrain(double strain)
		{
			#region stati di errore
			// A spring that is off does not update its trial state.
			if (this.isOn != true)
				return 0;

			// This runs before the revert, so it sees the direction indicator left by the previous
			// trial or commit; a spring that has never moved ignores a zero strain.
			if (_TloadIndicator == 0 && strain == 0.0)
				return 0;
			#endregion

			RevertToLastCommit();

			// Under this model-wide option, a spring whose parent interface hangs from a restraint
			// with a geotechnical material template and an existing load condition keeps its
			// committed values. The method returns right after the revert.
			if (ModelLibrary.Model.GetIstance().disableGeoLinksOnLoadingLateralEarthPressure)
			{
				Objects.Interface inter = ModelLibrary.Model.GetIstance().Collections.TryGetElement(this.ParentKey, this.ParentType) as Interface;
				if (inter != null)
				{
					if (inter.GetParent(0) is Restraint res)
					{
						if (ModelLibrary.Model.GetIstance().Collections.Templates.ContainsKey(res.GetMaterialKey()) &&
							ModelLibrary.Model.GetIstance().Collections.Templates[res.GetMaterialKey()] is Material.GeotecnicalMaterial &&
							ModelLibrary.Model.GetIstance().Collections.LoadConditions.ContainsKey(res.LoadConditionKey))
						{
							return 0;
						}
					}
				}
			}

			// The increment is measured from the committed strain, not from the previous trial.
			_Tstrain = strain;

			double dStrainSave = (double)(_Tstrain - Cstrain);
			#region Controllo della fase elastica
			// The first movement fixes the direction: a negative increment gives 2, anything else
			// gives 1.
			if (_TloadIndicator == 0)
				_TloadIndicator = dStrainSave < 0 ? 2 : 1;

			// In a rupture phase the stress and tangent drop to zero. The envelope test below is a
			// separate if, so a strain beyond the committed extremes replaces these values.
			if (Phase == PhaseEnum.Rupture || Phase == PhaseEnum.RuptureComp || Phase == PhaseEnum.RuptureTraz)
			{
				_Tstress = 0.0;
				K_tang = 0;

				if (_Tstrain >= CrotMax)
				{
					_TrotMax = _Tstrain;
				}
				else if (_Tstrain <= (double)CrotMin)
				{
					_TrotMin = _Tstrain;
				}
			}
			// Past the committed maximum, the spring loads on the positive envelope. For example,
			// CrotMax 0.01 and a strain of 0.02 give the envelope stress at 0.02. posEnvlpTangent
			// also sets TPhase.
			if (_Tstrain >= CrotMax)
			{
				_TrotMax = _Tstrain;
				_Tstress = posEnvlpStress(_Tstrain);
				K_tang = posEnvlpTangent(_Tstrain);
				_TloadIndicator = 1;
			}
			else if (_Tstrain <= (double)CrotMin)
			{
				// Mirror for strains at or below the committed minimum, on the negative envelope.
				_TrotMin = _Tstrain;
				_Tstress = negEnvlpStress(_Tstrain);
				K_tang = negEnvlpTangent(_Tstrain);
				_TloadIndicator = 2;
			}
			else if (dStrainSave < 0)
			{
				// Between the extremes, the phase label comes from the sign of the stress, which
				// still equals the committed stress after the revert; the increment method then
				// overwrites _Tstress.
				if (_Tstress > 0.0)
				{
					TPhase = PhaseEnum.Unload_t;
				}
				else
				{
					TPhase = PhaseEnum.Reload_c;
				}
				negativeIncrement(dStrainSave);

			}
			else if (dStrainSave > 0)
			{
				// Mirror labelling for a positive increment.
				if (_Tstress > 0.0)
				{
					TPhase = PhaseEnum.Reload_t;
				}
				else
				{
					TPhase = PhaseEnum.Unload_c;
				}
				positiveIncrement(dStrainSave);
			}
			#endregion

			// Trapezoid rule on committed and trial stress. For example, Cstress 10, Tstress 12
			// and an increment of 0.001 add 0.011.
			_TenergyD = CenergyD + 0.5 * (Cstress + _Tstress) * dStrainSave;

			// F is the value callers read after this method.
			F = _Tstress;
			return 0;
		}

		private void positiveIncrement(double dStrain)
		{
			// Degradation factor for the negative unloading slope. It stays 1 until CrotMin passes
			// the first negative point; after that it becomes the envelope-to-first-point stress
			// ratio divided by the ductility raised to _betan. For example, rot1n = -0.01, mom1n =
			// -10, CrotMin = -0.04, betan = 0.5 and an envelope stress of -13 give 1.3/2 = 0.65.
			double etan_elas_2 = System.Math.Pow((double)(CrotMin / _rot1n), _betan);
			etan_elas_2 = etan_elas_2 <= 1 ? 1 : negEnvlpStress((double)CrotMin) / _mom1n / etan_elas_2;

			// Same factor for the positive unloading slope, from CrotMax, _rot1p and _betap.
			double etap_elas = System.Math.Pow((double)(CrotMax / _rot1p), _betap);
			etap_elas = etap_elas <= 1 ? 1 : posEnvlpStress((double)CrotMax) / _mom1p / etap_elas;
			#region Ascissa del punto di intersezione tra retta x=x0= rot di scarico negativo e curva positiva
			/*			 se la fase di carico precedente e' diversa da quella corrente:			 */
			if (_TloadIndicator == 2) //caso: negativeloading --> positiveloading
			{
				// Reversal from negative to positive loading. The zero-force strain of the
				// unloading line is worked out once, and the reloading target may be enlarged by
				// damage.
				_TloadIndicator = 1;
				/* se la forza di taglio corrente e' minore di zero:			 */
				if (Cstress <= 0.0)
				{
					// Unloads the committed point along slope _Eun*factor down to zero force. For
					// example, Cstrain -0.04, Cstress -13 and slope 650 give -0.04 + 0.02 = -0.02.
					_TrotNu = Cstrain - Cstress / (_Eun * etan_elas_2);
					/* se il punto di scarico Q e' sulla curva statica:			 */
					if (negEnvlpStress(CrotMin) == 0.0)
						_TrotNu = 0.0;

					/*calcolo l'energia dissipata nell incremento fino allo scarico*/
					double denergy = CenergyD - 0.5 * Cstress / (_Eun * etan_elas_2) * Cstress;
					// The energy term subtracts the elastic triangle recovered on unloading,
					// 0.5*Cstress^2/slope; with a zero slope, that triangle is skipped to avoid
					// dividing by zero.
					if (etan_elas_2 == 0.0)
						denergy = CenergyD;

					// The damage term is added only once the negative side has gone past its first
					// point; it uses the positive-side factors with the negative-side history.
					double ratioda = 0.0;
					/*calcolo la quantita' danfc1p*(gammaMax-gammatildap)/gammatildap*/
					if (CrotMin < _rot1n)
					{
						// For example, _damfc1p = 0.1, CrotMin = -0.04 and _rot1n = -0.01 give
						// 0.1*3 = 0.3 plus the energy term, so the target grows to 1.3*CrotMax.
						ratioda = _damfc2p * denergy / _energyA;
						ratioda = ratioda + _damfc1p * (CrotMin - _rot1n) / _rot1n;
					}
					// The target is scaled from the committed maximum, so repeated reversals
					// within one step do not compound the growth.
					_TrotMax = CrotMax * (1.0 + ratioda);
				}
			}
			// Set on every call, since the spring is now moving positively whether or not a
			// reversal happened.
			_TloadIndicator = 1;
			#endregion

			#region calcolo dello sforzo in funzione della rotazione di input

			// Reloading aims at least at the first positive point, even if the positive side has
			// never yielded.
			_TrotMax = _TrotMax > _rot1p ? _TrotMax : _rot1p;

			// The target point for reloading is (_TrotMax, stress).
			double stress = posEnvlpStress(_TrotMax);//Sforzo relativo alla rotazione di partenza
			// Zero-force strain of a softening negative envelope. Without softening it is
			// Double.MinValue, so Unc falls back to _TrotNu.
			double Uennepunto = negEnvlpRotlim(CrotMin);
			// Unc is the strain at which positive force can start to build.
			double Unc = Uennepunto > _TrotNu ? Uennepunto : _TrotNu;
			// Strain where a line of the degraded unloading slope through the target reaches
			// pinchYp times the target stress. For example, TrotMax 0.02, stress 12, pinchYp 0.5
			// and slope 1000 give 0.014.
			double Unpunto = _TrotMax - (1.0 - _pinchYp) * stress / (_Eup * etap_elas);

			// A zero slope would divide by zero above, so the point collapses onto the target
			// strain.
			if (etap_elas == 0)
				Unpunto = _TrotMax;

			// Pinch-point strain, interpolated by pinchXp. Continuing the example with Unc = -0.02
			// and pinchXp 0.5 gives -0.02 + 0.034*0.5 = -0.003, so the pinch point is (-0.003, 6).
			double Un = Unc + (Unpunto - Unc) * _pinchXp;

			// Before the zero crossing, the spring keeps unloading along the degraded negative
			// slope. The stress is capped at zero, so it cannot turn positive on this branch.
			if (_Tstrain <= _TrotNu)
			{
				#region caso: Sforzo = dStrain * etan_elas_2
				K_tang = _Eun * etan_elas_2;
				_Tstress = Cstress + K_tang * dStrain;

				// Crossing zero on this branch stops at zero force; the pinched reloading applies
				// only once the strain passes _TrotNu.
				if (_Tstress >= 0.0)
				{
					_Tstress = 0.0;
					return;
				}
				#endregion
			}
			else
			{
				// Between the zero crossing and the pinch point, force stays zero until Unc, then
				// follows the line from (Unc, 0) to the pinch point.
				if (_Tstrain > _TrotNu && _Tstrain < Un)
				{
					#region caso: _TrotNu < U < Un
					if (_Tstrain <= Unc)
					{
						_Tstress = 0.0;
						return;
					}
					// Slope of the first pinched segment, pinchYp*stress over the strain span from
					// Unc to Un.
					K_tang = stress * _pinchYp / (Un - Unc);
					double Stress1 = Cstress + _Eup * etap_elas * dStrain;
					double Stress2 = (_Tstrain - Unc) * K_tang;

					// The smaller of the elastic continuation from the committed point and the
					// pinched line is used, so the response cannot rise above either. The tangent
					// follows whichever one is chosen.
					if (Stress1 < Stress2)
					{
						_Tstress = Stress1;
						K_tang = _Eup * etap_elas;
					}
					else
					{
						_Tstress = Stress2;
					}
					#endregion
				}
				else
				{
					#region caso: Un < Us
					// Beyond the pinch point, the spring reloads along the line from (Un,
					// pinchYp*stress) to the target point.
					K_tang = (1.0 - _pinchYp) * stress / (_TrotMax - Un);
					double Stress1 = Cstress + _Eup * etap_elas * dStrain;
					double Stress2 = _pinchYp * stress + (_Tstrain - Un) * K_tang;

					// Same rule as the pinched segment: take the lower of the elastic continuation
					// and the target line.
					if (Stress1 < Stress2)
					{
						_Tstress = Stress1;
						K_tang = _Eup * etap_elas;
					}
					else
					{
						_Tstress = Stress2;
					}
					// When a single step crosses _TrotNu from below, the stress is built in two
					// parts: elastic unloading to the zero crossing, then the target line for the
					// rest of the step. The tangent is the slope of the target line.
					if (_Cstrain < _TrotNu && _Tstrain > _TrotNu)
					{
						K_tang = _Eun * etan_elas_2;
						_Tstress = Cstress + K_tang * (_TrotNu - _Cstrain);
						K_tang = (1.0 - _pinchYp) * stress / (_TrotMax - Un);
						_Tstress = _Tstress + K_tang * (_Tstrain - _TrotNu);
					}

					#endregion
				}
			}
			#endregion
		}

		private void negativeIncrement(double dStrain)
		{
			// Same degradation factors as in positiveIncrement; see the example there.
			double etan_elas_2 = System.Math.Pow((double)(CrotMin / _rot1n), _betan);
			etan_elas_2 = etan_elas_2 <= 1 ? 1 : negEnvlpStress((double)CrotMin) / _mom1n / etan_elas_2;

			double etap_elas = System.Math.Pow((double)(CrotMax / _rot1p), _betap);
			etap_elas = etap_elas <= 1 ? 1 : posEnvlpStress((double)CrotMax) / _mom1p / etap_elas;
			#region Ascissa del punto di intersezione tra retta x=x0= rot di scarico positivo e curva negativa

			/*			 se la fase di carico precedente e' diversa da quella corrente:			 */
			if (_TloadIndicator == 1) //caso: positiveloading --> negativeloading
			{
				// Reversal from positive to negative loading, mirroring positiveIncrement:
				// zero-force strain of the positive unloading line, then possible enlargement of
				// the negative target.
				_TloadIndicator = 2;

				/* se la forza di taglio corrente e' maggiore di zero:			 */
				if (Cstress >= 0.0)
				{
					// Unloads the committed positive point along slope _Eup*factor down to zero
					// force.
					_TrotPu = Cstrain - Cstress / (_Eup * etap_elas);
					/* se il punto di scarico Q e' sulla curva statica:			 */
					if (posEnvlpStress(CrotMax) == 0.0)
						_TrotPu = 0.0;

					/*calcolo l'energia dissipata nell incremento fino allo scarico*/
					double denergy = CenergyD - 0.5 * Cstress / (_Eup * etap_elas) * Cstress;
					// Same guard as on the positive side: a zero slope drops the elastic-triangle
					// term.
					if (etap_elas == 0.0)
						denergy = CenergyD;

					// The negative target grows only when the positive side has gone past its
					// first point, using the negative-side factors with the positive-side history.
					double ratioda = 0.0;
					/*calcolo la quantita' danfc1n*(gammaMax-gammatildap)/gammatildap*/
					if (CrotMax > _rot1p)
					{
						// For example, _damfc1n = 0.1, CrotMax = 0.03 and _rot1p = 0.01 give 0.2
						// plus the energy term, so the target becomes 1.2*CrotMin.
						ratioda = _damfc2n * denergy / _energyA;
						ratioda = ratioda + _damfc1n * (CrotMax - _rot1p) / _rot1p;
					}
					// Scaled from the committed minimum, so repeated reversals in one step do not
					// compound.
					_TrotMin = CrotMin * (1 + ratioda);
				}
			}
			_TloadIndicator = 2;

			#endregion

			#region calcolo dello sforzo in funzione della rotazione di input
			// The target is at least as far as the first negative point.
			_TrotMin = _TrotMin < _rot1n ? _TrotMin : _rot1n;

			// The negative target point for reloading is (_TrotMin, stress).
			double stress = negEnvlpStress(_TrotMin);//Sforzo relativo alla rotazione di partenza
			// Zero-force strain of a softening positive envelope. Without softening it is
			// Double.MaxValue, so Uc falls back to _TrotPu.
			double Upunto = posEnvlpRotlim(CrotMax);
			// Uc is where negative force can start to build.
			double Uc = Upunto < _TrotPu ? Upunto : _TrotPu;
			// Mirror of Unpunto in positiveIncrement, measured from the negative target with the
			// degraded negative slope.
			double Unpunto = _TrotMin - (1.0 - _pinchYn) * stress / (_Eun * etan_elas_2);

			if (etan_elas_2 == 0)
				Unpunto = _TrotMin;

			// Negative pinch-point strain, interpolated by pinchXn.
			double Un = Uc + (Unpunto - Uc) * _pinchXn;

			// Before the zero crossing, the spring keeps unloading along the degraded positive
			// slope, floored at zero force.
			if (_Tstrain >= _TrotPu)
			{
				#region caso: Sforzo = dStrain * etap_elas
				K_tang = _Eup * etap_elas;
				_Tstress = Cstress + K_tang * dStrain;

				if (_Tstress <= 0.0)
				{
					_Tstress = 0.0;
					return;
				}
				#endregion
			}
			else
			{
				// Between the zero crossing and the pinch point: zero force until Uc, then the
				// line toward the pinch point.
				if (_Tstrain <= _TrotPu && _Tstrain > Un)
				{
					#region caso: _TrotPu > U > Un
					if (_Tstrain >= Uc)
					{
						_Tstress = 0.0;
						return;
					}
					// Slope of the negative pinched segment; both numerator and denominator are
					// negative, so it comes out positive.
					K_tang = stress * _pinchYn / (Un - Uc);
					double Stress1 = Cstress + _Eun * etan_elas_2 * dStrain;
					double Stress2 = (_Tstrain - Uc) * K_tang;

					// Stresses are negative here, so taking the larger value keeps the one with
					// the smaller magnitude, mirroring the minimum on the positive side.
					if (Stress1 > Stress2)
					{
						_Tstress = Stress1;
						K_tang = _Eun * etan_elas_2;
					}
					else
					{
						_Tstress = Stress2;
					}
					#endregion
				}
				else
				{
					#region caso: Un > Us
					// Beyond the pinch point, the spring reloads along the line to the negative
					// target point.
					K_tang = (1.0 - _pinchYn) * stress / (_TrotMin - Un);
					double Stress1 = Cstress + _Eun * etan_elas_2 * dStrain;
					double Stress2 = _pinchYn * stress + (_Tstrain - Un) * K_tang;

					if (Stress1 > Stress2)
					{
						_Tstress = Stress1;
						K_tang = _Eun * etan_elas_2;
					}
					else
					{
						_Tstress = Stress2;
					}

					// When one step crosses _TrotPu from above, the stress is built from elastic
					// unloading to the crossing plus the target line after it.
					if (_Cstrain > _TrotPu && _Tstrain < _TrotPu)
					{
						K_tang = _Eup * etap_elas;
						_Tstress = Cstress + K_tang * (_TrotPu - _Cstrain);
						K_tang = (1.0 - _pinchYn) * stress / (_TrotMin - Un);
						_Tstress = _Tstress + K_tang * (_Tstrain - _TrotPu);
					}
					#endregion
				}
			}
			#endregion
		}

		#endregion

		#region get di informazioni relative all'elemento

		/// <summary>
		/// Computes segment slopes from the current points for each curve type, then picks the
		/// largest slope per side as the unloading stiffness. It must run after the points change
		/// and before any state reset.
		/// </summary>
		private void setEnvelope()
		{
			switch (_tensileCurveType)
			{
				case HystereticTensileCurveTypeEnum.Rigid:
					_E1p = _mom1p / _rot1p;
					break;
				case HystereticTensileCurveTypeEnum.LinearHardening:
				case HystereticTensileCurveTypeEnum.LinearParabolic:
					_E1p = _mom1p / _rot1p;
					_E2p = (_mom2p - _mom1p) / (_rot2p - _rot1p);
					_E3p = (_mom3p - _mom2p) / (_rot3p - _rot2p);
					break;
				case HystereticTensileCurveTypeEnum.Exponential:
					_E1p = _mom1p / _rot1p;
					break;
			}
			switch (_compressiveCurveType)
			{
				case HystereticCompressiveCurveTypeEnum.Rigid:
					_E1n = _mom1n / _rot1n;
					break;
				case HystereticCompressiveCurveTypeEnum.LinearHardening:
				case HystereticCompressiveCurveTypeEnum.LinearParabolic:
					_E1n = _mom1n / _rot1n;
					_E2n = (_mom2n - _mom1n) / (_rot2n - _rot1n);
					_E3n = (_mom3n - _mom2n) / (_rot3n - _rot2n);
					break;
				case HystereticCompressiveCurveTypeEnum.Parabolic:
					_E1n = _mom1n / _rot1n;
					break;

			}

			// With a softening third segment, E3 is negative and is not picked, so
			// linear-hardening curves unload at the larger of E1 and E2. Negative-side slopes are
			// positive too, since rises and runs are both negative.
			_Eup = _E1p;
			if (_E2p > _Eup) _Eup = _E2p;
			if (_E3p > _Eup) _Eup = _E3p;

			_Eun = _E1n;
			if (_E2n > _Eun) _Eun = _E2n;
			if (_E3n > _Eun) _Eun = _E3n;
		}

		/// <summary>
		/// Selects the positive envelope by curve type. Rigid is simply K*strain; an unknown type
		/// returns -1.
		/// </summary>
		private double posEnvlpStress(double strain)
		{
			switch (_tensileCurveType)
			{
				case HystereticTensileCurveTypeEnum.Rigid:
					return (strain * K);
				case HystereticTensileCurveTypeEnum.LinearHardening:
				case HystereticTensileCurveTypeEnum.LinearParabolic:
					return posEnvlpStressLinear(strain);
				case HystereticTensileCurveTypeEnum.Exponential:
					return posEnvlpStressExponential(strain);
				default:
					return -1;
			}
		}

		/// <summary>
		/// Piecewise-linear positive envelope. For example, with points (0.01, 10), (0.05, 12),
		/// (0.0505, 0), a strain of 0.03 gives 10 + 50*0.02 = 11.
		/// </summary>
		private double posEnvlpStressLinear(double strain)
		{
			if (strain <= 0)
			{
				return (0);
			}
			else if (strain <= _rot1p)
			{
				return (_E1p * strain);
			}
			else if (strain <= _rot2p)
			{
				return (_mom1p + _E2p * (strain - _rot1p));
			}
			else if (strain <= _rot3p || _E3p > 0.0)
			{
				// Past _rot3p, the third line still applies if its slope is positive; otherwise
				// the stress stays at _mom3p, which is zero for curves built by initialize.
				return (_mom2p + _E3p * (strain - _rot2p));
			}
			else
			{
				// A flat residual at the third force, reached only with a non-positive third
				// slope.
				return (_mom3p);
			}
		}

		/// <summary>
		/// Linear up to the first point, then exponential decay from _mom1p.
		/// </summary>
		private double posEnvlpStressExponential(double strain)
		{
			if (strain <= 0)
			{
				return (0);
			}
			else if (strain <= _rot1p)
			{
				return (_E1p * strain);
			}
			else
			{
				// The decay length is rot2p - rot1p. For example, at strain = _rot2p the stress is
				// _mom1p*e^-1, about 0.37*_mom1p.
				return (_mom1p * System.Math.Exp(-((double)(strain - _rot1p) / (double)(_rot2p - _rot1p))));
			}
		}

		/// <summary>
		/// Negative-side counterpart of posEnvlpStress, with the same -1 for an unknown type.
		/// </summary>
		private double negEnvlpStress(double strain)
		{
			switch (_compressiveCurveType)
			{
				case HystereticCompressiveCurveTypeEnum.Rigid:
					return (strain * K);
				case HystereticCompressiveCurveTypeEnum.LinearHardening:
				case HystereticCompressiveCurveTypeEnum.LinearParabolic:
					return negEnvlpStressLinear(strain);
				case HystereticCompressiveCurveTypeEnum.Parabolic:
					return negEnvlpStressParabolic(strain);
				default:
					return -1;
			}
		}

		/// <summary>
		/// Mirror of posEnvlpStressLinear, with comparisons reversed because negative strains grow
		/// downward.
		/// </summary>
		private double negEnvlpStressLinear(double strain)
		{
			if (strain >= 0)
			{
				return (0);
			}
			else if (strain >= _rot1n)
			{
				return (_E1n * strain);
			}
			else if (strain >= _rot2n)
			{
				return (_mom1n + _E2n * (strain - _rot1n));
			}
			else if (strain >= _rot3n || _E3n > 0.0)
			{
				return (_mom2n + _E3n * (strain - _rot2n));
			}
			else
			{
				return (_mom3n);
			}
		}

		/// <summary>
		/// Linear to the first point, a rising quadratic to the peak, then a falling quadratic to
		/// zero at _rot3n, with zero force beyond that.
		/// </summary>
		private double negEnvlpStressParabolic(double strain)
		{
			if (strain >= 0)
			{
				return 0;
			}
			else if (strain >= _rot1n)
			{
				return (_mom1n * strain / _rot1n);
			}
			else if (strain >= _rot2n)
			{
				// With t the normalised distance from _rot1n to _rot2n, the force is mom1n*(1 + 4t
				// - 2t^2). It equals mom1n at t = 0 and 3*mom1n with zero slope at t = 1, which
				// matches _mom2n only when the points come from initialize.
				return _mom1n * (1 + 4 * (strain - _rot1n) / (_rot2n - _rot1n) -
				 2 * (strain - _rot1n) / (_rot2n - _rot1n) * (strain - _rot1n) / (_rot2n - _rot1n));
			}
			else if (strain >= _rot3n)
			{
				// Falls from _mom2n to zero as s = (strain-rot2n)/(rot3n-rot2n) goes from 0 to 1.
				return _mom2n * (1 - System.Math.Pow((strain - _rot2n) / (_rot3n - _rot2n), 2));
			}
			else
			{
				// Past _rot3n the compressive force is zero.
				return 0;
			}
		}

		/// <summary>
		/// Returns the positive envelope tangent and, as a side effect, sets TPhase. setTrialStrain
		/// calls it after computing _Tstress, which the Exponential secant depends on.
		/// </summary>
		private double posEnvlpTangent(double strain)
		{
			switch (_tensileCurveType)
			{
				case HystereticTensileCurveTypeEnum.Rigid:
					// Rigid always reports elastic behaviour and the first slope.
					TPhase = PhaseEnum.ELASTIC_RELOADING;
					return _E1p;
				case HystereticTensileCurveTypeEnum.LinearHardening:
				case HystereticTensileCurveTypeEnum.LinearParabolic:
					return posEnvlpTangentLinear(strain);
				case HystereticTensileCurveTypeEnum.Exponential:
					return posEnvlpTangentExponential(strain);
				default:
					return -1;
			}
		}

		/// <summary>
		/// Returns the slope of the segment containing the strain, with the phase matching that
		/// segment.
		/// </summary>
		private double posEnvlpTangentLinear(double strain)
		{
			if (strain < 0.0)
			{
				// A negative strain on the positive envelope gets a tiny stiffness rather than
				// zero, and the phase is left unchanged.
				return (_E1p * 1.0E-09);
			}
			else if (strain <= _rot1p)
			{
				TPhase = PhaseEnum.ELASTIC_RELOADING;
				return (_E1p);
			}
			else if (strain <= _rot2p)
			{
				TPhase = PhaseEnum.Plastic_t;
				return (_E2p);
			}
			else if (strain <= _rot3p || _E3p > 0.0)
			{
				TPhase = PhaseEnum.Plastic_t;
				return (_E3p);
			}
			else
			{
				// Beyond the last segment with a non-positive slope, the phase becomes tensile
				// rupture and the stiffness is kept tiny rather than zero.
				TPhase = PhaseEnum.RuptureTraz;
				return (_E1p * 1.0E-09);
			}
		}

		/// <summary>
		/// Elastic slope up to yield, then the secant between committed and trial states rather
		/// than the derivative of the exponential.
		/// </summary>
		private double posEnvlpTangentExponential(double strain)
		{
			if (strain < 0.0)
			{
				return (_E1p * 1.0E-09);
			}
			else if (strain <= _rot1p)
			{
				TPhase = PhaseEnum.ELASTIC_RELOADING;
				return (_E1p);
			}
			else
			{
				TPhase = PhaseEnum.Plastic_t;
				// This secant uses _Tstress, so _Tstress must already be set; equal trial and
				// committed strains would divide by zero.
				return ((_Tstress - _Cstress) / (_Tstrain - _Cstrain));
			}
		}

		/// <summary>
		/// Negative-side counterpart of posEnvlpTangent, which also sets TPhase.
		/// </summary>
		private double negEnvlpTangent(double strain)
		{
			switch (_compressiveCurveType)
			{
				case HystereticCompressiveCurveTypeEnum.Rigid:
					TPhase = PhaseEnum.ELASTIC_RELOADING; //questo penso che vada messo qui perchè agisce su TPhase
					return _E1n;
				case HystereticCompressiveCurveTypeEnum.LinearHardening:
				case HystereticCompressiveCurveTypeEnum.LinearParabolic:
					return negEnvlpTangentLinear(strain);
				case HystereticCompressiveCurveTypeEnum.Parabolic:
					return negEnvlpTangentParabolic(strain);
				default:
					return -1;
			}
		}

		/// <summary>
		/// Mirror of posEnvlpTangentLinear, with comparisons reversed and compressive phases.
		/// </summary>
		private double negEnvlpTangentLinear(double strain)
		{
			if (strain > 0.0)
			{
				return (_E1n * 1.0E-09);
			}
			else if (strain >= _rot1n)
			{
				TPhase = PhaseEnum.ELASTIC_RELOADING;
				return (_E1n);
			}
			else if (strain >= _rot2n)
			{
				TPhase = PhaseEnum.Plastic_c;
				return (_E2n);
			}
			else if (strain >= _rot3n || _E3n > 0.0)
			{
				TPhase = PhaseEnum.Plastic_c;
				return (_E3n);
			}
			else
			{
				TPhase = PhaseEnum.RuptureComp;
				return (_E1n * 1.0E-09);
			}
		}

		/// <summary>
		/// Secant tangents past the first point, as in the exponential case; the rising quadratic
		/// is still labelled elastic, and only the falling branch is labelled plastic.
		/// </summary>
		private double negEnvlpTangentParabolic(double strain)
		{
			if (strain > 0.0)
			{
				return (_E1n * 1.0E-09);
			}
			else if (strain >= _rot1n)
			{
				TPhase = PhaseEnum.ELASTIC_RELOADING;
				return (_E1n);
			}
			else if (strain >= _rot2n)
			{
				TPhase = PhaseEnum.ELASTIC_RELOADING;
				// Depends on _Tstress having been set by negEnvlpStress beforehand.
				return ((_Tstress - _Cstress) / (_Tstrain - _Cstrain));
			}
			else if (strain >= _rot3n)
			{
				TPhase = PhaseEnum.Plastic_c;
				return ((_Tstress - _Cstress) / (_Tstrain - _Cstrain));
			}
			else
			{
				TPhase = PhaseEnum.RuptureComp;
				return (_E1n * 1.0E-09);
			}

		}

		/// <summary>
		/// Returns the strain where the softening segment past the given strain reaches zero force,
		/// or Double.MaxValue when the strain has not passed yield, no segment softens, or the
		/// force there is still positive.
		/// </summary>
		private double posEnvlpRotlim(double strain)
		{
			double uUlt = Double.MaxValue;
			if (strain <= _rot1p)
			{
				return Double.MaxValue;
			}
			if (strain > _rot1p && strain <= _rot2p)
			{
				if (_E2p < 0)
				{
					// Extends the second segment to zero force when it softens.
					uUlt = _rot1p - (_mom1p / _E2p);
				}
			}
			if (strain > _rot2p)
			{
				if (_E3p < 0)
				{
					uUlt = _rot2p - (_mom2p / _E3p);
				}
			}
			if (uUlt == Double.MaxValue)
			{
				return Double.MaxValue;
			}
			// Rejects an extension point where the envelope is still positive. For example, points
			// (0.05, 12), (0.0505, 0) give E3p = -24000 and uUlt = 0.0505, where the force is 0,
			// so it is kept.
			if (posEnvlpStress(uUlt) > 0)
			{
				return (Double.MaxValue);
			}
			return uUlt;
		}

		/// <summary>
		/// Mirror of posEnvlpRotlim, using Double.MinValue as the "none" value and rejecting points
		/// where the force is still negative.
		/// </summary>
		private double negEnvlpRotlim(double strain)
		{
			double uUlt = Double.MinValue;
			if (strain >= _rot1n)
			{
				return Double.MinValue;
			}
			else if (strain < _rot1n && strain >= _rot2n)
			{
				if (_E2n < 0)
				{
					uUlt = _rot1n - (_mom1n / _E2n);
				}
			}
			else if (strain < _rot2n)
			{
				if (_E3n < 0)
				{
					uUlt = _rot2n - (_mom2n / _E3n);
				}
			}
			if (uUlt == Double.MinValue)
			{
				return Double.MinValue;
			}
			if (negEnvlpStress(uUlt) < 0)
			{
				return (Double.MinValue);
			}
			return uUlt;
		}

		/// <summary>
		/// Puts the spring in its starting configuration and switches it on.
		/// </summary>
		public override void SetInitial()
		{
			K_tang = K;
			U = 0;
			F = 0;
			Phase = PhaseEnum.ELASTIC_RELOADING;
			// revertToStart runs at the end and puts CrotMax and CrotMin, which share Umax, back
			// to zero; Uy_corr keeps the yield displacements.
			Umax[0] = Fy[0] / K;
			Umax[1] = Fy[1] / K;
			Uy_corr[0] = Fy[0] / K;
			Uy_corr[1] = Fy[1] / K;
			F0 = 0;
			isOn = true;
			// Also resets the tangent to _E1p, replacing the K written at the top.
			revertToStart();
		}

		/// <summary>
		/// Ratio of current force to the yield force on the loaded side.
		/// </summary>
		public override double GetStressRatio()
		{
			double sigmaRatio;
			// For tension, F = 5 with _fy[0] = 10 gives 0.5. For compression the code computes
			// -F/_fy[1], so F = -5 with _fy[1] = -10 gives -0.5.
			if (F < 0.0)
				sigmaRatio = -F / _fy[1];
			else
				sigmaRatio = F / _fy[0];

			return sigmaRatio;
		}

		/// <summary>
		/// Plastic displacement: how far |U| is beyond the yield displacement of the loaded side,
		/// or 0 before yield.
		/// </summary>
		public override double GetUp()
		{
			double Fyield = 0.0;
			if (U >= 0.0)
			{
				Fyield = _fy[0];
			}
			else
			{
				Fyield = _fy[1];
			}

			double up = 0.0;
			// For example, U = 0.03, Fy[0] = 10 and K = 1000 give a yield displacement of 0.01 and
			// a plastic displacement of 0.02.
			double Uyielding = Fyield / K;
			if (System.Math.Abs(U) < System.Math.Abs(Uyielding))
			{
				//non ho esceduto la soglia di snervamento
				up = 0;
			}
			else
			{
				//ho esceduto la soglia di snervamento
				up = System.Math.Abs(U) - System.Math.Abs(Uyielding);
			}

			return up;
		}
		/// <summary>
		/// Returns the internal array, so callers writing to it change Ur.
		/// </summary>
		public override double[] GetUr()
		{
			return _ur;
		}
		/// <summary>
		/// Plastic displacement divided by Length.
		/// </summary>
		public override float GetStrainPlastic()
		{
			return Convert.ToSingle(GetUp() / Length);
		}

		/// <summary>
		/// Plastic displacement divided by the ultimate displacement of the loaded side.
		/// </summary>
		public override float GetUpOverUr()
		{
			float r = 0;

			double up = GetUp();

			if (U >= 0.0)
			{
				// An Ur[0] at or above MaxU returns the raw plastic displacement instead of the
				// ratio.
				if (_ur[0] < MaxU)
					r = Convert.ToSingle(up / _ur[0]);
				else
					r = Convert.ToSingle(up);
			}
			else
			{
				// Ur[1] is negative, so the compressive ratio comes out negative; for example,
				// 0.02/(-0.1) gives -0.2.
				r = Convert.ToSingle(up / _ur[1]);
			}

			return r;
		}


		/// <summary>
		/// Ritorna la curva inviluppo
		/// </summary>
		/// <param name="U_BB">ascisse della curva</param>
		/// <param name="F_BB">forze della curva</param>
		public override void BackBoneCurve(out double[] U_BB, out double[] F_BB, double ascMin, double ascMax)
		{
			// Each side is built in ascending strain order with the origin at one end. The two
			// sides are then joined with the origin appearing only once.
			double[] ascissa_posit = null, forza_posit = null;
			double[] ascissa_negat = null, forza_negat = null;
			int num_posit = 0;
			int num_negat = 0;

			switch (_tensileCurveType)
			{
				case HystereticTensileCurveTypeEnum.Rigid:
					#region
					ascissa_posit = new double[2];
					forza_posit = new double[2];
					ascissa_posit[0] = 0;
					forza_posit[0] = 0;
					// Rigid shows one short positive segment, the smaller of the first point
					// scaled down by 1e8 and the mirrored negative first point.
					ascissa_posit[1] = System.Math.Min(_rot1p / 1E8, -_rot1n);
					forza_posit[1] = System.Math.Min(_mom1p / 1E8, -_mom1n);
					num_posit = ascissa_posit.Length;
					break;
				#endregion
				case HystereticTensileCurveTypeEnum.LinearHardening:
					#region
					ascissa_posit = new double[4];
					forza_posit = new double[4];
					ascissa_posit[0] = 0;
					forza_posit[0] = 0;
					ascissa_posit[1] = _rot1p;
					forza_posit[1] = _mom1p;
					// A very long hardening segment is cut at a display limit based on ascMax. For
					// example, _rot1p 0.01, _rot2p 1000 and ascMax 0.5 give points at 1.0 and 1.01
					// on the hardening line.
					if (_rot2p > 10000.0 * _rot1p)
					{
						if (ascMax < _rot1p)
						{
							ascMax = 10.0 * _rot1p;
						}
						else
						{
							ascMax *= 2.0;
						}
						ascissa_posit[2] = System.Math.Min(ascMax, _rot2p);
						ascissa_posit[3] = 1.01 * ascissa_posit[2];
						forza_posit[2] = _mom1p + _E2p * (ascissa_posit[2] - _rot1p);
						forza_posit[3] = _mom1p + _E2p * (ascissa_posit[3] - _rot1p);
					}
					else
					{
						ascissa_posit[2] = _rot2p;
						ascissa_posit[3] = _rot3p;
						forza_posit[2] = _mom2p;
						forza_posit[3] = _mom3p;
					}
					num_posit = ascissa_posit.Length;
					break;
				#endregion
				case HystereticTensileCurveTypeEnum.LinearParabolic:
					#region
					ascissa_posit = new double[5];
					forza_posit = new double[5];
					ascissa_posit[0] = 0;
					forza_posit[0] = 0;
					ascissa_posit[1] = _rot1p;
					forza_posit[1] = _mom1p;
					ascissa_posit[2] = _rot2p;
					forza_posit[2] = _mom2p;
					ascissa_posit[3] = _rot3p;
					forza_posit[3] = _mom3p;
					ascissa_posit[4] = 10.0 * _rot3p;
					forza_posit[4] = _mom3p;
					num_posit = ascissa_posit.Length;
					break;
				#endregion
				// Two fixed points plus 98 samples of the decay, running from just past _rot1p to
				// 10*_rot2p.
				case HystereticTensileCurveTypeEnum.Exponential:
					#region
					ascissa_posit = new double[100];
					forza_posit = new double[100];
					ascissa_posit[0] = 0;
					forza_posit[0] = 0;
					ascissa_posit[1] = _rot1p;
					forza_posit[1] = _mom1p;
					// The step spreads 98 samples so that the last one lands exactly at 10*_rot2p.
					double step = (10.0 * _rot2p - _rot1p) / 98.0;
					double ascissa = 0.0;
					double forza = 0.0;
					for (int i = 0; i < 98; i++)
					{
						ascissa = (i + 1) * step + _rot1p;
						forza = _mom1p * System.Math.Exp(-((double)(ascissa - _rot1p) / (double)(_rot2p - _rot1p)));
						ascissa_posit[i + 2] = ascissa;
						forza_posit[i + 2] = forza;
					}
					num_posit = ascissa_posit.Length;
					break;
					#endregion
			}

			// Negative arrays are filled from the most negative strain at index 0 up to the origin
			// at the last index.
			switch (_compressiveCurveType)
			{
				case HystereticCompressiveCurveTypeEnum.Rigid:
					#region
					ascissa_negat = new double[2];
					forza_negat = new double[2];
					ascissa_negat[1] = 0;
					forza_negat[1] = 0;
					ascissa_negat[0] = System.Math.Max(_rot1n / 1E8, -_rot1p);
					forza_negat[0] = System.Math.Max(_mom1n / 1E8, -_mom1p);
					num_negat = ascissa_negat.Length;
					break;
				#endregion
				case HystereticCompressiveCurveTypeEnum.LinearHardening:
					#region 
					ascissa_negat = new double[4];
					forza_negat = new double[4];
					// Mirror of the long-hardening truncation, tested as _rot3n < 10000*_rot1n and
					// limited with ascMin.
					bool condition = _rot3n < 10000.0 * _rot1n;
					ascissa_negat[3] = 0;
					forza_negat[3] = 0;
					ascissa_negat[2] = _rot1n;
					forza_negat[2] = _mom1n;
					if (condition)
					{
						if (ascMin > _rot1n)
						{
							ascMin = 10.0 * _rot1n;
						}
						else
						{
							ascMin *= 2.0;
						}
						ascissa_negat[1] = System.Math.Max(ascMin, _rot2n);
						ascissa_negat[0] = 1.01 * ascissa_negat[1];
						forza_negat[1] = _mom1n + _E2n * (ascissa_negat[1] - _rot1n);
						forza_negat[0] = _mom1n + _E2n * (ascissa_negat[0] - _rot1n);
					}
					else
					{
						ascissa_negat[1] = _rot2n;
						ascissa_negat[0] = _rot3n;
						forza_negat[1] = _mom2n;
						forza_negat[0] = _mom3n;
					}
					num_negat = ascissa_negat.Length;
					break;
				#endregion
				case HystereticCompressiveCurveTypeEnum.LinearParabolic:
					#region 
					ascissa_negat = new double[5];
					forza_negat = new double[5];
					ascissa_negat[4] = 0;
					forza_negat[4] = 0;
					ascissa_negat[3] = _rot1n;
					forza_negat[3] = _mom1n;
					ascissa_negat[2] = _rot2n;
					forza_negat[2] = _mom2n;
					ascissa_negat[1] = _rot3n;
					forza_negat[1] = _mom3n;
					ascissa_negat[0] = 5.0 * _rot3n;
					forza_negat[0] = _mom3n;
					num_negat = ascissa_negat.Length;
					break;
				#endregion
				case HystereticCompressiveCurveTypeEnum.Parabolic:
					#region
					// Layout: index 0 is an extension to 5*_rot3n, 1 is _rot3n, 2 to 63 sample the
					// falling branch, 64 is the peak, 65 to 97 sample the rising branch, 98 is the
					// first point, and 99 is the origin.
					ascissa_negat = new double[100];
					forza_negat = new double[100];
					ascissa_negat[0] = 5.0 * _rot3n;
					forza_negat[0] = _mom3n;
					ascissa_negat[1] = _rot3n;
					forza_negat[1] = _mom3n;
					ascissa_negat[99] = 0;
					forza_negat[99] = 0;
					ascissa_negat[98] = _rot1n;
					forza_negat[98] = _mom1n;
					ascissa_negat[64] = _rot2n;
					forza_negat[64] = _mom2n;
					// 34 intervals give 33 interior rising samples and 63 intervals give 62
					// interior falling samples, so the fixed points are not repeated.
					double step1 = (_rot2n - _rot1n) / 34.0;
					double step2 = (_rot3n - _rot2n) / 63.0;
					double ascissa1 = 0.0, ascissa2 = 0.0, forza1 = 0.0, forza2 = 0.0;
					for (int i = 0; i < 33; i++)
					{
						ascissa1 = -(double)(i + 1) * step1 + _rot2n;
						forza1 = _mom1n * (1 + 4 * (ascissa1 - _rot1n) / (_rot2n - _rot1n) -
							2 * (ascissa1 - _rot1n) / (_rot2n - _rot1n) * (ascissa1 - _rot1n) / (_rot2n - _rot1n));
						ascissa_negat[65 + i] = ascissa1;
						forza_negat[65 + i] = forza1;
					}
					for (int i = 0; i < 62; i++)
					{
						ascissa2 = -(double)(i + 1) * step2 + _rot3n;
						forza2 = _mom2n * (1 - (ascissa2 - _rot2n) / (_rot3n - _rot2n) * (ascissa2 - _rot2n) / (_rot3n - _rot2n));
						ascissa_negat[i + 2] = ascissa2;
						forza_negat[i + 2] = forza2;
					}
					num_negat = ascissa_negat.Length;
					break;
					#endregion
			}

			// The origin appears in both arrays, hence the -1. For example, 4 negative and 4
			// positive points give 7.
			int num = num_posit + num_negat - 1;

			U_BB = new double[num];
			F_BB = new double[num];

			for (int i = 0; i < num_negat; i++)
			{
				U_BB[i] = ascissa_negat[i];
				F_BB[i] = forza_negat[i];
			}
			// The positive copy starts at index 1 to skip its origin, which is already the last
			// negative entry.
			for (int i = 0; i < num_posit - 1; i++)
			{
				U_BB[i + num_negat] = ascissa_posit[i + 1];
				F_BB[i + num_negat] = forza_posit[i + 1];
			}

		}

		/// <summary>
		/// Recomputes the ultimate displacements from the two adjacent laws, then rebuilds the
		/// envelope. Fracture energy is used when any law has a softening curve; otherwise the
		/// ultimate strain of the weaker law is used.
		/// </summary>
		public override void SetUltimateDisplacement(ConstitutiveLaw.ConstitutiveLawBase law1, ConstitutiveLaw.ConstitutiveLawBase law2)
		{
			double[] Gt = new double[2];

			int num_Gt = 0;
			int num_Gc = 0;
			// Collects tensile fracture energy only from laws whose tensile curve softens, then
			// averages over how many were found.
			if (law1 is ConstitutiveLaw.ConstitutiveLawHysteretic)
			{
				if (((ConstitutiveLaw.ConstitutiveLawHysteretic)law1).TensileCurveType == HystereticTensileCurveTypeEnum.LinearParabolic ||
					((ConstitutiveLaw.ConstitutiveLawHysteretic)law1).TensileCurveType == HystereticTensileCurveTypeEnum.Exponential)
				{
					Gt[0] += ((ConstitutiveLaw.ConstitutiveLawHysteretic)law1).G[0];
					num_Gt = num_Gt + 1;
				}
			}
			if (law2 is ConstitutiveLaw.ConstitutiveLawHysteretic)
			{
				if (((ConstitutiveLaw.ConstitutiveLawHysteretic)law2).TensileCurveType == HystereticTensileCurveTypeEnum.LinearParabolic ||
					((ConstitutiveLaw.ConstitutiveLawHysteretic)law2).TensileCurveType == HystereticTensileCurveTypeEnum.Exponential)
				{
					Gt[0] += ((ConstitutiveLaw.ConstitutiveLawHysteretic)law2).G[0];
					num_Gt = num_Gt + 1;
				}
			}
			if (num_Gt > 0)
			{
				Gt[0] = Gt[0] / num_Gt;
				if (_tensileCurveType == HystereticTensileCurveTypeEnum.LinearParabolic)
				{
					// The linear softening branch encloses the fracture energy as a triangle. For
					// example, G = 0.1, Fy = 10, Area = 100 and K = 1000 give 2*0.1/0.1 + 0.01 =
					// 2.01; Kt is then set so the force reaches zero there.
					Ur[0] = 2.0 * Gt[0] / (Fy[0] / Area) + Fy[0] / K;
					Kt[0] = -Fy[0] / (Ur[0] - Fy[0] / K);
				}
				else if (_tensileCurveType == HystereticTensileCurveTypeEnum.Exponential)
				{
					// The exponential decay length is G over the yield stress, added to the yield
					// displacement.
					Ur[0] = Gt[0] / (Fy[0] / Area) + Fy[0] / K;
				}
				// Ur[0] never falls below the yield displacement.
				if (Ur[0] < Fy[0] / K)
				{
					Ur[0] = Fy[0] / K;
				}
			}
			else if (law1 is ConstitutiveLaw.ConstitutiveLawHysteretic && law2 is ConstitutiveLaw.ConstitutiveLawHysteretic)
			{
				// With no softening laws, the yield displacement is scaled by the ductility
				// Eps_u_t/(Fy_t/E) of the law with the lower Fy_t, or the lower Eps_u_t when Fy_t
				// ties. For example, 0.01 times 0.02/0.002 gives 0.1.
				if (((ConstitutiveLaw.ConstitutiveLawHysteretic)law1).Fy_t == ((ConstitutiveLaw.ConstitutiveLawHysteretic)law2).Fy_t)
				{
					if (((ConstitutiveLaw.ConstitutiveLawHysteretic)law1).Eps_u_t > ((ConstitutiveLaw.ConstitutiveLawHysteretic)law2).Eps_u_t)
					{
						Ur[0] = Fy[0] / K * ((ConstitutiveLaw.ConstitutiveLawHysteretic)law2).Eps_u_t / (((ConstitutiveLaw.ConstitutiveLawHysteretic)law2).Fy_t / ((ConstitutiveLaw.ConstitutiveLawHysteretic)law2).E);
					}
					else
					{
						Ur[0] = Fy[0] / K * ((ConstitutiveLaw.ConstitutiveLawHysteretic)law1).Eps_u_t / (((ConstitutiveLaw.ConstitutiveLawHysteretic)law1).Fy_t / ((ConstitutiveLaw.ConstitutiveLawHysteretic)law1).E);
					}
				}
				else if (((ConstitutiveLaw.ConstitutiveLawHysteretic)law1).Fy_t < ((ConstitutiveLaw.ConstitutiveLawHysteretic)law2).Fy_t)
				{
					Ur[0] = Fy[0] / K * ((ConstitutiveLaw.ConstitutiveLawHysteretic)law1).Eps_u_t / (((ConstitutiveLaw.ConstitutiveLawHysteretic)law1).Fy_t / ((ConstitutiveLaw.ConstitutiveLawHysteretic)law1).E);
				}
				else if (((ConstitutiveLaw.ConstitutiveLawHysteretic)law2).Fy_t < ((ConstitutiveLaw.ConstitutiveLawHysteretic)law1).Fy_t)
				{
					Ur[0] = Fy[0] / K * ((ConstitutiveLaw.ConstitutiveLawHysteretic)law2).Eps_u_t / (((ConstitutiveLaw.ConstitutiveLawHysteretic)law2).Fy_t / ((ConstitutiveLaw.ConstitutiveLawHysteretic)law2).E);
				}
			}
			else
			{
				// At most one law is hysteretic here; a non-rigid one sets Ur[0] from its own
				// ductility.
				if (law2 is ConstitutiveLaw.ConstitutiveLawHysteretic)
					if (((ConstitutiveLaw.ConstitutiveLawHysteretic)law2).TensileCurveType != HystereticTensileCurveTypeEnum.Rigid)
					{
						Ur[0] = Fy[0] / K * ((ConstitutiveLaw.ConstitutiveLawHysteretic)law2).Eps_u_t / (((ConstitutiveLaw.ConstitutiveLawHysteretic)law2).Fy_t / ((ConstitutiveLaw.ConstitutiveLawHysteretic)law2).E);
					}
				if (law1 is ConstitutiveLaw.ConstitutiveLawHysteretic)
					if (((ConstitutiveLaw.ConstitutiveLawHysteretic)law1).TensileCurveType != HystereticTensileCurveTypeEnum.Rigid)
					{
						Ur[0] = Fy[0] / K * ((ConstitutiveLaw.ConstitutiveLawHysteretic)law1).Eps_u_t / (((ConstitutiveLaw.ConstitutiveLawHysteretic)law1).Fy_t / ((ConstitutiveLaw.ConstitutiveLawHysteretic)law1).E);
					}
			}

			// Same collection for compressive fracture energy, from LinearParabolic or Parabolic
			// compressive curves.
			if (law1 is ConstitutiveLaw.ConstitutiveLawHysteretic)
			{
				if (((ConstitutiveLaw.ConstitutiveLawHysteretic)law1).CompressiveCurveType == HystereticCompressiveCurveTypeEnum.LinearParabolic ||
					((ConstitutiveLaw.ConstitutiveLawHysteretic)law1).CompressiveCurveType == HystereticCompressiveCurveTypeEnum.Parabolic)
				{
					Gt[1] += ((ConstitutiveLaw.ConstitutiveLawHysteretic)law1).G[1];
					num_Gc += 1;
				}
			}
			if (law2 is ConstitutiveLaw.ConstitutiveLawHysteretic)
			{
				if (((ConstitutiveLaw.ConstitutiveLawHysteretic)law2).CompressiveCurveType == HystereticCompressiveCurveTypeEnum.LinearParabolic ||
					((ConstitutiveLaw.ConstitutiveLawHysteretic)law2).CompressiveCurveType == HystereticCompressiveCurveTypeEnum.Parabolic)
				{
					Gt[1] += ((ConstitutiveLaw.ConstitutiveLawHysteretic)law2).G[1];
					num_Gc += 1;
				}
			}
			// Mirror of the tensile averaging, with negative values on the compressive side.
			if (num_Gc > 0)
			{
				Gt[1] = Gt[1] / num_Gc;
				if (_compressiveCurveType == HystereticCompressiveCurveTypeEnum.LinearParabolic)
				{
					Ur[1] = 2.0 * Gt[1] / (Fy[1] / Area) + Fy[1] / K;
					Kt[1] = -Fy[1] / (Ur[1] - Fy[1] / K);
				}
				else if (_compressiveCurveType == HystereticCompressiveCurveTypeEnum.Parabolic)
				{
					// For the parabolic curve, the energy term is 3G/(2 times the yield stress),
					// added to the peak displacement 5Fy/(3K) used by initialize.
					Ur[1] = 3.0 * Gt[1] / (2.0 * Fy[1] / Area) + 5.0 * Fy[1] / (3.0 * K);
				}
				// Ur[1] never lies closer to zero than the compressive yield displacement.
				if (Ur[1] > Fy[1] / K)
				{
					Ur[1] = Fy[1] / K;
				}
			}
			else if (law1 is ConstitutiveLaw.ConstitutiveLawHysteretic && law2 is ConstitutiveLaw.ConstitutiveLawHysteretic)
			{
				// Same ductility rule as in tension; when Fy_c differs, the law with the lower
				// Fy_c is picked, and the last branch covers every remaining case.
				if (((ConstitutiveLaw.ConstitutiveLawHysteretic)law1).Fy_c == ((ConstitutiveLaw.ConstitutiveLawHysteretic)law2).Fy_c)
				{
					if (((ConstitutiveLaw.ConstitutiveLawHysteretic)law1).Eps_u_c > ((ConstitutiveLaw.ConstitutiveLawHysteretic)law2).Eps_u_c)
					{
						Ur[1] = Fy[1] / K * ((ConstitutiveLaw.ConstitutiveLawHysteretic)law2).Eps_u_c / (((ConstitutiveLaw.ConstitutiveLawHysteretic)law2).Fy_c / ((ConstitutiveLaw.ConstitutiveLawHysteretic)law2).E);
					}
					else
					{
						Ur[1] = Fy[1] / K * ((ConstitutiveLaw.ConstitutiveLawHysteretic)law1).Eps_u_c / (((ConstitutiveLaw.ConstitutiveLawHysteretic)law1).Fy_c / ((ConstitutiveLaw.ConstitutiveLawHysteretic)law1).E);
					}
				}
				else if (((ConstitutiveLaw.ConstitutiveLawHysteretic)law1).Fy_c < ((ConstitutiveLaw.ConstitutiveLawHysteretic)law2).Fy_c)
				{
					Ur[1] = Fy[1] / K * ((ConstitutiveLaw.ConstitutiveLawHysteretic)law1).Eps_u_c / (((ConstitutiveLaw.ConstitutiveLawHysteretic)law1).Fy_c / ((ConstitutiveLaw.ConstitutiveLawHysteretic)law1).E);
				}
				else
				{
					Ur[1] = Fy[1] / K * ((ConstitutiveLaw.ConstitutiveLawHysteretic)law2).Eps_u_c / (((ConstitutiveLaw.ConstitutiveLawHysteretic)law2).Fy_c / ((ConstitutiveLaw.ConstitutiveLawHysteretic)law2).E);
				}
			}
			else
			{
				// At most one law is hysteretic here; a non-rigid one sets Ur[1].
				if (law1 is ConstitutiveLaw.ConstitutiveLawHysteretic)
					if (((ConstitutiveLaw.ConstitutiveLawHysteretic)law1).CompressiveCurveType != HystereticCompressiveCurveTypeEnum.Rigid)
					{
						Ur[1] = Fy[1] / K * ((ConstitutiveLaw.ConstitutiveLawHysteretic)law1).Eps_u_c / (((ConstitutiveLaw.ConstitutiveLawHysteretic)law1).Fy_c / ((ConstitutiveLaw.ConstitutiveLawHysteretic)law1).E);
					}
				if (law2 is ConstitutiveLaw.ConstitutiveLawHysteretic)
					if (((ConstitutiveLaw.ConstitutiveLawHysteretic)law2).CompressiveCurveType != HystereticCompressiveCurveTypeEnum.Rigid)
					{
						Ur[1] = Fy[1] / K * ((ConstitutiveLaw.ConstitutiveLawHysteretic)law2).Eps_u_c / (((ConstitutiveLaw.ConstitutiveLawHysteretic)law2).Fy_c / ((ConstitutiveLaw.ConstitutiveLawHysteretic)law2).E);
					}
			}
			// Rebuilds the envelope from the new Ur and Kt and resets all state.
			initialize();
		}
		/// <summary>
		/// Zeroes the trial and committed stress; setTrialStrain and Commit leave the state
		/// unchanged while the spring is off.
		/// </summary>
		public override void TurnOff()
		{
			isOn = false;
			_Tstress = 0;
			_Cstress = 0;
			F = 0;
		}

		/// <summary>
		/// Only re-enables updates; the stress stays zero until the next setTrialStrain.
		/// </summary>
		public override void TurnOn()
		{
			isOn = true;
		}
		#endregion
		#endregion
	}
}
