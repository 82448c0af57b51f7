/*
 * Truss is a two-node computational element. SetGeometry reads its nodes to get the length and
 * local axes. ComputeAff builds, for each end, an afference list that maps the end's displacement
 * to global degrees of freedom. SetSpringTruss builds a Spring from the constitutive law that
 * matches MaterialKey. During a solve, AssembleK and ComputeMaskK spread the 2x2 stiffness from
 * TrussState.GetK over those degrees of freedom, the resisting-force methods apply the spring
 * force with opposite signs at the two ends, and UpdateDomain and UpdateUElem add solution
 * increments into Status.U. Init with SolverCall true creates Status, F and Spring, which the
 * solver methods dereference, so it has to run before them.
 */
namespace Objects {
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.ComponentModel;
	using Microsoft.Xna.Framework;
	using Objects.ConstitutiveLaw;
	using Objects.ComputationalElements;
	using MatrixManager;
	using UtilityLibrary;
	using UtilityLibrary.Tipi;
	using EventLoggerAndDebug;
	using ModelManagement.ComputationalElementsOperations;
	using ModelLibrary;
	using TeltaZo;

	[Serializable]
	public class Truss:ComputationalElement {
		#region Fields
		// dati di default per la serializzazione su DB
		private int _parentKey = Deserializer.DefaultPropertyIntValue;

		/// <summary>
		/// ParentElement compares against this default to decide whether a parent is set.
		/// </summary>
		private ElementTypeEnum _parentTypeElement = Deserializer.DefaultPropertyEnumValue;

		/// <summary>
		/// Both arrays are created with length 2 in the constructor; NodeKey1/NodeCKey1 read index
		/// 0 and NodeKey2/NodeCKey2 read index 1.
		/// </summary>
		private int[] _nodeKeys;
		private int[] _nodeCKeys;

		private int _materialKey = Deserializer.DefaultPropertyIntValue;

		bool _resistsCompression = true;
		float _A=Deserializer.DefaultPropertyFloatValue;
		float _length=Deserializer.DefaultPropertyFloatValue;
		Spring _spring = null;

		/// <summary>
		/// One afference entry per end; this sizes _aff and F and bounds every loop over the ends.
		/// </summary>
		const int dimAffTot = 2;

		/// <summary>
		/// Pre-filled with two nulls so that indices 0 and 1 exist; ComputeAff calls
		/// AfferenceMatrix.Init on this list before adding to its entries.
		/// </summary>
		private List<AfferenceMatrix> _aff
			= new List<AfferenceMatrix>(Enumerable.Repeat<AfferenceMatrix>(null, dimAffTot));

		/// <summary>
		/// Replaced by a new TrussState carrying the element key when Init runs with SolverCall
		/// true.
		/// </summary>
		TrussState _status = new TrussState();
		#endregion // Fields

		#region IMacroElement
		public override bool isMacroElement {
			get {
				return false;
			}
		}
		#endregion //IMacroElement

		#region I Finite Element
		public override int GetParentKey() {
			return this.ParentKey;
		}
		public override ElementTypeEnum GetParentTypeElement() {
			return this.ParentTypeElement;
		}
		public override int GetDimAffTot() {
			return dimAffTot;
		}
		public override Objects.ElementStates.BaseObjectStateDBclass state {
			get { return this._status; }
		}
		#endregion // I Finite Element

		#region Input DB
		[Browsable(false)]
		[SavedToDbAttribute("dbo.Truss")]
		[Serialize("ParentKey", IsMandatory = true)]
		public int ParentKey {
			get {
				return this._parentKey;
			}
			set {
				this._parentKey = value;
			}
		}

		[Browsable(false)]
		[SavedToDbAttribute("dbo.Truss")]
		[Serialize("ParentTypeElement", IsMandatory = true)]
		public ElementTypeEnum ParentTypeElement {
			get {
				return this._parentTypeElement;
			}
			set {
				this._parentTypeElement = value;
			}
		}

		[Category("Parent")]
		[DisplayName("ParentElement")]
		[Description("Element which has generated this element")]
		[ReadOnly(true)]
		[Browsable(true)]
		[Style(0, ElementTypeEnum.None)]
		public string ParentElement {
			get {
				// With no parent type set only the enum name is shown; otherwise the type and key
				// are joined, so key 7 gives "<type> : 7".
				if(this._parentTypeElement == Deserializer.DefaultPropertyEnumValue) {
					return this._parentTypeElement.ToString();
				}

				return $"{this._parentTypeElement} : {this._parentKey}";
			}
		}

		[Browsable(false)]
		[SavedToDbAttribute("dbo.Truss")]
		[Name("NodeKeys")]
		public int[] NodeKeys {
			get {
				return this._nodeKeys;
			}
			set {
				this._nodeKeys = value;
			}
		}

		[Browsable(false)]
		[SavedToDbAttribute("dbo.Truss")]
		[Name("NodeCKeys")]
		public int[] NodeCKeys {
			get {
				return this._nodeCKeys;
			}
			set {
				this._nodeCKeys = value;
			}
		}

		[Category("Geometry")]
		[DisplayName("Node1")]
		[Description("Tag identifier of Node 1")]
		[ReadOnly(true)]
		[Browsable(true)]
		[Style(1, ElementTypeEnum.Node)]
		[Serialize("NodeKey1", IsMandatory = true)]
		public int NodeKey1 {
			get {
				return this._nodeKeys[0];
			}
			set {
				this._nodeKeys[0] = value;
			}
		}

		[Category("Geometry")]
		[DisplayName("NodeC1")]
		[Description("Key of computational node 1")]
		[ReadOnly(true)]
		[Browsable(true)]
		[Style(1, ElementTypeEnum.NodeC)]
		[Serialize("NodeCKey1", IsMandatory = true)]
		public int NodeCKey1 {
			get {
				return this._nodeCKeys[0];
			}
			set {
				this._nodeCKeys[0] = value;
			}
		}

		[Category("Geometry")]
		[DisplayName("Node2")]
		[Description("Tag identifier of Node 2")]
		[ReadOnly(true)]
		[Browsable(true)]
		[Style(2, ElementTypeEnum.Node)]
		[Serialize("NodeKey2", IsMandatory = true)]
		public int NodeKey2 {
			get {
				return this._nodeKeys[1];
			}
			set {
				this._nodeKeys[1] = value;
			}
		}

		[Category("Geometry")]
		[DisplayName("NodeC2")]
		[Description("Key of computational node 2")]
		[ReadOnly(true)]
		[Browsable(true)]
		[Style(2, ElementTypeEnum.NodeC)]
		[Serialize("NodeCKey2", IsMandatory = true)]
		public int NodeCKey2 {
			get {
				return this._nodeCKeys[1];
			}
			set {
				this._nodeCKeys[1] = value;
			}
		}

		[Category("Material")]
		[DisplayName("Material")]
		[Description("Material applied")]
		[ReadOnly(false)]
		[Browsable(true)]
		[Template(PurposeTypeEnum.SteelMaterial, false)]
		[SavedToDbAttribute("dbo.Truss")]
		[DefaultVal((int)PredefinedKeys.kConstitutiveLawElasticTraction)]
		[Serialize("MaterialKey", IsMandatory = true)]
		public int MaterialKey {
			get {
				return this._materialKey;
			}
			set {
				this._materialKey = value;
			}
		}

		[Category("Material")]
		[DisplayName("Compression")]
		[Description("If checked truss supports compression load")]
		[ReadOnly(false)]
		[Browsable(true)]
		[SavedToDbAttribute("dbo.Truss")]
		[DefaultVal(true)]
		[Serialize("ResistsCompression", IsMandatory = true)]
		public bool ResistsCompression {
			get {
				return this._resistsCompression;
			}
			set {
				this._resistsCompression = value;
			}
		}

		[Category("Geometry")]
		[DisplayName("A")]
		[Description("Area of cross section")]
		[ReadOnly(false)]
		[Browsable(true)]
		[Dimension(DimensionalFigureEnum.Len2)]
		[SavedToDbAttribute("dbo.Truss")]
		[Serialize("A", IsMandatory = true)]
		public float A {
			get {
				return this._A;
			}
			set {
				this._A = value;
			}
		}

		[Category("Geometry")]
		[DisplayName("Length")]
		[Description("Length of truss")]
		[ReadOnly(true)]
		[Browsable(true)]
		[Dimension(DimensionalFigureEnum.Len)]
		[SavedToDbAttribute("dbo.Truss")]
		[Serialize("Length", IsMandatory = true)]
		public float Length {
			get {
				return this._length;
			}
			set {
				this._length = value;
			}
		}

		[Browsable(false)]
		[SavedToDbAttribute("dbo.Springs")]
		[Serialize("Spring", IsMandatory = true)]
		public Spring Spring {
			get { 
				return this._spring; 
			}
			set { 
				this._spring = value; 
			}
		}

		#endregion //Input DB

		#region Indefinito
		[Browsable(false)]
		[SerializeList("AfferenceMatrices", IsMandatory = false, Name = "AfferenceMatrix")]
		public override List<AfferenceMatrix> Aff {
			get {
				return this._aff;
			}
			set {
				this._aff = value;
			}
		}
		#endregion //Indefinito

		#region Output DB
		[Browsable(false)]
		public TrussState Status {
			get {
				return this._status;
			}
			set {
				this._status = value;
			}
		}

		/// <summary>
		/// The attribute is changed on the type, so it affects the property grid for every Truss
		/// instance, not only this one.
		/// </summary>
		public static void SetResponseBrowsableAttribute(bool browsable) {
			// Truss attributes
			BaseObject.SetBrowsableAttribute(typeof(Truss), "U1", browsable);
			BaseObject.SetBrowsableAttribute(typeof(Truss), "U2", browsable);
		}

		[Category("Response")]
		[DisplayName("U1")]
		[Description("Displacement U1 at node 1 in Local Y-direction")]
		[ReadOnly(true)]
		[Browsable(false)]
		[Dimension(DimensionalFigureEnum.Len)]
		[Validation(ValidationTypeEnum.Positive)]
		[Serialize("U1", IsMandatory = true)]
		public double U1 {
			get {
				return this._status.U[0];
			}
			set {
				this._status.U[0] = value;
			}
		}

		[Category("Response")]
		[DisplayName("U2")]
		[Description("Displacement U2 at node 2 in Local X-direction")]
		[ReadOnly(true)]
		[Browsable(false)]
		[Dimension(DimensionalFigureEnum.Len)]
		[Validation(ValidationTypeEnum.Positive)]
		[Serialize("U2", IsMandatory = true)]
		public double U2 {
			get {
				return this._status.U[1];
			}
			set {
				this._status.U[1] = value;
			}
		}
		#endregion // Output DB

		#region Metodi predefiniti
		/// <summary>
		/// SetGeometry always runs first, because SetSpringTruss divides by the Length it computes.
		/// Inside the block, Status has to be recreated before SetSpringTruss, since that method
		/// ends by calling Status.SetInitial; the reverse order would initialise a state that is
		/// then discarded.
		/// </summary>
		public override bool Init(bool ShowAlert = true, bool SolverCall = false) {
			bool ok = true;
			ok = this.SetGeometry(ShowAlert, SolverCall);

			if(SolverCall) {
				// calls of Init after model setting changing element values are skipped
				this.Status = new TrussState(this.Key);
				this.F = new Vector(dimAffTot);
				this.SetSpringTruss();
			}

			return ok;
		}
		public bool SetGeometry(bool ShowAlert = true, bool SolverCall = false) {
			System.Collections.Generic.List<Node> temp = this.getNodes();

			// Coincident nodes give Length 0, and then Normalize and A·E/Length do not produce
			// finite values.
			this.Length = (temp[0].Point-temp[1].Point).Length();

			//set matrice di riferimento
			this.ReferenceSystem.e1 = temp[1].Point - temp[0].Point;
			this.ReferenceSystem.e1 = Microsoft.Xna.Framework.Vector3.Normalize(this.ReferenceSystem.e1);

			Microsoft.Xna.Framework.Vector3 iniVec = new Microsoft.Xna.Framework.Vector3();
			// also it is not necessary that y (e2) and z (e3) are contained in a vertical plane, here it is assumed, so set e3 = Z ^ e1
			if(Math.Abs(this.ReferenceSystem.e1.Z) > 0.9) {
				// the element belongs to flat plane
				// e2 = 1, 0, 0 ^ e1
				iniVec.X = 1;
				iniVec.Y = 0;
				iniVec.Z = 0;
			}
			else {
				// e2 = 0, 0, 1 ^ e1
				iniVec.X = 0;
				iniVec.Y = 0;
				iniVec.Z = 1;
			}
			// computing e2, visual direction
			this.ReferenceSystem.e2 = Microsoft.Xna.Framework.Vector3.Cross(this.ReferenceSystem.e1, iniVec);
			this.ReferenceSystem.e2 = Microsoft.Xna.Framework.Vector3.Normalize(this.ReferenceSystem.e2);
			// computing e3, vertical direction local z
			this.ReferenceSystem.e3 = Microsoft.Xna.Framework.Vector3.Cross(this.ReferenceSystem.e1, this.ReferenceSystem.e2);

			return true;
		}
		/// <summary>
		/// For each end, each of the node's three reference axes is projected onto the truss axis.
		/// Where the projection s exceeds AfferenceToll, that axis's degrees of freedom are
		/// appended with their alfa scaled by s, so an aligned axis contributes fully (s = 1) and a
		/// perpendicular one is skipped. The computational nodes and their own Aff lists must
		/// already be set up. The method returns 0 in every case.
		/// </summary>
		public override int ComputeAff(int gdl) {
			ModelLibrary.Collections C = Model.GetIstance().Collections;
			Truss t = this;

			int i;
			int j;
			int k;

			NodeC[] pN = new NodeC[dimAffTot];
			pN[0] = C.NodeC.Get(t.NodeCKeys[0]).GetAs<NodeC>();
			pN[1] = C.NodeC.Get(t.NodeCKeys[1]).GetAs<NodeC>();

			AfferenceMatrix.Init(t.Aff, t.GetDimAffTot());

			for(k = 0; k < dimAffTot; k++) {
				for(i = 0; i < 3; i++) {
					double s = Vector3.Dot(pN[k].ReferenceSystem.Get(i), t.ReferenceSystemE1);
					if(Math.Abs(s) > DefaultValues.AfferenceToll) {
						for(j = 0; j < pN[k].Aff[i].N; j++) {
							t.Aff[k].Add_Gdl(pN[k].Aff[i].Read_Gdl(j));
							t.Aff[k].Add_Alfa(pN[k].Aff[i].Read_Alfa(j) * s);
						}
					}
				}
			}

			return 0;
		}
		#endregion // Metodi predefiniti

		#region Constructor
		/// <summary>
		/// Both key arrays are created here so that the NodeKey/NodeCKey setters work before any
		/// data is loaded.
		/// </summary>
		public Truss():base() {
			this.NodeKeys = new int[2];
			this.NodeCKeys = new int[2];
			this.TypeElem = ElementTypeEnum.Truss;
		}
		#endregion // Constructor

		#region Methods
		/// <summary>
		/// The spring's stiffness is K_sp = A·E/Length; for example A = 2, E = 100 and Length = 4
		/// give 50.
		/// </summary>
		public void SetSpringTruss() {
			ModelLibrary.Collections C = Model.GetIstance().Collections;
			Truss myS = this;

			IEnumerable<ConstitutiveLawBase> cl = C.ConstitutiveLaws.Cast<ConstitutiveLawBase>().Where(x => x.MaterialKey == myS.MaterialKey);
			// Logger.Log is called, and if it returns, First on an empty sequence throws
			// InvalidOperationException.
			if(cl.Count() == 0) {
				Logger.Log("Error in TrussOperation>SetSpringTruss: ConstitutiveLaw not found", DebugLevel.Throws);
			}
			ConstitutiveLawBase constitutiveLaw = cl.First();

			double K_sp = myS.A * constitutiveLaw.E / myS.Length;

			// When compression is disabled, an elastic or inverted-plasticity law is replaced by
			// an InvertedPlasticity spring; otherwise the spring takes the law's own type.
			if(constitutiveLaw.Type == SpringTypeEnum.LinearElastic || constitutiveLaw.Type == SpringTypeEnum.InvertedPlasticity) {
				// since constitutive law is elastic or inverted plasticity, spring must resist only to traction
				if(!myS.ResistsCompression) {
					// spring resists after traction
					myS.Spring = SpringOperations.NewSpring(SpringTypeEnum.InvertedPlasticity);
				} else {
					// spring resists to traction and compression
					myS.Spring = SpringOperations.NewSpring(constitutiveLaw.Type);
				}
				myS.Spring.Area = myS.A;
				myS.Spring.Length = myS.Length;

				myS.Spring.SetTrussSpring(K_sp, constitutiveLaw, myS.ResistsCompression);
			} else {
				// if constitutive law is steel then the element resists both traction and compression
				Spring s = null;
				// Any law type other than the two above is cast to ConstitutiveLawSteel, so a law
				// of another class throws InvalidCastException here; the spring then comes from
				// the fiber section through the out parameter.
				ConstitutiveLawSteel constLawSteel = (ConstitutiveLawSteel)constitutiveLaw;
				constLawSteel.Steel.SetFiberSection(SpringPurposeEnum.Truss, 0, myS.Key, myS.TypeElem, myS.A, myS.Length, out s);
				myS.Spring = s;
			}

			myS.Spring.SpringPurpose = SpringPurposeEnum.Truss;
			myS.Spring.Area = myS.A;
			myS.Spring.ParentKey = myS.Key;
			myS.Spring.ParentType = myS.TypeElem;

			// Must come after Spring is assigned, because SetInitial resets this spring and copies
			// its K into Status.
			myS.Status.SetInitial(myS);
		}
		public override int[] GetNodeKeysList() {
			return this._nodeKeys;
		}
		public override int[] GetNodeCKeysList() {
			return this._nodeCKeys;
		}
		public override Spring GetSpring() {
			return this._spring;
		}

		public override int GetMaterialKey() {
			return this._materialKey;
		}

		/// <summary>
		/// The two ends get equal and opposite values; a spring force of 10 gives F = (-10, 10).
		/// </summary>
		public override void SetResistingForce() {
			this.F[0] = -this.Spring.GetForce();
			this.F[1] = this.Spring.GetForce();
		}

		/// <summary>
		/// AssembleK reads the tangent stored here in Status.K, so this call has to precede
		/// assembly.
		/// </summary>
		public override void ComputeK(double alfa) {
			Truss myS = this;
			// calcolo di Ktan
			myS.Status.K = myS.Spring.GetK(alfa);
		}

		/// <summary>
		/// Position (0,0) is overwritten with -old K, and then the new K_tang is added, so it ends
		/// up holding the change; old 5 and new 3 leave -2 there.
		/// </summary>
		public void ComputeK(MatrixBase K_old) {
			Truss myS = this;
			// calcolo di Ktan con correzione
			K_old.Set(0, 0, -myS.Status.K);
			myS.Status.K = myS.Spring.K_tang;
			K_old.Set(0, 0, K_old.Read(0, 0) + myS.Status.K);
		}

		/// <summary>
		/// Only the block pairs (0,0), (0,1) and (1,1) are visited, because j starts at k.
		/// Degree-of-freedom numbers are 1-based and are shifted to 0-based indices. Each term is
		/// ±K times the two alfa weights, and k == j tells SumK that the block is diagonal. The
		/// lock serialises additions when several elements share LS.
		/// </summary>
		public override void AssembleK(LinearSystem LS) {
			Truss myS = this;
			int k;
			int j;
			int ip;
			int iq;
			double k_ij;
			for(k = 0; k < dimAffTot; k++) {
				for(j = k; j < dimAffTot; j++) {

					for(ip = 0; ip < myS.Aff[k].N; ip++) {
						for(iq = 0; iq < myS.Aff[j].N; iq++) {

							int p = myS.Aff[k].Read_Gdl(ip) - 1;
							int q = myS.Aff[j].Read_Gdl(iq) - 1;

							k_ij = myS.Status.GetK(k, j, myS.Status.K) * myS.Aff[k].Read_Alfa(ip) * myS.Aff[j].Read_Alfa(iq);
							lock(LS) {
								LS.SumK(p, q, k_ij, k == j);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Marks the same (p, q) positions that AssembleK fills, so the mask has to be built from
		/// the same Aff lists.
		/// </summary>
		public void ComputeMaskK(MaskMatrix MaskK) {
			Truss myS = this;
			int p;
			int q;
			int k;
			int j;
			int ip;
			int iq;

			for(k = 0; k < dimAffTot; k++) {
				for(j = k; j < dimAffTot; j++) {
					if(myS.Aff[k].N > 0 && myS.Aff[j].N > 0) {
						for(ip = 0; ip < myS.Aff[k].N; ip++) {
							for(iq = 0; iq < myS.Aff[j].N; iq++) {
								p = myS.Aff[k].Read_Gdl(ip) - 1;
								q = myS.Aff[j].Read_Gdl(iq) - 1;
								MaskK.Set(p, q);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// The spring force is subtracted at end 0 and added at end 1, each weighted by alfa, and
		/// then the force is zeroed so a repeated call adds nothing.
		/// </summary>
		public void DownLoadSpring(ref Truss t, ref double[] F_glo) {
			int j;
			double F = t.Spring.F;

			for(j = 0; j < t.Aff[0].N; j++) {
				F_glo[t.Aff[0].Read_Gdl(j) - 1] -= F * t.Aff[0].Read_Alfa(j);
			}
			for(j = 0; j < t.Aff[1].N; j++) {
				F_glo[t.Aff[1].Read_Gdl(j) - 1] += F * t.Aff[1].Read_Alfa(j);
			}

			t.Spring.F = 0;
		}

		public void Commit() {
			this.Spring.Commit();
		}

		/// <summary>
		/// The current increment is added into U in the same way as UpdateUElem, while only the
		/// spring returns to its committed state.
		/// </summary>
		public void revertToLastCommit(LinearSystem LS) {
			Truss myS = this;
			for(int i = 0; i < 2; i++) {
				for(int j = 0; j < myS.Aff[i].N; j++) {
					myS.Status.U[i] += LS.GetX(myS.Aff[i].Read_Gdl(j) - 1) * myS.Aff[i].Read_Alfa(j);
				}
			}
			// Displacements are updated with the last increment while the spring goes back to its
			// last committed state.
			this.Spring.RevertToLastCommit();
		}

		/// <summary>
		/// With no Gdl, the fast path uses sign -1 at end 0 and +1 at end 1 and adds
		/// -sign·force·alfa, so a force of 10 with alfa 1 adds +10 at end 0 and -10 at end 1, the
		/// opposite of the values SetResistingForce stores in F.
		/// </summary>
		public override void GetResistingForce(LinearSystem LS, int? Gdl = null) {
			if(Gdl != null) {
				// slow mode
				base.GetResistingForce(LS, Gdl);
				return;
			}

			//superfast mode
			int h = 0;
			for(int k = 0; k < dimAffTot; k++)
				for(int j = 0; j < Aff[k].N; j++) {
					double sign = 1;
					if(k == 0) {
						sign *= -1;
					}

					h = Aff[k].Read_Gdl(j) - 1;
					LS.Sumb(h, -sign * this.Spring.GetForce() * Aff[k].Read_Alfa(j));
				}
		}

		/// <summary>
		/// Increments are added into U for each end, and the spring's elongation is U[1] − U[0];
		/// for example U = (0.1, 0.3) sets 0.2 as the trial strain.
		/// </summary>
		public override void UpdateDomain(LinearSystem A, Objects.Analyses.IntegratorState state) {
			// trial state
			for(int i = 0; i < 2; i++) {
				for(int j = 0; j < Aff[i].N; j++) {
					Status.U[i] += A.GetX(Aff[i].Read_Gdl(j) - 1) * Aff[i].Read_Alfa(j);
				}
			}
			this.Spring.U = this.Status.U[1] - this.Status.U[0];
			this.Spring.setTrialStrain(this.Spring.U);
		}

		#region Eulero Implicito

		/// <summary>
		/// Same accumulation as UpdateDomain, but the spring is left untouched.
		/// </summary>
		public override void UpdateUElem(LinearSystem A) {
			//aggiorna U
			int h = 0;
			for(int i = 0; i < 2; i++) {
				for(int j = 0; j < Aff[i].N; j++) {
					h = Aff[i].Read_Gdl(j) - 1;
					Status.U[i] += A.GetX(h) * Aff[i].Read_Alfa(j);
				}
			}
		}
		#endregion
		#endregion
	}
}
