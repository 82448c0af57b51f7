/*
 * Turns bridge load templates into line loads on quad elements. ComputeLoadBridge walks each lane
 * of the bridge definition held by the model's WizardBridge and builds one strip quadrilateral per
 * span between elevation sections. It then finds every quad edge whose ends fall inside a strip.
 * For the lane's path, it converts the area-load and line-load template items into StaticLoad
 * objects. The vehicle position (abscissae x1 to x2, plus lengths before and after) decides what
 * happens to each edge: CheckVehicleLoad decides whether an item is skipped, and
 * GetPointRfiLineStaticLoad clips the edge to the part before the vehicle area (caso 1) or after
 * it (caso 2). The code reads and writes shared model state: the Model singleton,
 * ModelDrawer.Schema and ModelDrawer.ResponseType. RotationalAfference is a separate helper that
 * builds an AfferenceMatrix from a vertex.
 */
#undef Debug

using System;
using System.Collections.Generic;
using System.Linq;
using ModelManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using EventLoggerAndDebug;
using ModelLibrary;
using UtilityLibrary.Matematics;
using UtilityLibrary.Tipi;
using MatrixManager;
using Objects.Loads;
using CommonObjectManagement;
using ModelLibrary.Wizard;
using ModelLibrary.Wizard.Bridge;
using Objects.Analyses;
using System.Diagnostics;
using UtilityLibrary;

namespace Objects
{
    public partial class Quad : ComputationalElement
    {
        /// <summary>
        /// Collects the line loads for one load combination and sub-case. It returns null when
        /// LoadCombinationKey is missing from LoadCombinations, and an empty list when the schema
        /// template for the vehicle position is missing, so callers must handle both. Xdyn is only
        /// passed through to GetVehiclesAbscissa.
        /// </summary>
        public static List<Element> ComputeLoadBridge(Analysis an, int LoadCombinationKey, int subKey, Vector3 dirAnalisi, bool isSeismicAnalysis, SortedList<int, LoadCombination> LoadCombinations, SortedList<int, LoadCondition> LoadConditions, SortedList<int, LoadTemplate> LoadTemplates, float? Xdyn)
        {
            // All bridge geometry comes from the model singleton's WizardData. The cast uses "as",
            // so any other wizard type yields null here.
            Model Mdl = Model.GetIstance();
            Collections objColl = Mdl.Collections;
            ModelLibrary.Wizard.WizardBridge wb = Mdl.WizardData as ModelLibrary.Wizard.WizardBridge;
            List<Element> ret = new List<Element>();
            int nTemp = 0;
            int PositionVehicleLoadKey;
            Schema SchemaBridge = null;
            // For a non-seismic analysis the direction argument is replaced by downward Z before
            // anything else runs.
            if (!isSeismicAnalysis)
                dirAnalisi = -Vector3.UnitZ;
            ModelLibrary.Wizard.Bridge.BridgeDefinition bd;
            ModelLibrary.Wizard.Bridge.Elevations e;
            LoadCombination LC = null;
            if (LoadCombinations.ContainsKey(LoadCombinationKey))
                LC = LoadCombinations[LoadCombinationKey];
            else
            {
                Logger.Log("Warning 100 in QuadOperations>ComputePointLoad: LoadCombinationKey not found", DebugLevel.Critic);
                return null;
            }
            // Supplies nTemp, the key of the Schema template, and PositionVehicleLoadKey. Both are
            // used again for every edge that receives a load.
            ModelManagement.GeometryElementsOperations.BridgeOperations.GetPositionVehicleLoad(objColl, LC, subKey, out nTemp, out PositionVehicleLoadKey);

            if (!objColl.Templates.ContainsKey(nTemp))
                return ret;
            SchemaBridge = (Schema)objColl.Templates[nTemp];


            // This sets ModelDrawer.Schema as a side effect on shared drawing state.
            ModelManagement.ModelDrawer.Schema = nTemp;
            bd = wb.GetBridgeDefinition();
            e = wb.GetBridgeElevations();
            Vector3 norm = wb.GetBridgeDefinition().GetNormal();
            // Converts the inclination angle from degrees to radians for the tangent used when
            // shifting the sections.
            float IncilnatioAngle = wb.GetBridgeDefinition().InclinationAngle * (float)(Math.PI / 180);


            float scale = bd.GetScaleFactorInclinationAngle();
            float DimCarreggiata = wb.GetBridgeDefinition().Width;

            wb.getMaxHeigthElevations();
            // y is the lateral coordinate of the current lane edge, starting from the top side.
            // Example: a width of 10 and a scale of 1 give y = 5.
            float y = DimCarreggiata / 2.0f / scale;


            float x;

            // Lanes are processed in list order. Lane iCorsia takes its load templates from the
            // schema path at the same index.
            for (int iCorsia = 0; iCorsia < bd.wn.Count; iCorsia++)
            {
                Corsia c = bd.wn[iCorsia];

                float spesc = c.Width * scale;
                // Moves y from the lane edge to the lane centre line. Example: y = 5 and a lane
                // width of 3.5 give y = 3.25. After the step at the end of the loop, y = 1.5.
                y = y - (c.Width / 2.0f);

                // The list returned here is collapsed and shifted further down, and only for this
                // lane.
                List<float> Xsection = wb.getAbscissaElevationSections();

                bool IsPlane = true;

                float f1 = e.GetZ(Xsection[0], 3, 0, true);
                // The loop compares every later section, the last included, with the first, so
                // any change in elevation marks the deck as not flat.
                for (x = 1; x < Xsection.Count; x++)
                    if (!TeltaZo.MathUti.IsZero(e.GetZ(Xsection[(int)x], (int)UtilityLibrary.Tipi.ElevationsEnum.Impalcato, 0, true) - f1))
                        IsPlane = false;
                // On a flat deck, only the first and last abscissae are kept, so a single strip
                // spans the whole lane.
                if (IsPlane == true)
                {
                    float fa = Xsection.First();
                    float fb = Xsection.Last();
                    Xsection.Clear();
                    Xsection.Add(fa);
                    Xsection.Add(fb);
                }


                // Skews the sections by y·tan(angle) so they follow the inclined deck at this
                // lane. Example: y = 3.25 and 30° give a shift of about 1.88.
                for (int i = 0; i < Xsection.Count; i++)
                    Xsection[i] += (float)(y * tan(IncilnatioAngle));


                // ciclo su ogni tratto come base (in pila) del mesh
                Vector3[] base_corsia = new Vector3[4];
                Vector3[] poligono = new Vector3[4];

                Vector3 newx = new Vector3() { X = 0, Y = 0, Z = 0 };
                Vector3 newy = new Vector3() { X = 0, Y = 0, Z = 0 };
                // Each consecutive pair of sections forms one span. With n sections there are n −
                // 1 strips per lane.
                for (int iCnt = 0; iCnt < Xsection.Count - 1; iCnt++)
                {
                    //costruiamo un piano che ci delimiti dell'area della corsia appartenente a questo tratto
                    newx.X = Xsection[iCnt];
                    newx.Y = y;
                    // The Z of each strip end is the deck elevation at that abscissa, offset by
                    // the lane's Height.
                    newx.Z = e.GetZ(newx.X, (int)UtilityLibrary.Tipi.ElevationsEnum.Impalcato, c.Height, true);
                    newy.X = Xsection[iCnt + 1];
                    newy.Y = y;
                    newy.Z = e.GetZ(newy.X, (int)UtilityLibrary.Tipi.ElevationsEnum.Impalcato, c.Height, true);
                    // The corners run around the strip, offset by half the scaled lane width along
                    // the bridge normal, so corners 0 to 3 form a closed quadrilateral.
                    base_corsia[0] = newx + norm * spesc * 0.5f;
                    base_corsia[1] = newy + norm * spesc * 0.5f;
                    base_corsia[2] = newy - norm * spesc * 0.5f;
                    base_corsia[3] = newx - norm * spesc * 0.5f;


                    // The plane through the strip is used later to drop clipped load endpoints
                    // vertically back onto the lane surface.
                    Vector4 plane = Operations.GetPlane(base_corsia[0], base_corsia[1], base_corsia[2]);


                    // Every quad is tested against every strip of every lane.
                    foreach (Quad q in objColl.Quads.Collection.Values)
                    {
                        Node nd = objColl.Nodes[q.NodeKeys[0]];
                        // If the first node has no corrected point, the whole quad is skipped.
                        // Later nodes without a value simply do not contribute to max and minz.
                        Vector3? p = bd.GetInvertCurvaturaCorrezione(nd.Point, q.Normal[0]);
                        if (p.HasValue)
                        {
                            // max starts from the raw Z of the first node, while the other nodes
                            // contribute their corrected Z.
                            float max = nd.Z;
                            float minz = e.GetZ(p.Value.X, (int)UtilityLibrary.Tipi.ElevationsEnum.Impalcato, 0, true);
                            for (int j = 1; j < q.NodeKeys.Count(); j++)
                            {
                                nd = objColl.Nodes[q.NodeKeys[j]];
                                p = bd.GetInvertCurvaturaCorrezione(nd.Point, q.Normal[j]);
                                if (p.HasValue)
                                {
                                    //valore z nodo
                                    max = Math.Max(max, p.Value.Z);
                                    //valore sul tratto del piano
                                    minz = Math.Max(minz, e.GetZ(p.Value.X, (int)UtilityLibrary.Tipi.ElevationsEnum.Impalcato, 0, true));
                                }
                            }
                            // Accepts the quad when its highest point is at most 1.0 above the
                            // highest deck elevation under its nodes. Example: max 11.5 and minz
                            // 10.8 give 10.5 ≤ 10.8, so the quad is accepted.
                            if (max - 1.0f <= minz)
                            {//quad dentro il tratto di impalcato
                                x = 0;
                                for (int nh = 0; nh < q.NodeKeys.Count(); nh++)
                                {
                                    // x is reused here as the index of the edge's end node,
                                    // wrapping from 3 back to 0, so each edge runs from node nh to
                                    // the next node.
                                    x = nh + 1 < 4 ? x = nh + 1 : 0;
                                    Node n1 = objColl.Nodes.Collection[q.NodeKeys[nh]].GetAs<Node>();
                                    Node n2 = objColl.Nodes.Collection[q.NodeKeys[(int)x]].GetAs<Node>();
                                    Vector3? p1 = bd.GetInvertCurvaturaCorrezione(n1.Point, q.Normal[nh]);
                                    Vector3? p2 = bd.GetInvertCurvaturaCorrezione(n2.Point, q.Normal[(int)x]);
                                    // Both corrected ends of the edge must lie inside the lane
                                    // strip, with a tolerance of 1.0, for the edge to carry load.
                                    if (p1.HasValue && p2.HasValue &&
                                        Operations.puntoInternoAPoligono(base_corsia, p1.Value, 1.0f) && Operations.puntoInternoAPoligono(base_corsia, p2.Value, 1.0f))
                                    {
                                        poligono[0] = n1.Point + q.Thickness[nh] * q.Normal[nh] * .5f;
                                        poligono[1] = n2.Point + q.Thickness[(int)x] * q.Normal[(int)x] * .5f;
                                        poligono[2] = n2.Point - q.Thickness[(int)x] * q.Normal[(int)x] * .5f;
                                        poligono[3] = n1.Point - q.Thickness[nh] * q.Normal[nh] * .5f;

                                        int iMesh = iCorsia;
                                        // Paths are read by lane index, so the schema needs at
                                        // least as many paths as there are lanes.
                                        int areaLoad = (SchemaBridge.Paths.Values.ToList()[iMesh].AreaLoad);
                                        int LineLoad = (SchemaBridge.Paths.Values.ToList()[iMesh].LineLoad);
                                        float x1, x2, pendx1, pendx2, L1, L2;
                                        bool excludeAreaLoadInVehicleArea, excludeLoadInVehicleArea;
                                        // Area loads later use excludeLoadInVehicleArea with
                                        // pendx1/pendx2, while line loads use
                                        // excludeAreaLoadInVehicleArea with L1/L2.
                                        ModelManagement.GeometryElementsOperations.BridgeOperations.GetVehiclesAbscissa(objColl, nTemp, PositionVehicleLoadKey, iMesh, Xdyn, out x1, out x2, out excludeLoadInVehicleArea, out excludeAreaLoadInVehicleArea, out pendx1, out pendx2, out L1, out L2);

                                        if (objColl.Templates.ContainsKey(areaLoad))
                                        { //area load
                                            LoadTemplate lt = (LoadTemplate)objColl.Templates[areaLoad];
                                            foreach (var x3 in lt.LoadtemplateItemList.Values)
                                            {
                                                // The SortedList indexer throws if a template item
                                                // names a condition that is not in LoadConditions.
                                                LoadCondition cond = LoadConditions[x3.IdLoadCondition];
                                                bool continua, vehicl;

                                                // This is the Vector3 overload, which does not check
                                                // the action of the condition. It reports vehicle as
                                                // true on every path.
                                                CheckVehicleLoad(x3.IdLoadCondition, p1.Value, p2.Value, x1, x2, excludeLoadInVehicleArea, pendx1, pendx2, out continua, out vehicl);
                                                if (!continua)
                                                {
                                                    // Unlike the line-load branch, this force also
                                                    // includes the thickness at node nh.
                                                    Vector3 f = LoadTemplateManager.GetCoefficient(LC, subKey, cond, x3) * x3.LoadValue *
lt.DynamicCoefficient * q.Thickness[nh] * x3.Dir(q);
                                                    if (f.Length() != 0)
                                                    {
                                                        // f is passed by ref, so the force stored below is
                                                        // the one adjusted for the analysis and the
                                                        // condition.
                                                        LoadTemplateManager.ComputeMassNodalForce(ref f, an, cond);
                                                        Vector3[] v;
                                                        bool RipetiCaso2;
                                                        // caso 1 asks for the part before or around the
                                                        // vehicle area. The load is added only when the
                                                        // returned segment is longer than 0.01.
                                                        if (q.GetPointRfiLineStaticLoad(out v, excludeLoadInVehicleArea, p1.Value, p2.Value, plane, x1, x2, y, pendx1, pendx2, vehicl, 1, out RipetiCaso2))
                                                            ret.Add(new StaticLoad(LoadDistributionEnum.Line, q.TypeElem, q.Key, new Vector3[2] { f, f }, null, v));

                                                        // The second call, caso 2, happens only when the
                                                        // first one reported that the edge spans the whole
                                                        // vehicle area. It yields the part after that area.
                                                        if (RipetiCaso2 && q.GetPointRfiLineStaticLoad(out v, excludeLoadInVehicleArea, p1.Value, p2.Value, plane, x1, x2, y, pendx1, pendx2, vehicl, 2, out RipetiCaso2))
                                                            ret.Add(new StaticLoad(LoadDistributionEnum.Line, q.TypeElem, q.Key, new Vector3[2] { f, f }, null, v));
                                                    }
                                                }
                                            }
                                        }
                                        if (objColl.Templates.ContainsKey(LineLoad))
                                        {//line load
                                            LoadTemplate lt = (LoadTemplate)objColl.Templates[LineLoad];
                                            foreach (var x3 in lt.LoadtemplateItemList.Values)
                                            {
                                                LoadCondition cond = LoadConditions[x3.IdLoadCondition];

                                                bool continua, vehicl;
                                                // The line-load branch pairs
                                                // excludeAreaLoadInVehicleArea with the L1/L2
                                                // lengths.
                                                CheckVehicleLoad(x3.IdLoadCondition, p1.Value, p2.Value, x1, x2, excludeAreaLoadInVehicleArea, L1, L2, out continua, out vehicl);
                                                if (!continua)
                                                {
                                                    Vector3 f = LoadTemplateManager.GetCoefficient(LC, subKey, cond, x3) * x3.LoadValue *
                                                                  lt.DynamicCoefficient * x3.Dir(q);
                                                    if (f.Length() != 0)
                                                    {
                                                        LoadTemplateManager.ComputeMassNodalForce(ref f, an, cond);
                                                        Vector3[] v;
                                                        bool RipetiCaso2;
                                                        // Here the return value is not used. Instead, any
                                                        // segment with a nonzero length is added.
                                                        q.GetPointRfiLineStaticLoad(out v, excludeAreaLoadInVehicleArea, p1.Value, p2.Value, plane, x1, x2, y, L1, L2, vehicl, 1, out RipetiCaso2);
                                                        if ((v[0] - v[1]).Length() > 0)
                                                            ret.Add(new StaticLoad(LoadDistributionEnum.Line, q.TypeElem, q.Key, new Vector3[2] { f, f }, null, v));
                                                        if (RipetiCaso2)
                                                        {
                                                            q.GetPointRfiLineStaticLoad(out v, excludeAreaLoadInVehicleArea, p1.Value, p2.Value, plane, x1, x2, y, L1, L2, vehicl, 2, out RipetiCaso2);
                                                            if ((v[0] - v[1]).Length() > 0)
                                                                ret.Add(new StaticLoad(LoadDistributionEnum.Line, q.TypeElem, q.Key, new Vector3[2] { f, f }, null, v));
                                                        }
                                                    }
                                                }
                                            }
                                        }


                                    }

                                }
                            }
                        }


                    }
                }
                // Moves y from the lane centre to the lower edge of the lane, which is the upper
                // edge of the next lane. Over the whole loop, y falls by exactly one lane width
                // per lane.
                y = y - spesc / 2.0f / scale;


            }

            // ret holds one StaticLoad per accepted edge, template item and clipped piece. It can
            // be empty.
            return ret;
        }

        /// <summary>
        /// Verifica se il carico di area cade tutto nell'area di ingombro della corsia
        /// </summary>
        /// <param name="cond">LoadCondition applicato</param>
        /// <param name="n1">Punto iniziale del carico convertito, rispetto la rampa e dipendente dall'eventuale perpendicolarità del carico</param>
        /// <param name="n2">Punto finale del carico</param>
        /// <param name="x1">Asissa indicante l'inizio dell'area di ingombro</param>
        /// <param name="x2">Asissa indicante la fine dell'area di ingombro</param>
        /// <param name="excludeLoadInVehicleArea">Flag per indicare se gli eventuali carichi sull'area debbano ritenersi o meno esclusi</param>
        /// <param name="continua">true se il carico va escluso, false altrimenti</param>
        /// <param name="vehicle">true se c'è il carico di lunghezza, false altrimenti</param>
        internal static void CheckVehicleLoad(int cond, Vector3 n1, Vector3 n2, float x1, float x2, bool excludeLoadInVehicleArea, float L1, float L2, out bool continua, out bool vehicle)
        {
            // continua starts false, so without exclusion nothing is skipped.
            continua = false;
            vehicle = false;
            // vehicle ends up true on every path, whatever the condition.
            vehicle = true;
            if (excludeLoadInVehicleArea)
            {
                // An infinite or negative L1 turns off the check before the vehicle. Example: x1 =
                // 10 and L1 = 5 give x = 5, so an edge from 2 to 4 is skipped.
                if (!float.IsInfinity(L1) && L1 >= 0)
                {
                    float x = x1 - L1;
                    if (n1.X < x && n2.X < x)
                    {
                        continua = true;
                        return;
                    }
                }
                if (!float.IsInfinity(L2) && L2 >= 0)
                {
                    // This is the matching check after the vehicle. Example: x2 = 20 and L2 = 5
                    // give x = 25, so an edge from 26 to 30 is skipped.
                    float x = x2 + L2;
                    if (n1.X > x && n2.X > x)
                    {
                        continua = true;
                        return;
                    }
                }
                // An edge lying strictly between x1 and x2 is skipped. Example: 12 to 18 is
                // skipped when x1 = 10 and x2 = 20, but 8 to 12 is kept.
                if (n1.X > x1 && n2.X > x1 && n1.X < x2 && n2.X < x2)
                {
                    continua = true;
                    return;
                }
            }
        }

        /// <summary>
        /// Verifica se il carico lineare cade tutto nell'area di ingombro del vehicle load
        /// </summary>
        /// <param name="cond">LoadCondition applicato</param>
        /// <param name="n1">Nodo iniziale del carico</param>
        /// <param name="n2">Nodo finale del carico</param>
        /// <param name="x1">Asissa indicante l'inizio dell'area di ingombro</param>
        /// <param name="x2">Asissa indicante la fine dell'area di ingombro</param>
        /// <param name="excludeLoadInVehicleArea">Flag per indicare se gli eventuali carichi sull'area debbano ritenersi o meno esclusi</param>
        /// <param name="continua">true se il carico va escluso, false altrimenti</param>
        /// <param name="vehicle">true se c'è il carico di lunghezza, false altrimenti</param>
        internal static void CheckVehicleLoad(LoadCondition cond, Node n1, Node n2, float x1, float x2, bool excludeLoadInVehicleArea, float L1, float L2, out bool continua, out bool vehicle)
        {
            continua = false;
            vehicle = false;
            // Only conditions with the VEHICLE action are flagged or skipped. For any other
            // action, both outputs stay false.
            if (cond.Action == (int)ActionLoadEnum.VEHICLE)
            {
                vehicle = true;
                if (excludeLoadInVehicleArea)
                {
                    // Compares n1 with x1 and n2 with x2 only, so the order of the two nodes
                    // matters here.
                    if (n1.Point.X > x1 && n2.Point.X < x2)
                    {// caso 0
                        continua = true; return;
                    }
                    // Here L1 must be strictly positive, whereas the Vector3 overload also accepts
                    // zero.
                    if (L1 > 0)
                    {
                        float x = x1 - L1;
                        if (n1.Point.X < x && n2.Point.X < x) //se il carico è fuori dall'area di lunghezza
                        {
                            continua = true; //...continua senza restituire il punto del carico
                            return;
                        }
                    }
                    // Any edge whose ends both lie past x1 is skipped, including edges past x2. No
                    // check with L2 is made.
                    if (n1.Point.X > x1 && n2.Point.X > x1) //il carico parte fuori dall'area di lunghezza
                    {
                        continua = true; //...continua senza restituire il punto del carico
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Builds the same clipped pieces as GetPointRfiLineStaticLoad but adds each one straight
        /// into StaticLoad, with endpoints taken from nodes and shifted by y along Y. The front and
        /// rear stages share the same v array, so the rear tests see the endpoints as the front
        /// stage left them.
        /// </summary>
        private void AddRfiLineStaticLoad(ref List<Element> StaticLoad, bool excludeAreaLoadInVehicleArea, ref Vector3 f, Node n1, Node n2, Vector4 plane, float x1, float x2, float y, float L1, float L2, bool vehicle, int caso, out bool RipetiCaso2)
        {
            Quad q = this;
            RipetiCaso2 = false;

            if (f.Length() != 0)
            {
                Vector3[] forces = new Vector3[2] { f, f };
                Vector3[] v = new Vector3[2];
                // Orders the endpoints so that v[0] has the smaller X. All window tests below rely
                // on this order.
                if (n1.Point.X < n2.Point.X)
                {
                    v[0] = n1.Point + new Vector3(0, y, 0);
                    v[1] = n2.Point + new Vector3(0, y, 0);
                }
                else
                {
                    v[1] = n1.Point + new Vector3(0, y, 0);
                    v[0] = n2.Point + new Vector3(0, y, 0);
                }

                RipetiCaso2 = false;
                // A non-vehicle load is added whole and unclipped.
                if (!vehicle)
                {
                    StaticLoad.Add(new StaticLoad(LoadDistributionEnum.Line, q.TypeElem, q.Key, forces, null, v));
                    return;
                }
                // Here both bounds are strict. GetPointRfiLineStaticLoad allows the start to equal
                // x1.
                if (v[0].X < x1 && x2 < v[1].X && excludeAreaLoadInVehicleArea)
                    RipetiCaso2 = true;


                // This is the window before the vehicle, from x1 − L1 to x1. It is used when L1 is
                // finite and non-negative.
                if (!float.IsInfinity(L1) && L1 >= 0)
                {
                    float x = x1 - L1;
                    // caso 1 is demoted to 0 when the segment does not span the whole vehicle
                    // area.
                    if (caso == 1) //c'è un carico per area in questo elemento
                    {
                        if (!(v[0].X < x1 && x2 < v[1].X))
                            caso = 0;
                    }
                    if (caso < 2)
                    {
                        if (v[0].X < x && v[1].X < x)
                        { } //il carico di linea è tutto fuori dall'area del vehicle load
                        else if (v[0].X > x1 && v[1].X > x1)
                        {   //il carico di linea è tutto fuori dall'area del vehicle load
                        }
                        else
                        {
                            if (v[0].X < x)
                            {
                                v[0].X = x;
                                // After X is clamped, a vertical ray through the point meets the
                                // strip plane, so Y stays and Z follows the lane surface.
                                Operations.FindIntersectionRayAndPlane(plane, new Ray(v[0], Vector3.UnitZ), out v[0]);
                            }
                            if (excludeAreaLoadInVehicleArea && v[1].X > x1)
                            {
                                v[1].X = x1;
                                Operations.FindIntersectionRayAndPlane(plane, new Ray(v[1], Vector3.UnitZ), out v[1]);
                            }
                            StaticLoad.Add(new StaticLoad(LoadDistributionEnum.Line, q.TypeElem, q.Key, forces, null, v));
                        }
                    }
                }
                else
                {
                    // With no usable L1, only segments entirely past x1 are dropped. This branch
                    // adds a load even when caso is 2.
                    if (v[0].X > x1 && v[1].X > x1)
                    { } //il carico di linea è tutto fuori dall'area del vehicle load
                    else
                    {
                        if (caso == 1) //c'è un carico per area in questo elemento
                        {
                            if (!(v[0].X < x1 && x2 < v[1].X))
                                caso = 0;
                        }
                        if (caso < 2)
                            if (excludeAreaLoadInVehicleArea && v[1].X > x1)
                            {
                                v[1].X = x1;
                                Operations.FindIntersectionRayAndPlane(plane, new Ray(v[1], Vector3.UnitZ), out v[1]);
                            }

                        StaticLoad.Add(new StaticLoad(LoadDistributionEnum.Line, q.TypeElem, q.Key, forces, null, v));

                    }
                }

                // This is the window after the vehicle, from x2 to x2 + L2. Segments entirely
                // before x2 or entirely past x2 + L2 are dropped.
                if (!float.IsInfinity(L2) && L2 >= 0)
                {
                    float x = x2 + L2;
                    if (v[0].X < x2 && v[1].X < x2 ||
                        v[0].X > x && v[1].X > x) //il carico di linea è tutto fuori dall'area del vehicle load
                    { }
                    else
                    {
                        if (caso == 1) //c'è un carico per area in questo elemento
                        {
                            if (!(v[0].X < x1 && x2 < v[1].X))
                                caso = 0;
                        }
                        // Only caso 0 or 2 is clipped to the rear window. caso 1 is added with its
                        // current endpoints.
                        if (caso == 0 || caso == 2)
                        {
                            if (excludeAreaLoadInVehicleArea && v[0].X < x2)
                            {
                                v[0].X = x2;
                                Operations.FindIntersectionRayAndPlane(plane, new Ray(v[0], Vector3.UnitZ), out v[0]);
                            }
                            if (v[1].X > x)
                            {
                                v[1].X = x;
                                Operations.FindIntersectionRayAndPlane(plane, new Ray(v[1], Vector3.UnitZ), out v[1]);
                            }
                        }

                        StaticLoad.Add(new StaticLoad(LoadDistributionEnum.Line, q.TypeElem, q.Key, forces, null, v));
                    }
                }
                else
                {
                    // With no usable L2, the rear piece is clipped at x2 only, with no far limit.
                    if (v[0].X < x2 && v[1].X < x2)
                    { } //il carico di linea è tutto fuori dall'area del vehicle load
                    else
                    {
                        if (caso == 1) //c'è un carico per area in questo elemento
                        {
                            if (!(v[0].X < x1 && x2 < v[1].X))
                                caso = 0;
                        }
                        if (caso == 0 || caso == 2)
                        {
                            if (excludeAreaLoadInVehicleArea && v[0].X < x2)
                            {
                                v[0].X = x2;
                                Operations.FindIntersectionRayAndPlane(plane, new Ray(v[0], Vector3.UnitZ), out v[0]);
                            }

                        }
                        StaticLoad.Add(new StaticLoad(LoadDistributionEnum.Line, q.TypeElem, q.Key, forces, null, v));
                    }
                }
            }
        }

        /// <summary>
        /// Orders the edge endpoints by X and, for vehicle loads, clips them to one window around
        /// the vehicle area. Example with x1 = 10, x2 = 20, L1 = L2 = 5, exclusion on and an edge
        /// from 0 to 30: caso 1 gives 5 to 10 and sets RipetiCaso2, then caso 2 gives 20 to 25.
        /// Returns whether the clipped piece is longer than 0.01.
        /// </summary>
        internal bool GetPointRfiLineStaticLoad(out Vector3[] p, bool excludeAreaLoadInVehicleArea, Vector3 n1, Vector3 n2, Vector4 plane, float x1, float x2, float y, float L1, float L2, bool vehicle, int caso, out bool RipetiCaso2)
        {
            Model Mdl = Model.GetIstance();
            ModelLibrary.Wizard.WizardBridge wb = Mdl.WizardData as ModelLibrary.Wizard.WizardBridge;

            RipetiCaso2 = false;
            // p is always assigned, so callers can read it even when the method returns false.
            p = new Vector3[2];

            if (n1.X < n2.X)
            {
                p[0] = n1;
                p[1] = n2;
            }
            else
            {
                p[1] = n1;
                p[0] = n2;
            }
            if (vehicle)
            {
                // RipetiCaso2 is set only when the edge spans the whole vehicle area and exclusion
                // is on. This tells the caller to ask again with caso 2.
                if (p[0].X <= x1 && x1 < x2 && x2 < p[1].X && excludeAreaLoadInVehicleArea)
                    RipetiCaso2 = true;


                if (!float.IsInfinity(L1) && L1 >= 0)
                {
                    float x = x1 - L1;
                    // An edge that does not span x1 to x2 is handled as caso 0, so both windows
                    // may clip it.
                    if (caso == 1) //c'è un carico per area in questo elemento
                    {
                        if (!(p[0].X < x1 && x2 < p[1].X))
                            caso = 0;
                    }
                    // caso 2 skips the front window and only takes the rear piece.
                    if (caso < 2)
                    {
                        // Edges lying entirely before x1 − L1, or entirely after x1, are left
                        // unchanged by this stage.
                        if (p[0].X < x && p[1].X < x)
                        { } //il carico di linea è tutto fuori dall'area del vehicle load
                        else if (p[0].X > x1 && p[1].X > x1)
                        {   //il carico di linea è tutto fuori dall'area del vehicle load
                        }
                        else
                        {
                            if (p[0].X < x)
                            {
                                p[0].X = x;
                                // The clamped point is projected vertically onto the strip plane
                                // so its Z stays on the lane surface.
                                Operations.FindIntersectionRayAndPlane(plane, new Ray(p[0], Vector3.UnitZ), out p[0]);
                            }
                            if (excludeAreaLoadInVehicleArea && p[1].X > x1)
                            {
                                p[1].X = x1;
                                Operations.FindIntersectionRayAndPlane(plane, new Ray(p[1], Vector3.UnitZ), out p[1]);
                            }
                        }
                    }
                }
                else
                {
                    // Without a usable L1, the front stage only cuts the end back to x1, and only
                    // when exclusion is on.
                    if (p[0].X > x1 && p[1].X > x1)
                    { } //il carico di linea è tutto fuori dall'area del vehicle load
                    else
                    {
                        if (caso == 1) //c'è un carico per area in questo elemento
                        {
                            if (!(p[0].X < x1 && x2 < p[1].X))
                                caso = 0;
                        }
                        if (caso < 2)
                            if (excludeAreaLoadInVehicleArea && p[1].X > x1)
                            {
                                p[1].X = x1;
                                Operations.FindIntersectionRayAndPlane(plane, new Ray(p[1], Vector3.UnitZ), out p[1]);
                            }
                    }
                }

                if (!float.IsInfinity(L2) && L2 >= 0)
                {
                    // In the caso 1 spanning case, p[1] is already at x1 here, so the test just
                    // below leaves the front piece untouched.
                    float x = x2 + L2;
                    if (p[0].X < x2 && p[1].X < x2 ||
                        p[0].X > x && p[1].X > x) //il carico di linea è tutto fuori dall'area del vehicle load
                    { }
                    else
                    {
                        if (caso == 1) //c'è un carico per area in questo elemento
                        {
                            if (!(p[0].X < x1 && x2 < p[1].X))
                                caso = 0;
                        }
                        // For caso 0 or 2, the start is moved up to x2 when exclusion is on, and
                        // the end is limited to x2 + L2.
                        if (caso == 0 || caso == 2)
                        {
                            if (excludeAreaLoadInVehicleArea && p[0].X < x2)
                            {
                                p[0].X = x2;
                                Operations.FindIntersectionRayAndPlane(plane, new Ray(p[0], Vector3.UnitZ), out p[0]);
                            }
                            if (p[1].X > x)
                            {
                                p[1].X = x;
                                Operations.FindIntersectionRayAndPlane(plane, new Ray(p[1], Vector3.UnitZ), out p[1]);
                            }
                        }
                    }
                }
                else
                {
                    // Without a usable L2, the piece after the vehicle has no far limit. Only its
                    // start is moved to x2.
                    if (p[0].X < x2 && p[1].X < x2)
                    { } //il carico di linea è tutto fuori dall'area del vehicle load
                    else
                    {
                        if (caso == 1) //c'è un carico per area in questo elemento
                        {
                            if (!(p[0].X < x1 && x2 < p[1].X))
                                caso = 0;
                        }
                        if (caso == 0 || caso == 2)
                        {
                            if (excludeAreaLoadInVehicleArea && p[0].X < x2)
                            {
                                p[0].X = x2;
                                Operations.FindIntersectionRayAndPlane(plane, new Ray(p[0], Vector3.UnitZ), out p[0]);
                            }
                        }
                    }
                }

            }
            // The length is measured before the curvature correction and the displayed
            // displacement are applied, so the 0.01 threshold is in the corrected plan frame.
            bool cont = (p[0] - p[1]).Length() > 0.01f;


            // Converts the clipped points with the bridge's curvature correction. They were built
            // from points given by GetInvertCurvaturaCorrezione.
            p[0] = wb.GetBridgeDefinition().GetCurvaturaCorrezione(p[0]);
            p[1] = wb.GetBridgeDefinition().GetCurvaturaCorrezione(p[1]);

            // When a response is being drawn, the points are moved by the current displacements
            // times the drawing scale factor.
            if (ModelManagement.ModelDrawer.ResponseType != ResponseTypeEnum.None)
                p = DisplacementsCurrent(ModelManagement.ModelDrawer.ScaleFactorResponse*1, p, false);


            return cont;
        }


        /// <summary>
        /// Builds an AfferenceMatrix from entries 3, 4 and 5 of v.Aff, paired with the X, Y and Z
        /// components of Dir. Each nonzero component adds the first Gdl of its entry, with that
        /// entry's first Alfa scaled by the component. Example: Dir (0, 0, −1) gives a single term
        /// from Aff[5] with its Alfa negated, and a zero Dir gives an empty matrix.
        /// </summary>
        public static MatrixManager.AfferenceMatrix RotationalAfference(ref Vertex v, Vector3 Dir)
        {
            MatrixManager.AfferenceMatrix a = new MatrixManager.AfferenceMatrix();
            // A zero component adds nothing, so the matrix holds from zero to three terms.
            if (Dir.X != 0)
            {
                a.Add_Gdl(v.Aff[3].Read_Gdl(0));
                a.Add_Alfa(v.Aff[3].Read_Alfa(0) * Dir.X);
            }
            if (Dir.Y != 0)
            {
                a.Add_Gdl(v.Aff[4].Read_Gdl(0));
                a.Add_Alfa(v.Aff[4].Read_Alfa(0) * Dir.Y);
            }
            if (Dir.Z != 0)
            {
                a.Add_Gdl(v.Aff[5].Read_Gdl(0));
                a.Add_Alfa(v.Aff[5].Read_Alfa(0) * Dir.Z);
            }
            return a;
        }
    }//fine classe
}//fine namespace
