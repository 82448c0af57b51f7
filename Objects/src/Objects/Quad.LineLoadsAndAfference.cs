/*
 * Builds the equivalent static loads that line and point load templates place on a quadrilateral
 * element, and computes the element's afferences. Afferences are the linear maps from its seven
 * degrees of freedom to point displacements: rows 0-2 are translations, rows 3-5 are rotations
 * about the centroid G, and row 6 is shear. Each load method sums every template item as
 * coefficient × value × direction, passes it through ComputeMassNodalForce, and wraps the total in
 * a StaticLoad keyed to this quad. ComputeAff or ComputeAffSlaved numbers q.Aff first, and the
 * afference helpers then read entry 0 of those rows, so they depend on that numbering. FindAff_p_v
 * and GetDisplacementFromShearDOF give per-row coefficients for a point and direction, with the
 * shear part interpolated from the four corner nodes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using ModelLibrary;
using UtilityLibrary;
using Microsoft.Xna.Framework;
using UtilityLibrary.Matematics;
using CommonObjectManagement;
using Objects.Loads;
using Objects.Analyses;
using EventLoggerAndDebug;
using MatrixManager;
using UtilityLibrary.Tipi;

namespace Objects
{
    /// <summary>
    /// Gestisce il macroelemento piastra-lastra-membrana o guscio
    /// </summary>
    public partial class Quad : ComputationalElement
    {
        #region Metodi

        /// <summary>
        /// Calcola il link contenente il carico equivalente di una lineload
        /// </summary>
        /// <param name="LoadTemplateLineKey"></param>
        /// <param name="LoadTemplateLinePoints"></param>
        /// <param name="an">Analisi attuale</param>
        /// <param name="loadComb"></param>
        /// <param name="subLoadCombinationKey"></param>
        /// <param name="dirAnalisi"></param>
        /// <param name="isSeismicAnalysis"></param>
        /// <param name="LoadCombinations"></param>
        /// <param name="LoadConditions"></param>
        /// <param name="LoadTemplates"></param>
        /// <returns></returns>
        public virtual Element ComputeLineLoad(int LoadTemplateLineKey, Vector3[] LoadTemplateLinePoints,
                                       Analysis an, LoadCombination loadComb, int subLoadCombinationKey,
                                       Vector3 dirAnalisi, bool isSeismicAnalysis,
                                       SortedList<int, LoadCombination> LoadCombinations,
                                       SortedList<int, LoadCondition> LoadConditions,
                                       SortedList<int, LoadTemplate> LoadTemplates)
        {
            Quad q = this;
            Collections col = Model.GetIstance().Collections;

            Element load = null;

            Vector2[] points2D = new Vector2[2];

            Vector3[] pointsI = new Vector3[2];

            Vector3[] intensityI = new Vector3[2];

            // A missing template key is logged and ends the method with null, so callers must
            // accept a null result.
            if (LoadTemplates.ContainsKey(LoadTemplateLineKey))
            {
                LoadTemplate cs = LoadTemplates[LoadTemplateLineKey];
            }
            else
            {
                Logger.Log("Warning 100 in QuadOperations>ComputeLineLoad: LoadTemplateDBClass not found", DebugLevel.Alert);
                return null;
            }

            // Each item names a load condition, and the SortedList indexer throws
            // KeyNotFoundException if an item points to a condition that is not in LoadConditions.
            SortedList<int, LoadTemplateItem> loadTemplateItemList = LoadTemplates[LoadTemplateLineKey].LoadtemplateItemList;

            // The items are summed once per line end with identical terms, so both end intensities
            // come out equal and the resulting line load is uniform along its length.
            for (int ii = 0; ii < 2; ii++)
            {
                foreach (LoadTemplateItem item in loadTemplateItemList.Values)
                {
                    LoadCondition lc = LoadConditions[item.IdLoadCondition];

                    Vector3 dir = item.Dir(q);

                    // In a non-seismic analysis each item's own direction replaces dirAnalisi; in
                    // a seismic one the caller's direction is used for every item and item
                    // directions are ignored.
                    if (!isSeismicAnalysis)
                    {
                        dirAnalisi = dir;
                    }

                    // For example, a coefficient of 1.3, a value of 2 and direction (0,0,-1) give
                    // (0,0,-2.6); ComputeMassNodalForce takes the vector by reference, so it can
                    // be rewritten before it is added.
                    Vector3 v = LoadTemplateManager.GetCoefficient(loadComb, subLoadCombinationKey, lc, item) * item.LoadValue * dirAnalisi;
                    LoadTemplateManager.ComputeMassNodalForce(ref v, an, lc);

                    intensityI[ii] = intensityI[ii] + v;
                }
            }

            // A zero total, for instance when every coefficient is zero, produces no load and null
            // is returned instead of an empty StaticLoad.
            if (intensityI[0].Length() + intensityI[1].Length() > 0)
            {
                // The load keeps the caller's line points as given, without cutting them to the
                // quad outline.
                load = new StaticLoad(LoadDistributionEnum.Line, ElementTypeEnum.Quad, q.Key, intensityI, null, LoadTemplateLinePoints);
            }

            intensityI = null;

            return load;
        }

        /// <summary>
        /// Calcola il link contenente il carico equivalente da geometry panels di una lineload
        /// </summary>
        /// <param name="LoadTemplateLineKey"></param>
        /// <param name="LoadTemplateLinePoints"></param>
        /// <param name="an">Analisi attuale</param>
        /// <param name="loadCombKey"></param>
        /// <param name="subLoadCombinationKey"></param>
        /// <param name="dirAnalisi"></param>
        /// <param name="isSeismicAnalysis"></param>
        /// <param name="LoadCombinations"></param>
        /// <param name="LoadConditions"></param>
        /// <param name="LoadTemplates"></param>
        /// <returns></returns>
        public virtual Element ComputeLineLoadFromGeometryPanel(int LoadTemplateLineKey, Vector3[] LoadTemplateLinePoints,
                                               Analysis an, int loadCombKey, int subLoadCombinationKey,
                                               Vector3 dirAnalisi, bool isSeismicAnalysis,
                                               SortedList<int, LoadCombination> LoadCombinations,
                                               SortedList<int, LoadCondition> LoadConditions,
                                               SortedList<int, LoadTemplate> LoadTemplates)
        {
            Quad q = this;
            Collections col = Model.GetIstance().Collections;

            Element load = null;

            Vector2[] points2D = new Vector2[2];

            Vector3[] pointsI = new Vector3[2];

            Vector3[] intensityI = new Vector3[2];

            // Corner positions are kept in NodeKeys order, and the edge loop below relies on that
            // order to walk the outline.
            Vector3[] worldPosition = new Vector3[4];
            for (int i = 0; i < 4; i++)
            {
                worldPosition[i] = col.Nodes.Get(q.NodeKeys[i]).GetAs<Node>().Point;
            }

            LoadTemplate curLoadTemplate = null;

            if (LoadTemplates.ContainsKey(LoadTemplateLineKey))
            {
                curLoadTemplate = LoadTemplates[LoadTemplateLineKey];
            }
            else
            {
                Logger.Log("Warning 100 in QuadOperations>ComputeLineLoad: LoadTemplateDBClass not found", DebugLevel.Alert);
                return null;
            }

            SortedList<int, LoadTemplateItem> loadTemplateItemList = curLoadTemplate.LoadtemplateItemList;

            int linePointCounter = 0;
            // The load line and the corners are both moved into the quad's local system with Z
            // dropped, so the intersections are found in 2D in the plane of the element.
            Vector3 linePoint0Local = q.ReferenceSystem.GetVector3InLocalReferenceSystem(LoadTemplateLinePoints[0]);
            Vector3 linePoint1Local = q.ReferenceSystem.GetVector3InLocalReferenceSystem(LoadTemplateLinePoints[1]);
            Vector2 pointLine0 = new Vector2(linePoint0Local.X, linePoint0Local.Y);
            Vector2 pointLine1 = new Vector2(linePoint1Local.X, linePoint1Local.Y);

            // Edges run from node i to node i+1, and the last edge closes from node 3 back to node
            // 0.
            for (int i = 0; i < 4; i++)
            {

                int a = 0;
                if (i == 3)
                {
                    a = 0;
                }
                else
                {
                    a = i+1;
                }
                
                Vector3 edgePoint0Local = q.ReferenceSystem.GetVector3InLocalReferenceSystem(worldPosition[i]);
                Vector3 edgePoint1Local = q.ReferenceSystem.GetVector3InLocalReferenceSystem(worldPosition[a]);
                Vector2 geometryEdgePoint0 = new Vector2(edgePoint0Local.X, edgePoint0Local.Y);
                Vector2 geometryEdgePoint1 = new Vector2(edgePoint1Local.X, edgePoint1Local.Y);

                // At most two intersection points are kept; once two are found, later edges are no
                // longer tested.
                if (linePointCounter < 2 &&
                    Operations.TestIntersectionBetweenSegments
                        (pointLine0, pointLine1, geometryEdgePoint0, geometryEdgePoint1))
                {
                    // The intersection is written straight into the next free slot of points2D, so
                    // a rejected point is overwritten by the next candidate.
                    if (Operations.FindIntersectionBetweenSegments
                            (pointLine0, pointLine1, geometryEdgePoint0, geometryEdgePoint1, out points2D[linePointCounter])
                        )
                    {
                        // The first point is always accepted, and a second one counts only if it
                        // lies farther than ToleranceNode from the first. A line through a corner
                        // hits both adjacent edges at the same point, and that duplicate is
                        // rejected here.
                        if ((points2D[1] - points2D[0]).Length() > Operations.ToleranceNode || linePointCounter==0)
                        {
                            linePointCounter++;
                        }
                    }
                }

            }

            // Only a line that crosses the outline at two distinct points becomes a load; a line
            // that misses the quad, touches it once or lies wholly inside it yields null.
            if (linePointCounter == 2)
            {
                for (int ii = 0; ii < 2; ii++)
                {
                    foreach (LoadTemplateItem item in loadTemplateItemList.Values)
                    {
                        LoadCondition lc = LoadConditions[item.IdLoadCondition];

                        Vector3 dir = item.Dir(q);

                        if (!isSeismicAnalysis)
                        {
                            dirAnalisi = dir;
                        }

                        // The combination is looked up by key with the indexer, which throws if
                        // loadCombKey is absent, unlike the template key, which is checked above.
                        Vector3 v = LoadTemplateManager.GetCoefficient(LoadCombinations[loadCombKey], subLoadCombinationKey, lc, item)
                            * item.LoadValue * dirAnalisi;
                        LoadTemplateManager.ComputeMassNodalForce(ref v, an, lc);


                        intensityI[ii] = intensityI[ii] + v;
                    }

                    // Each crossing point is put back on the element plane at local Z = 0 and
                    // returned to global coordinates, so the load runs between the two crossings
                    // rather than between the template's end points.
                    pointsI[ii] = q.ReferenceSystem.GetVector3InGlobalReferenceSystem(new Vector3(points2D[ii], 0));
                }

                load = new StaticLoad(LoadDistributionEnum.Line, ElementTypeEnum.Quad, q.Key, intensityI, null, pointsI);
            }

            points2D = null;

            pointsI = null;

            intensityI = null;

            return load;
        }

        /// <summary>
        /// Calcola il link contenente il carico equivalente di una pointload
        /// </summary>
        /// <param name="LoadTemplatePointKey"></param>
        /// <param name="LoadTemplatePointPoint"></param>
        /// <param name="an">Analisi attuale</param>
        /// <param name="LoadCombinationKey"></param>
        /// <param name="subKey">Subload combination key</param>
        /// <returns></returns>
        public virtual Element ComputePointLoad(int LoadTemplatePointKey, Vector3 LoadTemplatePointPoint,
                                        Analysis an, int LoadCombinationKey, int subKey,
                                        Vector3 dirAnalisi, bool isSeismicAnalysis,
                                        SortedList<int, LoadCombination> LoadCombinations,
                                        SortedList<int, LoadCondition> LoadConditions,
                                        SortedList<int, LoadTemplate> LoadTemplates)
        {
            Quad q = this;
            Collections col = Model.GetIstance().Collections;

            Vector3[] point = new Vector3[1];

            Vector3[] intensity = new Vector3[1];

            LoadCombination loadCombination = null;

            // The combination and the template are checked in turn, and either missing key is
            // logged with its own warning number and returns null.
            if (LoadCombinations.ContainsKey(LoadCombinationKey))
            {
                loadCombination = LoadCombinations[LoadCombinationKey];
            }
            else
            {
                Logger.Log("Warning 100 in QuadOperations>ComputePointLoad: LoadCombinationKey not found", DebugLevel.Alert);
                return null;
            }

            LoadTemplate loadTemplatePoint = null;

            if (LoadTemplates.ContainsKey(LoadTemplatePointKey))
            {
                loadTemplatePoint = LoadTemplates[LoadTemplatePointKey];
            }
            else
            {
                Logger.Log("Warning 200 in QuadOperations>ComputePointLoad: LoadTemplate not found", DebugLevel.Alert);
                return null;
            }

            // Every item adds into the single intensity, and directions follow the same seismic
            // rule as the line loads.
            foreach (LoadTemplateItem item in loadTemplatePoint.LoadtemplateItemList.Values)
            {
                LoadCondition lc = LoadConditions[item.IdLoadCondition];

                Vector3 dir = item.Dir(q);

                if (!isSeismicAnalysis)
                {
                    dirAnalisi = dir;
                }

                Vector3 v = LoadTemplateManager.GetCoefficient(loadCombination, subKey, lc, item) * item.LoadValue * dirAnalisi;
                LoadTemplateManager.ComputeMassNodalForce(ref v, an, lc);


                intensity[0] = intensity[0] + v;
            }

            point[0] = LoadTemplatePointPoint;

            // Unlike ComputeLineLoad, a StaticLoad is returned even when the summed intensity is
            // zero.
            return new StaticLoad(LoadDistributionEnum.Point, ElementTypeEnum.Quad, q.Key, intensity, null, point);
        }

        /// <summary>
        /// Calcola le afferenze di tutti i gradi di liberta del piano: il piano rigido trasla e ruota solo nel piano.
        /// Un piano si dice slave quando viene vincolato ad un altro piano gia definito in modo tale da inibire il calcolo a quadri. Il metodo ResetSlaves toglie il
        /// tag di slave dai piani, in modo tale che si possa rilanciare il calcolo.
        /// </summary>
        /// <param name="gdl">contatore dei gradi di liberta</param>
        /// <returns>il numero di gradi di liberta aggiuntti</returns>
        public override int ComputeAff(int gdl)
        {
            Quad q = this;

            // A slave quad adds nothing here, because its rows are built by ComputeAffSlaved. A
            // free quad numbers its own rows starting from gdl and reports 7 new degrees of
            // freedom.
            if (!q.IsSlave())
            {
                AfferenceMatrix.ComputeAff(q.Aff, gdl, q.GetDimAffTot());

                return 7;
            }

            return 0;

        }

        /// <summary>
        /// Calcola le afferenze di un quadrilatero al variare di un elemento principale slave
        /// </summary>
        /// <param name="gdl">contatore dei gradi di liberta</param>
        /// <returns>il numero di gradi di liberta aggiuntti</returns>
        public override int ComputeAffSlaved(int gdl)
        {
            Quad q = this;

            Collections col = Model.GetIstance().Collections;

            //se sono slave controllo quali sono gli elementi che mi governano e li utilizzo per la definizione delle afferenze in Y e in Z
            if (q.IsSlave())
            {
                // The master is resolved by key and type, and TryGetElement gives null when it
                // cannot be found.
                Element master = col.TryGetElement(q.MasterElementKey, q.MasterElementType);

                // Without a master the constraint is dropped: the quad numbers all its rows as a
                // free element and returns GetDimAffTot, so the counter still moves past them.
                if (master == null)
                {
                    Logger.Log("Unable to apply internal constraint for Quad element " + q.Name + " because it's missing master element " + q.MasterElementType.ToString() + " " + q.MasterElementKey.ToString(), DebugLevel.Error);


                    AfferenceMatrix.ComputeAff(q.Aff, gdl, q.GetDimAffTot());



                    return q.GetDimAffTot();
                }

                // The rows are reset before being rebuilt from the master, and _n is a temporary
                // node at the slave's centroid G, the point whose motion is passed on.
                AfferenceMatrix.Init(q.Aff, q.GetDimAffTot());
                Node _n = new Node(0, q.G.X, q.G.Y, q.G.Z);
                Vector3 Dir;
                Dir.X = 0f;
                Dir.Y = 0f;
                Dir.Z = 0f;

                #region Definisco le afferenze dalle masters alle slaves

                if (master.TypeElem == ElementTypeEnum.Quad)
                {
                    Quad pmaster = master.GetAs<Quad>();

                    // For each global axis, row i gets the master's displacement of G along that
                    // axis (translation and rotation terms, no shear), and row i+3 gets the
                    // master's rotation about that axis. The slave's centroid and rotations
                    // therefore follow the master rigidly.
                    for (int i = 0; i < 3; i++)
                    {
                        if (i == 0)
                        {
                            Dir.X = 1f;
                            Dir.Y = 0f;
                            Dir.Z = 0f;
                        }
                        else if (i == 1)
                        {
                            Dir.X = 0f;
                            Dir.Y = 1f;
                            Dir.Z = 0f;
                        }
                        else if (i == 2)
                        {
                            Dir.X = 0f;
                            Dir.Y = 0f;
                            Dir.Z = 1f;
                        }

                        pmaster.PointAfference(0, _n, Dir, q.Aff[i], true, true, false);

                        //rotational afference
                        q.Aff[i + 3] = pmaster.RotationalAfference(Dir);
                    }

                }
                else if (master.TypeElem == ElementTypeEnum.Vertex)
                {
                    // A vertex master fills the translation rows through its own PointAfference,
                    // and the rotation rows come from Quad.RotationalAfference called with the
                    // vertex.
                    Vertex pmaster = master.GetAs<Vertex>();

                    for (int i = 0; i < 3; i++)
                    {
                        if (i == 0)
                        {
                            Dir = Vector3.UnitX;
                        }
                        else if (i == 1)
                        {
                            Dir = Vector3.UnitY;
                        }
                        else if (i == 2)
                        {
                            Dir = Vector3.UnitZ;
                        }

                        pmaster.PointAfference(_n, Dir,
                                                q.Aff[i]);

                        //rotational afference
                        q.Aff[i + 3] = Quad.RotationalAfference(ref pmaster, Dir);
                    }
                }
                #endregion

                // Only the shear row keeps an independent degree of freedom, numbered gdl + 1 with
                // coefficient 1, which is why a slaved quad reports exactly one new degree of
                // freedom.
                q.Aff[6].Add_Gdl(gdl + 1);

                q.Aff[6].Add_Alfa(1.0);

                return 1;
            }

            return 0;
        }

        /// <summary>
        /// Restituisce le afferenze relative al gdl di rotazione
        /// </summary>
        /// <param name="Dir">componenti di afferenza yz</param>
        /// <returns></returns>
        public virtual AfferenceMatrix RotationalAfference(Vector3 Dir)
        {
            Quad q = this;

            // Each nonzero component k of Dir adds entry 0 of row 3+k, scaled by that component.
            // For Dir = (0,0.5,0) the result holds one entry, row 4's degree of freedom with half
            // its coefficient, and a zero Dir gives an empty matrix.
            AfferenceMatrix aff = new AfferenceMatrix();

            /*
        ___x
        |
        |
        V y 
         */

            if (Dir.X != 0.0)
            {
                aff.Add_Gdl(q.Aff[3].Read_Gdl(0));
                aff.Add_Alfa(q.Aff[3].Read_Alfa(0) * Dir.X);
            }
            if (Dir.Y != 0.0)
            {
                aff.Add_Gdl(q.Aff[4].Read_Gdl(0));
                aff.Add_Alfa(q.Aff[4].Read_Alfa(0) * Dir.Y);
            }
            if (Dir.Z != 0.0)
            {
                aff.Add_Gdl(q.Aff[5].Read_Gdl(0));
                aff.Add_Alfa(q.Aff[5].Read_Alfa(0) * Dir.Z);
            }

            return aff;
        }

        /// <summary>
        /// Same projection as RotationalAfference(Vector3), but appended to the caller's matrix, so
        /// entries already in the parameter Aff are kept; the field q.Aff is only read.
        /// </summary>
        public void RotationalAfference(Vector3 Dir, AfferenceMatrix Aff)
        {
            Quad q = this;
            /*
        ___x
        |
        |
        V y 
         */

            if (Dir.X != 0.0)
            {
                Aff.Add_Gdl(q.Aff[3].Read_Gdl(0));
                Aff.Add_Alfa(q.Aff[3].Read_Alfa(0) * Dir.X);
            }
            if (Dir.Y != 0.0)
            {
                Aff.Add_Gdl(q.Aff[4].Read_Gdl(0));
                Aff.Add_Alfa(q.Aff[4].Read_Alfa(0) * Dir.Y);
            }
            if (Dir.Z != 0.0)
            {
                Aff.Add_Gdl(q.Aff[5].Read_Gdl(0));
                Aff.Add_Alfa(q.Aff[5].Read_Alfa(0) * Dir.Z);
            }
        }

        /// <summary>
        /// Calcola le afferenze di un nodo appartenente ad un'interfaccia o ad <br /> il punto <paramref name="n"/> all'interno del piano
        /// una direzione <paramref name="DirLoc"/> e un'interfaccia piana <paramref name="Int"/>, determina le afferenze sui gradi di liberta del piano
        /// </summary>
        /// <param name="n">punto da considerare</param>
        /// <param name="Int">interfaccia</param>
        /// <param name="DirLoc">direzione in cui si proiettano le afferenze</param>
        /// <returns></returns>
        public virtual AfferenceMatrix PointAfference(Vector3 n, Element Int, int DirLoc)
        {
            Quad q = this;

            AfferenceMatrix aff = new AfferenceMatrix();

            /*
        ___x
        |
        |
        V y 
         */

            if (Int.TypeElem == ElementTypeEnum.Interface)
            { Int = (Interface)Int; }
            else if (Int.TypeElem == ElementTypeEnum.InterfaceMF)
            { Int = (InterfaceMF)Int; }


            // The coefficients follow the row order (0-2 translation, 3-5 rotation, 6 shear), and
            // a DirLoc other than 1, 2 or 3 leaves all seven at zero.
            Double[] Coeff = new Double[7];

            if (DirLoc == 2)
            {
                q.FindAff_p_v(n, Int.ReferenceSystem.e2, ref Coeff);
            }
            else if (DirLoc == 1)
            {
                q.FindAff_p_v(n, Int.ReferenceSystem.e1, ref Coeff);
            }
            else if (DirLoc == 3)
            {
                q.FindAff_p_v(n, Int.ReferenceSystem.e3, ref Coeff);
            }

            // The cast throws InvalidCastException if Int is not, at run time, an Interface or a
            // type derived from it.
            Interface _int = (Interface)Int;

            bool affTaglio = true;

            // The face seen from this quad is Face1 when the quad is the interface's first parent;
            // otherwise Face2 is taken as its face. A face index above 3 switches off the shear
            // coefficient.
            if (_int.ParentElementKey1 == q.Key && _int.ParentTypeElement1 == q.TypeElem)
            {

                if (_int.Face1 > 3)
                {
                    affTaglio = false;
                }
            }
            else
            {
                if (_int.Face2 > 3)
                {
                    affTaglio = false;
                }
            }

            if (!affTaglio)
            {
                Coeff[6] = 0;
            }

            aff.SetFromCoefficients(Coeff, 7);

            return aff;

        }

        /// <summary>
        /// This form reads the rotation rows of the quad passed in, not of this instance, so it can
        /// project another quad's rotations.
        /// </summary>
        public AfferenceMatrix RotationalAfference(ref Quad q, Vector3 Dir)
        {
            AfferenceMatrix aff = new AfferenceMatrix();
            /*
        ___x
        |
        |
        V y 
         */

            if (Dir.X != 0.0)
            {
                aff.Add_Gdl(q.Aff[3].Read_Gdl(0));
                aff.Add_Alfa(q.Aff[3].Read_Alfa(0) * Dir.X);
            }
            if (Dir.Y != 0.0)
            {
                aff.Add_Gdl(q.Aff[4].Read_Gdl(0));
                aff.Add_Alfa(q.Aff[4].Read_Alfa(0) * Dir.Y);
            }
            if (Dir.Z != 0.0)
            {
                aff.Add_Gdl(q.Aff[5].Read_Gdl(0));
                aff.Add_Alfa(q.Aff[5].Read_Alfa(0) * Dir.Z);
            }

            return aff;
        }

        /// <summary>
        /// Adds to Aff the displacement along Dir of node _n under this quad's rigid motion:
        /// translation rows 0-2 scaled by Dir, then rotation rows weighted by lever arms about G.
        /// </summary>
        public void PointAfference(Node _n, Vector3 Dir, AfferenceMatrix Aff)
        {
            Quad q = this;
            /*
        ___x
        |
        |
        V y 
         */

            if (Dir.X != 0.0)
            {
                Aff.Add_Gdl(q.Aff[0].Read_Gdl(0));
                Aff.Add_Alfa(q.Aff[0].Read_Alfa(0) * Dir.X);
            }
            if (Dir.Y != 0.0)
            {
                Aff.Add_Gdl(q.Aff[1].Read_Gdl(0));
                Aff.Add_Alfa(q.Aff[1].Read_Alfa(0) * Dir.Y);
            }
            if (Dir.Z != 0.0)
            {
                Aff.Add_Gdl(q.Aff[2].Read_Gdl(0));
                Aff.Add_Alfa(q.Aff[2].Read_Alfa(0) * Dir.Z);
            }
            Vector3 a;

            for (int i = 0; i < 3; i++)
            {
                if (i == 0)
                {
                    a = Vector3.UnitX;
                }
                else if (i == 1)
                {
                    a = Vector3.UnitY;
                }
                else
                {
                    a = Vector3.UnitZ;
                }

                // a × (P − G) is the displacement per unit rotation about axis a. For P − G =
                // (0,2,0) and Dir = (1,0,0), only a = UnitZ gives a nonzero X term, (-2,0,0), so
                // row 5 is added with −2 times its coefficient.
                Vector3 rotationDisplacement = Vector3.Cross(a, _n.Point - q.G);
                // Each component is added as its own entry, so for an oblique Dir one rotation row
                // can appear up to three times in Aff.
                if (Dir.X * rotationDisplacement.X != 0.0)
                {
                    Aff.Add_Gdl(q.Aff[3 + i].Read_Gdl(0));
                    Aff.Add_Alfa(q.Aff[3 + i].Read_Alfa(0) * (Dir.X * rotationDisplacement.X));
                }
                if (Dir.Y * rotationDisplacement.Y != 0.0)
                {
                    Aff.Add_Gdl(q.Aff[3 + i].Read_Gdl(0));
                    Aff.Add_Alfa(q.Aff[3 + i].Read_Alfa(0) * (Dir.Y * rotationDisplacement.Y));
                }
                if (Dir.Z * rotationDisplacement.Z != 0.0)
                {
                    Aff.Add_Gdl(q.Aff[3 + i].Read_Gdl(0));
                    Aff.Add_Alfa(q.Aff[3 + i].Read_Alfa(0) * (Dir.Z * rotationDisplacement.Z));
                }

            }

        }

        /// <summary>
        /// The flags choose the terms: trasl adds rows 0-2, rotation adds the lever-arm terms
        /// unless IndVert is -1, and shear adds the row-6 term only when IndVert is above 0.
        /// IndVert 0, as used by ComputeAffSlaved, therefore allows translation and rotation but
        /// never shear.
        /// </summary>
        public virtual void PointAfference(int IndVert, Node _n, Vector3 Dir, AfferenceMatrix aff, bool trasl, bool rotation, bool shear)
        {
            Quad q = this;

            if (trasl)
            {
                if (Dir.X != 0.0)
                {
                    aff.Add_Gdl(q.Aff[0].Read_Gdl(0));
                    aff.Add_Alfa(q.Aff[0].Read_Alfa(0) * Dir.X);
                }
                if (Dir.Y != 0.0)
                {
                    aff.Add_Gdl(q.Aff[1].Read_Gdl(0));
                    aff.Add_Alfa(q.Aff[1].Read_Alfa(0) * Dir.Y);
                }
                if (Dir.Z != 0.0)
                {
                    aff.Add_Gdl(q.Aff[2].Read_Gdl(0));
                    aff.Add_Alfa(q.Aff[2].Read_Alfa(0) * Dir.Z);
                }
            }

            if (rotation && IndVert != -1)
            {
                Vector3 a;

                for (int i = 0; i < 3; i++)
                {
                    if (i == 0)
                    {
                        a = Vector3.UnitX;
                    }
                    else if (i == 1)
                    {
                        a = Vector3.UnitY;
                    }
                    else
                    {
                        a = Vector3.UnitZ;
                    }

                    Vector3 rotationDisplacement = Vector3.Cross(a, _n.Point - q.G);
                    if (Dir.X * rotationDisplacement.X != 0.0)
                    {
                        aff.Add_Gdl(q.Aff[3 + i].Read_Gdl(0));
                        aff.Add_Alfa(q.Aff[3 + i].Read_Alfa(0) * (Dir.X * rotationDisplacement.X));
                    }
                    if (Dir.Y * rotationDisplacement.Y != 0.0)
                    {
                        aff.Add_Gdl(q.Aff[3 + i].Read_Gdl(0));
                        aff.Add_Alfa(q.Aff[3 + i].Read_Alfa(0) * (Dir.Y * rotationDisplacement.Y));
                    }
                    if (Dir.Z * rotationDisplacement.Z != 0.0)
                    {
                        aff.Add_Gdl(q.Aff[3 + i].Read_Gdl(0));
                        aff.Add_Alfa(q.Aff[3 + i].Read_Alfa(0) * (Dir.Z * rotationDisplacement.Z));
                    }
                }

            }

            // ShearDisplacementCompnent is indexed from 0, hence the shift by one, and its vector
            // is projected on Dir one component at a time, like the rotation terms.
            if (shear && IndVert > 0)
            {
                Vector3 g = q.ShearDisplacementCompnent(IndVert-1);
                if (Dir.X * g.X != 0.0)
                {
                    aff.Add_Gdl(q.Aff[6].Read_Gdl(0));
                    aff.Add_Alfa(q.Aff[6].Read_Alfa(0) * (Dir.X * g.X));
                }
                if (Dir.Y * g.Y != 0.0)
                {
                    aff.Add_Gdl(q.Aff[6].Read_Gdl(0));
                    aff.Add_Alfa(q.Aff[6].Read_Alfa(0) * (Dir.Y * g.Y));
                }
                if (Dir.Z * g.Z != 0.0)
                {
                    aff.Add_Gdl(q.Aff[6].Read_Gdl(0));
                    aff.Add_Alfa(q.Aff[6].Read_Alfa(0) * (Dir.Z * g.Z));
                }
            }
        }

        /// <summary>
        /// Fills Coeff, which must hold at least seven values, with the displacement of n along a
        /// per unit value of each row: a for the translations, r × a with r = n − G for the
        /// rotations, and the shear displacement at n projected on a. For example, r = (1,0,0) and
        /// a = (0,1,0) give Coeff[3..5] = (0,0,1), so only rotation about Z moves n along Y.
        /// </summary>
        public virtual void FindAff_p_v(Vector3 n, Vector3 a, ref Double[] Coeff)
        {
            Quad q = this;

            Collections col = Model.GetIstance().Collections;

            Vector3 r = new Vector3();

            r.X = n.X - q.G.X;
            r.Y = n.Y - q.G.Y;
            r.Z = n.Z - q.G.Z;

            Coeff[0] = a.X;
            Coeff[1] = a.Y;
            Coeff[2] = a.Z;

            Coeff[3] = -r.Z * a.Y + r.Y * a.Z;
            Coeff[4] = +r.Z * a.X - r.X * a.Z;
            Coeff[5] = -r.Y * a.X + r.X * a.Y;

            // The shear term is asked for with mult = 1, so the older branch below uses unscaled
            // corner displacements.
            Coeff[6] = Vector3.Dot(this.GetDisplacementFromShearDOF(n, 1), a);

        }

        /// <summary>
        /// Gives the displacement of point n for a unit shear degree of freedom. n is projected
        /// onto the plane of the first three nodes, a displacement vector is built at each of the
        /// four corners, and the value at the projected point is interpolated from them.
        /// </summary>
        protected virtual Vector3 GetDisplacementFromShearDOF(Vector3 n, float mult)
        {
            Quad q = this;

            Collections col = Model.GetIstance().Collections;

            Vector3 Ss = new Vector3();
            Vector3[] ppp = new Vector3[4];
            Vector3[] wo = new Vector3[4];


            for (int i = 0; i < 4; i++)
            {
                Node node;
                col.Nodes.Collection.TryGetValue(q.NodeKeys[i], out node);

                ppp[i] = node.Point;
            }

            // The plane comes from nodes 0, 1 and 2 only, and its first three coefficients serve
            // as the normal, both for the projection and for building vY.
            Vector4 position = Operations.GetPlane(ppp[0], ppp[1], ppp[2]);
            Vector3 normal = new Vector3(position.X, position.Y, position.Z);

            Vector3 P1 = new Vector3();
            Operations.FindIntersectionRayAndPlane(position, new Ray(n, normal), out P1);

            // vX runs along edge 0→1, and vY = normal × vX completes the in-plane frame in which
            // the corner displacements are written.
            Vector3 vX = Vector3.Normalize(ppp[1] - ppp[0]);
            Vector3 vY = Vector3.Cross(normal, vX);

            // Quad.newversion selects between corner shear displacements computed from local
            // coordinates and a closed form built from the quad's stored lengths and angles.
            if (Quad.newversion)
            {
                Vector3 P0;

                Node[] nn = new Node[4];
                for (int i = 0; i < nn.Count(); i++)
                {
                    nn[i] = col.Nodes.Collection[q.NodeKeys[i]].GetAs<Node>();
                }
                Vector3[] points = new Vector3[4];
                for (int i = 0; i < 4; i++)
                {
                    points[i] = q.ReferenceSystem.GetVector3InLocalReferenceSystem(nn[i].Point);
                }

                P0 = q.ReferenceSystem.GetVector3InLocalReferenceSystem(q.G);


                double[] xx, yy, xx2, yy2;

                // Corner and centroid coordinates are passed in the local system; only the xx and
                // yy results are used below, while xx2 and yy2 are not read.
                ComputeShearDisplacement(points, P0, out xx, out yy, out xx2, out yy2);

                double[] x = new double[4];
                x[0] = xx[0];
                x[1] = xx[1];
                x[2] = xx[2];
                x[3] = xx[3];

                double[] y = new double[4];
                y[0] = yy[0];
                y[1] = yy[1];
                y[2] = yy[2];
                y[3] = yy[3];

                for (int i = 0; i < 4; i++)
                {
                    // The local components are mapped onto vX and vY, turning them into
                    // world-space displacement vectors at the corners.
                    wo[i] = (vX * Convert.ToSingle(x[i])) + (vY * Convert.ToSingle(y[i]));
                }

                points = null;
                x = null;
                y = null;
            }
            else
            {

                // In this form corners 0 and 1 stay fixed, while corners 2 and 3 move by amounts
                // proportional to mult and Length4 and set by the stored sines and cosines.
                wo[0].X = 0;
                wo[0].Y = 0;
                wo[0].Z = 0;

                wo[1].X = 0;
                wo[1].Y = 0;
                wo[1].Z = 0;

                wo[2] = (vX * Convert.ToSingle(-mult * Length4 * Sin4 * Sin2 / Sin3)) + (vY * Convert.ToSingle(-mult * Length4 * Sin4 * Cos2 / Sin3));
                wo[3] = (vX * Convert.ToSingle(-mult * Length4 * Sin1)) + (vY * Convert.ToSingle(mult * Length4 * Cos1));
            }

            float p1;
            float p2;

            // p1 and p2 locate P1 within the four corners with tolerance 0.001, and the corner
            // vectors wo are interpolated at that point to give Ss.
            Operations.GetIntrinsecCoordinates(out p1, out p2, ppp, P1, 0.001f);

            Operations.GetValueFromIntrinsecSystem(p1, p2, wo, out Ss);


            return Ss;
        }


        #endregion
    }


}
