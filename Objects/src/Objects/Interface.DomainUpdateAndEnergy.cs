/*
 * Updates an interface element after each linear solve and reports its energies. UpdateDomain
 * reads the solution increments from the LinearSystem through the Aff maps and adds them to the
 * local displacements. It then moves three groups of springs with those increments: transverse
 * springs on an Nrow by Ncol grid, one in-plane slip spring and two out-of-plane slip springs.
 * Commit and ComputeEnergy act on those same groups. SetInterfaceTest sets frot and csi, and
 * AssembleC, alfa and ComputeInterfaceEvd read them, so SetInterfaceTest must run first. QuadInfo
 * keeps a quad's node lists and an axis-aligned bounding box of their end points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using Microsoft.Xna.Framework;
using MatrixManager;
using ModelLibrary;
using Objects.Analyses;
using TeltaZo;
using UtilityLibrary;
using UtilityLibrary.Tipi;
using Pos = TeltaZo.Point3d;
using Objects.ElementStates;

namespace Objects {
	public partial class Interface : ComputationalElement {

        /// <summary>
        /// Holds the six node lists of a quad and the bounding box around their end points, so that
        /// two quads can be tested for overlap cheaply.
        /// </summary>
        private class QuadInfo
        {
            internal Quad quad;
            internal List <Vector3> [] vNodeList = new List <Vector3> [6];
            internal int []vn1Key = new int[6], vn2Key = new int[6];
            internal Vector3[] vn1 = new Vector3[6], vn2 = new Vector3[6];
            /// <summary>
            /// Each coordinate starts as Defs.Null and takes the first point's value through the
            /// IsNull checks. After that it only moves outward.
            /// </summary>
            private Pos pMin = Defs.Null;
            private Pos pMax = Defs.Null;

            internal QuadInfo(Model model, Quad quad)
            {
                this.quad = quad;
                for (int i = 0; i < 6; i++)
                {
                    vNodeList[i] = quad.GetNodeList(i, out vn1[i], out vn2[i], out vn1Key[i], out vn2Key[i]);
                    // Take(i + 1) scans entries 0 to i again on every pass. Points already seen
                    // cannot change the box, and after the sixth pass all six end points of vn1
                    // and vn2 are included.
                    foreach (var p in vn1.Take(i + 1))
                    {
                        Pos p1 = p.ToPlot();
                        if (Defs.IsNull(pMin.x) || pMin.x > p1.x) pMin.x = p1.x;
                        if (Defs.IsNull(pMin.y) || pMin.y > p1.y) pMin.y = p1.y;
                        if (Defs.IsNull(pMin.z) || pMin.z > p1.z) pMin.z = p1.z;

                        if (Defs.IsNull(pMax.x) || pMax.x < p1.x) pMax.x = p1.x;
                        if (Defs.IsNull(pMax.y) || pMax.y < p1.y) pMax.y = p1.y;
                        if (Defs.IsNull(pMax.z) || pMax.z < p1.z) pMax.z = p1.z;
                    }
                    foreach (var p in vn2.Take(i + 1))
                    {
                        Pos p1 = p.ToPlot();
                        if (Defs.IsNull(pMin.x) || pMin.x > p1.x) pMin.x = p1.x;
                        if (Defs.IsNull(pMin.y) || pMin.y > p1.y) pMin.y = p1.y;
                        if (Defs.IsNull(pMin.z) || pMin.z > p1.z) pMin.z = p1.z;

                        if (Defs.IsNull(pMax.x) || pMax.x < p1.x) pMax.x = p1.x;
                        if (Defs.IsNull(pMax.y) || pMax.y < p1.y) pMax.y = p1.y;
                        if (Defs.IsNull(pMax.z) || pMax.z < p1.z) pMax.z = p1.z;
                    }
                }
            }

            /// <summary>
            /// Works as an axis-aligned box overlap test that fails only when the boxes are apart
            /// on some axis. Equal bounds count as touching: pMin.x = 2 against qi2.pMax.x = 2 is
            /// not rejected.
            /// </summary>
            internal bool Touchs(QuadInfo qi2) {
                if (pMin.x > qi2.pMax.x || pMin.y > qi2.pMax.y || pMin.z > qi2.pMax.z) return false;
                if (pMax.x < qi2.pMin.x || pMax.y < qi2.pMin.y || pMax.z < qi2.pMin.z) return false;
                return true;
            }
        }

        public delegate void LogEventHandler(string sender);
        public delegate void ProgressEventHandler(double sender);
        public static float SlidActiveValMin=0, SlidActiveValMax=1f, SlidActiveUyMax = 10f;
        public static bool ShowSlidResponse = false;
        public static float ShowSlidResponseThickness = 2;


		public override void UpdateDomain(LinearSystem LS, IntegratorState state)
		{
            Collections c = Model.GetIstance().Collections;
			Interface inter = this;

			int i;
			for (i = 0; i < inter.DimAffTot; i++) {
				for (int k = 0; k < inter.Aff[i].N; k++) {
					// Read_Gdl returns a 1-based index, so 1 is subtracted before reading the
					// solution vector X.
					int gdl = inter.Aff[i].Read_Gdl(k) - 1;
					inter.Status.U[i] += LS.GetX(gdl) * inter.Aff[i].Read_Alfa(k);
				}
			}

            double du_ZaInf, du_ZaSup;
			// In the unconstrained case the two side increments are plain differences, 3 minus 0
			// and 2 minus 1. In the constrained case index 0 is the centre value and index 1 is
			// scaled by Length/2 on each side. With Length = 2, du0 = 1 and du1 = 0.5, the
			// subtracted values are 0.5 and 1.5.
			if (!inter.InterfacciaVincolata())
			{
				du_ZaInf = inter.Status.Compute_du(ref inter, ref LS, 3) - inter.Status.Compute_du(ref inter, ref LS, 0);
				du_ZaSup = inter.Status.Compute_du(ref inter, ref LS, 2) - inter.Status.Compute_du(ref inter, ref LS, 1);
			}
			else
			{
				du_ZaInf = inter.Status.Compute_du(ref inter, ref LS, 3) - (inter.Status.Compute_du(ref inter, ref LS, 0) - inter.Status.Compute_du(ref inter, ref LS, 1) * inter.Length / 2);
				du_ZaSup = inter.Status.Compute_du(ref inter, ref LS, 2) - (inter.Status.Compute_du(ref inter, ref LS, 0) + inter.Status.Compute_du(ref inter, ref LS, 1) * inter.Length / 2);
			}
			double du_Uinf= inter.Status.Compute_du(ref inter, ref LS, 4);
			double du_Usup= inter.Status.Compute_du(ref inter, ref LS, 5);


			for (i = 0; i < inter.Nrow; i++)
			{
				for (int j = 0; j < inter.Ncol; j++)
				{
					// Resp è il valore della risposta sswing
					double Resp = (du_ZaInf * inter.Getdj(i, j) + du_ZaSup * inter.Getdi(i, j)) / inter.Length - (du_Usup-du_Uinf)  * inter.EccSpring(i, j);


					inter.Trasv_1[inter.idx(i, j)].U += Resp;
					// U holds the running total, and the spring receives that total as its trial
					// strain, not the increment alone.
					inter.Trasv_1[inter.idx(i, j)].setTrialStrain(inter.Trasv_1[inter.idx(i, j)].U);
				}
			}
			// The in-plane slip is the difference of the first two local entries after the
			// DimAff[0] block.
			int adrU0 = inter.DimAff[0];
			int adrU1 = inter.DimAff[0] + 1;
			double dui0 = inter.Status.Compute_du(ref inter, ref LS, adrU0) - inter.Status.Compute_du(ref inter, ref LS, adrU1);
			inter.Slid[0].U += dui0;
			// Both Coulomb spring types receive the normal displacement, and the current contact
			// area when they check it, so these values are in place when setTrialStrain is called.
			var sc02 = inter.Slid[0] as SpringCoulomb02;
			if (sc02!=null) {
				sc02.DN = inter.ComputeDN(LS, true);
                if (sc02.CheckContactArea) {
					sc02.AreaCorrente = inter.ComputeAreaCorr(ref inter);
				}
			} else {
				var sc03 = inter.Slid[0] as SpringCoulomb03;
				if (sc03 != null) {
					sc03.DN = inter.ComputeDN(LS, true);
					if (sc03.CheckContactArea) {
						sc03.AreaCorrente = inter.ComputeAreaCorr(ref inter);
					}
				}
			}
			inter.Slid[0].setTrialStrain(inter.Slid[0].U);

			// Two relative slips are taken from the block after DimAff[0] + DimAff[1]. Each
			// out-of-plane spring interpolates linearly between them using its distance factor:
			// dist 0 gives dui0, dist 1 gives dui1, and 0.5 gives their mean.
			adrU0 = inter.DimAff[0] + inter.DimAff[1];
			adrU1 = inter.DimAff[0] + inter.DimAff[1] + 2;
			dui0 = inter.Status.Compute_du(ref inter, ref LS, adrU0) - inter.Status.Compute_du(ref inter, ref LS, adrU1);
			int adrU2 = inter.DimAff[0] + inter.DimAff[1] + 1;
			int adrU3 = inter.DimAff[0] + inter.DimAff[1] + 3;
			double dui1 = inter.Status.Compute_du(ref inter, ref LS, adrU2) - inter.Status.Compute_du(ref inter, ref LS, adrU3);
			double dist0 = 0;
			double dist1 = 0;
			ComputeDistSpring(inter, ref dist0, ref dist1);
			inter.SlidOutPlan[0].U += dui0+(dui1-dui0) * dist0 ;
			inter.SlidOutPlan[1].U += dui0 + (dui1 - dui0) * dist1;

			// The type of spring 0 decides how both springs are handled. Each of the two receives
			// half of DN and half of the contact area.
			if (inter.SlidOutPlan[0] is SpringCoulomb02) {
				SpringCoulomb02 sc02_1 = (SpringCoulomb02)inter.SlidOutPlan[0];
				SpringCoulomb02 sc02_2 = (SpringCoulomb02)inter.SlidOutPlan[1];
				sc02_2.DN = sc02_1.DN = 0.5 * inter.ComputeDN(LS, true);
				if (sc02_1.CheckContactArea) {
					sc02_2.AreaCorrente = sc02_1.AreaCorrente = 0.5 * inter.ComputeAreaCorr(ref inter);
				}
			}else if (inter.SlidOutPlan[0] is SpringCoulomb03) {
				SpringCoulomb03 sc03_1 = (SpringCoulomb03)inter.SlidOutPlan[0];
				SpringCoulomb03 sc03_2 = (SpringCoulomb03)inter.SlidOutPlan[1];
				sc03_2.DN = sc03_1.DN = 0.5 * inter.ComputeDN(LS, true);
				if (sc03_1.CheckContactArea) {
					sc03_2.AreaCorrente = sc03_1.AreaCorrente = 0.5 * inter.ComputeAreaCorr(ref inter);
				}
			}

			inter.SlidOutPlan[0].setTrialStrain(inter.SlidOutPlan[0].U);
			inter.SlidOutPlan[1].setTrialStrain(inter.SlidOutPlan[1].U);

			// The first parent is checked before the second. Only a restraint parent can trigger
			// the F0 update.
			Restraint restr=null;
			if (inter.ParentTypeElement1 == ElementTypeEnum.Restraint) {
				restr = c.Restraints.Get(inter.ParentElementKey1).GetAs<Restraint>();
			}else if (inter.ParentTypeElement2 == ElementTypeEnum.Restraint){
				restr = c.Restraints.Get(inter.ParentElementKey2).GetAs<Restraint>();
			}
			if (restr!=null) {
				// Limited to iteration 1, so each hysteretic spring's F0 grows by F0_Target times
				// IncrMult once per increment, not at every iteration.
				if (restr.isGeo && state.Iteration == 1) {
					for (i = 0; i < inter.Nrow; i++) {										
						for (int j = 0; j < inter.Ncol; j++) {
							if (inter.Trasv_1[inter.idx(i, j)] is SpringHysteretic) {
								SpringHysteretic sh = inter.Trasv_1[inter.idx(i, j)] as SpringHysteretic;
								sh.F0 += sh.F0_Target*state.IncrMult;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Commits every spring in all three groups, so their trial states become the committed
		/// ones.
		/// </summary>
		public virtual void Commit() {

			for (int i = 0; i < Trasv_1.Count(); i++) {
				Trasv_1[i].Commit();
			}
			for (int j = 0; j < Slid.Count(); j++) {
				Slid[j].Commit();
			}
			for (int k = 0; k < SlidOutPlan.Count(); k++) {
				SlidOutPlan[k].Commit();
			}
		}

		/// <summary>
		/// Sums the elastic, plastic and total energy of the Nrow*Ncol transverse springs, Slid[0]
		/// and both out-of-plane springs. The outputs are zeroed first.
		/// </summary>
		public void ComputeEnergy(out double dEelastic, out double dEplastic, out double dEtot) {
			double dEe,dEp,dEt;
			var Interface=this;
			dEelastic =dEplastic=dEtot = 0;
			int i;
			for (i = 0; i < Interface.Nrow * Interface.Ncol; i++) {
				Interface.Trasv_1[i].ComputeEnergy(out dEe, out dEp, out dEt);
				dEelastic += dEe;
				dEplastic += dEp;
				dEtot += dEt;
			}
			double dE_Slid_e, dE_Slid_p, dE_Slid_t;
			Slid[0].ComputeEnergy(out dE_Slid_e, out dE_Slid_p, out dE_Slid_t);
			dEelastic += dE_Slid_e;
			dEplastic += dE_Slid_p;
			dEtot += dE_Slid_t;
			double dE_SlidPlan1_e, dE_SlidPlan1_p, dE_SlidPlan1_t;
			SlidOutPlan[0].ComputeEnergy(out dE_SlidPlan1_e, out dE_SlidPlan1_p, out dE_SlidPlan1_t);
			dEelastic += dE_SlidPlan1_e;
			dEplastic += dE_SlidPlan1_p;
			dEtot += dE_SlidPlan1_t;
			double dE_SlidPlan2_e, dE_SlidPlan2_p, dE_SlidPlan2_t;
			SlidOutPlan[1].ComputeEnergy(out dE_SlidPlan2_e, out dE_SlidPlan2_p, out dE_SlidPlan2_t);
			dEelastic += dE_SlidPlan2_e;
			dEplastic += dE_SlidPlan2_p;
			dEtot += dE_SlidPlan2_t;
		}

		/// <summary>
		/// Stiffness-proportional damping factor 2*csi/frot, using the values set by
		/// SetInterfaceTest.
		/// </summary>
		public double alfa {
			get { return 2 * csi / frot; }
		}


		/// <summary>
		/// Calcola le proprietà sismiche dell'interfaccia da passare poi all'assemblaggio della matrice di smorzamento.
		/// </summary>
		public void SetInterfaceTest(Collections Collections, int n1Key, int n2Key, int MaterialKey1, int MaterialKey2, Element e1, Element e2, List<Vector3> NodeList, int indFace1, int indFace2)
		{
			// The quad always comes from ParentElementKey2. kTot is the first transverse spring's
			// stiffness per unit area scaled by 1e9, and Ix divides that factor back out.
			Quad q = Model.GetIstance().Collections.Quads[ParentElementKey2];
			double kTot = this.Trasv_1[idx(0, 0)].GetK(0) / this.Trasv_1[idx(0, 0)].Area*Math.Pow(10, 9);
			double Ix = (1.0 / 12) * kTot / (Math.Pow(10, 9)) * Math.Pow(q.Thickness1, 3) * q.Length1;
			// A centroidal term plus mass times (Length2/2)², the parallel-axis shift to an edge.
			double Jt = 1.0 / 12 * q.GetMass() * (Math.Pow(q.Length2, 2) + Math.Pow(q.Thickness1, 2)) + q.GetMass() * Math.Pow(q.Length2 / 2, 2);
			frot = 1.0 / (2 * Math.PI) * Math.Sqrt(Ix / Jt);
			// Multiplying the frequency by 2π leaves frot as the angular value sqrt(Ix/Jt).
			frot = frot * 2 * Math.PI;

			double R = 0.973;

			// R is below 1, so Log(R) is negative and the leading minus sign makes csi positive
			// for positive dimensions and kTot.
			csi = -0.000292 * Math.Pow(q.Length2 / q.Thickness1, 0.935)* Math.Pow(kTot, 0.343) * Math.Log(R);
		}

		/// <summary>
		/// Returns the weight of local index idx in a spring's response. These are the Resp
		/// coefficients from UpdateDomain when Getdj equals Length minus Getdi. For example, with e
		/// = Length/4 in the unconstrained case, indices 0 to 3 give -0.75, -0.25, 0.25 and 0.75.
		/// Any other idx returns 0.
		/// </summary>
		public double GetShapeFunction(int idx, int row, int col) {
			double dRes = 0;
			double e = Getdi(row, col);
			if (this.InterfacciaVincolata()) {
				if (idx == 0) {
					dRes = -1;
				} else if (idx == 1) {
					dRes = Length / 2 - e;
				} else if (idx == 2) {
					dRes = e / Length;
				}
				else if (idx == 3) {
					dRes = 1 - e / Length;
				}
				else if (idx == 4) {
					dRes = -EccSpring(row, col);
				}else if (idx == 5) {
					dRes = EccSpring(row, col);
				}
			}
			else
			{
				if (idx == 0) {
					dRes = -1 + e / Length;
				}
				else if (idx == 1) {
					dRes = -e / Length;
				}
				else if (idx == 2) {
					dRes = e / Length;
				}
				else if (idx == 3) {
					dRes = 1 - e / Length;
				}
				else if (idx == 4) {
					dRes = -EccSpring(row, col);
				} else if (idx == 5) {
					dRes = EccSpring(row, col);
				}
			}
			return dRes;
		}

		



		/// <summary>
		/// Runs only for a constrained interface. It scales the upper triangle of the first
		/// DimAff[0] stiffness block by alfa and scatters it into C through the Aff maps, flagging
		/// diagonal pairs with true. The lock serialises writes to the shared LinearSystem.
		/// </summary>
		public override void AssembleC(LinearSystem LS) {

			if (this.InterfacciaVincolata()) {

				int i, j, gI, gJ, k,l;
				double alfa = (2 * this.csi) / this.frot;
				for (i = 0; i < this.DimAff[0]; i++) {
					for (j = i; j < this.DimAff[0]; j++) {
						var kSis = this.Status.K.Read(i, j) * alfa;
						if (Aff[i].N > 0 && Aff[j].N > 0) {
							for (k = 0; k < Aff[i].N; k++) {
								for (l = 0; l < Aff[j].N; l++) {
									gI = Aff[i].Read_Gdl(k) - 1;
									gJ = Aff[j].Read_Gdl(l) - 1;
									lock (LS) {
										if (i == j) {
											LS.SumC(gI, gJ, kSis * Aff[i].Read_Alfa(k) * Aff[j].Read_Alfa(l), true);
										}
										else {
											LS.SumC(gI, gJ, kSis * Aff[i].Read_Alfa(k) * Aff[j].Read_Alfa(l), false);
										}
									}
								}
							}
						}
					}
				}
			}
		}
		public void Computed(int step, string name) {
		}

		/// <summary>
		/// Adds up the damping work over a step. Velocities and displacement increments since the
		/// last commit are projected onto the local entries, and the damping force is recomputed as
		/// alfa*K*V. The work uses the trapezoid rule: with an old force of 2, a new force of 4 and
		/// deltaU = 0.1, it adds 0.3.
		/// </summary>
		public double ComputeInterfaceEvd(Vector U, Vector V, Vector U_commited, int step, string name) {
			int gJ;

			double[] deltaU = new double[this.DimAff[0]];
			// Cloned before Fd is overwritten below, so Fs0 keeps the damping force from the
			// previous call.
			double[] Fs0 = Status.Fd.Clone() as double[];
			double Vd_Int;

			for (int row = 0; row < this.DimAff[0]; row++) {

				this.Status.V[row] = 0;
				for (int k = 0; k < this.Aff[row].N; k++) {
					gJ = this.Aff[row].Read_Gdl(k) - 1;
					this.Status.V[row] += V[gJ] * this.Aff[row].Read_Alfa(k);
					deltaU[row] += (U[gJ] - U_commited[gJ]) * this.Aff[row].Read_Alfa(k);
				}
			}

			for (int row = 0; row < this.DimAff[0]; row++) {

				this.Status.Fd[row] = 0;
				for (int col = 0; col < this.DimAff[0]; col++) {
					this.Status.Fd[row] += alfa * this.Status.K[row, col] * this.Status.V[col];
				}
			}


			Vd_Int = 0;
			for (int i = 0; i < this.DimAff[0]; i++) {
				Vd_Int += 0.5 * (Fs0[i] + this.Status.Fd[i]) * deltaU[i];
			}

			this.Status.Evd += Vd_Int;
			return Vd_Int;
		}

    }
}
