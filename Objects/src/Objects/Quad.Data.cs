/*
 * Builds and maintains a quad element of the model: it exposes the keys, spring and afference rows
 * the solver side reads, turns the material's constitutive laws into one diagonal spring, and
 * produces the element's mass contribution. SetDiagonalQuad picks the Arch, Bed and Joints laws
 * matching MaterialKey, gets the diagonal stiffness from GetDiagonalStiffness and the yield forces
 * from SetNonLinearProperties, then configures the spring by its type; ReSetQuad reruns it at
 * construction stages. _ComputeLocalMassfromSelfWeight builds a mass matrix over the afference
 * rows, and ComputeMaskM and AssembleM scatter it into global dofs through the same nonzero
 * filter, so mask and assembled entries match. AddInCollection rejects coincident quads
 * (CatchSame) and quads failing Init before inserting, while Delete queues nodes and restraints in
 * the indirect selection before removing the quad.
 */
using MatrixManager;
using ModelLibrary;
using Objects.ConstitutiveLaw;
using Objects.Material;
using TeltaZo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using UtilityLibrary;
using UtilityLibrary.CSML;
using Matrix = UtilityLibrary.CSML.Matrix;
using UtilityLibrary.Matematics;
using UtilityLibrary.Tipi;
using Microsoft.Xna.Framework;
using EventLoggerAndDebug;
using ModelManagement;
using ModelManagement.ComputationalElementsOperations;

namespace Objects
{
    public partial class Quad : ComputationalElement
    {
        /// <summary>
        /// Aff holds the afference rows; the mass and mask routines size their local matrices by
        /// Aff.Count and map each row to global dofs through its N entries.
        /// </summary>
        [SerializeList("AfferenceMatrices", false, false, 0, "AfferenceMatrix", false, false)]
        public override List<AfferenceMatrix> Aff
        {
            get { return _aff; }
            set { _aff = value; }
        }

        public override int GetMaterialKey()
        {
            return _materialKey;
        }

        public override int[] GetNodeKeysList()
        {
            return NodeKeys;
        }

        public override Vector3 GetG()
        {
            return G;
        }

        public override Spring GetSpring()
        {
            return _spring;
        }

        /// <summary>
        /// Spring is replaced by a new instance on every call, so any state of the previous spring
        /// is lost; MaterialKey must already hold the wanted material, as ReSetQuad ensures.
        /// </summary>
        public virtual void SetDiagonalQuad()
        {
            Collections Collections = Model.GetIstance().Collections;
            Quad quad = this;
            // _volume is reset to TeltaZo.Defs.Null before Volume is read by GetDiagonalStiffness,
            // SetNonLinearProperties and the fracture-energy branch below.
            _volume = TeltaZo.Defs.Null;

            //take the constitutive law for the orthogonal and diagonal springs from the computational elements collection
            ConstitutiveLawBase StoneLaw = new ConstitutiveLawBase();
            ConstitutiveLawBase MortarLaw = new ConstitutiveLawBase();
            ConstitutiveLawBase JointsLaw = new ConstitutiveLawBase();

            // Each matching law is cloned, so PropOrthotropyParameter and later edits leave the
            // collection's law untouched; if several laws share a collocation the last one
            // enumerated wins, and a collocation with no match keeps the default
            // ConstitutiveLawBase created above.
            foreach (ConstitutiveLawBase LC in Collections.ConstitutiveLaws)
            {
                if (LC.MaterialKey == quad.MaterialKey && LC.Collocation == ConstitutiveLawCollocation.Arch)
                    StoneLaw = LC.Clone() as ConstitutiveLawBase;

                if (LC.MaterialKey == quad.MaterialKey && LC.Collocation == ConstitutiveLawCollocation.Bed)
                    MortarLaw = LC.Clone() as ConstitutiveLawBase;

                if (LC.MaterialKey == quad.MaterialKey && LC.Collocation == ConstitutiveLawCollocation.Joints)
                    JointsLaw = LC.Clone() as ConstitutiveLawBase;
            }

            //modify constitutive law for applying the orthotropy
            MortarLaw.PropOrthotropyParameter(0.5 * Math.Pow(2, 0.5), 0.5 * Math.Pow(2, 0.5), JointsLaw);

            //initialize a generic spring of the same type chosen for the orthogonal springs
            quad.Spring = SpringOperations.NewSpring(StoneLaw.Type);
            // The spring class comes from StoneLaw.Type, so the switch below branches on the stone
            // law's type, not the mortar's.
            quad.Spring.Length = quad.DAlfa2DDiag();

            //calculate the stiffness of the diagonal elements
            double fy_0 = GetDiagonalStiffness(MortarLaw.E, StoneLaw.E);
            //look for the constitutive law to apply to the diagonal springs
            double[] eps = new double[2];
            // L equals the spring length and the c used in GetDiagonalStiffness; strain-like law
            // parameters (U_r, PlasticStrainRatio, Eps_u_t, Eps_u_c) are multiplied by L to become
            // displacements of the diagonal.
            double L = quad.DAlfa2DDiag();

            // A spring type not listed, or a Coulomb-type spring whose stone law is not
            // ConstitutiveLawCoulomb, gets no SetQuadDiagonal call; only SetSpringProperty at the
            // end is applied.
            switch (quad.Spring.Type)
            {
                case SpringTypeEnum.LinearElastic:
                    quad.Spring.SetQuadDiagonal(fy_0, null, 0, null, 0, 0, 0, 1, 1, ShearYieldingDomainEnum.Linear, false, 0);
                    // Area is chosen so that StoneLaw.E * Area / Length gives back fy_0: fy_0 =
                    // 2666.7, Length = 0.5 and E = 2000 give Area = 0.6667, and 2000 * 0.6667 /
                    // 0.5 = 2666.7.
                    quad.Spring.Area = fy_0 * quad.Spring.Length / StoneLaw.E;
                    break;
                case SpringTypeEnum.Coulomb02:
                case SpringTypeEnum.ElasticTensionSurface:
                    if (StoneLaw is ConstitutiveLawCoulomb)
                    {
                        ConstitutiveLawCoulomb LawC = (ConstitutiveLawCoulomb)StoneLaw;
                        //linear law for the stone in shear, see
                        //“Seismic Performance of Masonry Buildings (Stone vs Clay): A Review on Cyclic Behavior,” 
                        //vol. 14, n. 8, 2021, doi: 10.3390/sym13081330.
                        double Fy_max = 10 * LawC.Fy_0;

                        // The compression limit defaults to ten times the stone's Fy_0; an
                        // elasto-plastic mortar law replaces it with its own Fy_c.
                        if (MortarLaw.Type == SpringTypeEnum.ElastoPlastic)
                            Fy_max = ((ConstitutiveLawElastoPlastic)MortarLaw).Fy_c;

                        // fy_diag[0] is the tensile force |Fy_0| * A_diag and fy_diag[1] the
                        // compressive one, negative; Volume 0.5, DAlfa2DDiag() 0.5, Fy_0 0.2 and
                        // Fy_max 2 give {0.2, -2}.
                        double[] fy_diag = SetNonLinearProperties(fy_0, MortarLaw.E, StoneLaw.E, LawC.Fy_0, Fy_max);
                        double eps_p;
                        if (LawC.FractureEnergy)
                        {
                            //See Circ. 10105
                            double fy = Math.Min(Math.Abs(fy_diag[0]), Math.Abs(fy_diag[1]));
                            // fy_0 acts as a stiffness, so eps_fy is the yield displacement; the
                            // fracture energy left after the elastic triangle 0.5 * fy * eps_fy is
                            // spent at constant force fy and added on top of it.
                            double eps_fy = fy / fy_0;
                            // Example: fy 10, fy_0 1000 and FractureEnergyShear * Volume 0.2 give
                            // eps_fy 0.01 and eps[0] = (0.2 - 0.05) / 10 + 0.01 = 0.025.
                            eps[0] = (masonry.FractureEnergyShear * Volume - 0.5 * fy * eps_fy) / (fy) + eps_fy;
                            // Compression mirrors tension, and in this branch the plastic limit
                            // eps_p equals the ultimate displacement.
                            eps[1] = -eps[0];
                            eps_p = eps[0];
                        }
                        else
                        {
                            // Without fracture energy U_r and PlasticStrainRatio scale with the
                            // diagonal length: U_r 0.004 on L 0.5 gives eps = {0.002, -0.002}.
                            eps[0] = LawC.U_r * L;
                            eps[1] = -eps[0];
                            eps_p = LawC.PlasticStrainRatio * L;
                        }
                        // Only Mu is rescaled, divided by cosAlfa; the other LawC ratios and flags
                        // pass through unchanged.
                        quad.Spring.SetQuadDiagonal(fy_0, fy_diag, LawC.Mu / cosAlfa, eps, LawC.PlasticStiffnessRatio, LawC.ReloadStiffnessRatio, LawC.MaxTensileRatio, LawC.PlasticStiffnessRatio2, eps_p, LawC.SubLaw, LawC.IsDuctilityFixed, LawC.Bcacovic);
                        // Unlike the linear and hysteretic branches, Area here does not come from
                        // fy_0 and E but from Diago2, Length1 and the mean thickness.
                        quad.Spring.Area = quad.Spring.Length * Diago2 / Length1 * Thickness.Average();
                    }
                    break;
                // Both curve types are set to Elastic before SetQuadDiagonal, and the yield forces
                // use the hysteretic law's own Fy_t and Fy_c instead of a default multiple.
                case SpringTypeEnum.Hysteretic:
                    {
                        //linear law for the stone in shear, see
                        //“Seismic Performance of Masonry Buildings (Stone vs Clay): A Review on Cyclic Behavior,” 
                        //vol. 14, n. 8, 2021, doi: 10.3390/sym13081330.
                        ConstitutiveLawHysteretic LawC = StoneLaw as ConstitutiveLawHysteretic;

                        ((SpringHysteretic)quad.Spring).TensileCurveType = HystereticTensileCurveTypeEnum.Elastic;
                        ((SpringHysteretic)quad.Spring).CompressiveCurveType = HystereticCompressiveCurveTypeEnum.Elastic;
                        double[] fy_diag = SetNonLinearProperties(fy_0, MortarLaw.E, StoneLaw.E, LawC.Fy_t, LawC.Fy_c);
                        // Unless the masonry shear law is FracturePlasticityActiveCompStrutGmax,
                        // ultimate displacements are the law's strain limits times L, compression
                        // negative and possibly of different size from tension; otherwise the
                        // yield displacement fy / fy_0 is extended by a fracture-energy term from
                        // the strut geometry and the result is mirrored.
                        if (masonry.ConstitutiveLawMasonryShear != ConstitutiveLawMasonryShearEnum.FracturePlasticityActiveCompStrutGmax)
                        {
                            eps[0] = LawC.Eps_u_t * L;
                            eps[1] = -LawC.Eps_u_c * L;
                        }
                        else
                        {
                            //Maximum shear strength for plasticity
                            double fy = Math.Min(Math.Abs(fy_diag[0]), Math.Abs(fy_diag[1]));
                            //Fracture energy
                            //Calculation of triangular rheology for the struts taking into account the angle of the diagonal strut, placed on the 
                            //major or minor side with respect to the non-zero support
                            eps[0] = fy / fy_0 + L * (2 / Length4) * (Sin3 / (Sin4 * Sin2 + Sin1 * Sin3)) * (masonry.FractureEnergyShear) / masonry.fvk0d;
                            eps[1] = -eps[0];
                        }
                        quad.Spring.SetQuadDiagonal(fy_0, fy_diag, 0, eps, 0, 1, 0, 1, 1, ShearYieldingDomainEnum.Linear, false, 0);
                        // Same Area rule as the linear case, so StoneLaw.E * Area / Length returns
                        // fy_0.
                        quad.Spring.Area = fy_0 * quad.Spring.Length / StoneLaw.E;
                    }
                    break;
                default:
                    break;
            }

            //set the spring property
            quad.Spring.SetSpringProperty(quad.Key, quad.TypeElem, 0, SpringPurposeEnum.Diagonal);
        }
        // Axial stiffness of the equivalent diagonal: k_d = G * Volume / c^2, with c = DAlfa2DDiag()
        // (diagonal elongation per unit shear strain), i.e. the panel shear stiffness G*t*l/h over
        // cos^2(alfa) for an l x h panel (cos(alfa) = l/d). The shear laws hold their modulus in E
        // (as MasonryMaterial's shear laws do); stone and mortar act in series in equal shares,
        // G = 2*Es*Em/(Es+Em), the plain modulus when they are equal or one law is missing (E = 0).
        private double GetDiagonalStiffness(double Emortar, double Estone)
        {
            double G;
            // Example: Es 2000 and Em 1000 give G = 2 * 2000 * 1000 / 3000 = 1333.3, and Volume
            // 0.5 with c 0.5 give 1333.3 * 0.5 / 0.25 = 2666.7; when both moduli are non-positive
            // G takes Estone unchanged.
            if (Emortar <= 0 || Emortar == Estone)
                G = Estone;
            else if (Estone <= 0)
                G = Emortar;
            else
                G = 2 * Estone * Emortar / (Estone + Emortar);

            double c = DAlfa2DDiag();
            return G * Volume / (c * c);
        }

        // Yield forces of the diagonal: strength times the diagonal's resisting section, the shear
        // section t*l projected on the diagonal (t*l/cos(alfa) = t*d for a rectangle), here
        // Volume / DAlfa2DDiag(); they reach fy_0 * c * f / G, the diagonal force at the yield shear
        // strain f / G. Tension positive, compression negative.
        private double[] SetNonLinearProperties(double fy_0, double Emortar, double Estone, double fy_t, double fy_c)
        {
            // Example: Volume 0.5 and DAlfa2DDiag() 0.5 give A_diag 1, so fy_t 0.2 and fy_c -2
            // become {0.2, -2}; Math.Abs discards the sign of either input.
            double A_diag = Volume / DAlfa2DDiag();
            return new double[] { Math.Abs(fy_t) * A_diag, -Math.Abs(fy_c) * A_diag };
        }
        /// <summary>
        /// Returns a non-negative shear limit for normal stress n: Coulomb gives cohesion + mu * n,
        /// Vertical gives 1.5 / Bcacovic * cohesion * sqrt(1 + n / (1.5 * cohesion)), and any other
        /// sub-law gives 0.
        /// </summary>
        private double TauLimite(ShearYieldingDomainEnum _SubLaw, double _cohesion, double _mu, double Bcacovic, double n)
        {
            double _Limite = 0;
            double lc = _cohesion;
            if (_SubLaw == ShearYieldingDomainEnum.Coulomb)
            {
                // Example: cohesion 0.1, mu 0.4 and n -0.5 give 0.1 - 0.2 = -0.1, clamped to 0.
                _Limite = Math.Max(0, lc + _mu * n);
            }
            else if (_SubLaw == ShearYieldingDomainEnum.Vertical)
            {
                // Example: cohesion 0.1, n 0.3 and Bcacovic 1.5 give tau2 = 1 + 0.3 / 0.15 = 3 and
                // a limit of 0.1 * 1.732 = 0.173; n = -0.3 gives tau2 = -1 and a limit of 0.
                double tau2 = 1 + n / (1.5 * lc);
                _Limite = (tau2 >= 0) ? 1.5 / Bcacovic * lc * Math.Sqrt(tau2) : 0;
            }

            // The final clamp keeps the result non-negative for any branch, for instance when a
            // negative Bcacovic flips the sign in the Vertical branch.
            if (_Limite < 0)
                _Limite = 0;

            return _Limite;
        }
        //put the quad in the collection creating the Node object and checking whether there are already other quad with the same connection nodes
        internal virtual bool CatchSame()
        {
            Quad quad = this;
            Collections C = Model.GetIstance().Collections;
            bool same = true;

            // This quad's keys and each candidate's pass through Operations.OrdinaVettore, and the
            // returned arrays are compared index by index over q.NodeKeys.Count() positions.
            int[] keys1 = Operations.OrdinaVettore(quad.NodeKeys);
            // This quad is not excluded from the scan, so the check must run before
            // C.Quads.Insert, as AddInCollection does; once inserted the quad would match itself.
            foreach (Quad q in C.Quads.Collection.Values)
            {
                int[] keys2 = Operations.OrdinaVettore(q.NodeKeys);

                // same restarts at true for each candidate; the first candidate equal at every
                // position ends the search with true, and an empty Quads collection gives false.
                same = true;
                for (int i = 0; i < q.NodeKeys.Count(); i++)
                {
                    same = same && (keys2[i] == keys1[i]);
                }
                if (same) return true;

                keys2 = null;
            }
            keys1 = null;

            return false;
        }

        /// <summary>
        /// Returns true when the quad was not added (coincident, or failing Init) and false after a
        /// successful insert.
        /// </summary>
        public override bool AddInCollection(bool WarningMessage = true)
        {
            Quad q = this;

            Collections C = Model.GetIstance().Collections;

            //controlla se ci sono altri elementi coincidenti con quello corrente
            if (q.CatchSame())
            {
                // Either way a coincident quad triggers
                // DeleteElementsInCollectionsIndirectSelected on C and a true return; only the
                // dialog depends on WarningMessage.
                if (WarningMessage)
                {
                    ModelManagement.JobDialogs.Show(() => MessageBoxWindow.Show("Quad is coincident with another existing Quad! The element will not be generated", Software.NameHiStrA,
                       MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK));
                    ModelSelector.DeleteElementsInCollectionsIndirectSelected(C);
                    return true;
                }
                else
                {
                    ModelSelector.DeleteElementsInCollectionsIndirectSelected(C);
                    return true;
                }
            }

            // Init(true, false) returning true counts as failure; the dialog names a zero-length
            // edge as the cause.
            if (q.Init(true, false))
            {
                if (WarningMessage)
                {
                    ModelManagement.JobDialogs.Show(() => MessageBoxWindow.Show("Unable to add Quad: Quad has an edge of zero length!", Software.NameHiStrA,
                     MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK));
                }
                ModelSelector.DeleteElementsInCollectionsIndirectSelected(C);
                return true;
            }
          
            // Only after both checks pass is the quad inserted, then registered in the indirect
            // selection under a fresh key and in its group objects.
            C.Quads.Insert(q);

            int keyInd = ModelSelector.CollectionsIndirectSelected.Quads.newKey;
            ModelSelector.CollectionsIndirectSelected.Quads.Collection.TryAdd(keyInd, q);
            GroupObjectOperations.AddInGroupObjects(C, q.KeyGroupObjects, q.Key, q.TypeElem);

            return false;
        }

        /// <summary>
        /// Applies a construction stage to this quad, as InterfaceOperations.ReSetInterfaces does
        /// for the interfaces: ChangeMaterial takes the stage material and rebuilds the diagonal
        /// spring, AddElements rebuilds it and turns it on, RemoveElements turns it off.
        /// </summary>
        public void ReSetQuad(Collections Collections, Analyses.Analysis an, Analyses.StageDefinition stage)
        {
            switch (stage.Operation)
            {
                case Analyses.StageDefinition.OperationEnum.ChangeMaterial:
                    // MaterialKey is assigned first because SetDiagonalQuad looks the laws up by
                    // MaterialKey; in the other order the spring would be rebuilt from the old
                    // material.
                    MaterialKey = stage.MaterialKey;
                    SetDiagonalQuad();
                    Spring.isOn = true;
                    break;
                case Analyses.StageDefinition.OperationEnum.AddElements:
                    // The current material is kept, and isOn is set on the new spring that
                    // SetDiagonalQuad has just created.
                    SetDiagonalQuad();
                    Spring.isOn = true;
                    break;
                case Analyses.StageDefinition.OperationEnum.RemoveElements:
                    // The spring is left as built and only turned off; operations not listed
                    // change nothing.
                    Spring.TurnOff();
                    break;
            }
        }

        public virtual double GetMass()
        {
            Collections Collections = Model.GetIstance().Collections;
            double v = GetVolume();
            MasonryMaterial mat = Collections.Templates[MaterialKey] as MasonryMaterial;
            // GetVolume() times the w of the MasonryMaterial template at MaterialKey, divided by
            // Operations.g.
            return v * mat.w / (Operations.g);
        }

        //Mass matrix referred to local reference system
        public void _ComputeLocalMassfromSelfWeight(out Matrix LocalMass, bool diagonal)
        {
            Quad q = this;
            Collections C = Model.GetIstance().Collections;
            // Every mass term and every P increment below is divided by Kscale, which is
            // Operations.g.
            double Kscale = Operations.g;
            double ret = 0;
            double[] psi_i_1, psi_i_2, psi_i_3, psi_i_4;
            double[] psi_j_1, psi_j_2, psi_j_3, psi_j_4;
            double V1, V2, V3, V4, V17, V18, V19, V20, V21, V22, V23,
                V24, V26, V25, V27, V28, V29, V30, V32, V31, V33, V34, V35, V36,
                V38, V37, V39, V40, V41, V42, V44, V43, V45, V46, V5, V6, V7, V8,
                V9, V10, V11, V12, V13, V14, V15, V16;
            MasonryMaterial mat = C.Templates[q.MaterialKey] as MasonryMaterial;

            // Exactly four nodes are used: ns and nodo have fixed length 4, filled from NodeKeys
            // and mapped, with G, into the quad's ReferenceSystem.
            Node[] ns = new Node[4];
            for (int i = 0; i < q.NodeKeys.Count(); i++)
            {
                ns[i] = C.Nodes.Collection[q.NodeKeys[i]].GetAs<Node>();
            }
            Vector3[] nodo = new Vector3[4];
            for (int i = 0; i < 4; i++)
            {
                nodo[i] = q.ReferenceSystem.GetVector3InLocalReferenceSystem(ns[i].Point);
            }

            Vector3 bari = q.ReferenceSystem.GetVector3InLocalReferenceSystem(q.G);

            double[] X = new double[4];
            double[] Y = new double[4];
            // Corners 0 and 1 sit on the x axis, symmetric about the origin; corner 2 is reached
            // from corner 1 along edge 1 and corner 3 from corner 0 along edge 3. Length[0] 2,
            // Length[1] and Length[3] 1, Cos 0 and Sin 1 give X {-1, 1, 1, -1} and Y {0, 0, 1, 1}.
            X[0] = -Convert.ToDouble(q.Length[0]) / 2;
            X[1] = Convert.ToDouble(q.Length[0]) / 2;
            X[2] = Convert.ToDouble(q.Length[0]) / 2 - Convert.ToDouble(q.Length[1]) * Convert.ToDouble(q.Cos[1]);
            X[3] = -Convert.ToDouble(q.Length[0]) / 2 + Convert.ToDouble(q.Length[3]) * Convert.ToDouble(q.Cos[0]);
            Y[0] = 0;
            Y[1] = 0;
            Y[2] = Convert.ToDouble(q.Length[1]) * Convert.ToDouble(q.Sin[1]);
            Y[3] = Convert.ToDouble(q.Length[3]) * Convert.ToDouble(q.Sin[0]);
            // LocalMass and rot are square of size Aff.Count; rot gets the frame rows E1, E2, E3
            // at indices 0-2 and again at 3-5, and 1 at index 6, with every other entry left as
            // the constructor made it.
            LocalMass = new Matrix(q.Aff.Count());
            Matrix rot = new Matrix(q.Aff.Count());

            rot.SetReal(0, 0, Convert.ToDouble(q.ReferenceSystemE1.X));
            rot.SetReal(1, 0, Convert.ToDouble(q.ReferenceSystemE2.X));
            rot.SetReal(2, 0, Convert.ToDouble(q.ReferenceSystemE3.X));
            rot.SetReal(0, 1, Convert.ToDouble(q.ReferenceSystemE1.Y));
            rot.SetReal(1, 1, Convert.ToDouble(q.ReferenceSystemE2.Y));
            rot.SetReal(2, 1, Convert.ToDouble(q.ReferenceSystemE3.Y));
            rot.SetReal(0, 2, Convert.ToDouble(q.ReferenceSystemE1.Z));
            rot.SetReal(1, 2, Convert.ToDouble(q.ReferenceSystemE2.Z));
            rot.SetReal(2, 2, Convert.ToDouble(q.ReferenceSystemE3.Z));

            rot.SetReal(3, 3, Convert.ToDouble(q.ReferenceSystemE1.X));
            rot.SetReal(4, 3, Convert.ToDouble(q.ReferenceSystemE2.X));
            rot.SetReal(5, 3, Convert.ToDouble(q.ReferenceSystemE3.X));
            rot.SetReal(3, 4, Convert.ToDouble(q.ReferenceSystemE1.Y));
            rot.SetReal(4, 4, Convert.ToDouble(q.ReferenceSystemE2.Y));
            rot.SetReal(5, 4, Convert.ToDouble(q.ReferenceSystemE3.Y));
            rot.SetReal(3, 5, Convert.ToDouble(q.ReferenceSystemE1.Z));
            rot.SetReal(4, 5, Convert.ToDouble(q.ReferenceSystemE2.Z));
            rot.SetReal(5, 5, Convert.ToDouble(q.ReferenceSystemE3.Z));

            rot.SetReal(6, 6, 1);

            //In Sap2000 it seems to use uniform mass formulation, which is not quite in accordance with Chopra
            if (newversion)//matrix formulation
            {
                // Every (j, k) term comes from ComputeNodalDisplacements; with diagonal set the
                // off-diagonal terms are still computed, then overwritten with 0.
                for (int j = 0; j < q.Aff.Count(); j++)
                {
                    for (int k = 0; k < q.Aff.Count(); k++)
                    {
                        q.ComputeNodalDisplacements(j, k, nodo, bari, out psi_i_1, out psi_i_2, out psi_i_3, out psi_i_4, out psi_j_1, out psi_j_2, out psi_j_3, out psi_j_4);
                        // V1-V4 split the corner thicknesses into bilinear terms: V4 is their mean
                        // and V1-V3 vanish when all four are equal. V17-V22 do the same for the
                        // corner coordinates; for the 2 x 1 rectangle above V18 = -1, V20 = -0.5
                        // and the rest 0, so V11 = 0.5 and V10 = V12 = 0.
                        V1 = (q.Thickness[0] - q.Thickness[1] + q.Thickness[2] - q.Thickness[3]) / 4;
                        V2 = (q.Thickness[0] - q.Thickness[1] - q.Thickness[2] + q.Thickness[3]) / 4;
                        V3 = (q.Thickness[0] + q.Thickness[1] - q.Thickness[2] - q.Thickness[3]) / 4;
                        V4 = (q.Thickness[0] + q.Thickness[1] + q.Thickness[2] + q.Thickness[3]) / 4;
                        V17 = (Y[0] - Y[1] - Y[2] + Y[3]) / 4;
                        V18 = (X[0] - X[1] - X[2] + X[3]) / 4;
                        V19 = (Y[0] - Y[1] + Y[2] - Y[3]) / 4;
                        V20 = (Y[0] + Y[1] - Y[2] - Y[3]) / 4;
                        V21 = (X[0] - X[1] + X[2] - X[3]) / 4;
                        V22 = (X[0] + X[1] - X[2] - X[3]) / 4;
                        // V23-V46 apply the same four sign patterns to each of the three
                        // components of the psi_i and psi_j corner vectors, and V5-V16 are dot
                        // products of those terms.
                        V23 = (psi_j_1[2] - psi_j_2[2] - psi_j_3[2] + psi_j_4[2]) / 4;
                        V24 = (psi_j_1[1] - psi_j_2[1] - psi_j_3[1] + psi_j_4[1]) / 4;
                        V26 = (psi_j_1[0] - psi_j_2[0] - psi_j_3[0] + psi_j_4[0]) / 4;
                        V25 = (psi_i_1[2] - psi_i_2[2] - psi_i_3[2] + psi_i_4[2]) / 4;
                        V27 = (psi_i_1[1] - psi_i_2[1] - psi_i_3[1] + psi_i_4[1]) / 4;
                        V28 = (psi_i_1[0] - psi_i_2[0] - psi_i_3[0] + psi_i_4[0]) / 4;
                        V29 = (psi_j_1[2] - psi_j_2[2] + psi_j_3[2] - psi_j_4[2]) / 4;
                        V30 = (psi_j_1[1] - psi_j_2[1] + psi_j_3[1] - psi_j_4[1]) / 4;
                        V32 = (psi_j_1[0] - psi_j_2[0] + psi_j_3[0] - psi_j_4[0]) / 4;
                        V31 = (psi_i_1[2] - psi_i_2[2] + psi_i_3[2] - psi_i_4[2]) / 4;
                        V33 = (psi_i_1[1] - psi_i_2[1] + psi_i_3[1] - psi_i_4[1]) / 4;
                        V34 = (psi_i_1[0] - psi_i_2[0] + psi_i_3[0] - psi_i_4[0]) / 4;
                        V35 = (psi_j_1[2] + psi_j_2[2] - psi_j_3[2] - psi_j_4[2]) / 4;
                        V36 = (psi_j_1[1] + psi_j_2[1] - psi_j_3[1] - psi_j_4[1]) / 4;
                        V38 = (psi_j_1[0] + psi_j_2[0] - psi_j_3[0] - psi_j_4[0]) / 4;
                        V37 = (psi_i_1[2] + psi_i_2[2] - psi_i_3[2] - psi_i_4[2]) / 4;
                        V39 = (psi_i_1[1] + psi_i_2[1] - psi_i_3[1] - psi_i_4[1]) / 4;
                        V40 = (psi_i_1[0] + psi_i_2[0] - psi_i_3[0] - psi_i_4[0]) / 4;
                        V41 = (psi_j_1[2] + psi_j_2[2] + psi_j_3[2] + psi_j_4[2]) / 4;
                        V42 = (psi_j_1[1] + psi_j_2[1] + psi_j_3[1] + psi_j_4[1]) / 4;
                        V44 = (psi_j_1[0] + psi_j_2[0] + psi_j_3[0] + psi_j_4[0]) / 4;
                        V43 = (psi_i_1[2] + psi_i_2[2] + psi_i_3[2] + psi_i_4[2]) / 4;
                        V45 = (psi_i_1[1] + psi_i_2[1] + psi_i_3[1] + psi_i_4[1]) / 4;
                        V46 = (psi_i_1[0] + psi_i_2[0] + psi_i_3[0] + psi_i_4[0]) / 4;
                        V5 = V28 * V38 + V34 * V44 + V40 * V26 + V46 * V32 + V27 * V36 + V33 * V42 + V39 * V24 + V45 * V30 + V25 * V35 + V31 * V41 + V37 * V23 + V43 * V29;
                        V6 = V28 * V32 + V34 * V26 + V27 * V30 + V33 * V24 + V25 * V29 + V31 * V23;
                        V7 = V34 * V38 + V40 * V32 + V33 * V36 + V39 * V30 + V31 * V35 + V37 * V29;
                        V8 = V28 * V44 + V46 * V26 + V27 * V42 + V45 * V24 + V25 * V41 + V43 * V23;
                        V9 = V40 * V44 + V46 * V38 + V39 * V42 + V45 * V36 + V37 * V41 + V43 * V35;
                        V10 = V18 * V19 - V21 * V17;
                        V11 = V18 * V20 - V22 * V17;
                        V12 = V21 * V20 - V22 * V19;
                        V13 = V28 * V26 + V27 * V24 + V25 * V23;
                        V14 = V34 * V32 + V33 * V30 + V31 * V29;
                        V15 = V40 * V38 + V39 * V36 + V37 * V35;
                        V16 = V46 * V44 + V45 * V42 + V43 * V41;
                        // For the uniform 2 x 1 rectangle of thickness t only the terms with V11
                        // and V4 remain, and ret = w * 4 * 0.5 * t * (V16 + (V13 + V15) / 3 + V14
                        // / 9).
                        ret = Convert.ToDouble(mat.w) * ((4 * (V10 * V7 + V12 * V6 + V11 * V14) * V4) / 9 + (4 * (V10 * V8 + V11 * V13) * V4) / 3 + (4 * (V11 * V8 + V10 * V16) * V2) / 3 + (4 * (V11 * V9 + V12 * V16) * V3) / 3 + (4 * (V12 * V9 + V11 * V15) * V4) / 3 + (4 * (V10 * V5 + V11 * V6 + V12 * V13) * V3) / 9 + (4 * (V12 * V5 + V11 * V7 + V10 * V15) * V2) / 9 + (4 * V10 * V1 * V6) / 15 + (4 * V10 * V1 * V9) / 9 + (4 * V12 * V1 * V8) / 9 + (4 * V12 * V1 * V7) / 15 + (4 * V10 * V13 * V2) / 5 + (4 * V10 * V14 * V2) / 15 + 4 * V11 * V16 * V4 + (4 * V12 * V14 * V3) / 15 + (4 * V12 * V15 * V3) / 5 + (4 * V11 * V1 * V5) / 9);
                        LocalMass.SetReal(j, k, ret / Kscale);
                        if (diagonal && j!= k)
                        {
                            LocalMass.SetReal(j, k, 0);
                        }
                    }
                }
            }
            else //scalar formulation
            {
                // Full matrix from GetMass when diagonal is false.
                if (!diagonal)
                {
                    for (int j = 0; j < q.Aff.Count(); j++)
                    {
                        for (int k = 0; k < q.Aff.Count(); k++)
                        {
                            ret = GetMass(j, k);
                            LocalMass.SetReal(j, k, ret / Kscale);
                        }
                    }
                }
                else
                {
                    // In the scalar diagonal case only the diagonal terms are filled.
                    // The first seven diagonal terms also receive the P increment further down.
                    for (int i = 0; i < q.Aff.Count(); i++)
                    {
                        ret = GetMass(i, i);
                        LocalMass.SetReal(i, i, ret / Kscale);
                    }
                }
            }

            // rot.Transpose() * LocalMass * rot changes basis through rot's rows E1, E2, E3; the P
            // increments and the cutoff below act on the rotated matrix.
            Matrix res = rot.Transpose() * LocalMass;
            LocalMass = res * rot;

            //Internal forces computation
            for (int j = 0; j < 7; j++)
            {
                // Indices 0-6 are written here regardless of Aff.Count, as rot's index 6 is.
                LocalMass.Incr(j, j, Math.Abs(q.P[j]) / Kscale);
            }

            // Entries smaller in magnitude than 1e-15 times LocalMass.Maximum() become exact
            // zeros; AssembleM and ComputeMaskM skip zero entries, so rounding noise stays out of
            // both. A maximum of 2000 gives a cutoff of 2e-12.
            double eps_ = LocalMass.Maximum() * 0.000000000000001;
            for (int j = 0; j < q.Aff.Count(); j++)
            {
                for (int k = 0; k < q.Aff.Count(); k++)
                {
                    if (Math.Abs(LocalMass.Read(j, k)) < eps_)
                        LocalMass.SetReal(j, k, 0);
                }
            }

            //mass term between the degrees of freedom s and t from the shape functions
            double GetMass(int s, int t)
            {
                // GetMass writes the enclosing method's psi, V and ret variables, not locals of
                // its own, and differs from the matrix branch only in calling ShapeFunction
                // instead of ComputeNodalDisplacements.
                q.ShapeFunction(s, t, nodo, bari, out psi_i_1, out psi_i_2, out psi_i_3, out psi_i_4, out psi_j_1, out psi_j_2, out psi_j_3, out psi_j_4);
                V1 = (q.Thickness[0] - q.Thickness[1] + q.Thickness[2] - q.Thickness[3]) / 4;
                V2 = (q.Thickness[0] - q.Thickness[1] - q.Thickness[2] + q.Thickness[3]) / 4;
                V3 = (q.Thickness[0] + q.Thickness[1] - q.Thickness[2] - q.Thickness[3]) / 4;
                V4 = (q.Thickness[0] + q.Thickness[1] + q.Thickness[2] + q.Thickness[3]) / 4;
                V17 = (Y[0] - Y[1] - Y[2] + Y[3]) / 4;
                V18 = (X[0] - X[1] - X[2] + X[3]) / 4;
                V19 = (Y[0] - Y[1] + Y[2] - Y[3]) / 4;
                V20 = (Y[0] + Y[1] - Y[2] - Y[3]) / 4;
                V21 = (X[0] - X[1] + X[2] - X[3]) / 4;
                V22 = (X[0] + X[1] - X[2] - X[3]) / 4;
                V23 = (psi_j_1[2] - psi_j_2[2] - psi_j_3[2] + psi_j_4[2]) / 4;
                V24 = (psi_j_1[1] - psi_j_2[1] - psi_j_3[1] + psi_j_4[1]) / 4;
                V26 = (psi_j_1[0] - psi_j_2[0] - psi_j_3[0] + psi_j_4[0]) / 4;
                V25 = (psi_i_1[2] - psi_i_2[2] - psi_i_3[2] + psi_i_4[2]) / 4;
                V27 = (psi_i_1[1] - psi_i_2[1] - psi_i_3[1] + psi_i_4[1]) / 4;
                V28 = (psi_i_1[0] - psi_i_2[0] - psi_i_3[0] + psi_i_4[0]) / 4;
                V29 = (psi_j_1[2] - psi_j_2[2] + psi_j_3[2] - psi_j_4[2]) / 4;
                V30 = (psi_j_1[1] - psi_j_2[1] + psi_j_3[1] - psi_j_4[1]) / 4;
                V32 = (psi_j_1[0] - psi_j_2[0] + psi_j_3[0] - psi_j_4[0]) / 4;
                V31 = (psi_i_1[2] - psi_i_2[2] + psi_i_3[2] - psi_i_4[2]) / 4;
                V33 = (psi_i_1[1] - psi_i_2[1] + psi_i_3[1] - psi_i_4[1]) / 4;
                V34 = (psi_i_1[0] - psi_i_2[0] + psi_i_3[0] - psi_i_4[0]) / 4;
                V35 = (psi_j_1[2] + psi_j_2[2] - psi_j_3[2] - psi_j_4[2]) / 4;
                V36 = (psi_j_1[1] + psi_j_2[1] - psi_j_3[1] - psi_j_4[1]) / 4;
                V38 = (psi_j_1[0] + psi_j_2[0] - psi_j_3[0] - psi_j_4[0]) / 4;
                V37 = (psi_i_1[2] + psi_i_2[2] - psi_i_3[2] - psi_i_4[2]) / 4;
                V39 = (psi_i_1[1] + psi_i_2[1] - psi_i_3[1] - psi_i_4[1]) / 4;
                V40 = (psi_i_1[0] + psi_i_2[0] - psi_i_3[0] - psi_i_4[0]) / 4;
                V41 = (psi_j_1[2] + psi_j_2[2] + psi_j_3[2] + psi_j_4[2]) / 4;
                V42 = (psi_j_1[1] + psi_j_2[1] + psi_j_3[1] + psi_j_4[1]) / 4;
                V44 = (psi_j_1[0] + psi_j_2[0] + psi_j_3[0] + psi_j_4[0]) / 4;
                V43 = (psi_i_1[2] + psi_i_2[2] + psi_i_3[2] + psi_i_4[2]) / 4;
                V45 = (psi_i_1[1] + psi_i_2[1] + psi_i_3[1] + psi_i_4[1]) / 4;
                V46 = (psi_i_1[0] + psi_i_2[0] + psi_i_3[0] + psi_i_4[0]) / 4;
                V5 = V28 * V38 + V34 * V44 + V40 * V26 + V46 * V32 + V27 * V36 + V33 * V42 + V39 * V24 + V45 * V30 + V25 * V35 + V31 * V41 + V37 * V23 + V43 * V29;
                V6 = V28 * V32 + V34 * V26 + V27 * V30 + V33 * V24 + V25 * V29 + V31 * V23;
                V7 = V34 * V38 + V40 * V32 + V33 * V36 + V39 * V30 + V31 * V35 + V37 * V29;
                V8 = V28 * V44 + V46 * V26 + V27 * V42 + V45 * V24 + V25 * V41 + V43 * V23;
                V9 = V40 * V44 + V46 * V38 + V39 * V42 + V45 * V36 + V37 * V41 + V43 * V35;
                V10 = V18 * V19 - V21 * V17;
                V11 = V18 * V20 - V22 * V17;
                V12 = V21 * V20 - V22 * V19;
                V13 = V28 * V26 + V27 * V24 + V25 * V23;
                V14 = V34 * V32 + V33 * V30 + V31 * V29;
                V15 = V40 * V38 + V39 * V36 + V37 * V35;
                V16 = V46 * V44 + V45 * V42 + V43 * V41;
                ret = Convert.ToDouble(mat.w) * ((4 * (V10 * V7 + V12 * V6 + V11 * V14) * V4) / 9 + (4 * (V10 * V8 + V11 * V13) * V4) / 3 + (4 * (V11 * V8 + V10 * V16) * V2) / 3 + (4 * (V11 * V9 + V12 * V16) * V3) / 3 + (4 * (V12 * V9 + V11 * V15) * V4) / 3 + (4 * (V10 * V5 + V11 * V6 + V12 * V13) * V3) / 9 + (4 * (V12 * V5 + V11 * V7 + V10 * V15) * V2) / 9 + (4 * V10 * V1 * V6) / 15 + (4 * V10 * V1 * V9) / 9 + (4 * V12 * V1 * V8) / 9 + (4 * V12 * V1 * V7) / 15 + (4 * V10 * V13 * V2) / 5 + (4 * V10 * V14 * V2) / 15 + 4 * V11 * V16 * V4 + (4 * V12 * V14 * V3) / 15 + (4 * V12 * V15 * V3) / 5 + (4 * V11 * V1 * V5) / 9);
                return ret;
            }
        }
        /// <summary>
        /// Marks, for the mask matrix, every pair of global dofs coupled through this quad's
        /// afference rows. Only pairs with j &gt;= i are visited, as for Slab and Truss.
        /// </summary>
        public void ComputeMaskK(MaskMatrix MaskK)
        {
            // Read_Gdl is one-based, hence the -1 on both indices; rows that are null or have N of
            // 0 mark nothing.
            int RowCount = Aff.Count;
            for (int i = 0; i < RowCount; i++)
                for (int j = i; j < RowCount; j++)
                    if (Aff[i] != null && Aff[j] != null && Aff[i].N > 0 && Aff[j].N > 0)
                        for (int k = 0; k < Aff[i].N; k++)
                            for (int w = 0; w < Aff[j].N; w++)
                                MaskK.Set(Aff[i].Read_Gdl(k) - 1, Aff[j].Read_Gdl(w) - 1);
        }

        /// <summary>
        /// Mask of the mass matrix: every pair of global dofs that AssembleM writes (same loop).
        /// </summary>
        public void ComputeMaskM(MaskMatrix Mask, bool diagonal)
        {
            Matrix m;
            // The local mass is recomputed here, and its nonzero entries decide which pairs are
            // marked, so the diagonal flag and the quad's state must match those later given to
            // AssembleM or the mask will differ from what is assembled.
            _ComputeLocalMassfromSelfWeight(out m, diagonal);
            for (int i = 0; i < Aff.Count; i++)
                for (int j = 0; j < Aff.Count; j++)
                    if (Aff[i] != null && Aff[j] != null && Aff[i].N > 0 && Aff[j].N > 0 && m.Read(i, j) != 0)
                        for (int k = 0; k < Aff[i].N; k++)
                            for (int s = 0; s < Aff[j].N; s++)
                                Mask.Set(Aff[i].Read_Gdl(k) - 1, Aff[j].Read_Gdl(s) - 1);
        }

        /// <summary>
        /// Adds the local mass matrix (_ComputeLocalMassfromSelfWeight) to the global one through
        /// the afference rows, each term weighted by the afference coefficients of its two dofs.
        /// </summary>
        public void AssembleM(SparseMatrix Mass, bool diagonal)
        {
            Matrix m;
            // Unlike ComputeMaskK, both orders (i, j) and (j, i) are visited, so the whole local
            // matrix is added, not one triangle.
            _ComputeLocalMassfromSelfWeight(out m, diagonal);
            // Example: row i with dofs 5 and 9 at Alfa 0.5 each and row j with dof 3 at Alfa 1 add
            // 0.5 * m(i, j) at (4, 2) and at (8, 2).
            for (int i = 0; i < Aff.Count; i++)
                for (int j = 0; j < Aff.Count; j++)
                    if (Aff[i] != null && Aff[j] != null && Aff[i].N > 0 && Aff[j].N > 0 && m.Read(i, j) != 0)
                        for (int k = 0; k < Aff[i].N; k++)
                            for (int s = 0; s < Aff[j].N; s++)
                                Mass.Sum(Aff[i].Read_Gdl(k) - 1, Aff[j].Read_Gdl(s) - 1, m.Read(i, j) * Aff[i].Read_Alfa(k) * Aff[j].Read_Alfa(s));
        }

        /// <summary>
        /// Removes the quad, as Fiber.Delete: its nodes and the restraints attached to it are
        /// queued in the indirect selection (nodes cloned once into undoEl), its key is taken out
        /// of its parent's quad list, and the quad is removed last.
        /// </summary>
        internal void Delete(Objects.Object.UndoElement undoEl = null)
        {
            Collections Cols = Model.GetIstance().Collections;
            Quad Q = this;
            // A key missing from Quads returns at once, so a repeated Delete does nothing.
            if (!Cols.Quads.Collection.ContainsKey(Q.Key)) return;

            // Nodes missing from Nodes are skipped; every present node is queued in the indirect
            // selection whether or not undoEl is given.
            foreach (int NKey in Q.NodeKeys)
            {
                if (Cols.Nodes.Collection.ContainsKey(NKey))
                {
                    Node nd = Cols.Nodes.Get(NKey).GetAs<Node>();
                    if (undoEl != null && !Objects.Object.UndoElement.ChildrenContainElement(undoEl.Children, nd.Key, nd.TypeElem))
                    {
                        undoEl.Children.Add(nd.Clone());
                    }
                    ModelManagement.GeometryElementsOperations.NodeOperations.AddNodeInCollectionsIndirectSelected(Cols, nd);
                }
            }

            // The parent is found by ParentKey and ParentTypeElement; a missing parent or a null
            // quad list leaves nothing to update.
            if (Q.ParentTypeElement != ElementTypeEnum.None)
            {
                Element father = Cols.TryGetElement(Q.ParentKey, Q.ParentTypeElement);
                if (father != null)
                {
                    List<int> QuadKeys = father.GetQuadKeysList();
                    if (QuadKeys != null)
                    {
                        _ = QuadKeys.Remove(Q.Key);
                    }
                }
            }
            // Restraints whose ComputationalElementType and ComputationalElementKey match this
            // quad are queued in the indirect restraints under newKey, not removed here.
            foreach (Restraint rst in Cols.Restraints.Collection.Values.Cast<Restraint>().
                Where(r => r.ComputationalElementType == Q.TypeElem && r.ComputationalElementKey == Q.Key))
            {
                int newKey = ModelSelector.CollectionsIndirectSelected.Restraints.newKey;
                ModelSelector.CollectionsIndirectSelected.Restraints.Collection.TryAdd(newKey, rst);
            }
            // The quad leaves Quads only after its nodes, its parent's list and its restraints
            // have been handled.
            Cols.Quads.RemoveByKey(Q.Key);
        }
    }
}
