/*
 * Builds the model's list of constitutive laws from its material templates.
 * ExtractInfoFromMaterials clears Collections.ConstitutiveLaws and adds one default elastic law.
 * It then walks every template and, by PurposeType, hands it to private setters that create laws
 * keyed by the material's Key and insert them. Each law carries a Collocation, or the raw value -1
 * for concrete and steel, naming the behaviour it models. Masonry and fiber materials first run
 * their own preparation methods, so the setters read the values as they stand afterwards. List
 * order follows template enumeration order and then the fixed call order inside each case.
 */
using System.Linq;
using UtilityLibrary;
using UtilityLibrary.Tipi;
using Objects.ConstitutiveLaw;
using Objects.Template;
using Objects.Material;
using ModelLibrary;

namespace ModelManagement.ComputationalElementsOperations {
    /// <summary>Contiene le funzioni per l'estrazione delle leggi costitutive dai materiali.</summary>
    public static class ConstitutiveLawOperations {
        #region Extract Info from Materials
        /// <summary>Funzione per la creazione delle leggi costitutive dai materiali</summary>
        /// <param name="Collections">Collections in cui si memorizza</param>
        public static void ExtractInfoFromMaterials(Collections Collections) {
            // svuoto leggi costitutive
            Collections.ConstitutiveLaws.Clear();

            // in ogni caso metto una legge costitutiva elastica lineare
            ConstitutiveLawElastic ConstitutiveLaw = new ConstitutiveLawElastic(-1, -1);
            // The default law uses key -1 and stiffness -1 and is inserted before the loop. It is
            // therefore the first entry, and it is present even when Templates is empty.
            ConstitutiveLaw.Collocation = ConstitutiveLawCollocation.Other;
            Collections.ConstitutiveLaws.Insert(ConstitutiveLaw);

            // assegno le leggi costitutive
            foreach (TemplateBase Material in Collections.Templates.Values) {
                // Each case casts Material to the type that matches its PurposeType, and an
                // explicit cast to a type the object isn't throws InvalidCastException. A
                // PurposeType with no case here adds no law, since the switch has no default.
                switch (Material.PurposeType) {
                    case PurposeTypeEnum.GeotecnicalMaterial:
                        // The cast picks the GeotecnicalMaterial overload of
                        // SetFlexionalConstitutiveLaw, not the masonry one that shares its name.
                        SetFlexionalConstitutiveLaw((GeotecnicalMaterial) Material, ref Collections);
                        break;
                    case PurposeTypeEnum.MasonryMaterial:
                        // SimpleMode decides which of the two material methods runs. Either one
                        // runs before the four setters below, so any value it changes on the
                        // material is what they read.
                        if (((MasonryMaterial) Material).SimpleMode)
                            ((MasonryMaterial) Material).SetValuesInSimpleMode();
                        else ((MasonryMaterial) Material).SetIsotropic();

                        // Masonry adds, in order, 2 flexional laws (horizontal, vertical), 3
                        // in-plane sliding, 3 out-of-plane sliding, then 1 shear law. The shear
                        // law is skipped when CriterioSnervamento matches none of that setter's
                        // cases, so each masonry template adds 9 or 8 entries.
                        SetFlexionalConstitutiveLaw((MasonryMaterial) Material, ref Collections);
                        SetInPlaneSlidingConstitutiveLaw((MasonryMaterial) Material, ref Collections);
                        SetOutOfPlaneSlidingConstitutiveLaw((MasonryMaterial) Material, ref Collections);
                        SetShearConstitutiveLaw((MasonryMaterial) Material, ref Collections);
                        break;
                    case PurposeTypeEnum.SteelMaterial:
                        SetSteelConstitutiveLaw((SteelMaterial) Material, ref Collections);
                        break;
                    case PurposeTypeEnum.ConcreteMaterial:
                        // The template is cast to ElasticIsotropicMaterial, and only its E is
                        // used, in a single elastic law.
                        SetElasticIsotropicConstitutiveLaw((ElasticIsotropicMaterial) Material, ref Collections);
                        break;
                    case PurposeTypeEnum.FiberMaterial: {
                            // One cast is shared by all six fiber setters, which therefore see the
                            // same object, including any change SetRistruttura makes.
                            FiberMaterial fiberMat = (FiberMaterial) Material;
                            // SetRistruttura runs only for this Rinforzo value and before any
                            // fiber law is built.
                            if (fiberMat.Rinforzo == RinforzoEnum.DalterenRistruttura) {
                                fiberMat.SetRistruttura();
                            }

                            // Fiber laws are added in this order: debonding (2 or 0), in-plane
                            // delamination (3 or 0), out-of-plane delamination (3 or 0), flexural
                            // (2 or 0), in-plane fiber (3) and out-of-plane fiber (3). The total
                            // is therefore between 6 and 16 entries per fiber template.
                            SetDebondingConstitutiveLaw(fiberMat, ref Collections);
                            SetInPlaneDelaminationConstitutiveLaw(fiberMat, ref Collections);
                            SetOutOfPlaneDelaminationConstitutiveLaw(fiberMat, ref Collections);
                            SetFlexuralFiberConstitutiveLaw(fiberMat, ref Collections);
                            SetInPlaneFiberConstitutiveLaw(fiberMat, ref Collections);
                            SetOutOfPlaneFiberConstitutiveLaw(fiberMat, ref Collections);
                            break;
                        }
                }
            }
        }
        #region Fiber
        /// <summary>Assegna le leggi per fiocchi</summary>
        /// <param name="m">Materiale fiocchi</param>
        /// <param name="Collections">Collezioni</param>
        private static void SetFlexuralFiberConstitutiveLaw(FiberMaterial m, ref Collections Collections) {
            // switch su tipo legge costitutiva fessurazione fiocchi
            switch (m.ConstitutiveLawFiber) {
                // Only the Elastic and ElastoPlastic values create a law; any other
                // ConstitutiveLawFiber value adds nothing.
                case ConstitutiveLawFiberEnum.Elastic: {
                        ConstitutiveLawElastic ConstitutiveLaw =
                            new ConstitutiveLawElastic(m.Key, m.E);
                        ConstitutiveLaw.Collocation = ConstitutiveLawCollocation.Fiber;
                        Collections.ConstitutiveLaws.Insert(ConstitutiveLaw);
                        // Insert is called twice with the same object, so both entries carry the
                        // same Collocation, Fiber.
                        Collections.ConstitutiveLaws.Insert(ConstitutiveLaw);
                        break;
                    }
                case ConstitutiveLawFiberEnum.ElastoPlastic: {
                        // The arguments take the same positions as in the steel Steel01 call.
                        // SigmaFc and SigmaF stand where fydCompr and fydTraz do, and DuctilityC
                        // and Ductility where the ductilities do. The two ductility flags are true
                        // and false, both fracture energies are 0, and both curves are Simmetric.
                        ConstitutiveLawHysteretic ConstitutiveLaw = new ConstitutiveLawHysteretic(m.Key, m.E,
                            m.SigmaFc, m.SigmaF, m.DuctilityC, m.Ductility, true, false, 1, 1, 1, 1, 0, 0, false, 0, 0,
                            HystereticTensileCurveTypeEnum.Simmetric, HystereticCompressiveCurveTypeEnum.Simmetric);
                        ConstitutiveLaw.Collocation = ConstitutiveLawCollocation.Fiber;
                        Collections.ConstitutiveLaws.Insert(ConstitutiveLaw);
                        // As in the elastic branch, one object is inserted twice.
                        Collections.ConstitutiveLaws.Insert(ConstitutiveLaw);
                        break;
                    }
            }
        }

        /// <summary>Assegna la legge costitutiva per il tranciamento in piano per i fiocchi</summary>
        /// <param name="m">Materiale fiocchi</param>
        /// <param name="Collections">Collezioni</param>
        private static void SetInPlaneFiberConstitutiveLaw(FiberMaterial m, ref Collections Collections) {
            // The stiffness is one thousandth of the fiber's E; for example E = 210000 gives 210.
            // The same object is then inserted three times with Collocation InPlaneFiber.
            ConstitutiveLawElastic ConstitutiveLaw = new ConstitutiveLawElastic(m.Key, m.E / 1000);
            ConstitutiveLaw.Collocation = ConstitutiveLawCollocation.InPlaneFiber;
            Collections.ConstitutiveLaws.Insert(ConstitutiveLaw);
            Collections.ConstitutiveLaws.Insert(ConstitutiveLaw);
            Collections.ConstitutiveLaws.Insert(ConstitutiveLaw);
        }

        /// <summary>Assegna la legge costitutiva per il tranciamento fuori piano per i fiocchi</summary>
        /// <param name="m">Materiale fiocchi</param>
        /// <param name="Collections">Collezioni</param>
        private static void SetOutOfPlaneFiberConstitutiveLaw(FiberMaterial m, ref Collections Collections) {
            // Same stiffness, E / 1000, and the same three insertions as the in-plane method; only
            // the Collocation, OutOfPlaneFiber, differs.
            ConstitutiveLawElastic ConstitutiveLaw = new ConstitutiveLawElastic(m.Key, m.E / 1000);
            ConstitutiveLaw.Collocation = ConstitutiveLawCollocation.OutOfPlaneFiber;
            Collections.ConstitutiveLaws.Insert(ConstitutiveLaw);
            Collections.ConstitutiveLaws.Insert(ConstitutiveLaw);
            Collections.ConstitutiveLaws.Insert(ConstitutiveLaw);
        }
        #endregion
        #region Legature fiocchi

        /// <summary>Assegna la legge costitutiva per il disancoramento in piano</summary>
        /// <param name="m">Materiale fiocchi</param>
        /// <param name="Collections">Collezioni</param>
        private static void SetInPlaneDelaminationConstitutiveLaw(FiberMaterial m, ref Collections Collections) {
            // The three branches test ConstitutiveLawDelamination in turn, and a value matching
            // none of them inserts nothing. Every branch uses Ks as the initial stiffness and
            // inserts its law three times.
            if (m.ConstitutiveLawDelamination == ConstitutiveLawDelaminationEnum.Elastic) {
                ConstitutiveLawElastic ConstitutiveLaw = new ConstitutiveLawElastic(m.Key, m.Ks);
                ConstitutiveLaw.Collocation = ConstitutiveLawCollocation.InPlaneDelamination;
                Collections.ConstitutiveLaws.Insert(ConstitutiveLaw);
                Collections.ConstitutiveLaws.Insert(ConstitutiveLaw);
                Collections.ConstitutiveLaws.Insert(ConstitutiveLaw);
            }
            else if (m.ConstitutiveLawDelamination == ConstitutiveLawDelaminationEnum.NonLinear) {
                // c fills both strength positions, so tension and compression yield at the same
                // value. Both ductilities are 1, both flags are true, Gs fills both
                // fracture-energy positions, and both curves use LinearHardening.
                ConstitutiveLawHysteretic ConstitutiveLaw = new ConstitutiveLawHysteretic(m.Key, m.Ks, m.c, m.c,
                    1, 1, true, true, 1, 1, 1, 1, 0, 0, false, m.Gs, m.Gs,
                    HystereticTensileCurveTypeEnum.LinearHardening, HystereticCompressiveCurveTypeEnum.LinearHardening);
                ConstitutiveLaw.Collocation = ConstitutiveLawCollocation.InPlaneDelamination;
                Collections.ConstitutiveLaws.Insert(ConstitutiveLaw);
                Collections.ConstitutiveLaws.Insert(ConstitutiveLaw);
                Collections.ConstitutiveLaws.Insert(ConstitutiveLaw);
            }
            else if (m.ConstitutiveLawDelamination == ConstitutiveLawDelaminationEnum.Coulomb) {
                // Compared with the masonry Coulomb shear call, c stands in the cohesion position
                // and Mu in the friction position. The ductility flag is false and the flag after
                // the unload factor is true, with Gs as fracture energy and CheckContactArea
                // false. The plastic stiffness ratio is 1.0E-4, the remaining ratios are 1, and
                // the last value is 0.
                ConstitutiveLawCoulomb ConstitutiveLaw = new ConstitutiveLawCoulomb(m.Key, m.Ks,
                    ShearYieldingDomainEnum.Coulomb, m.c, m.Mu, false, 1, 1.0, true, m.Gs, false, 1, 1.0E-4, 1,
                    1, 1, 0);
                ConstitutiveLaw.Collocation = ConstitutiveLawCollocation.InPlaneDelamination;
                Collections.ConstitutiveLaws.Insert(ConstitutiveLaw);
                Collections.ConstitutiveLaws.Insert(ConstitutiveLaw);
                Collections.ConstitutiveLaws.Insert(ConstitutiveLaw);
            }
        }

        /// <summary>Assegna la legge costitutiva per il disancoramento fuori piano</summary>
        /// <param name="m">Materiale fiocchi</param>
        /// <param name="Collections">Collezioni</param>
        private static void SetOutOfPlaneDelaminationConstitutiveLaw(FiberMaterial m, ref Collections Collections) {
            // Builds exactly the laws of SetInPlaneDelaminationConstitutiveLaw from the same
            // fields; only Collocation, OutOfPlaneDelamination, differs.
            if (m.ConstitutiveLawDelamination == ConstitutiveLawDelaminationEnum.Elastic) {
                ConstitutiveLawElastic ConstitutiveLaw = new ConstitutiveLawElastic(m.Key, m.Ks);
                ConstitutiveLaw.Collocation = ConstitutiveLawCollocation.OutOfPlaneDelamination;
                Collections.ConstitutiveLaws.Insert(ConstitutiveLaw);
                Collections.ConstitutiveLaws.Insert(ConstitutiveLaw);
                Collections.ConstitutiveLaws.Insert(ConstitutiveLaw);
            }
            else if (m.ConstitutiveLawDelamination == ConstitutiveLawDelaminationEnum.NonLinear) {
                ConstitutiveLawHysteretic ConstitutiveLaw = new ConstitutiveLawHysteretic(m.Key, m.Ks, m.c, m.c,
                    1, 1, true, true, 1, 1, 1, 1, 0, 0, false, m.Gs, m.Gs,
                    HystereticTensileCurveTypeEnum.LinearHardening, HystereticCompressiveCurveTypeEnum.LinearHardening);
                ConstitutiveLaw.Collocation = ConstitutiveLawCollocation.OutOfPlaneDelamination;
                Collections.ConstitutiveLaws.Insert(ConstitutiveLaw);
                Collections.ConstitutiveLaws.Insert(ConstitutiveLaw);
                Collections.ConstitutiveLaws.Insert(ConstitutiveLaw);
            }
            else if (m.ConstitutiveLawDelamination == ConstitutiveLawDelaminationEnum.Coulomb) {
                // These literals hold the same numbers as the in-plane Coulomb branch, written as
                // doubles.
                ConstitutiveLawCoulomb ConstitutiveLaw = new ConstitutiveLawCoulomb(m.Key, m.Ks,
                    ShearYieldingDomainEnum.Coulomb, m.c, m.Mu, false, 1.0, 1.0, true, m.Gs, false, 1.0, 1e-4,
                    1.0, 1.0, 1.0, 0.0);
                ConstitutiveLaw.Collocation = ConstitutiveLawCollocation.OutOfPlaneDelamination;
                Collections.ConstitutiveLaws.Insert(ConstitutiveLaw);
                Collections.ConstitutiveLaws.Insert(ConstitutiveLaw);
                Collections.ConstitutiveLaws.Insert(ConstitutiveLaw);
            }
        }

        /// <summary>Assegna la legge costitutiva per la sfilabilità</summary>
        /// <param name="m">Materiale fiocchi</param>
        /// <param name="Collections">Collezioni</param>
        private static void SetDebondingConstitutiveLaw(FiberMaterial m, ref Collections Collections) {
            // Kn is the stiffness in both branches. Each branch inserts its law twice, and any
            // ConstitutiveLawDebonding value other than these two inserts nothing.
            if (m.ConstitutiveLawDebonding == ConstitutiveLawDebondingEnum.Elastic) {
                ConstitutiveLawElastic ConstitutiveLaw = new ConstitutiveLawElastic(m.Key, m.Kn);
                ConstitutiveLaw.Collocation = ConstitutiveLawCollocation.Debonding;
                Collections.ConstitutiveLaws.Insert(ConstitutiveLaw);
                Collections.ConstitutiveLaws.Insert(ConstitutiveLaw);
            }
            else if (m.ConstitutiveLawDebonding == ConstitutiveLawDebondingEnum.ElastoPlastic) {
                // SigmaC and SigmaT stand in the compression and tension strength positions, and
                // Gt and Gc in the two fracture-energy positions. Both ductilities are 1, both
                // flags are true, and both curves use LinearHardening.
                ConstitutiveLawHysteretic ConstitutiveLaw = new ConstitutiveLawHysteretic(m.Key, m.Kn, m.SigmaC,
                    m.SigmaT, 1, 1, true, true, 1, 1, 1, 1, 0, 0, false, m.Gt, m.Gc, HystereticTensileCurveTypeEnum.LinearHardening,
                    HystereticCompressiveCurveTypeEnum.LinearHardening);
                ConstitutiveLaw.Collocation = ConstitutiveLawCollocation.Debonding;
                Collections.ConstitutiveLaws.Insert(ConstitutiveLaw);
                Collections.ConstitutiveLaws.Insert(ConstitutiveLaw);
            }
        }
        #endregion
        #region Concrete
        /// <summary>Assegna le leggi per materiale elastico isotropo</summary>
        /// <param name="m">Materiale elastico isotropo</param>
        /// <param name="Collections">Collezioni</param>
        private static void SetElasticIsotropicConstitutiveLaw(ElasticIsotropicMaterial m,
            ref Collections Collections) {
            // A single elastic law from E, inserted once, with no per-direction copies.
            ConstitutiveLawElastic ConstitutiveLaw = new ConstitutiveLawElastic(m.Key, m.E);
            ConstitutiveLaw.Behaviour = (BehaviourType) (-1);
            // Behaviour and Collocation are set to the raw numeric value -1, not to a named member
            // as the masonry and fiber laws are. This is the distinction the steel laws share.
            ConstitutiveLaw.Collocation = (ConstitutiveLawCollocation) (-1);
            Collections.ConstitutiveLaws.Insert(ConstitutiveLaw);
        }
        #endregion
        #region Steel
        /// <summary>Assegna le leggi per materiale acciaio</summary>
        /// <param name="m">Materiale acciaio</param>
        /// <param name="Collections">Collezioni</param>
        private static void SetSteelConstitutiveLaw(SteelMaterial m, ref Collections Collections) {
            // Only the Steel01, Tabulated, UserDefined and Hysteretic values insert a law; any
            // other SteelType adds nothing.
            switch (m.SteelType) {
                case SteelTypeEnum.Steel01: {
                        // Uses the material's compression and tension design strengths and
                        // ductilities with both ductility flags true. Unload factors come from the
                        // material, MuCompression and MuTraction fill the ratio positions, and
                        // both curves are Simmetric.
                        ConstitutiveLawHysteretic ConstitutiveLaw = new ConstitutiveLawHysteretic(m.Key, m.E, m.fydCompr,
                            m.fydTraz, m.DuctCompr, m.DuctTraz, true, true, m.betaUnloadTraction, m.betaUnloadCompression, 1, 1,
                            m.MuCompression, m.MuTraction, false, 0, 0, HystereticTensileCurveTypeEnum.Simmetric,
                            HystereticCompressiveCurveTypeEnum.Simmetric);
                        // The ultimate strains are set after construction to the same DuctCompr
                        // and DuctTraz values already passed to the constructor.
                        ConstitutiveLaw.Eps_u_c = m.DuctCompr;
                        ConstitutiveLaw.Eps_u_t = m.DuctTraz;
                        ConstitutiveLaw.Behaviour = (BehaviourType) (-1);
                        ConstitutiveLaw.Collocation = (ConstitutiveLawCollocation) (-1);
                        Collections.ConstitutiveLaws.Insert(ConstitutiveLaw);
                        break;
                    }
                case SteelTypeEnum.Tabulated:
                case SteelTypeEnum.UserDefined: {
                        // Tabulated and UserDefined share one branch. The whole material m is
                        // handed to ConstitutiveLawSteel, so the law's data comes from the
                        // material object rather than from individual arguments.
                        ConstitutiveLawSteel ConstitutiveLaw = new ConstitutiveLawSteel(m.Key, m);
                        ConstitutiveLaw.Behaviour = (BehaviourType) (-1);
                        ConstitutiveLaw.Collocation = (ConstitutiveLawCollocation) (-1);
                        Collections.ConstitutiveLaws.Insert(ConstitutiveLaw);
                        break;
                    }
                case SteelTypeEnum.Hysteretic: {
                        // Differs from Steel01 only in the unload factors, 0 instead of the
                        // material's values, and in using Elastic for both curve types.
                        ConstitutiveLawHysteretic ConstitutiveLaw = new ConstitutiveLawHysteretic(m.Key, m.E, m.fydCompr,
                            m.fydTraz, m.DuctCompr, m.DuctTraz, true, true, 0, 0, 1, 1, m.MuCompression, m.MuTraction,
                            false, 0, 0, HystereticTensileCurveTypeEnum.Elastic, HystereticCompressiveCurveTypeEnum.Elastic);
                        // Ultimate strains are set exactly as in the Steel01 branch.
                        ConstitutiveLaw.Eps_u_c = m.DuctCompr;
                        ConstitutiveLaw.Eps_u_t = m.DuctTraz;
                        ConstitutiveLaw.Behaviour = (BehaviourType) (-1);
                        ConstitutiveLaw.Collocation = (ConstitutiveLawCollocation) (-1);
                        Collections.ConstitutiveLaws.Insert(ConstitutiveLaw);
                        break;
                    }
            }
        }
        #endregion
        #region Masonry
        #region Flexural behaviour
        /// <summary>Assegna le leggi costitutive flessionali</summary>
        /// <param name="m">Materiale muratura</param>
        /// <param name="Collections">Collezioni</param>
        private static void SetFlexionalConstitutiveLaw(MasonryMaterial m, ref Collections Collections) {
            // orizzontale
            if (m.TensileCurveType == HystereticTensileCurveTypeEnum.Elastic &&
                m.CompressiveCurveType == HystereticCompressiveCurveTypeEnum.Elastic
               ) { // elastica
                // The elastic law is chosen only when both the tensile and the compressive curve
                // types are Elastic. If only one side is Elastic, the hysteretic branch runs and
                // passes both curve types through unchanged.
                ConstitutiveLawElastic ConstitutiveLaw1 = new ConstitutiveLawElastic(m.Key, m.Ehor);
                ConstitutiveLaw1.Collocation = ConstitutiveLawCollocation.HorizontalFlexional;
                Collections.ConstitutiveLaws.Insert(ConstitutiveLaw1);
            }
            else {
                // The horizontal law reads the Hor strengths, ductilities and unload factors with
                // Gt and Gc as fracture energies. IsDuctCompr, IsDuctTraz and the RatioEt values
                // are shared with the vertical law below.
                ConstitutiveLawHysteretic ConstitutiveLaw1 = new ConstitutiveLawHysteretic(m.Key, m.Ehor, m.FmHor,
                    m.FtmHor, m.DuctComprRockingHor, m.DuctTrazRockingHor, m.IsDuctCompr, m.IsDuctTraz,
                    m.BetaUnloadTractionRockingHor, m.BetaUnloadCompressionRockingHor, 1, 1, m.RatioEtCompression,
                    m.RatioEtTraction, false, m.Gt, m.Gc, m.TensileCurveType, m.CompressiveCurveType);
                ConstitutiveLaw1.Collocation = ConstitutiveLawCollocation.HorizontalFlexional;
                Collections.ConstitutiveLaws.Insert(ConstitutiveLaw1);
            }

            // verticale
            if (m.TensileCurveTypeVertical == HystereticTensileCurveTypeEnum.Elastic &&
                m.CompressiveCurveTypeVertical == HystereticCompressiveCurveTypeEnum.Elastic
               ) { // elastica
                // Same test as the horizontal law, applied to the vertical curve types; the
                // elastic stiffness here is Ever.
                ConstitutiveLawElastic ConstitutiveLaw1 = new ConstitutiveLawElastic(m.Key, m.Ever);
                ConstitutiveLaw1.Collocation = ConstitutiveLawCollocation.VerticalFlexional;
                Collections.ConstitutiveLaws.Insert(ConstitutiveLaw1);
            }
            else {
                // Mirrors the horizontal call but uses the Ver fields, including GtVer and GcVer
                // as fracture energies.
                ConstitutiveLawHysteretic ConstitutiveLaw1 = new ConstitutiveLawHysteretic(m.Key, m.Ever, m.FmVer,
                    m.FtmVer, m.DuctComprRockingVer, m.DuctTrazRockingVer, m.IsDuctCompr, m.IsDuctTraz,
                    m.BetaUnloadTractionRockingVer, m.BetaUnloadCompressionRockingVer, 1, 1, m.RatioEtCompression,
                    m.RatioEtTraction, false, m.GtVer, m.GcVer, m.TensileCurveTypeVertical, m.CompressiveCurveTypeVertical);
                ConstitutiveLaw1.Collocation = ConstitutiveLawCollocation.VerticalFlexional;
                Collections.ConstitutiveLaws.Insert(ConstitutiveLaw1);
            }
        }
        #endregion
        #region Shear behaviour
        /// <summary>Assegna la legge costitutiva di tranciamento</summary>
        /// <param name="m">Materiale muratura</param>
        /// <param name="Collections">Collezioni</param>
        private static void SetShearConstitutiveLaw(MasonryMaterial m, ref Collections Collections) {
            // calcolo gtau
            float gt = m.Gd / m.AlfaShear;
            // gt is Gd / AlfaShear, computed just above; for example Gd = 1000 and AlfaShear =
            // 1.25 give 800. Every branch uses it as stiffness. Float division by zero does not
            // throw, so an AlfaShear of 0 yields infinity or NaN. A criterion matching none of the
            // three cases inserts no shear law.
            switch (m.CriterioSnervamento) {
                case ShearYieldingDomainEnum.Coulomb: {
                        ConstitutiveLawCoulomb ConstitutiveLaw;
                        // A nonzero FrictionRatioShear builds a Coulomb law with fvk0d as
                        // cohesion. The flag after BetaUnloadShear is true only when
                        // ConstitutiveLawMasonryShear is Coulomb, and FractureEnergyShear goes
                        // with it. The final argument is 0 here, while the Cacovic case passes
                        // Bcacovic.
                        if (m.FrictionRatioShear != 0) { // curva di coulomb
                            ConstitutiveLaw =
                                new ConstitutiveLawCoulomb(m.Key, gt, ShearYieldingDomainEnum.Coulomb, m.fvk0d,
                                    m.FrictionRatioShear,
                                    m.IsDuctilityShear(), m.DuctilityShear, m.BetaUnloadShear,
                                    m.ConstitutiveLawMasonryShear == ConstitutiveLawMasonryShearEnum.Coulomb, m.FractureEnergyShear,
                                    m.CheckContactArea, m.ShearMaxTensileRatio, m.ShearPlasticStiffnessRatio,
                                    m.ShearReloadStiffnessRatio,
                                    m.ShearPlasticStiffnessRatio2, m.ShearPlasticStrain, 0);
                            ConstitutiveLaw.Collocation = ConstitutiveLawCollocation.Shear;
                            Collections.ConstitutiveLaws.Insert(ConstitutiveLaw);
                        }
                        else {
                            // With zero friction, a hysteretic law is used instead. FmHor and
                            // fvk0d fill the two strength positions, ShearUltimateStrain fills
                            // both ductilities, both ductility flags are false, and the boolean
                            // after the RatioEt values is true, where every other hysteretic call
                            // here passes false.
                            ConstitutiveLawHysteretic ConstitutiveLaw1 = new ConstitutiveLawHysteretic(m.Key, gt,
                                m.FmHor, m.fvk0d, m.ShearUltimateStrain, m.ShearUltimateStrain, false,
                                false, 0, 0, 1, 1, m.RatioEtCompression, m.RatioEtTraction, true, 0, 0,
                                HystereticTensileCurveTypeEnum.LinearHardening, HystereticCompressiveCurveTypeEnum.LinearHardening);
                            ConstitutiveLaw1.Collocation = ConstitutiveLawCollocation.Shear;
                            Collections.ConstitutiveLaws.Insert(ConstitutiveLaw1);
                        }

                        break;
                    }
                case ShearYieldingDomainEnum.Cacovic: {
                        // Friction is passed even when it is zero. The fracture-energy flag is
                        // false with energy 0, and Bcacovic is the final argument.
                        ConstitutiveLawCoulomb ConstitutiveLaw = new ConstitutiveLawCoulomb(m.Key, gt,
                            ShearYieldingDomainEnum.Cacovic, m.fvk0d, m.FrictionRatioShear,
                            m.IsDuctilityShear(), m.DuctilityShear, m.BetaUnloadShear,
                            false, 0, m.CheckContactArea, m.ShearMaxTensileRatio, m.ShearPlasticStiffnessRatio,
                            m.ShearReloadStiffnessRatio, m.ShearPlasticStiffnessRatio2, m.ShearPlasticStrain, m.Bcacovic);
                        ConstitutiveLaw.Collocation = ConstitutiveLawCollocation.Shear;
                        Collections.ConstitutiveLaws.Insert(ConstitutiveLaw);
                        break;
                    }
                case ShearYieldingDomainEnum.Elastoplastic: {
                        // Under this criterion the shear law is purely elastic with stiffness gt.
                        ConstitutiveLawElastic ConstitutiveLaw = new ConstitutiveLawElastic(m.Key, gt);
                        ConstitutiveLaw.Collocation = ConstitutiveLawCollocation.Shear;
                        Collections.ConstitutiveLaws.Insert(ConstitutiveLaw);
                        break;
                    }
            }
        }
        #endregion
        #region Sliding behaviour
        /// <summary>Assegna la legge costitutiva dello scorrimento nel piano</summary>
        /// <param name="m">Materiale muratura</param>
        /// <param name="Collections">Collezioni</param>
        private static void SetInPlaneSlidingConstitutiveLaw(MasonryMaterial m, ref Collections Collections) {
            // scorrimenti orizzontale - verticale ed asse 3 nel piano
            float gt = 2 * m.Gd / (1 - m.AlfaShear);

            // orizzontale
            if (m.scorrhor) {
                // gt here is 2 * Gd / (1 - AlfaShear). For example, Gd = 1000 and AlfaShear = 0.5
                // give 4000. An AlfaShear of 1 divides by zero, giving infinity or NaN, and values
                // above 1 give a negative stiffness. scorrhor selects a Coulomb law with the
                // horizontal sliding fields, or a plain elastic law with the same stiffness.
                ConstitutiveLawCoulomb ConstitutiveLaw = new ConstitutiveLawCoulomb(m.Key, gt,
                    m.SlidingYieldingDomainHor, m.CohesionSlidingHor, m.FrictionRatioSlidingHor,
                    IsDuctility: true, 0, 0,
                    m.SlidingFractureEnergy, m.Gs, m.CheckContactArea,
                    m.SlidingMaxTensileRatioHor, m.SlidingPlasticStiffnessRatioHor,
                    1, 1, 1);
                ConstitutiveLaw.Collocation = ConstitutiveLawCollocation.InplaneSlidingHorizontal;
                Collections.ConstitutiveLaws.Insert(ConstitutiveLaw);
            }
            else {
                ConstitutiveLawElastic ConstitutiveLaw = new ConstitutiveLawElastic(m.Key, gt);
                ConstitutiveLaw.Collocation = ConstitutiveLawCollocation.InplaneSlidingHorizontal;
                Collections.ConstitutiveLaws.Insert(ConstitutiveLaw);
            }

            // verticale
            if (m.scorrvert) {
                // The vertical law uses the same gt with the Vert sliding fields and GsVer, chosen
                // by scorrvert.
                ConstitutiveLawCoulomb ConstitutiveLaw = new ConstitutiveLawCoulomb(m.Key, gt,
                    m.SlidingYieldingDomainVert, m.CohesionSlidingVert, m.FrictionRatioSlidingVert,
                    IsDuctility: true, 0, 0,
                    m.SlidingFractureEnergyVer, m.GsVer, m.CheckContactArea,
                    m.SlidingMaxTensileRatioVer, m.SlidingPlasticStiffnessRatioVer,
                    1, 1, 1);
                ConstitutiveLaw.Collocation = ConstitutiveLawCollocation.InplaneSlidingVertical;
                Collections.ConstitutiveLaws.Insert(ConstitutiveLaw);
            }
            else {
                ConstitutiveLawElastic ConstitutiveLaw = new ConstitutiveLawElastic(m.Key, gt);
                ConstitutiveLaw.Collocation = ConstitutiveLawCollocation.InplaneSlidingVertical;
                Collections.ConstitutiveLaws.Insert(ConstitutiveLaw);
            }

            // asse 3 piano
            gt = m.Gd;
            // gt is reset to Gd before this point, so the Dir3 law uses the undivided Gd while the
            // horizontal and vertical in-plane laws use the scaled value. scorrDir3 chooses
            // between a Coulomb and an elastic law.
            if (m.scorrDir3) {
                ConstitutiveLawCoulomb ConstitutiveLaw = new ConstitutiveLawCoulomb(m.Key, gt,
                    m.SlidingYieldingDomainDir3, m.CohesionSlidingDir3, m.FrictionRatioSlidingDir3,
                    IsDuctility: true, 0, 0,
                    m.SlidingFractureEnergyDir3, m.GsDir3, m.CheckContactArea, m.SlidingMaxTensileRatioVer,
                    m.SlidingPlasticStiffnessRatioDir3,
                    1, 1, 1);
                ConstitutiveLaw.Collocation = ConstitutiveLawCollocation.InplaneSlidingDir3;
                Collections.ConstitutiveLaws.Insert(ConstitutiveLaw);
            }
            else {
                ConstitutiveLawElastic ConstitutiveLaw = new ConstitutiveLawElastic(m.Key, gt);
                ConstitutiveLaw.Collocation = ConstitutiveLawCollocation.InplaneSlidingDir3;
                Collections.ConstitutiveLaws.Insert(ConstitutiveLaw);
            }
        }

        /// <summary>Assegna la legge costitutiva dello scorrimento fuori piano</summary>
        /// <param name="m">Materiale muratura</param>
        /// <param name="Collections">Collezioni</param>
        private static void SetOutOfPlaneSlidingConstitutiveLaw(MasonryMaterial m, ref Collections Collections) {
            // scorrimenti orizzontale - verticale ed asse 3 fuori dal piano
            // orizzontale
            if (m.scorrhor) {
                // All three out-of-plane laws use Gd directly as stiffness. The yielding domain
                // comes from CriterioSnervamento, the shear criterion, rather than from the
                // per-direction sliding domains used in the in-plane method.
                ConstitutiveLawCoulomb ConstitutiveLaw = new ConstitutiveLawCoulomb(m.Key, m.Gd, m.CriterioSnervamento,
                    m.CohesionSlidingHor, m.FrictionRatioSlidingHor,
                    IsDuctility: true, 0, 0,
                    m.SlidingFractureEnergy, m.Gs, m.CheckContactArea,
                    m.SlidingMaxTensileRatioHor, m.SlidingPlasticStiffnessRatioHor,
                    1, 1, 1);
                ConstitutiveLaw.Collocation = ConstitutiveLawCollocation.OutOfplaneSlidingHorizontal;
                Collections.ConstitutiveLaws.Insert(ConstitutiveLaw);
            }
            else {
                ConstitutiveLawElastic ConstitutiveLaw = new ConstitutiveLawElastic(m.Key, m.Gd);
                ConstitutiveLaw.Collocation = ConstitutiveLawCollocation.OutOfplaneSlidingHorizontal;
                Collections.ConstitutiveLaws.Insert(ConstitutiveLaw);
            }

            // verticale
            if (m.scorrvert) {
                // The vertical out-of-plane law, chosen by scorrvert, reads the Vert cohesion,
                // friction and ratios with SlidingFractureEnergyVer.
                ConstitutiveLawCoulomb ConstitutiveLaw = new ConstitutiveLawCoulomb(m.Key, m.Gd, m.CriterioSnervamento,
                    m.CohesionSlidingVert, m.FrictionRatioSlidingVert,
                    IsDuctility: true, 0, 0,
                    m.SlidingFractureEnergyVer, m.Gs, m.CheckContactArea,
                    m.SlidingMaxTensileRatioVer, m.SlidingPlasticStiffnessRatioVer,
                    1, 1, 1);
                ConstitutiveLaw.Collocation = ConstitutiveLawCollocation.OutOfplaneSlidingVertical;
                Collections.ConstitutiveLaws.Insert(ConstitutiveLaw);
            }
            else {
                ConstitutiveLawElastic ConstitutiveLaw = new ConstitutiveLawElastic(m.Key, m.Gd);
                ConstitutiveLaw.Collocation = ConstitutiveLawCollocation.OutOfplaneSlidingVertical;
                Collections.ConstitutiveLaws.Insert(ConstitutiveLaw);
            }


            // asse 3 fuori piano
            if (m.scorrDir3) {
                // The Dir3 out-of-plane law is chosen by scorrDir3 and uses the Dir3 fields with
                // GsDir3, with the same stiffness Gd as the other two.
                ConstitutiveLawCoulomb ConstitutiveLaw = new ConstitutiveLawCoulomb(m.Key, m.Gd, m.CriterioSnervamento,
                    m.CohesionSlidingDir3, m.FrictionRatioSlidingDir3,
                    IsDuctility: true, 0, 0,
                    m.SlidingFractureEnergyDir3, m.GsDir3, m.CheckContactArea, m.SlidingMaxTensileRatioVer,
                    m.SlidingPlasticStiffnessRatioDir3,
                    1, 1, 1);
                ConstitutiveLaw.Collocation = ConstitutiveLawCollocation.OutOfplaneSlidingDir3;
                Collections.ConstitutiveLaws.Insert(ConstitutiveLaw);
            }
            else {
                ConstitutiveLawElastic ConstitutiveLaw = new ConstitutiveLawElastic(m.Key, m.Gd);
                ConstitutiveLaw.Collocation = ConstitutiveLawCollocation.OutOfplaneSlidingDir3;
                Collections.ConstitutiveLaws.Insert(ConstitutiveLaw);
            }
        }
        #endregion
        #endregion
        #region Geo
        /// <summary>Assegna le leggi costitutive per comportamento flessionale terreno e macerie</summary>
        /// <param name="m">Materiale geo</param>
        /// <param name="Collections">Collezioni</param>
        private static void SetFlexionalConstitutiveLaw(GeotecnicalMaterial m, ref Collections Collections) {
            // The geotechnical law takes the unit weight from GetGamma together with E, E1, k,
            // Cohesion, Phi, OCR and m, and this one is tagged HorizontalFlexional.
            ConstitutiveLawGeo v =
                new ConstitutiveLawGeo(m.Key, m.GetGamma(), m.E, m.E1, m.k, m.Cohesion, m.Phi, m.OCR, m.m);
            v.Collocation = ConstitutiveLawCollocation.HorizontalFlexional;
            Collections.ConstitutiveLaws.Insert(v);
            // A second object is built with identical arguments, so the two entries are separate
            // objects that differ only in Collocation. GetGamma is called once for each.
            v = new ConstitutiveLawGeo(m.Key, m.GetGamma(), m.E, m.E1, m.k, m.Cohesion, m.Phi, m.OCR, m.m);
            v.Collocation = ConstitutiveLawCollocation.VerticalFlexional;
            Collections.ConstitutiveLaws.Insert(v);
        }
        #endregion
        #endregion
    }
}
