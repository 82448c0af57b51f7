/*
 * Builds and combines the springs that model interfaces between structural elements.
 * SetInterfaceTrasvSpring and SetInterfaceSlidSpring branch on the element type. They get a
 * reference area from the element or from SolidOperations, plus a local centre for transverse
 * springs, and pass these to the matching setter on the spring. NewSpring creates an empty spring,
 * GetSpring builds one from a positional parameter array, and Run drives one spring through a
 * displacement history and records its state after each step. CombinationSpring merges two springs
 * acting in series into a new one whose kind GetCombinationTypeSpring chooses, using
 * GetStiffnessInSerie for stiffnesses and SetSpringYieldingForce for yield forces and areas.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ModelManagement.ComputationalElementsOperations
{
    //========================================================================================================
    public static class SpringOperations
    {
        //====================================================================================================
        public static void SetInterfaceTrasvSpring(Objects.Element e, Objects.Interface I, Microsoft.Xna.Framework.Vector3[] punti_fibra, Objects.ConstitutiveLaw.ConstitutiveLawBase law, Objects.Spring fless, float Zg, int indFace, bool UseL = false)
        {
            // Fills the transverse spring fless from the geometry of element e at interface I. For
            // quad, fiber and vertex elements, the element itself computes the reference area and
            // the spring centre (x_cel, y_cel) in its local axes; for solids, SolidOperations does
            // it. Element types not listed in the switch leave fless untouched. indFace reaches
            // only the quad and vertex calls, UseL only the fiber path, and Zg is read only for
            // GeoMass.
            double AreaRif, x_cel, y_cel;

            switch (e.TypeElem)
            {
                case UtilityLibrary.Tipi.ElementTypeEnum.GeoQuadLagrangian: //elemento quad 8 o 9 nodi
                    {
                        //esempio: un muro si appoggia su uno dei due impalcati: l'impalcato avrà in ultima coordinata z 1.0 (una unità?) della deformabilità del muro 
                        e.GetAs<Objects.Quad>().GetFiberStiffness(I, punti_fibra, law, out AreaRif, out x_cel, out y_cel, indFace);//restituisce l'area reale del quad e il centro in coordinate locali del quad dela molla corrispondente all'interfaccia

                        // A zero or NaN area is only logged at Error level: execution goes on and
                        // the setter still receives that area, so the resulting spring can have
                        // zero or NaN stiffness.
                        if (AreaRif == 0.0 || double.IsNaN(AreaRif)) EventLoggerAndDebug.Logger.Log("Error in Interface = " + I.Key.ToString() + ", (" + I.ParentElement1 + ", " + I.ParentElement2 + "): K=0", EventLoggerAndDebug.DebugLevel.Error);
                        fless.SetQuadTrasvSpring(AreaRif, x_cel, y_cel, law);
                    }
                    break;
                case UtilityLibrary.Tipi.ElementTypeEnum.GeometryFiber:
                    {
                        //esempio: un muro si appoggia su uno dei due impalcati: l'impalcato avrà in ultima coordinata z 1.0 (una unità?) della deformabilità del muro 
                        e.GetAs<Objects.Fiber>().GetFiberStiffness(I, punti_fibra, law, UseL, out AreaRif, out x_cel, out y_cel);//restituisce l'area reale del quad e il centro in coordinate locali del quad dela molla corrispondente all'interfaccia

                        if (AreaRif == 0.0 || double.IsNaN(AreaRif)) EventLoggerAndDebug.Logger.Log("Error in Interface = " + I.Key.ToString() + ", (" + I.ParentElement1 + ", " + I.ParentElement2 + "): K=0", EventLoggerAndDebug.DebugLevel.Error);
                        // The same UseL flag goes to both the fiber stiffness call and the fiber
                        // setter, and the setter also receives the fiber points.
                        fless.SetFiberTrasvSpring(AreaRif, x_cel, y_cel, punti_fibra, law, UseL);
                    }
                    break;
                case UtilityLibrary.Tipi.ElementTypeEnum.Vertex:
                    {
                        //esempio: vertical beam su fondazione: la fondazione avrà in ultima coordinata z 1.0 (una unità?) della deformabilità della beam 
                        e.GetAs<Objects.Vertex>().GetFiberStiffness(I, punti_fibra, law, out AreaRif, out x_cel, out y_cel, indFace);//restituisce l'area reale del vertex e il centro in cordinate locali del quad dela molla corrispondente all'interfaccia

                        if (AreaRif == 0.0 || double.IsNaN(AreaRif)) EventLoggerAndDebug.Logger.Log("Error in Interface = " + I.Key.ToString() + ", (" + I.ParentElement1 + ", " + I.ParentElement2 + "): K=0", EventLoggerAndDebug.DebugLevel.Error);
                        fless.SetVertexTrasvSpring(AreaRif, x_cel, y_cel, punti_fibra, law);
                    }
                    break;
                case UtilityLibrary.Tipi.ElementTypeEnum.GeoMass:
                    {
                        // For GeoMass elements the spring is built here rather than by an element
                        // method. With a ConstitutiveLawGeo, fless must be a SpringHysteretic,
                        // because it is cast to that type below and any other spring type throws
                        // InvalidCastException. With any other law, only the area is stored and K
                        // is set to -1.0.
                        if (law is Objects.ConstitutiveLaw.ConstitutiveLawGeo)
                        {
                            Objects.ConstitutiveLaw.ConstitutiveLawGeo lawGeo = law as Objects.ConstitutiveLaw.ConstitutiveLawGeo;
                            // Mid-height of the fiber points (mean of highest and lowest Z); the
                            // next line turns it into the depth Zg minus that mid-height. Example:
                            // points with Z from 0 to 40 give 20, and with Zg = 100 the depth is
                            // 80.
                            float sommaMaxMin = 0.5f * (punti_fibra.Max(x => x.Z) + punti_fibra.Min(x => x.Z));
                            sommaMaxMin = Convert.ToSingle(Zg) - sommaMaxMin; // valore in ascissa dal baricentro del materiale rispetto al livello 0.0f dello zattone dell'elemento mass

                            // With a depth of zero or less, Pi below would be zero or negative,
                            // and Math.Pow of a negative base with a fractional exponent returns
                            // NaN. The depth is therefore clamped to 0.1, which the warning
                            // reports as 1 mm with depths in cm.
                            if (sommaMaxMin <= 0.0f)
                            {
                                EventLoggerAndDebug.Logger.Log("Warning at " + I.ParentElement1 + ". Abscissa Z is not Positive [Z = " +
                                    sommaMaxMin.ToString() + " cm], it will be set to 1 mm", EventLoggerAndDebug.DebugLevel.Warning);
                                sommaMaxMin = 0.1f;
                            }

                            // Area of the polygon of fiber points. The stiffness then grows with
                            // depth as A*(E + E1*depth^K), where the law's K is used as an
                            // exponent. Example: A = 2, E = 10, E1 = 1, K = 0.5 and depth 16 give
                            // 2*(10 + 4) = 28.
                            AreaRif = UtilityLibrary.Matematics.Operations.Area(punti_fibra, true);
                            ((Objects.SpringHysteretic)fless).Area = AreaRif;
                            ((Objects.SpringHysteretic)fless).K = AreaRif * (lawGeo.E + lawGeo.E1 * Math.Pow(sommaMaxMin, lawGeo.K));
                            // sh is the same object as the cast fless above; every later
                            // assignment goes through sh.
                            Objects.SpringHysteretic sh = fless as Objects.SpringHysteretic; //evito di fare troppi cast: accedo dopo sempre tramite sh
                            // A NaN stiffness is only logged; the spring is still configured and
                            // initialized.
                            if (double.IsNaN(((Objects.SpringHysteretic)fless).K))
                                EventLoggerAndDebug.Logger.Log(string.Format("Spring K is NaN! Interface {0} Elements: {1} - {2}", I.Key, I.ParentElement1, I.ParentElement2), EventLoggerAndDebug.DebugLevel.Error);
                            // Pi = Gamma * depth * area is the reference load. The yield forces
                            // are (Ko - Ka) times it for index 0 and (Ko - Kp) times it for index
                            // 1. Example: Gamma = 18, depth 2 and area 1 give Pi = 36, and Ko =
                            // 0.5, Ka = 0.3, Kp = 3 give Fy = {7.2, -90}.
                            double Pi = lawGeo.Gamma * sommaMaxMin * AreaRif;
                            sh.Fy[0] = (lawGeo.Ko - lawGeo.Ka) * Pi;
                            sh.Fy[1] = (lawGeo.Ko - lawGeo.Kp) * Pi;
                            // The spring gets zero post-yield stiffness on both sides, ultimate
                            // displacements at the extreme double values, zero Alfau, zero
                            // F0_Target and elastoplastic curves in both directions. initialize is
                            // called only after all these fields are set, so any new field
                            // assignment belongs before it.
                            sh.Kt[0] = 0.0;
                            sh.Kt[1] = 0.0;
                            sh.Ur[0] = double.MaxValue;
                            sh.Ur[1] = double.MinValue;

                            sh.Alfau[0] = sh.Alfau[1] = 0.0;
                            sh.F0_Target = 0.0;
                            sh.TensileCurveType = UtilityLibrary.Tipi.HystereticTensileCurveTypeEnum.Elastoplastic;
                            sh.CompressiveCurveType = UtilityLibrary.Tipi.HystereticCompressiveCurveTypeEnum.Elastoplastic;
                            sh.initialize();
                        }
                        else
                        {
                            // Without a ConstitutiveLawGeo the spring keeps only its area. K =
                            // -1.0 is the value that GetStiffnessInSerie, when restraint is true,
                            // skips in favour of the other stiffness, and that the Coulomb03
                            // combination skips in favour of the other spring.
                            fless.Area = UtilityLibrary.Matematics.Operations.Area(punti_fibra, true);
                            fless.K = -1.0;
                        }
                    }
                    break;
                case UtilityLibrary.Tipi.ElementTypeEnum.Solid:
                    {
                        // The solid path has no zero-area check, so a zero or NaN area reaches
                        // SetSolidTrasvSpring without a log entry.
                        SolidOperations.GetFiberStiffness(e.GetAs<Objects.Solid>(), I, punti_fibra, law, out AreaRif, out x_cel, out y_cel);
                        fless.SetSolidTrasvSpring(AreaRif, x_cel, y_cel, punti_fibra, law);
                    }
                    break;
            }
        }

        public static void SetInterfaceSlidSpring(Objects.Element e, Objects.ReferenceSystem ReferenceSystem, int n1Key, int n2Key, Microsoft.Xna.Framework.Vector3 n1, Microsoft.Xna.Framework.Vector3 n2,
            Objects.ComputationalElement eI, Objects.ConstitutiveLaw.ConstitutiveLawBase Law, Objects.Spring spring, UtilityLibrary.Tipi.TypeModelTorsionEnum typemodel, int indFace, bool Usel = false)
        {
            // Configures the sliding spring between nodes n1 and n2 of the interface. Each element
            // kind returns a reference area from GetSlidingStiffness, which also receives the
            // spring itself. The spring's own setter then uses the reference system, node keys and
            // positions, the computational element eI and the law. Types missing from the switch
            // leave the spring untouched.
            double AreaRif;

            switch (e.TypeElem)
            {
                case UtilityLibrary.Tipi.ElementTypeEnum.GeoQuadLagrangian:
                    AreaRif = e.GetAs<Objects.Quad>().GetSlidingStiffness(eI, Law, spring, typemodel);
                    // spring.Key and typemodel are passed back into the setter on the quad, fiber
                    // and solid paths; the vertex setter takes neither.
                    spring.SetQuadSlidSpring(ReferenceSystem, AreaRif, n1Key, n2Key, n1, n2, eI, Law, spring.Key, typemodel);
                    break;
                case UtilityLibrary.Tipi.ElementTypeEnum.GeometryFiber:
                    AreaRif = e.GetAs<Objects.Fiber>().GetSlidingStiffness(eI, Law, spring, typemodel, Usel);
                    spring.SetFiberSlidSpring(ReferenceSystem, AreaRif, n1Key, n2Key, n1, n2, eI, Law, spring.Key, typemodel, Usel);
                    break;
                case UtilityLibrary.Tipi.ElementTypeEnum.Vertex:
                    // indFace is read only on this path, and Usel only on the fiber path.
                    AreaRif = e.GetAs<Objects.Vertex>().GetSlidingStiffness(eI, Law, spring, typemodel, indFace);
                    spring.SetVertexSlidSpring(ReferenceSystem, AreaRif, n1Key, n2Key, n1, n2, eI, Law);
                    break;
                case UtilityLibrary.Tipi.ElementTypeEnum.GeoMass:
                    {
                        // GeoMass sliding springs get no geometry: K = -1.0 is the same value used
                        // for transverse GeoMass springs without a ConstitutiveLawGeo.
                        spring.K = -1.0;
                    }
                    break;
                case UtilityLibrary.Tipi.ElementTypeEnum.Solid:
                    // Solid sliding stiffness comes from SolidOperations rather than from a method
                    // on the element, as in the transverse case.
                    AreaRif = SolidOperations.GetSlidingStiffness(e.GetAs<Objects.Solid>(), eI, Law, spring, typemodel);
                    spring.SetSolidSlidSpring(ReferenceSystem, AreaRif, n1Key, n2Key, n1, n2, eI, Law, spring.Key, typemodel);
                    break;
            }
        }
        //====================================================================================================
        /// <summary>
        /// Execute a virtual test with a given spring
        /// </summary>
        /// <param name="ct">Kind of spring</param>
        /// <param name="U">Displacement seqence   [m] </param>
        /// <param name="N">Follower force sequence [kN]</param>
        /// <param name="spr">Spring</param>
        public static List<Objects.ElementStates.SpringStateDBclass> Run(UtilityLibrary.Tipi.SpringTypeEnum ct, double[] U, double[] N, Objects.Spring spr)
        {
            // Runs a virtual test: the spring is reset, driven through the displacement history U
            // step by step, and its state is recorded at the start and after every step. With a
            // non-null spring the list holds one entry per element of U, or one entry if U is
            // empty; with a null spring it is empty. Coulomb02 and Coulomb03 springs read N[0] and
            // every N[i], so N needs at least as many entries as U and at least one; other kinds
            // ignore N.
            List<Objects.ElementStates.SpringStateDBclass> dsl = new List<Objects.ElementStates.SpringStateDBclass>();

            Objects.ElementStates.SpringStateDBclass drl = null;
            Objects.EventList etl = new Objects.EventList();

            if (spr != null)
            {
                // revertToStart clears any earlier history, so repeated runs on the same spring
                // start from the same state.
                spr.revertToStart();

                switch (ct)
                {
                    // Coulomb springs start with the absolute axial force N[0]; inside the loop
                    // they receive only the increment DN.
                    case UtilityLibrary.Tipi.SpringTypeEnum.Coulomb02:
                        ((Objects.SpringCoulomb02)spr).N = N[0];
                        break;
                    case UtilityLibrary.Tipi.SpringTypeEnum.Coulomb03:
                        (spr as Objects.SpringCoulomb03).N = N[0];
                        break;
                }

                drl = new Objects.ElementStates.SpringStateDBclass();
                // The first record is taken before any displacement is applied, and U[0] is never
                // passed to setTrialStrain, so the history starts from the reset state whatever
                // U[0] holds.
                drl.SetFromSpring(spr, 0, 0, UtilityLibrary.Tipi.ElementTypeEnum.None);
                dsl.Add(drl);

                // Example: U = {0, 0.001, 0.002} and N = {100, 120, 120} give DN = 20 and then 0,
                // two trial strains with commits, and three records in total.
                for (int i = 1; i < U.Count(); i++)
                {
                    switch (ct)
                    {
                        case UtilityLibrary.Tipi.SpringTypeEnum.Coulomb02:
                            ((Objects.SpringCoulomb02)spr).DN = N[i] - N[i - 1];
                            break;
                        case UtilityLibrary.Tipi.SpringTypeEnum.Coulomb03:
                            (spr as Objects.SpringCoulomb03).DN = N[i] - N[i - 1];
                            break;
                    }

                    // Each step applies the absolute displacement U[i] as trial strain and commits
                    // it at once with no iteration, so each record holds the committed state. A
                    // new SpringStateDBclass is created for every step.
                    spr.setTrialStrain(U[i]);
                    spr.Commit();
                    drl = new Objects.ElementStates.SpringStateDBclass();
                    drl.SetFromSpring(spr, 0, 0, UtilityLibrary.Tipi.ElementTypeEnum.None);
                    dsl.Add(drl);
                }
            }
            return dsl;
        }
        //====================================================================================================
        /// <summary>
        /// New spring
        /// </summary>
        /// <param name="type">Kind of spring</param>
        /// <returns></returns>
        public static Objects.Spring NewSpring(UtilityLibrary.Tipi.SpringTypeEnum type)
        {
            //Spring must be set with other specific routines
            if (type == UtilityLibrary.Tipi.SpringTypeEnum.LinearElastic) return new Objects.SpringLinearElastic();
            // Returns an unconfigured instance for seven spring kinds. Every other kind, including
            // Stok, Steel02 and the concrete kinds, yields null. The kinds
            // GetCombinationTypeSpring can return are all among these seven, so the casts in the
            // CombinationSpring overloads receive a matching object.
            if (type == UtilityLibrary.Tipi.SpringTypeEnum.ElastoPlastic) return new Objects.SpringElastoPlastic();
            if (type == UtilityLibrary.Tipi.SpringTypeEnum.Hysteretic) return new Objects.SpringHysteretic();
            if (type == UtilityLibrary.Tipi.SpringTypeEnum.ElastoPlasticTakeda) return new Objects.SpringElastoPlasticTakeda();
            if (type == UtilityLibrary.Tipi.SpringTypeEnum.Coulomb02) return new Objects.SpringCoulomb02();
            if (type == UtilityLibrary.Tipi.SpringTypeEnum.Coulomb03) return new Objects.SpringCoulomb03();
            if (type == UtilityLibrary.Tipi.SpringTypeEnum.ArmstrongFriedrich) return new Objects.SpringArmFried();
            return null;
        }

        public static Objects.Spring GetSpring(UtilityLibrary.Tipi.SpringTypeEnum ct, params object[] p)
        {
            // Forwards the params array unchanged, so callers pass parameters positionally in the
            // order _GetSpring reads for the chosen kind.
            return _GetSpring(ct, p);
        }
        //====================================================================================================
        /// <summary>
        /// New spring
        /// </summary>
        /// <param name="ct">Kind of spring</param>
        /// <param name="p">Parameters</param>
        /// <returns></returns>
        private static Objects.Spring _GetSpring(UtilityLibrary.Tipi.SpringTypeEnum ct, object[] p)
        {
            switch (ct)
            {
                // LinearElastic gives null here, unlike NewSpring, which creates an empty
                // SpringLinearElastic.
                case UtilityLibrary.Tipi.SpringTypeEnum.LinearElastic: return null;
                case UtilityLibrary.Tipi.SpringTypeEnum.ElastoPlastic:
                    // For ElastoPlastic, p[0] is a HystereticTypeEnum choosing the implementation,
                    // and the numeric parameters start at p[1]. Coulomb reads p[1] to p[8] into
                    // SpringElastoPlastic. IwanMasingDegradation reads p[1] to p[7] and p[9] to
                    // p[12] into SpringElastoPlasticTakeda, skipping p[8]. Every other subtype
                    // gives null.
                    switch ((UtilityLibrary.Tipi.HystereticTypeEnum)p[0])
                    {
                        case UtilityLibrary.Tipi.HystereticTypeEnum.Coulomb:
                            return new Objects.SpringElastoPlastic(Convert.ToDouble(p[1]), Convert.ToDouble(p[2]), Convert.ToDouble(p[3]), Convert.ToDouble(p[4]), Convert.ToDouble(p[5]),
                                Convert.ToDouble(p[6]), Convert.ToDouble(p[7]), Convert.ToDouble(p[8]));
                        case UtilityLibrary.Tipi.HystereticTypeEnum.ArmFriedMenegoto:
                            return null;
                        case UtilityLibrary.Tipi.HystereticTypeEnum.IwanMasingDegradation:
                            return new Objects.SpringElastoPlasticTakeda(Convert.ToDouble(p[1]), Convert.ToDouble(p[2]), Convert.ToDouble(p[3]), Convert.ToDouble(p[4]), Convert.ToDouble(p[5]),
                                Convert.ToDouble(p[6]), Convert.ToDouble(p[7]), Convert.ToDouble(p[9]), Convert.ToDouble(p[10]), Convert.ToDouble(p[11]), Convert.ToDouble(p[12]));
                        default: return null;
                    }

                case UtilityLibrary.Tipi.SpringTypeEnum.Coulomb02:
                    // Coulomb02 reads five doubles p[0] to p[4], then a yielding-domain enum at
                    // p[5] and a hysteretic type at p[6]. Coulomb03 below reads seven doubles and
                    // its two enums at p[7] and p[8].
                    return new Objects.SpringCoulomb02(Convert.ToDouble(p[0]), Convert.ToDouble(p[1]), Convert.ToDouble(p[2]), Convert.ToDouble(p[3]), Convert.ToDouble(p[4]),
                        (UtilityLibrary.Tipi.ShearYieldingDomainEnum)p[5], (UtilityLibrary.Tipi.HystereticTypeEnum)p[6]);

                case UtilityLibrary.Tipi.SpringTypeEnum.Coulomb03:
                    return new Objects.SpringCoulomb03(Convert.ToDouble(p[0]), Convert.ToDouble(p[1]), Convert.ToDouble(p[2]), Convert.ToDouble(p[3]), Convert.ToDouble(p[4]),
                        Convert.ToDouble(p[5]), Convert.ToDouble(p[6]), (UtilityLibrary.Tipi.ShearYieldingDomainEnum)p[7], (UtilityLibrary.Tipi.HystereticTypeEnum)p[8]);

                case UtilityLibrary.Tipi.SpringTypeEnum.ArmstrongFriedrich:
                    // ArmstrongFriedrich and, further down, Stok read six doubles each; Steel02
                    // reads eleven.
                    return new Objects.SpringArmFried(Convert.ToDouble(p[0]), Convert.ToDouble(p[1]), Convert.ToDouble(p[2]), Convert.ToDouble(p[3]), Convert.ToDouble(p[4]), Convert.ToDouble(p[5]));
                case UtilityLibrary.Tipi.SpringTypeEnum.Hysteretic:
                    // Hysteretic needs 24 entries: doubles p[0] to p[21], the tensile curve type
                    // at p[22] and the compressive curve type at p[23].
                    return new Objects.SpringHysteretic(Convert.ToDouble(p[0]), Convert.ToDouble(p[1]), Convert.ToDouble(p[2]), Convert.ToDouble(p[3]), Convert.ToDouble(p[4]), Convert.ToDouble(p[5]),
                        Convert.ToDouble(p[6]), Convert.ToDouble(p[7]), Convert.ToDouble(p[8]), Convert.ToDouble(p[9]), Convert.ToDouble(p[10]), Convert.ToDouble(p[11]), Convert.ToDouble(p[12]),
                        Convert.ToDouble(p[13]), Convert.ToDouble(p[14]), Convert.ToDouble(p[15]), Convert.ToDouble(p[16]), Convert.ToDouble(p[17]), Convert.ToDouble(p[18]), Convert.ToDouble(p[19]),
                        Convert.ToDouble(p[20]), Convert.ToDouble(p[21]), (UtilityLibrary.Tipi.HystereticTensileCurveTypeEnum)p[22], (UtilityLibrary.Tipi.HystereticCompressiveCurveTypeEnum)p[23]);

                case UtilityLibrary.Tipi.SpringTypeEnum.Stok:
                    return new Objects.SpringStok(Convert.ToDouble(p[0]), Convert.ToDouble(p[1]), Convert.ToDouble(p[2]), Convert.ToDouble(p[3]), Convert.ToDouble(p[4]), Convert.ToDouble(p[5]));
                case UtilityLibrary.Tipi.SpringTypeEnum.Steel02:
                    return new Objects.SpringSteel02(Convert.ToDouble(p[0]), Convert.ToDouble(p[1]), Convert.ToDouble(p[2]), Convert.ToDouble(p[3]), Convert.ToDouble(p[4]), Convert.ToDouble(p[5]),
                        Convert.ToDouble(p[6]), Convert.ToDouble(p[7]), Convert.ToDouble(p[8]), Convert.ToDouble(p[9]), Convert.ToDouble(p[10]));
                case UtilityLibrary.Tipi.SpringTypeEnum.Concrete01:
                    // The concrete springs are created empty and then set through Init. Concrete01
                    // takes four values and Concrete04 seven. Concrete02 takes seven followed by
                    // double.MaxValue and double.MinValue, which are supplied here rather than by
                    // the caller.
                    Objects.GeneratedObjects.Springs.SpringConcrete01 sc1=new Objects.GeneratedObjects.Springs.SpringConcrete01();
                    sc1.Init(Convert.ToDouble(p[0]), Convert.ToDouble(p[1]), Convert.ToDouble(p[2]), Convert.ToDouble(p[3]));
                    return sc1;
                case UtilityLibrary.Tipi.SpringTypeEnum.Concrete02:
                    Objects.GeneratedObjects.Springs.SpringConcrete02 sc2 = new Objects.GeneratedObjects.Springs.SpringConcrete02();
                    sc2.Init(Convert.ToDouble(p[0]), Convert.ToDouble(p[1]), Convert.ToDouble(p[2]), Convert.ToDouble(p[3]), Convert.ToDouble(p[4]), Convert.ToDouble(p[5]), Convert.ToDouble(p[6]), double.MaxValue, double.MinValue);
                    return sc2;
                case UtilityLibrary.Tipi.SpringTypeEnum.Concrete04:
                    Objects.GeneratedObjects.Springs.SpringConcrete04 sc4 = new Objects.GeneratedObjects.Springs.SpringConcrete04();
                    sc4.Init(Convert.ToDouble(p[0]), Convert.ToDouble(p[1]), Convert.ToDouble(p[2]), Convert.ToDouble(p[3]), Convert.ToDouble(p[4]), Convert.ToDouble(p[5]), Convert.ToDouble(p[6]));
                    return sc4;
                default: return null;
            }
        }

        //====================================================================================================
        /// <summary>
        /// Stiffness of two springs not acting in the same spatial direction (springs in series)
        /// </summary>
        /// <param name="k1">Stiffness of the first spring</param>
        /// <param name="k2">Stiffness of the second spring</param>
        /// <param name="restraint">Is a restraint?</param>
        /// <param name="factor">Multiplication factor for non-finite stiffness</param>
        /// <returns></returns>
        public static double GetStiffnessInSerie(double k1, double k2, bool restraint, double factor = 1.0)
        {
            // Series stiffness k1*k2/(k1 + k2/factor); with the default factor 1 this is 1/(1/k1 +
            // 1/k2). Example: k1 = 100 and k2 = 300 give 30000/400 = 75, while the same pair with
            // factor 100 gives 30000/103, about 291.3. When restraint is true, a stiffness of -1.0
            // is skipped and the other returned unchanged, so two -1.0 values give -1.0. When
            // restraint is false, -1.0 enters the formula like any other number.
            if (restraint)
                if (k1 == -1.0 || k2 == -1.0) return k1 == -1.0 ? k2 : k1;

            // Both zero would give 0/0 = NaN, so zero is returned instead; with only one of them
            // zero, the formula already yields zero.
            if (k1 == 0.0 && k2 == 0.0) return 0.0;

            return k1 * k2 / (k1 + k2 / factor);
        }

        public static Objects.Spring CombinationSpring(Objects.SpringLinearElastic sp1, Objects.SpringLinearElastic sp2, bool restraint)
        {
            // The combined kind is LinearElastic here. Only K and Area are set, and the area comes
            // from sp1, the dispatcher's first argument.
            Objects.Spring sp = NewSpring(GetCombinationTypeSpring(sp1.Type, sp2.Type));
            sp.K = GetStiffnessInSerie(sp1.K, sp2.K, restraint);
            sp.Area = sp1.Area;
            return sp;
        }

        public static Objects.Spring CombinationSpring(Objects.SpringLinearElastic sp1, Objects.SpringElastoPlastic sp2, bool restraint)
        {
            Objects.SpringElastoPlastic sp = (Objects.SpringElastoPlastic)NewSpring(GetCombinationTypeSpring(sp1.Type, sp2.Type));
            sp.K = GetStiffnessInSerie(sp1.K, sp2.K, restraint);
            sp.Fy[0] = sp2.Fy[0];
            sp.Fy[1] = sp2.Fy[1];
            // Each combined ultimate displacement is sp2's ultimate displacement plus the elastic
            // stretch of the linear spring at that side's yield force. Example: Ur[0] = 0.01,
            // Fy[0] = 50 and sp1.K = 10000 give 0.015.
            sp.Ur[0] = sp2.Ur[0] + sp2.Fy[0] / sp1.K;
            sp.Ur[1] = sp2.Ur[1] + sp2.Fy[1] / sp1.K;
            sp.Area = sp2.Area;
            return sp;
        }

        public static Objects.Spring CombinationSpring(Objects.SpringLinearElastic sp1, Objects.SpringHysteretic sp2, bool restraint)
        {
            // Copies strength, area, Alfar, Alfau and curve types from the hysteretic spring and
            // takes the series K. Each post-yield stiffness Kt then depends on the curve type of
            // its side.
            Objects.SpringHysteretic sp = (Objects.SpringHysteretic)NewSpring(GetCombinationTypeSpring(sp1.Type, sp2.Type));
            sp.K = GetStiffnessInSerie(sp1.K, sp2.K, restraint);
            sp.Fy[0] = sp2.Fy[0];
            sp.Fy[1] = sp2.Fy[1];
            sp.Area = sp2.Area;
            sp.Alfar[0] = sp2.Alfar[0];
            sp.Alfar[1] = sp2.Alfar[1];
            sp.Alfau[0] = sp2.Alfau[0];
            sp.Alfau[1] = sp2.Alfau[1];
            sp.TensileCurveType = sp2.TensileCurveType;
            sp.CompressiveCurveType = sp2.CompressiveCurveType;
            // An elastic side takes the combined elastic K; any of the three plastic curve types
            // puts sp2's post-yield stiffness in series with the linear spring. A curve type
            // outside these four leaves Kt at whatever the new SpringHysteretic holds.
            switch (sp.TensileCurveType)
            {
                case UtilityLibrary.Tipi.HystereticTensileCurveTypeEnum.Elastic:
                    sp.Kt[0] = sp.K;
                    break;
                case UtilityLibrary.Tipi.HystereticTensileCurveTypeEnum.Elastoplastic:
                case UtilityLibrary.Tipi.HystereticTensileCurveTypeEnum.ELASTIC_DISPLACEMENT_LIMITED_PLASTIC:
                case UtilityLibrary.Tipi.HystereticTensileCurveTypeEnum.SYMMETRIC_ELASTIC_DISPLACEMENT_LIMITED_PLASTIC:
                    sp.Kt[0] = GetStiffnessInSerie(sp2.Kt[0], sp1.K, restraint);
                    break;
            }
            switch (sp.CompressiveCurveType)
            {
                case UtilityLibrary.Tipi.HystereticCompressiveCurveTypeEnum.Elastic:
                    sp.Kt[1] = sp.K;
                    break;
                case UtilityLibrary.Tipi.HystereticCompressiveCurveTypeEnum.Elastoplastic:
                case UtilityLibrary.Tipi.HystereticCompressiveCurveTypeEnum.ELASTIC_DISPLACEMENT_LIMITED_PLASTIC:
                case UtilityLibrary.Tipi.HystereticCompressiveCurveTypeEnum.SYMMETRIC_ELASTIC_DISPLACEMENT_LIMITED_PLASTIC:
                    sp.Kt[1] = GetStiffnessInSerie(sp2.Kt[1], sp1.K, restraint);
                    break;
            }
            // initialize runs after every parameter above is assigned, so it works on the final K,
            // Fy and Kt values.
            sp.initialize();
            return sp;
        }

        public static Objects.Spring CombinationSpring(Objects.SpringHysteretic sp1, Objects.SpringHysteretic sp2, bool restraint)
        {
            // The tension yield force is the smaller of the two and the compression yield force
            // the larger, each chosen by SetSpringYieldingForce. Both calls assign Area, so the
            // area kept is the one picked by the second, compression, call.
            Objects.SpringHysteretic sp = (Objects.SpringHysteretic)NewSpring(GetCombinationTypeSpring(sp1.Type, sp2.Type));
            sp.K = GetStiffnessInSerie(sp1.K, sp2.K, restraint);
            sp.Area = SetSpringYieldingForce(sp1.Fy[0], sp2.Fy[0], sp1.Area, sp2.Area, false, out sp.Fy[0]);
            sp.Area = SetSpringYieldingForce(sp1.Fy[1], sp2.Fy[1], sp1.Area, sp2.Area, true, out sp.Fy[1]);

            // Alfau takes the larger of the two springs' values on each side.
            sp.Alfau[0] = Math.Max(sp1.Alfau[0], sp2.Alfau[0]);
            sp.Alfau[1] = Math.Max(sp1.Alfau[1], sp2.Alfau[1]);

            // Resulting tensile curve: with an elastic partner or an identical type, the other
            // spring's type is kept. For two different plastic types, the type of the spring with
            // the lower Fy[0] wins, and on a tie sp2's type is used. Example: sp1 Elastoplastic
            // with Fy[0] = 30 and sp2 ELASTIC_DISPLACEMENT_LIMITED_PLASTIC with Fy[0] = 50 give
            // Elastoplastic.
            switch (sp1.TensileCurveType)
            {
                case UtilityLibrary.Tipi.HystereticTensileCurveTypeEnum.Elastic:
                    switch (sp2.TensileCurveType)
                    {
                        case UtilityLibrary.Tipi.HystereticTensileCurveTypeEnum.Elastic:
                            sp.TensileCurveType = UtilityLibrary.Tipi.HystereticTensileCurveTypeEnum.Elastic;
                            break;
                        case UtilityLibrary.Tipi.HystereticTensileCurveTypeEnum.Elastoplastic:
                            sp.TensileCurveType = UtilityLibrary.Tipi.HystereticTensileCurveTypeEnum.Elastoplastic;
                            break;
                        case UtilityLibrary.Tipi.HystereticTensileCurveTypeEnum.ELASTIC_DISPLACEMENT_LIMITED_PLASTIC:
                            sp.TensileCurveType = UtilityLibrary.Tipi.HystereticTensileCurveTypeEnum.ELASTIC_DISPLACEMENT_LIMITED_PLASTIC;
                            break;
                        case UtilityLibrary.Tipi.HystereticTensileCurveTypeEnum.SYMMETRIC_ELASTIC_DISPLACEMENT_LIMITED_PLASTIC:
                            sp.TensileCurveType = UtilityLibrary.Tipi.HystereticTensileCurveTypeEnum.SYMMETRIC_ELASTIC_DISPLACEMENT_LIMITED_PLASTIC;
                            break;
                    }
                    break;
                case UtilityLibrary.Tipi.HystereticTensileCurveTypeEnum.Elastoplastic:
                    switch (sp2.TensileCurveType)
                    {
                        case UtilityLibrary.Tipi.HystereticTensileCurveTypeEnum.Elastic:
                            sp.TensileCurveType = UtilityLibrary.Tipi.HystereticTensileCurveTypeEnum.Elastoplastic;
                            break;
                        case UtilityLibrary.Tipi.HystereticTensileCurveTypeEnum.Elastoplastic:
                            sp.TensileCurveType = UtilityLibrary.Tipi.HystereticTensileCurveTypeEnum.Elastoplastic;
                            break;
                        case UtilityLibrary.Tipi.HystereticTensileCurveTypeEnum.ELASTIC_DISPLACEMENT_LIMITED_PLASTIC:
                            if (sp1.Fy[0] < sp2.Fy[0]) sp.TensileCurveType = UtilityLibrary.Tipi.HystereticTensileCurveTypeEnum.Elastoplastic;
                            else sp.TensileCurveType = UtilityLibrary.Tipi.HystereticTensileCurveTypeEnum.ELASTIC_DISPLACEMENT_LIMITED_PLASTIC;
                            break;
                        case UtilityLibrary.Tipi.HystereticTensileCurveTypeEnum.SYMMETRIC_ELASTIC_DISPLACEMENT_LIMITED_PLASTIC:
                            if (sp1.Fy[0] < sp2.Fy[0]) sp.TensileCurveType = UtilityLibrary.Tipi.HystereticTensileCurveTypeEnum.Elastoplastic;
                            else sp.TensileCurveType = UtilityLibrary.Tipi.HystereticTensileCurveTypeEnum.SYMMETRIC_ELASTIC_DISPLACEMENT_LIMITED_PLASTIC;
                            break;
                    }
                    break;
                case UtilityLibrary.Tipi.HystereticTensileCurveTypeEnum.ELASTIC_DISPLACEMENT_LIMITED_PLASTIC:
                    switch (sp2.TensileCurveType)
                    {
                        case UtilityLibrary.Tipi.HystereticTensileCurveTypeEnum.Elastic:
                            sp.TensileCurveType = UtilityLibrary.Tipi.HystereticTensileCurveTypeEnum.ELASTIC_DISPLACEMENT_LIMITED_PLASTIC;
                            break;
                        case UtilityLibrary.Tipi.HystereticTensileCurveTypeEnum.Elastoplastic:
                            if (sp1.Fy[0] < sp2.Fy[0]) sp.TensileCurveType = UtilityLibrary.Tipi.HystereticTensileCurveTypeEnum.ELASTIC_DISPLACEMENT_LIMITED_PLASTIC;
                            else sp.TensileCurveType = UtilityLibrary.Tipi.HystereticTensileCurveTypeEnum.Elastoplastic;
                            break;
                        case UtilityLibrary.Tipi.HystereticTensileCurveTypeEnum.ELASTIC_DISPLACEMENT_LIMITED_PLASTIC:
                            sp.TensileCurveType = UtilityLibrary.Tipi.HystereticTensileCurveTypeEnum.ELASTIC_DISPLACEMENT_LIMITED_PLASTIC;
                            break;
                        case UtilityLibrary.Tipi.HystereticTensileCurveTypeEnum.SYMMETRIC_ELASTIC_DISPLACEMENT_LIMITED_PLASTIC:
                            if (sp1.Fy[0] < sp2.Fy[0]) sp.TensileCurveType = UtilityLibrary.Tipi.HystereticTensileCurveTypeEnum.ELASTIC_DISPLACEMENT_LIMITED_PLASTIC;
                            else sp.TensileCurveType = UtilityLibrary.Tipi.HystereticTensileCurveTypeEnum.SYMMETRIC_ELASTIC_DISPLACEMENT_LIMITED_PLASTIC;
                            break;
                    }
                    break;
                case UtilityLibrary.Tipi.HystereticTensileCurveTypeEnum.SYMMETRIC_ELASTIC_DISPLACEMENT_LIMITED_PLASTIC:
                    switch (sp2.TensileCurveType)
                    {
                        case UtilityLibrary.Tipi.HystereticTensileCurveTypeEnum.Elastic:
                            sp.TensileCurveType = UtilityLibrary.Tipi.HystereticTensileCurveTypeEnum.SYMMETRIC_ELASTIC_DISPLACEMENT_LIMITED_PLASTIC;
                            break;
                        case UtilityLibrary.Tipi.HystereticTensileCurveTypeEnum.Elastoplastic:
                            if (sp1.Fy[0] < sp2.Fy[0]) sp.TensileCurveType = UtilityLibrary.Tipi.HystereticTensileCurveTypeEnum.SYMMETRIC_ELASTIC_DISPLACEMENT_LIMITED_PLASTIC;
                            else sp.TensileCurveType = UtilityLibrary.Tipi.HystereticTensileCurveTypeEnum.Elastoplastic;
                            break;
                        case UtilityLibrary.Tipi.HystereticTensileCurveTypeEnum.ELASTIC_DISPLACEMENT_LIMITED_PLASTIC:
                            if (sp1.Fy[0] < sp2.Fy[0]) sp.TensileCurveType = UtilityLibrary.Tipi.HystereticTensileCurveTypeEnum.SYMMETRIC_ELASTIC_DISPLACEMENT_LIMITED_PLASTIC;
                            else sp.TensileCurveType = UtilityLibrary.Tipi.HystereticTensileCurveTypeEnum.ELASTIC_DISPLACEMENT_LIMITED_PLASTIC;
                            break;
                        case UtilityLibrary.Tipi.HystereticTensileCurveTypeEnum.SYMMETRIC_ELASTIC_DISPLACEMENT_LIMITED_PLASTIC:
                            sp.TensileCurveType = UtilityLibrary.Tipi.HystereticTensileCurveTypeEnum.SYMMETRIC_ELASTIC_DISPLACEMENT_LIMITED_PLASTIC;
                            break;
                    }
                    break;
            }

            // The compressive curve follows the same pattern, but the spring with the greater
            // Fy[1] wins, and on a tie sp1's type is used. Example: Fy[1] = -40 for sp1
            // (Elastoplastic) and -60 for sp2 (ELASTIC_DISPLACEMENT_LIMITED_PLASTIC) keep
            // Elastoplastic.
            switch (sp1.CompressiveCurveType)
            {
                case UtilityLibrary.Tipi.HystereticCompressiveCurveTypeEnum.Elastic:
                    switch (sp2.CompressiveCurveType)
                    {
                        case UtilityLibrary.Tipi.HystereticCompressiveCurveTypeEnum.Elastic:
                            sp.CompressiveCurveType = UtilityLibrary.Tipi.HystereticCompressiveCurveTypeEnum.Elastic;
                            break;
                        case UtilityLibrary.Tipi.HystereticCompressiveCurveTypeEnum.Elastoplastic:
                            sp.CompressiveCurveType = UtilityLibrary.Tipi.HystereticCompressiveCurveTypeEnum.Elastoplastic;
                            break;
                        case UtilityLibrary.Tipi.HystereticCompressiveCurveTypeEnum.ELASTIC_DISPLACEMENT_LIMITED_PLASTIC:
                            sp.CompressiveCurveType = UtilityLibrary.Tipi.HystereticCompressiveCurveTypeEnum.ELASTIC_DISPLACEMENT_LIMITED_PLASTIC;
                            break;
                        case UtilityLibrary.Tipi.HystereticCompressiveCurveTypeEnum.SYMMETRIC_ELASTIC_DISPLACEMENT_LIMITED_PLASTIC:
                            sp.CompressiveCurveType = UtilityLibrary.Tipi.HystereticCompressiveCurveTypeEnum.SYMMETRIC_ELASTIC_DISPLACEMENT_LIMITED_PLASTIC;
                            break;
                    }
                    break;
                case UtilityLibrary.Tipi.HystereticCompressiveCurveTypeEnum.Elastoplastic:
                    switch (sp2.CompressiveCurveType)
                    {
                        case UtilityLibrary.Tipi.HystereticCompressiveCurveTypeEnum.Elastic:
                            sp.CompressiveCurveType = UtilityLibrary.Tipi.HystereticCompressiveCurveTypeEnum.Elastoplastic;
                            break;
                        case UtilityLibrary.Tipi.HystereticCompressiveCurveTypeEnum.Elastoplastic:
                            sp.CompressiveCurveType = UtilityLibrary.Tipi.HystereticCompressiveCurveTypeEnum.Elastoplastic;
                            break;
                        case UtilityLibrary.Tipi.HystereticCompressiveCurveTypeEnum.ELASTIC_DISPLACEMENT_LIMITED_PLASTIC:
                            if (sp1.Fy[1] < sp2.Fy[1]) sp.CompressiveCurveType = UtilityLibrary.Tipi.HystereticCompressiveCurveTypeEnum.ELASTIC_DISPLACEMENT_LIMITED_PLASTIC;
                            else sp.CompressiveCurveType = UtilityLibrary.Tipi.HystereticCompressiveCurveTypeEnum.Elastoplastic;
                            break;
                        case UtilityLibrary.Tipi.HystereticCompressiveCurveTypeEnum.SYMMETRIC_ELASTIC_DISPLACEMENT_LIMITED_PLASTIC:
                            if (sp1.Fy[1] < sp2.Fy[1]) sp.CompressiveCurveType = UtilityLibrary.Tipi.HystereticCompressiveCurveTypeEnum.SYMMETRIC_ELASTIC_DISPLACEMENT_LIMITED_PLASTIC;
                            else sp.CompressiveCurveType = UtilityLibrary.Tipi.HystereticCompressiveCurveTypeEnum.Elastoplastic;
                            break;
                    }
                    break;
                case UtilityLibrary.Tipi.HystereticCompressiveCurveTypeEnum.ELASTIC_DISPLACEMENT_LIMITED_PLASTIC:
                    switch (sp2.CompressiveCurveType)
                    {
                        case UtilityLibrary.Tipi.HystereticCompressiveCurveTypeEnum.Elastic:
                            sp.CompressiveCurveType = UtilityLibrary.Tipi.HystereticCompressiveCurveTypeEnum.ELASTIC_DISPLACEMENT_LIMITED_PLASTIC;
                            break;
                        case UtilityLibrary.Tipi.HystereticCompressiveCurveTypeEnum.Elastoplastic:
                            if (sp1.Fy[1] < sp2.Fy[1]) sp.CompressiveCurveType = UtilityLibrary.Tipi.HystereticCompressiveCurveTypeEnum.Elastoplastic;
                            else sp.CompressiveCurveType = UtilityLibrary.Tipi.HystereticCompressiveCurveTypeEnum.ELASTIC_DISPLACEMENT_LIMITED_PLASTIC;
                            break;
                        case UtilityLibrary.Tipi.HystereticCompressiveCurveTypeEnum.ELASTIC_DISPLACEMENT_LIMITED_PLASTIC:
                            sp.CompressiveCurveType = UtilityLibrary.Tipi.HystereticCompressiveCurveTypeEnum.ELASTIC_DISPLACEMENT_LIMITED_PLASTIC;
                            break;
                        case UtilityLibrary.Tipi.HystereticCompressiveCurveTypeEnum.SYMMETRIC_ELASTIC_DISPLACEMENT_LIMITED_PLASTIC:
                            if (sp1.Fy[1] < sp2.Fy[1]) sp.CompressiveCurveType = UtilityLibrary.Tipi.HystereticCompressiveCurveTypeEnum.SYMMETRIC_ELASTIC_DISPLACEMENT_LIMITED_PLASTIC;
                            else sp.CompressiveCurveType = UtilityLibrary.Tipi.HystereticCompressiveCurveTypeEnum.ELASTIC_DISPLACEMENT_LIMITED_PLASTIC;
                            break;
                    }
                    break;
                case UtilityLibrary.Tipi.HystereticCompressiveCurveTypeEnum.SYMMETRIC_ELASTIC_DISPLACEMENT_LIMITED_PLASTIC:
                    switch (sp2.CompressiveCurveType)
                    {
                        case UtilityLibrary.Tipi.HystereticCompressiveCurveTypeEnum.Elastic:
                            sp.CompressiveCurveType = UtilityLibrary.Tipi.HystereticCompressiveCurveTypeEnum.SYMMETRIC_ELASTIC_DISPLACEMENT_LIMITED_PLASTIC;
                            break;
                        case UtilityLibrary.Tipi.HystereticCompressiveCurveTypeEnum.Elastoplastic:
                            if (sp1.Fy[1] < sp2.Fy[1]) sp.CompressiveCurveType = UtilityLibrary.Tipi.HystereticCompressiveCurveTypeEnum.Elastoplastic;
                            else sp.CompressiveCurveType = UtilityLibrary.Tipi.HystereticCompressiveCurveTypeEnum.SYMMETRIC_ELASTIC_DISPLACEMENT_LIMITED_PLASTIC;
                            break;
                        case UtilityLibrary.Tipi.HystereticCompressiveCurveTypeEnum.ELASTIC_DISPLACEMENT_LIMITED_PLASTIC:
                            if (sp1.Fy[1] < sp2.Fy[1]) sp.CompressiveCurveType = UtilityLibrary.Tipi.HystereticCompressiveCurveTypeEnum.ELASTIC_DISPLACEMENT_LIMITED_PLASTIC;
                            else sp.CompressiveCurveType = UtilityLibrary.Tipi.HystereticCompressiveCurveTypeEnum.SYMMETRIC_ELASTIC_DISPLACEMENT_LIMITED_PLASTIC;
                            break;
                        case UtilityLibrary.Tipi.HystereticCompressiveCurveTypeEnum.SYMMETRIC_ELASTIC_DISPLACEMENT_LIMITED_PLASTIC:
                            sp.CompressiveCurveType = UtilityLibrary.Tipi.HystereticCompressiveCurveTypeEnum.SYMMETRIC_ELASTIC_DISPLACEMENT_LIMITED_PLASTIC;
                            break;
                    }
                    break;
            }

            // Post-yield stiffness is set only once the curve types are known. Elastic sides use
            // the combined K; plastic sides put the two Kt values in series.
            switch (sp.TensileCurveType)
            {
                case UtilityLibrary.Tipi.HystereticTensileCurveTypeEnum.Elastic:
                    sp.Kt[0] = sp.K;
                    break;
                case UtilityLibrary.Tipi.HystereticTensileCurveTypeEnum.Elastoplastic:
                case UtilityLibrary.Tipi.HystereticTensileCurveTypeEnum.ELASTIC_DISPLACEMENT_LIMITED_PLASTIC:
                case UtilityLibrary.Tipi.HystereticTensileCurveTypeEnum.SYMMETRIC_ELASTIC_DISPLACEMENT_LIMITED_PLASTIC:
                    sp.Kt[0] = GetStiffnessInSerie(sp1.Kt[0], sp2.Kt[0], restraint);
                    break;
            }
            switch (sp.CompressiveCurveType)
            {
                case UtilityLibrary.Tipi.HystereticCompressiveCurveTypeEnum.Elastic:
                    sp.Kt[1] = sp.K;
                    break;
                case UtilityLibrary.Tipi.HystereticCompressiveCurveTypeEnum.Elastoplastic:
                case UtilityLibrary.Tipi.HystereticCompressiveCurveTypeEnum.ELASTIC_DISPLACEMENT_LIMITED_PLASTIC:
                case UtilityLibrary.Tipi.HystereticCompressiveCurveTypeEnum.SYMMETRIC_ELASTIC_DISPLACEMENT_LIMITED_PLASTIC:
                    sp.Kt[1] = GetStiffnessInSerie(sp1.Kt[1], sp2.Kt[1], restraint);
                    break;
            }
            sp.initialize();
            return sp;
        }

        /// <summary>
        /// Picks one of two yield forces and returns the area of the spring it came from. For
        /// tension (IsCompression false) the smaller force wins, with ties going to the first
        /// spring; for compression the larger wins, with ties going to the second. Example: tension
        /// 30 and 50 give 30 with Area1; compression -40 and -60 give -40 with Area1.
        /// </summary>
        private static double SetSpringYieldingForce(double Fy1, double Fy2, double Area1, double Area2, bool IsCompression, out double Fy)
        {
            double area;
            if (IsCompression)
                if (Fy1 <= Fy2)
                {
                    Fy = Fy2;
                    area = Area2;
                }
                else
                {
                    Fy = Fy1;
                    area = Area1;
                }
            else if (Fy1 <= Fy2)
            {
                Fy = Fy1;
                area = Area1;
            }
            else
            {
                Fy = Fy2;
                area = Area2;
            }
            return area;
        }

        /// <summary>
        /// Combines two elastoplastic springs: series K, yield forces and area through
        /// SetSpringYieldingForce, then an ultimate displacement for each side.
        /// </summary>
        public static Objects.Spring CombinationSpring(Objects.SpringElastoPlastic sp1, Objects.SpringElastoPlastic sp2, bool restraint)
        {
            Objects.SpringElastoPlastic sp = (Objects.SpringElastoPlastic)NewSpring(GetCombinationTypeSpring(sp1.Type, sp2.Type));
            sp.K = GetStiffnessInSerie(sp1.K, sp2.K, restraint);
            sp.Area = SetSpringYieldingForce(sp1.Fy[0], sp2.Fy[0], sp1.Area, sp2.Area, false, out sp.Fy[0]);
            sp.Area = SetSpringYieldingForce(sp1.Fy[1], sp2.Fy[1], sp1.Area, sp2.Area, true, out sp.Fy[1]);
            // In tension, the spring with the lower Fy[0] is chosen, with sp1 chosen only when
            // strictly lower. The combined Ur[0] is that spring's own Ur[0] plus the elastic
            // stretch of the other spring at its yield force. Example: sp1 with Fy[0] = 30 and
            // Ur[0] = 0.01, and sp2.K = 3000, give 0.01 + 0.01 = 0.02.
            if (sp1.Fy[0] < sp2.Fy[0])
            {
                sp.Ur[0] = sp1.Ur[0] + sp1.Fy[0] / sp2.K;
            }
            else
            {
                sp.Ur[0] = sp2.Ur[0] + sp2.Fy[0] / sp1.K;
            }
            // Compression mirrors this with the greater Fy[1], with sp1 chosen only when strictly
            // greater, so the side choice agrees with the compression rule of
            // SetSpringYieldingForce.
            if (sp1.Fy[1] > sp2.Fy[1])
            {
                sp.Ur[1] = sp1.Ur[1] + sp1.Fy[1] / sp2.K;
            }
            else
            {
                sp.Ur[1] = sp2.Ur[1] + sp2.Fy[1] / sp1.K;
            }
            // Ur is bounded by the combined yield displacement Fy/K: not below it in tension and
            // not above it in compression. Example: Fy[0] = 30 with combined K = 2000 (sp1.K =
            // 6000 and sp2.K = 3000) gives a bound of 0.015, which 0.02 already exceeds.
            if (sp.Ur[0] < sp.Fy[0] / sp.K) sp.Ur[0] = sp.Fy[0] / sp.K;
            if (sp.Ur[1] > sp.Fy[1] / sp.K) sp.Ur[1] = sp.Fy[1] / sp.K;
            return sp;
        }

        public static Objects.Spring CombinationSpring(Objects.SpringLinearElastic sp1, Objects.SpringElastoPlasticTakeda sp2, bool restraint)
        {
            // Strength, area, Alfar and Alfau come from the Takeda spring. Ur is held at least at
            // the combined yield displacement Fy/K on each side, and each post-yield stiffness is
            // sp2's Kt in series with the linear spring.
            Objects.SpringElastoPlasticTakeda sp = (Objects.SpringElastoPlasticTakeda)NewSpring(GetCombinationTypeSpring(sp1.Type, sp2.Type));
            sp.K = GetStiffnessInSerie(sp1.K, sp2.K, restraint);
            sp.Fy[0] = sp2.Fy[0];
            sp.Fy[1] = sp2.Fy[1];
            sp.Area = sp2.Area;
            sp.Ur[0] = Math.Max(sp2.Ur[0], sp.Fy[0] / sp.K);
            sp.Ur[1] = Math.Min(sp2.Ur[1], sp.Fy[1] / sp.K);
            sp.Alfar[0] = sp2.Alfar[0];
            sp.Alfar[1] = sp2.Alfar[1];
            sp.Alfau[0] = sp2.Alfau[0];
            sp.Alfau[1] = sp2.Alfau[1];
            sp.Kt[0] = GetStiffnessInSerie(sp2.Kt[0], sp1.K, restraint);
            sp.Kt[1] = GetStiffnessInSerie(sp2.Kt[1], sp1.K, restraint);
            if (sp.Ur[0] < sp.Fy[0] / sp.K) sp.Ur[0] = sp.Fy[0] / sp.K;
            if (sp.Ur[1] > sp.Fy[1] / sp.K) sp.Ur[1] = sp.Fy[1] / sp.K;
            return sp;
        }

        public static Objects.Spring CombinationSpring(Objects.SpringElastoPlastic sp1, Objects.SpringElastoPlasticTakeda sp2, bool restraint)
        {
            // Ur uses the same lower-Fy[0] and greater-Fy[1] choice as the combination of two
            // elastoplastic springs.
            Objects.SpringElastoPlasticTakeda sp = (Objects.SpringElastoPlasticTakeda)NewSpring(GetCombinationTypeSpring(sp1.Type, sp2.Type));
            sp.K = GetStiffnessInSerie(sp1.K, sp2.K, restraint);
            sp.Area = SetSpringYieldingForce(sp1.Fy[0], sp2.Fy[0], sp1.Area, sp2.Area, false, out sp.Fy[0]);
            sp.Area = SetSpringYieldingForce(sp1.Fy[1], sp2.Fy[1], sp1.Area, sp2.Area, true, out sp.Fy[1]);
            if (sp1.Fy[0] < sp2.Fy[0])
            {
                sp.Ur[0] = sp1.Ur[0] + sp1.Fy[0] / sp2.K;
            }
            else
            {
                sp.Ur[0] = sp2.Ur[0] + sp2.Fy[0] / sp1.K;
            }
            if (sp1.Fy[1] > sp2.Fy[1])
            {
                sp.Ur[1] = sp1.Ur[1] + sp1.Fy[1] / sp2.K;
            }
            else
            {
                sp.Ur[1] = sp2.Ur[1] + sp2.Fy[1] / sp1.K;
            }
            sp.Alfar[0] = .5 * (sp2.Alfar[0] + sp2.Alfar[0]);
            sp.Alfar[1] = .5 * (sp2.Alfar[1] + sp2.Alfar[1]);
            sp.Alfau[0] = .5 * (sp2.Alfau[0] + sp2.Alfau[0]);
            sp.Alfau[1] = .5 * (sp2.Alfau[1] + sp2.Alfau[1]);
            // Post-yield stiffness uses factor 100, which shrinks the linear K's term in the
            // denominator. Example: Kt = 100 and sp1.K = 10000 give 1e6/(100 + 100) = 5000,
            // against about 99 with factor 1.
            sp.Kt[0] = GetStiffnessInSerie(sp2.Kt[0], sp1.K, restraint, 100);
            sp.Kt[1] = GetStiffnessInSerie(sp2.Kt[1], sp1.K, restraint, 100);
            if (sp.Ur[0] < sp.Fy[0] / sp.K) sp.Ur[0] = sp.Fy[0] / sp.K;
            if (sp.Ur[1] > sp.Fy[1] / sp.K) sp.Ur[1] = sp.Fy[1] / sp.K;
            return sp;
        }

        public static Objects.Spring CombinationSpring(Objects.SpringElastoPlasticTakeda sp1, Objects.SpringElastoPlasticTakeda sp2, bool restraint)
        {
            // Combines two Takeda springs. Unlike the elastoplastic cases, equal yield forces on a
            // side get their own branch, where Ur becomes the sum of both springs' Ur on that
            // side.
            Objects.SpringElastoPlasticTakeda sp = (Objects.SpringElastoPlasticTakeda)NewSpring(GetCombinationTypeSpring(sp1.Type, sp2.Type));
            sp.K = GetStiffnessInSerie(sp1.K, sp2.K, restraint);
            sp.Area = SetSpringYieldingForce(sp1.Fy[0], sp2.Fy[0], sp1.Area, sp2.Area, false, out sp.Fy[0]);
            sp.Area = SetSpringYieldingForce(sp1.Fy[1], sp2.Fy[1], sp1.Area, sp2.Area, true, out sp.Fy[1]);
            if (sp1.Fy[0] < sp2.Fy[0])
            {
                sp.Ur[0] = sp1.Ur[0] + sp1.Fy[0] / sp2.K;
            }
            else if (sp1.Fy[0] > sp2.Fy[0])
            {
                sp.Ur[0] = sp2.Ur[0] + sp2.Fy[0] / sp1.K;
            }
            else
            {
                sp.Ur[0] = sp1.Ur[0] + sp2.Ur[0];
            }

            if (sp1.Fy[1] > sp2.Fy[1])
            {
                sp.Ur[1] = sp1.Ur[1] + sp1.Fy[1] / sp2.K;
            }
            else if (sp1.Fy[1] < sp2.Fy[1])
            {
                sp.Ur[1] = sp2.Ur[1] + sp2.Fy[1] / sp1.K;
            }
            else
            {
                sp.Ur[1] = sp1.Ur[1] + sp2.Ur[1];
            }
            // Alfar and Alfau are the plain average of both springs on each side.
            sp.Alfar[0] = .5 * (sp1.Alfar[0] + sp2.Alfar[0]);
            sp.Alfar[1] = .5 * (sp1.Alfar[1] + sp2.Alfar[1]);
            sp.Alfau[0] = .5 * (sp1.Alfau[0] + sp2.Alfau[0]);
            sp.Alfau[1] = .5 * (sp1.Alfau[1] + sp2.Alfau[1]);

            // Tensile post-yield stiffness depends on which spring has the lower Fy[0]. If sp1
            // does, its Kt is put in series with sp2's elastic K; if sp2 does, its Kt goes with
            // sp1's elastic K; with equal Fy[0], both Kt values are combined. Compression below
            // does the same, choosing by the greater Fy[1].
            if (sp1.Fy[0] < sp2.Fy[0])
            {
                sp.Kt[0] = GetStiffnessInSerie(sp2.K, sp1.Kt[0], restraint);
            }
            else if (sp1.Fy[0] > sp2.Fy[0])
            {
                sp.Kt[0] = GetStiffnessInSerie(sp2.Kt[0], sp1.K, restraint);
            }
            else
            {
                sp.Kt[0] = GetStiffnessInSerie(sp2.Kt[0], sp1.Kt[0], restraint);
            }
            if (sp1.Fy[1] > sp2.Fy[1])
            {
                sp.Kt[1] = GetStiffnessInSerie(sp2.K, sp1.Kt[1], restraint);
            }
            else if (sp1.Fy[1] < sp2.Fy[1])
            {
                sp.Kt[1] = GetStiffnessInSerie(sp2.Kt[1], sp1.K, restraint);
            }
            else
            {
                sp.Kt[1] = GetStiffnessInSerie(sp2.Kt[1], sp1.Kt[1], restraint);
            }

            if (sp.Ur[0] < sp.Fy[0] / sp.K) sp.Ur[0] = sp.Fy[0] / sp.K;
            if (sp.Ur[1] > sp.Fy[1] / sp.K) sp.Ur[1] = sp.Fy[1] / sp.K;
            return sp;
        }

        public static Objects.Spring CombinationSpring(Objects.SpringLinearElastic sp1, Objects.SpringCoulomb02 sp2, bool restraint)
        {
            // K is the series stiffness, and the hardening term is recomputed from it as Alfa =
            // -K*a/(K - a), with a = sp2.Alfa. Example: K = 1000 and a = 100 give -100000/900,
            // about -111.1. Fy_0, Mu, Ur[0], SubLaw and HystereticType come from sp2 through Set,
            // and Area is assigned after Set.
            Objects.SpringCoulomb02 sp = (Objects.SpringCoulomb02)NewSpring(GetCombinationTypeSpring(sp1.Type, sp2.Type));
            double K = GetStiffnessInSerie(sp1.K, sp2.K, restraint);
            double Alfa = -K * sp2.Alfa / (K - sp2.Alfa);

            sp.Set(K, sp2.Fy_0, sp2.Mu, sp2.Ur[0], Alfa, sp2.SubLaw, sp2.HystereticType);
            sp.Area = sp2.Area;
            return sp;
        }

        public static Objects.Spring CombinationSpring(Objects.SpringLinearElastic sp1, Objects.SpringCoulomb03 sp2, bool restraint)
        {
            // Same as the Coulomb02 case, but the hardening input is sp2.H and Set receives an
            // extra true argument.
            Objects.SpringCoulomb03 sp = (Objects.SpringCoulomb03)NewSpring(GetCombinationTypeSpring(sp1.Type, sp2.Type));
            double K = GetStiffnessInSerie(sp1.K, sp2.K, restraint);
            double Alfa = -K * sp2.H / (K - sp2.H);

            sp.Set(K, sp2.Fy_0, sp2.Mu, sp2.Ur[0], Alfa, sp2.SubLaw, sp2.HystereticType, true);
            sp.Area = sp2.Area;
            return sp;
        }

        public static Objects.Spring CombinationSpring(Objects.SpringCoulomb02 sp1, Objects.SpringCoulomb02 sp2, bool restraint)
        {
            // Both Coulomb02 springs must share SubLaw and HystereticType. A mismatch is logged
            // and null returned, and the dispatcher then returns null as well.
            if (sp1.SubLaw != sp2.SubLaw)
            {
                EventLoggerAndDebug.Logger.Log("Error in CombinationSpring(SpringCoulomb02 sp1, SpringCoulomb02 sp2): sp1.SubLaw != sp2.SubLaw",
                    EventLoggerAndDebug.DebugLevel.Error);
                return null;
            }
            if (sp1.HystereticType != sp2.HystereticType)
            {
                EventLoggerAndDebug.Logger.Log("Error in CombinationSpring(SpringCoulomb02 sp1, SpringCoulomb02 sp2): sp1.HystereticType != sp2.HystereticType",
                    EventLoggerAndDebug.DebugLevel.Error);
                return null;
            }
            Objects.SpringCoulomb02 sp = (Objects.SpringCoulomb02)NewSpring(GetCombinationTypeSpring(sp1.Type, sp2.Type));
            // Mu, Ur and the hardening parameter take the smaller of the two springs' values. The
            // yield force and area follow the tension rule (smaller Fy_0), and Alfa is derived
            // from the series K as in the linear-plus-Coulomb case.
            double Mu = UtilityLibrary.Matematics.Operations.Min(sp1.Mu, sp2.Mu);
            double Ur = UtilityLibrary.Matematics.Operations.Min(sp1.Ur[0], sp2.Ur[0]);
            double HardeningParameter = UtilityLibrary.Matematics.Operations.Min(sp1.Alfa, sp2.Alfa);

            sp.Area = SetSpringYieldingForce(sp1.Fy_0, sp2.Fy_0, sp1.Area, sp2.Area, false, out double Fy_0);
            double K = GetStiffnessInSerie(sp1.K, sp2.K, restraint);
            double Alfa = -K * HardeningParameter / (K - HardeningParameter);

            sp.Set(K, Fy_0, Mu, Ur, Alfa, sp1.SubLaw, sp1.HystereticType);
            return sp;
        }

        public static Objects.Spring CombinationSpring(Objects.SpringCoulomb03 sp1, Objects.SpringCoulomb03 sp2, bool restraint)
        {
            // SubLaw must match in every case; HystereticType is checked only when neither spring
            // has K = -1.0.
            if (sp1.SubLaw != sp2.SubLaw)
            {
                EventLoggerAndDebug.Logger.Log("Error in CombinationSpring(SpringCoulomb02 sp1, SpringCoulomb02 sp2): sp1.SubLaw != sp2.SubLaw",
                    EventLoggerAndDebug.DebugLevel.Error);
                return null;
            }
            Objects.SpringCoulomb03 sp = null;
            // K = -1.0 marks a spring to skip. If only one spring has a different K, that spring
            // object itself is returned, not a copy, and the dispatcher then overwrites its Length
            // with the sum of both lengths. If both have K = -1.0, the result is null.
            if (sp1.K != -1.0 && sp2.K != -1.0)
            {
                if (sp1.HystereticType != sp2.HystereticType)
                {
                    EventLoggerAndDebug.Logger.Log("Error in CombinationSpring(SpringCoulomb02 sp1, SpringCoulomb02 sp2): sp1.HystereticType != sp2.HystereticType",
                        EventLoggerAndDebug.DebugLevel.Error);
                    return null;
                }
                sp = (Objects.SpringCoulomb03)NewSpring(GetCombinationTypeSpring(sp1.Type, sp2.Type));
                double Mu = UtilityLibrary.Matematics.Operations.Min(sp1.Mu, sp2.Mu);
                double Ur = UtilityLibrary.Matematics.Operations.Min(sp1.Ur[0], sp2.Ur[0]);
                double H = UtilityLibrary.Matematics.Operations.Min(sp1.H, sp2.H);

                sp.Area = SetSpringYieldingForce(sp1.Fy_0, sp2.Fy_0, sp1.Area, sp2.Area, false, out double Fy_0);
                double K = GetStiffnessInSerie(sp1.K, sp2.K, restraint);
                double Alfa = -K * H / (K - H);

                sp.Set(K, Fy_0, Mu, Ur, Alfa, sp1.SubLaw, sp1.HystereticType, true);
            }
            else if (sp1.K != -1.0)
            {
                sp = sp1;
            }
            else if (sp2.K != -1.0)
            {
                sp = sp2;
            }
            return sp;
        }

        public static Objects.Spring CombinationSpring(Objects.Spring sp1, Objects.Spring sp2, bool restraint)
        {
            Objects.Spring sp = null;
            // Dispatches on the pair of spring kinds. Mixed pairs are reordered so the linear or
            // elastoplastic spring is passed first to the typed overload. Unlisted pairs return
            // null, for example ElastoPlastic with Hysteretic, any Coulomb spring with a partner
            // other than LinearElastic, or Coulomb02 with Coulomb03. A null input throws
            // NullReferenceException on the first Type read.
            if (sp1.Type == UtilityLibrary.Tipi.SpringTypeEnum.LinearElastic && sp2.Type == UtilityLibrary.Tipi.SpringTypeEnum.LinearElastic)
            {
                sp = CombinationSpring((Objects.SpringLinearElastic)sp1, (Objects.SpringLinearElastic)sp2, restraint);
            }
            else if (sp1.Type == UtilityLibrary.Tipi.SpringTypeEnum.LinearElastic && sp2.Type == UtilityLibrary.Tipi.SpringTypeEnum.ElastoPlastic)
            {
                sp = CombinationSpring((Objects.SpringLinearElastic)sp1, (Objects.SpringElastoPlastic)sp2, restraint);
            }
            else if (sp2.Type == UtilityLibrary.Tipi.SpringTypeEnum.LinearElastic && sp1.Type == UtilityLibrary.Tipi.SpringTypeEnum.ElastoPlastic)
            {
                sp = CombinationSpring((Objects.SpringLinearElastic)sp2, (Objects.SpringElastoPlastic)sp1, restraint);
            }
            else if (sp1.Type == UtilityLibrary.Tipi.SpringTypeEnum.ElastoPlastic && sp2.Type == UtilityLibrary.Tipi.SpringTypeEnum.ElastoPlastic)
            {
                sp = CombinationSpring((Objects.SpringElastoPlastic)sp1, (Objects.SpringElastoPlastic)sp2, restraint);
            }
            else if (sp1.Type == UtilityLibrary.Tipi.SpringTypeEnum.LinearElastic && sp2.Type == UtilityLibrary.Tipi.SpringTypeEnum.Hysteretic)
            {
                sp = CombinationSpring((Objects.SpringLinearElastic)sp1, (Objects.SpringHysteretic)sp2, restraint);
            }
            else if (sp2.Type == UtilityLibrary.Tipi.SpringTypeEnum.LinearElastic && sp1.Type == UtilityLibrary.Tipi.SpringTypeEnum.Hysteretic)
            {
                sp = CombinationSpring((Objects.SpringLinearElastic)sp2, (Objects.SpringHysteretic)sp1, restraint);
            }
            else if (sp1.Type == UtilityLibrary.Tipi.SpringTypeEnum.Hysteretic && sp2.Type == UtilityLibrary.Tipi.SpringTypeEnum.Hysteretic)
            {
                sp = CombinationSpring((Objects.SpringHysteretic)sp1, (Objects.SpringHysteretic)sp2, restraint);
            }
            else if (sp1.Type == UtilityLibrary.Tipi.SpringTypeEnum.LinearElastic && sp2.Type == UtilityLibrary.Tipi.SpringTypeEnum.ElastoPlasticTakeda)
            {
                sp = CombinationSpring((Objects.SpringLinearElastic)sp1, (Objects.SpringElastoPlasticTakeda)sp2, restraint);
            }
            else if (sp2.Type == UtilityLibrary.Tipi.SpringTypeEnum.LinearElastic && sp1.Type == UtilityLibrary.Tipi.SpringTypeEnum.ElastoPlasticTakeda)
            {
                sp = CombinationSpring((Objects.SpringLinearElastic)sp2, (Objects.SpringElastoPlasticTakeda)sp1, restraint);
            }
            else if (sp1.Type == UtilityLibrary.Tipi.SpringTypeEnum.ElastoPlastic && sp2.Type == UtilityLibrary.Tipi.SpringTypeEnum.ElastoPlasticTakeda)
            {
                sp = CombinationSpring((Objects.SpringElastoPlastic)sp1, (Objects.SpringElastoPlasticTakeda)sp2, restraint);
            }
            else if (sp2.Type == UtilityLibrary.Tipi.SpringTypeEnum.ElastoPlastic && sp1.Type == UtilityLibrary.Tipi.SpringTypeEnum.ElastoPlasticTakeda)
            {
                sp = CombinationSpring((Objects.SpringElastoPlastic)sp2, (Objects.SpringElastoPlasticTakeda)sp1, restraint);
            }
            else if (sp1.Type == UtilityLibrary.Tipi.SpringTypeEnum.ElastoPlasticTakeda && sp2.Type == UtilityLibrary.Tipi.SpringTypeEnum.ElastoPlasticTakeda)
            {
                sp = CombinationSpring((Objects.SpringElastoPlasticTakeda)sp1, (Objects.SpringElastoPlasticTakeda)sp2, restraint);
            }
            else if (sp1.Type == UtilityLibrary.Tipi.SpringTypeEnum.LinearElastic && sp2.Type == UtilityLibrary.Tipi.SpringTypeEnum.Coulomb02)
            {
                sp = CombinationSpring((Objects.SpringLinearElastic)sp1, (Objects.SpringCoulomb02)sp2, restraint);
            }
            else if (sp2.Type == UtilityLibrary.Tipi.SpringTypeEnum.LinearElastic && sp1.Type == UtilityLibrary.Tipi.SpringTypeEnum.Coulomb02)
            {
                sp = CombinationSpring((Objects.SpringLinearElastic)sp2, (Objects.SpringCoulomb02)sp1, restraint);
            }
            else if (sp1.Type == UtilityLibrary.Tipi.SpringTypeEnum.LinearElastic && sp2.Type == UtilityLibrary.Tipi.SpringTypeEnum.Coulomb03)
            {
                sp = CombinationSpring((Objects.SpringLinearElastic)sp1, (Objects.SpringCoulomb03)sp2, restraint);
            }
            else if (sp2.Type == UtilityLibrary.Tipi.SpringTypeEnum.LinearElastic && sp1.Type == UtilityLibrary.Tipi.SpringTypeEnum.Coulomb03)
            {
                sp = CombinationSpring((Objects.SpringLinearElastic)sp2, (Objects.SpringCoulomb03)sp1, restraint);
            }
            else if (sp1.Type == UtilityLibrary.Tipi.SpringTypeEnum.LinearElastic && sp2.Type == UtilityLibrary.Tipi.SpringTypeEnum.Hysteretic)
            {
                sp = CombinationSpring((Objects.SpringLinearElastic)sp1, (Objects.SpringHysteretic)sp2, restraint);
            }
            else if (sp2.Type == UtilityLibrary.Tipi.SpringTypeEnum.LinearElastic && sp1.Type == UtilityLibrary.Tipi.SpringTypeEnum.Hysteretic)
            {
                sp = CombinationSpring((Objects.SpringLinearElastic)sp2, (Objects.SpringHysteretic)sp1, restraint);
            }
            else if (sp1.Type == UtilityLibrary.Tipi.SpringTypeEnum.Coulomb02 && sp2.Type == UtilityLibrary.Tipi.SpringTypeEnum.Coulomb02)
            {
                sp = CombinationSpring((Objects.SpringCoulomb02)sp1, (Objects.SpringCoulomb02)sp2, restraint);
            }
            else if (sp1.Type == UtilityLibrary.Tipi.SpringTypeEnum.Coulomb03 && sp2.Type == UtilityLibrary.Tipi.SpringTypeEnum.Coulomb03)
            {
                sp = CombinationSpring((Objects.SpringCoulomb03)sp1, (Objects.SpringCoulomb03)sp2, restraint);
            }
            // Length is summed only when a spring was produced.
            if (sp != null) sp.Length = sp1.Length + sp2.Length;
            return sp;
        }
        //====================================================================================================
        public static UtilityLibrary.Tipi.SpringTypeEnum GetCombinationTypeSpring(UtilityLibrary.Tipi.SpringTypeEnum springType1, UtilityLibrary.Tipi.SpringTypeEnum springType2)
        {
            // Chooses the kind of the combined spring by fixed precedence: Coulomb02, then
            // Coulomb03, ElastoPlasticTakeda, ElastoPlastic, Hysteretic, and LinearElastic
            // otherwise, so any other pair, such as two Steel02 springs, maps to LinearElastic.
            // Example: LinearElastic with Hysteretic gives Hysteretic, and Coulomb02 with
            // Coulomb03 gives Coulomb02. The overloads above cast NewSpring's result to their own
            // type, so this order must agree with the pairs they accept.
            if (springType1 == UtilityLibrary.Tipi.SpringTypeEnum.Coulomb02 || springType2 == UtilityLibrary.Tipi.SpringTypeEnum.Coulomb02)
                return UtilityLibrary.Tipi.SpringTypeEnum.Coulomb02;
            if (springType1 == UtilityLibrary.Tipi.SpringTypeEnum.Coulomb03 || springType2 == UtilityLibrary.Tipi.SpringTypeEnum.Coulomb03)
                return UtilityLibrary.Tipi.SpringTypeEnum.Coulomb03;
            if (springType1 == UtilityLibrary.Tipi.SpringTypeEnum.ElastoPlasticTakeda || springType2 == UtilityLibrary.Tipi.SpringTypeEnum.ElastoPlasticTakeda)
                return UtilityLibrary.Tipi.SpringTypeEnum.ElastoPlasticTakeda;
            if (springType1 == UtilityLibrary.Tipi.SpringTypeEnum.ElastoPlastic || springType2 == UtilityLibrary.Tipi.SpringTypeEnum.ElastoPlastic)
                return UtilityLibrary.Tipi.SpringTypeEnum.ElastoPlastic;
            if (springType1 == UtilityLibrary.Tipi.SpringTypeEnum.Hysteretic || springType2 == UtilityLibrary.Tipi.SpringTypeEnum.Hysteretic)
                return UtilityLibrary.Tipi.SpringTypeEnum.Hysteretic;
            return UtilityLibrary.Tipi.SpringTypeEnum.LinearElastic;
        }
        //====================================================================================================
    }
}
