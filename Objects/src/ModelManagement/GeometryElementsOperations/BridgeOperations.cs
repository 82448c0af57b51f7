/*
 * Static helpers for a bridge deck built by the bridge wizard. They read the schema and position
 * from a load combination row, draw the deck, its lane loads and its vehicles, and fill the
 * LoadElementsPreview collection. They also turn vehicle axles into point StaticLoad elements on
 * deck quads, pick bridges with a ray, and delete a bridge's computational elements. The vehicle
 * routines walk the schema's VehiclePath list and count only paths whose vehicle template exists
 * with VehicleLoad purpose. They place replica i of a path at the schema abscissa shifted by i
 * vehicle lengths, and report when that replica has left the span [0, L_bridge]. Points follow the
 * wizard's elevation profile and GetCurvaturaCorrezione, and read shared state from Collections,
 * the static ModelDrawer settings and the wizard data reached through Model.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ModelLibrary;
using ModelLibrary.Wizard;
using ModelLibrary.Wizard.Bridge;
using Objects;
using Objects.Analyses;
using Objects.Loads;
using Objects.Template;
using TeltaZo;
using System;
using System.Collections.Generic;
using System.Linq;
using UtilityLibrary;
using UtilityLibrary.Matematics;
using UtilityLibrary.Tipi;
using XNALibrary;
using XNALibrary.Geometry;
using XNALibrary.UIDeviceControl;
using Model = ModelLibrary.Model;
namespace ModelManagement.GeometryElementsOperations
{
    public static class BridgeOperations
    {
        /// <summary>
        /// Reads the template key of the row's Schema column and its Position column. schema stays
        /// -1 when the column is missing, the cell is DBNull, or no template has that name.
        /// Position falls back to 0 when its column or cell is absent; the vehicle routines below
        /// return early for position 0.
        /// </summary>
        public static void GetPositionVehicleLoad(Collections Collections, LoadCombination loadComb, int subKey, out int schema, out int Position)
        {
            schema = -1;
            Position = -1;
            string schemaName = null;
            // subKey is one-based, so subKey 1 reads the first coefficient row; a subKey of 0 or
            // past the last row makes the indexer throw.
            System.Data.DataRow row = loadComb.Coefficient.Rows[subKey - 1];
            if ((loadComb.Coefficient.Columns.Contains("Schema") == true) && (row["Schema"] != DBNull.Value))
            {
                schemaName = ((string)row["Schema"]);
            }
        
            if (schemaName != null)
            {
                // Templates are matched by Name, not key, and the first match wins. Two templates
                // sharing the schema name resolve to whichever the Values enumeration yields
                // first.
                IEnumerable<TemplateBase> values = Collections.Templates.Values.Where(x => x.Name == schemaName);
                if (values.Count() > 0)
                    schema = values.First().Key;
            }
            else
            {
                // The log entry only records that the row carried no schema name; a name that
                // matches no template leaves schema at -1 without logging.
                EventLoggerAndDebug.Logger.Log("Error 100 in GetPositionVehicleLoad", EventLoggerAndDebug.DebugLevel.High);
            }

            if ((loadComb.Coefficient.Columns.Contains("Position") == true) && (row["Position"] != DBNull.Value))
            {
                Position = Convert.ToInt32(row["Position"]);
            }
            else
            {
                Position = 0;
            }
        }

        /// <summary>
        /// Performs the same name-to-key lookup as GetPositionVehicleLoad without reading the
        /// position. schemaKey stays -1 when the row has no schema or no template carries that
        /// name.
        /// </summary>
        public static void GetSchemaBridge(Collections Collections, LoadCombination loadComb, int subKey, out int schemaKey)
        {
            schemaKey = -1;
            string schemaName = null;
            System.Data.DataRow row = loadComb.Coefficient.Rows[subKey - 1];
            if ((loadComb.Coefficient.Columns.Contains("Schema") == true) && (row["Schema"] != DBNull.Value))
            {
                schemaName = (string)row["Schema"];
            }
        
            if (schemaName != null)
            {
                IEnumerable<TemplateBase> values = Collections.Templates.Values.Where(x => x.Name == schemaName);
                if (values.Count() > 0)
                {
                    schemaKey = values.First().Key;
                    return;
                }
            }
            else
            {
                EventLoggerAndDebug.Logger.Log("Errore....", EventLoggerAndDebug.DebugLevel.High);
            }
        }

        /// <summary>
        /// The collections and camera arguments are not consulted. A bridge counts as visible only
        /// when the global bridge layer is on and its own Visible flag is set.
        /// </summary>
        public static bool IsVisible(Collections Collections, Camera Camera, Bridge b)
        {
            return (ModelDrawer.BridgeSettings.IsVisible && b.Visible);
        }

        /// <summary>
        /// Draws each deck quad and each vertex element of the bridge as a filled patch with
        /// outlined edges. Colours come either from the passed body colour or from each element's
        /// template, as ModelDrawer.BridgeSettings.ViewColorElement selects.
        /// </summary>
        public static void DrawBridge(ref GraphicsDevice _dev, ref Camera _camera, ref Collections Collections, Bridge g, Color BodyColor, float Alpha, Color BorderColor, float ThicknessBorder)
        {
            // Every patch is drawn at depth 0.
            float layerDepth = 0;

            //Colori
            BodyColor *= Alpha;
            // Edge patches use this fixed grey instead of the body colour, so element outlines
            // stay grey in both colour modes. The BodyColor scaling just above multiplies all four
            // XNA colour channels by Alpha.
            Color FactorhachureColor = Color.Gray;

            #region Quad

            foreach (int quadKey in g.QuadKeys)
            {
                Quad q = Collections.Quads.Collection[quadKey];

                // A quad whose material key has no template is reassigned to the masonry material.
                // This writes to the model during drawing, and it keeps the template colour lookup
                // below from failing on a missing key.
                if (Collections.Templates.ContainsKey(q.MaterialKey) == false)
                    q.MaterialKey = Collections.MasonryMaterialKey();

                // In template colour mode BodyColor is replaced per element by the template
                // colour, and that colour is not multiplied by Alpha.
                if (ModelDrawer.BridgeSettings.ViewColorElement == UtilityLibrary.Tipi.ViewColorElementEnum.byTemplate)
                    BodyColor = Collections.Templates[q.MaterialKey].ColorXNA;

                // The two calls use the same four corners in opposite order (0,1,2,3 and 3,2,1,0),
                // so both windings of the face are produced.
                q.DrawPatch(BodyColor, BorderColor, ThicknessBorder, 0, 1, 2, 3, ModelDrawer.QuadSettings.IsExtruded, true, layerDepth, !ModelDrawer.QuadSettings.IsExtruded, null);                //intradosso
                q.DrawPatch(BodyColor, BorderColor, ThicknessBorder, 3, 2, 1, 0, ModelDrawer.QuadSettings.IsExtruded, true, layerDepth, !ModelDrawer.QuadSettings.IsExtruded, null);                //estradosso
                for (int i = 0; i < 4; i++)
                {
                    // The edge loop closes the quad: i = 3 gives next = 0, so the fourth edge
                    // joins corner 3 back to corner 0.
                    int next = (i + 1 == 4 ? 0 : i + 1);
                    q.DrawPatch(FactorhachureColor, BorderColor, i, next, false, 0, false, ThicknessBorder, false);       //contorno elemento
                }
            }

            #endregion

            #region Vertex

            foreach (int VertexKey in g.VertexKeys)
            {
                // Vertex elements are drawn as triangles with corners 0, 1 and 2. Unlike quads,
                // their MaterialKey is looked up without a fallback.
                Vertex v = Collections.Vertices.Collection[VertexKey].GetAs<Vertex>();
                if (ModelDrawer.BridgeSettings.ViewColorElement == UtilityLibrary.Tipi.ViewColorElementEnum.byTemplate)
                    BodyColor = Collections.Templates[v.MaterialKey].ColorXNA;

                ModelManagement.ComputationalElementsOperations.VertexOperations.DrawPatch(v, BodyColor, BorderColor, ThicknessBorder, 0, 1, 2, true, false, layerDepth, false);                //intradosso
                ModelManagement.ComputationalElementsOperations.VertexOperations.DrawPatch(v, BodyColor, BorderColor, ThicknessBorder, 2, 1, 0, true, false, layerDepth, false);                //estradosso
                // Three edges are drawn, 0→1, 1→2 and 2→0, with the same wrap rule as the quad
                // edges.
                for (int i = 0; i < 3; i++)
                {
                    int next = (i + 1 == 3 ? 0 : i + 1);
                    ModelManagement.ComputationalElementsOperations.VertexOperations.DrawPatch(v, FactorhachureColor, BorderColor, ThicknessBorder, i, next, false, 0, false, false);       //contorno elemento
                }
            }

            #endregion
        }

        /// <summary>
        /// Adds the lane area and line loads of one load condition to the preview collection. For
        /// each lane it builds a strip along the deck, finds visible quads lying at deck level
        /// whose inverted edge endpoints fall inside that strip, and adds the schema path's area
        /// and line load pieces that CheckVehicleLoad does not mark as taken. Nothing happens for a
        /// non-positive condition id or an unknown schema key.
        /// </summary>
        public static void AddCorsiaLoad_In_LoadElementsPreview(Collections Collections, int IdLoadCondition, int selectedSchema, int Position)
        {
            WizardBridge wizardData = (ModelLibrary.Model.GetIstance().WizardData as WizardBridge);
            if (IdLoadCondition <= 0)
                return;
            
            Schema s = null;
            if (Collections.Templates.ContainsKey(selectedSchema))
            {
                s = (Schema)Collections.Templates[selectedSchema];
            }
            else
                return;

            float scaleLoadArea = ModelDrawer.GetScaleFactorLoadArea();
            float scaleLoadLine = ModelDrawer.GetScaleFactorLoadLine();
            
            BridgeDefinition BridgeDefinition = wizardData.GetBridgeDefinition();
            Elevations Elevations = wizardData.GetBridgeElevations();
            Vector3 normal = wizardData.GetBridgeDefinition().GetNormal();
            // InclinationAngle is stored in degrees; theta is in radians for the tan used in the
            // skew shift below.
            float theta = wizardData.GetBridgeDefinition().InclinationAngle * (float)(Math.PI / 180);

            float f = BridgeDefinition.GetScaleFactorInclinationAngle();
            float BridgeWidth = wizardData.GetBridgeDefinition().Width;
            float maxHeigthElevations = wizardData.getMaxHeigthElevations();
            // y walks across the deck from one edge. Example with BridgeWidth 10, f 1 and lanes
            // 3.5 and 3: y starts at 5; lane 0 is centred at 3.25 and ends at 1.5; lane 1 is
            // centred at 0 and ends at -1.5.
            float y = BridgeWidth / 2 / f;
            for (int iCorsia = 0; iCorsia < BridgeDefinition.wn.Count; iCorsia++)
            {
                Corsia wn_i = BridgeDefinition.wn[iCorsia];
                // The strip width w is scaled by f, while the centre step uses the unscaled width;
                // the step at the end divides w by f again, so each lane moves y by exactly its
                // Width.
                float w = wn_i.Width * f;
                y -= wn_i.Width / 2;
                List<float> abscissa = wizardData.getAbscissaElevationSections();
                // Sections 1 through Count-2 are compared with the first section's elevation; the
                // last section is not tested. A profile that passes is treated as flat and
                // replaced by one long segment.
                bool elevazioniRettilinei = true;
                float primoZ = Elevations.GetZ(abscissa[0]);
                for (int ii = 1; ii < abscissa.Count - 1; ii++)
                {
                    if (!MathUti.IsZero(Elevations.GetZ(abscissa[ii]) - primoZ))
                        elevazioniRettilinei = false;
                }
                if (elevazioniRettilinei)
                {
                    float xMin = abscissa.FirstOrDefault();
                    float xMax = abscissa.LastOrDefault();
                    abscissa.Clear();
                    // For a flat profile the single segment starts at the smaller of the first
                    // section and minus the last. Example: sections from 0 to 40 give the segment
                    // -40 to 40, which extends the strip upstream by one deck length.
                    abscissa.Add(Math.Min(xMin, -xMax));
                    abscissa.Add(xMax);
                }
                for (int i = 0; i < abscissa.Count; i++)
                    abscissa[i] += y * tan(theta);

                Vector3[] s_j = new Vector3[4];
                Vector3[] q_j = new Vector3[4];
                Vector3 p1 = new Vector3();
                Vector3 p2 = new Vector3();
                // Each pair of consecutive abscissae yields one strip segment whose endpoints sit
                // on the lane centreline at the profile elevation.
                for (int j = 0; j < abscissa.Count - 1; j++)
                {
                    p1.X = abscissa[j];
                    p1.Y = y;
                    p1.Z = Elevations.GetZ(p1.X);
                    p2.X = abscissa[j + 1];
                    p2.Y = y;
                    p2.Z = Elevations.GetZ(p2.X);

                    // The strip corners lie half the lane width either side of the centreline
                    // along the bridge normal, in order p1+, p2+, p2-, p1-. This forms a closed
                    // quadrilateral for the point-in-polygon tests.
                    s_j[0] = p1 + normal * w * 0.5f;
                    s_j[1] = p2 + normal * w * 0.5f;
                    s_j[2] = p2 - normal * w * 0.5f;
                    s_j[3] = p1 - normal * w * 0.5f;
                    // The plane through three strip corners is passed to GetPointRfiLineStaticLoad
                    // so that the returned load points belong to this segment's surface.
                    Vector4 s_j_plane = Operations.GetPlane(s_j[0], s_j[1], s_j[2]);

                    foreach (Quad q in Collections.Quads.Collection.Values)
                    {
                        if (q.Visible)
                        {
                            Node n1 = Collections.Nodes[q.NodeKeys[0]];

                            // GetInvertCurvaturaCorrezione maps a curved deck node back into the
                            // straight frame in which strips and abscissae are defined. A null
                            // result means the node has no such image, and the quad is then
                            // skipped.
                            Vector3? nq = BridgeDefinition.GetInvertCurvaturaCorrezione(n1.Point, q.Normal[0]);
                            if (nq != null)
                            {
                                // Despite their names, both trackers keep maxima. minZquad starts
                                // at the first node's raw Z and then takes the largest inverted Z
                                // of the other nodes. The second tracker takes the largest profile
                                // elevation at those inverted X values.
                                float minZquad = n1.Z;
                                float minZquadCorrezione = Elevations.GetZ(nq.Value.X);
                                for (int k = 1; k < q.NodeKeys.Length; k++)
                                {
                                    n1 = Collections.Nodes[q.NodeKeys[k]];
                                    nq = BridgeDefinition.GetInvertCurvaturaCorrezione(n1.Point, q.Normal[k]);
                                    if (nq != null)
                                    {
                                        minZquad = Math.Max(minZquad, nq.Value.Z);
                                        minZquadCorrezione = Math.Max(minZquadCorrezione, Elevations.GetZ(nq.Value.X));
                                    }
                                }
                                // A quad is kept only if its highest point rises no more than 1
                                // unit above the highest profile elevation beneath it, which
                                // leaves out quads standing clearly above the running surface.
                                if (minZquad - 1 <= minZquadCorrezione)
                                {
                                    for (int k = 0; k < q.NodeKeys.Length; k++)
                                    {
                                        // The wrap at 4 assumes four corner nodes, matching the
                                        // four corners drawn in DrawBridge.
                                        int next = (k + 1 < 4 ? k + 1 : 0);
                                        Node qn = Collections.Nodes.Collection[q.NodeKeys[k]].GetAs<Node>();
                                        Node qp = Collections.Nodes.Collection[q.NodeKeys[next]].GetAs<Node>();

                                        Vector3? qn_invert = BridgeDefinition.GetInvertCurvaturaCorrezione(qn.Point, q.Normal[k]);
                                        Vector3? qp_invert = BridgeDefinition.GetInvertCurvaturaCorrezione(qp.Point, q.Normal[next]);

                                        // An edge is loaded only when both of its inverted
                                        // endpoints fall inside the strip, with a tolerance of 1.0
                                        // passed to the polygon test.
                                        if (qn_invert != null && qp_invert != null && Operations.puntoInternoAPoligono(s_j, qn_invert.Value, (float)(1.0)) && Operations.puntoInternoAPoligono(s_j, qp_invert.Value, (float)(1.0)))
                                        {
                                            q_j[0] = qn.Point + q.Thickness[k] * q.Normal[k] * 0.5f;
                                            q_j[1] = qp.Point + q.Thickness[next] * q.Normal[next] * 0.5f;
                                            q_j[2] = qp.Point - q.Thickness[next] * q.Normal[next] * 0.5f;
                                            q_j[3] = qn.Point - q.Thickness[k] * q.Normal[k] * 0.5f;
                                            int ipath = iCorsia;
                                            // The area load is widened across the edge by half the
                                            // quad thickness at corner k, measured along the
                                            // bridge normal rather than the quad normal.
                                            Vector3 semiCorsiaWidth = q.Thickness[k] / 2 * normal;
                                            // Lane iCorsia reads the path at the same position in
                                            // the schema's path list, so lanes and paths are
                                            // paired by order.
                                            int keytemp = s.Paths.Values[ipath].AreaLoad;
                                            int keytemp1 = s.Paths.Values[ipath].LineLoad;

                                            float x1;
                                            float x2;
                                            bool excludeAreaLoadInVehicleArea;
                                            float areaLoadL1;
                                            float areaLoadL2;
                                            bool excludeLineLoadInVehicleArea;
                                            float lineLoadL1;
                                            float lineLoadL2;
                                            // Obtains the vehicle-occupied X range [x1, x2] and
                                            // the exclusion settings for this lane. Area and line
                                            // loads are then split around that range.
                                            GetVehiclesAbscissa(Collections, selectedSchema, Position, ipath, null, out x1, out x2, out excludeAreaLoadInVehicleArea, out excludeLineLoadInVehicleArea, out areaLoadL1, out areaLoadL2, out lineLoadL1, out lineLoadL2);

                                            if (Collections.Templates.ContainsKey(keytemp))
                                            {
                                                foreach (LoadTemplateItem lti in ((LoadTemplate)Collections.Templates[keytemp]).LoadtemplateItemList.Values)
                                                {
                                                    if (lti.IdLoadCondition == IdLoadCondition)
                                                    {
                                                        LoadCondition lc = Collections.LoadConditions[lti.IdLoadCondition];
                                                        // A condition for which IsVehicle,
                                                        // IsfrenaturaAvviamento, IsCentrifuga or IsSerpeggio
                                                        // holds is skipped when the matching schema
                                                        // coefficient is zero. A condition of none of these
                                                        // kinds always passes.
                                                        if (lc.IsVehicle() == false || s.VehicleCoeff != 0)
                                                            if (lc.IsfrenaturaAvviamento() == false || s.FrenaturaCoeff != 0)
                                                                if (lc.IsCentrifuga() == false || s.CentrifugaCoeff != 0)
                                                                    if (lc.IsSerpeggio() == false || s.SerpeggioCoeff != 0)
                                                                    {
                                                                        bool taken;
                                                                        bool excludeAreaLoad;
                                                                        // CheckVehicleLoad decides from the edge endpoints
                                                                        // and the vehicle range whether this item is taken,
                                                                        // which suppresses it, and whether the area load
                                                                        // inside the vehicle range must be excluded.
                                                                        Quad.CheckVehicleLoad(lti.IdLoadCondition, qn_invert.Value, qp_invert.Value, x1, x2, excludeAreaLoadInVehicleArea, areaLoadL1, areaLoadL2, out taken, out excludeAreaLoad);
                                                                        if (!taken)
                                                                        {
                                                                            bool z;
                                                                            Vector3[] staticLoadPoints;
                                                                            // The first call returns the load points for part 1
                                                                            // and reports through z whether a second piece
                                                                            // exists, as when the vehicle range splits the edge.
                                                                            // Part 2 is then requested and added the same way.
                                                                            q.GetPointRfiLineStaticLoad(out staticLoadPoints, excludeAreaLoadInVehicleArea, qn_invert.Value, qp_invert.Value, s_j_plane, x1, x2, y, areaLoadL1, areaLoadL2, excludeAreaLoad, 1, out z);
                                                                            AddAreaLoad_In_LoadElementsPreview(Collections, q, staticLoadPoints, semiCorsiaWidth, lti);
                                                                            if (z)
                                                                            {
                                                                                q.GetPointRfiLineStaticLoad(out staticLoadPoints, excludeAreaLoadInVehicleArea, qn_invert.Value, qp_invert.Value, s_j_plane, x1, x2, y, areaLoadL1, areaLoadL2, excludeAreaLoad, 2, out z);
                                                                                AddAreaLoad_In_LoadElementsPreview(Collections, q, staticLoadPoints, semiCorsiaWidth, lti);
                                                                            }
                                                                        }
                                                                    }
                                                    }
                                                }
                                            }

                                            if (Collections.Templates.ContainsKey(keytemp1))
                                            {
                                                foreach (LoadTemplateItem lti in ((LoadTemplate)Collections.Templates[keytemp1]).LoadtemplateItemList.Values)
                                                {
                                                    if (lti.IdLoadCondition == IdLoadCondition)
                                                    {
                                                        LoadCondition lc = Collections.LoadConditions[lti.IdLoadCondition];
                                                        if (lc.IsVehicle() == false || s.VehicleCoeff != 0)
                                                            if (lc.IsfrenaturaAvviamento() == false || s.FrenaturaCoeff != 0)
                                                                if (lc.IsCentrifuga() == false || s.CentrifugaCoeff != 0)
                                                                    if (lc.IsSerpeggio() == false || s.SerpeggioCoeff != 0)
                                                                    {
                                                                        bool excludeLineLoad;
                                                                        bool taken;
                                                                        Quad.CheckVehicleLoad(lti.IdLoadCondition, qn_invert.Value, qp_invert.Value, x1, x2, excludeLineLoadInVehicleArea, lineLoadL1, lineLoadL2, out taken, out excludeLineLoad);
                                                                        if (!taken)
                                                                        {
                                                                            bool z;
                                                                            Vector3[] staticLoadPoints;
                                                                            // Line loads are only added when
                                                                            // GetPointRfiLineStaticLoad returns true; area loads
                                                                            // are added regardless of its return value.
                                                                            if (q.GetPointRfiLineStaticLoad(out staticLoadPoints, excludeLineLoadInVehicleArea, qn_invert.Value, qp_invert.Value, s_j_plane, x1, x2, y, lineLoadL1, lineLoadL2, excludeLineLoad, 1, out z))
                                                                                AddLineLoad_In_LoadElementsPreview(Collections, q, staticLoadPoints, lti);
                                                                            if (z)
                                                                                if (q.GetPointRfiLineStaticLoad(out staticLoadPoints, excludeLineLoadInVehicleArea, qn_invert.Value, qp_invert.Value, s_j_plane, x1, x2, y, lineLoadL1, lineLoadL2, excludeLineLoad, 2, out z))
                                                                                    AddLineLoad_In_LoadElementsPreview(Collections, q, staticLoadPoints, lti);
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
                }
                // Moves y from the lane centre to the lane's far edge so that the next lane starts
                // where this one ends.
                y -= w / 2 / f;
            }
        }

        /// <summary>
        /// Draws a prism for one area load piece. The base is the two points shifted by y and
        /// ±semiCorsiaWidth and lifted by offsetZ, and the height is proportional to LoadValue. The
        /// face arrays are filled in place through ref, so the caller can reuse them.
        /// </summary>
        private static void DrawVehicleAreaLoad(ref GraphicsDevice _dev, ref Camera _camera, Color color, Vector3[] points, Vector3 y, Vector3 semiCorsiaWidth, LoadTemplateItem lti, float offsetZ, float scaleLoadFactor, ref Vector3[] front, ref Vector3[] rear, ref Vector3[] up, ref Vector3[] down, ref Vector3[] left, ref Vector3[] rigth)
        {
            Vector3 s1 = points[0] + y - semiCorsiaWidth + offsetZ * Vector3.UnitZ;
            Vector3 s2 = points[0] + y + semiCorsiaWidth + offsetZ * Vector3.UnitZ;
            Vector3 s3 = points[1] + y - semiCorsiaWidth + offsetZ * Vector3.UnitZ;
            Vector3 s4 = points[1] + y + semiCorsiaWidth + offsetZ * Vector3.UnitZ;
            // The top corners scale LoadValue and offsetZ together by scaleLoadFactor, while the
            // base adds offsetZ unscaled. With a scale of 1 the prism height equals LoadValue.
            Vector3 q1 = points[0] + y - semiCorsiaWidth + (lti.LoadValue * Vector3.UnitZ + offsetZ * Vector3.UnitZ) * scaleLoadFactor;
            Vector3 q2 = points[0] + y + semiCorsiaWidth + (lti.LoadValue * Vector3.UnitZ + offsetZ * Vector3.UnitZ) * scaleLoadFactor;
            Vector3 q3 = points[1] + y - semiCorsiaWidth + (lti.LoadValue * Vector3.UnitZ + offsetZ * Vector3.UnitZ) * scaleLoadFactor;
            Vector3 q4 = points[1] + y + semiCorsiaWidth + (lti.LoadValue * Vector3.UnitZ + offsetZ * Vector3.UnitZ) * scaleLoadFactor;

            // The six faces are assembled from the base corners s1..s4 and the top corners q1..q4.
            // front and rigth hold the points[0] and points[1] ends, rear and left the two sides.
            front[0] = s1;
            front[1] = s3;
            front[2] = q3;
            front[3] = q1;
            rear[0] = s2;
            rear[1] = s4;
            rear[2] = q4;
            rear[3] = q2;
            up[0] = q1;
            up[1] = q3;
            up[2] = q4;
            up[3] = q2;
            down[0] = s1;
            down[1] = s3;
            down[2] = s4;
            down[3] = s2;
            left[0] = s1;
            left[1] = q1;
            left[2] = q2;
            left[3] = s2;
            rigth[0] = s3;
            rigth[1] = q3;
            rigth[2] = q4;
            rigth[3] = s4;

            // The side faces are drawn once with the last flag false and then again with the flag
            // true.
            XNALibrary.Geometry.Patch.Draw(ref front, color, ModelDrawer.AreaLoadSettings.Alpha, false);
            XNALibrary.Geometry.Patch.Draw(ref rear, color, ModelDrawer.AreaLoadSettings.Alpha, false);
            XNALibrary.Geometry.Patch.Draw(ref left, color, ModelDrawer.AreaLoadSettings.Alpha, false);
            XNALibrary.Geometry.Patch.Draw(ref rigth, color, ModelDrawer.AreaLoadSettings.Alpha, false);
            XNALibrary.Geometry.Patch.Draw(ref front, color, ModelDrawer.AreaLoadSettings.Alpha, true);
            XNALibrary.Geometry.Patch.Draw(ref rear, color, ModelDrawer.AreaLoadSettings.Alpha, true);
            XNALibrary.Geometry.Patch.Draw(ref left, color, ModelDrawer.AreaLoadSettings.Alpha, true);
            XNALibrary.Geometry.Patch.Draw(ref rigth, color, ModelDrawer.AreaLoadSettings.Alpha, false);

            // One arrow runs from each top corner down to its base corner, giving four arrows per
            // prism; the top face is drawn after them.
            ModelDrawer.DrawArrow(q4, s4, color, 1.0f);
            ModelDrawer.DrawArrow(q1, s1, color, 1.0f);
            ModelDrawer.DrawArrow(q2, s2, color, 1.0f);
            ModelDrawer.DrawArrow(q3, s3, color, 1.0f);
            XNALibrary.Geometry.Patch.Draw(ref up, color, ModelDrawer.AreaLoadSettings.Alpha, true);
            offsetZ += lti.LoadValue;
        }

        /// <summary>
        /// Adds one area load piece to the preview. Its four points are the two edge points each
        /// pushed by ±semiCorsiaWidth, in the order p0-, p0+, p1-, p1+. The element argument is not
        /// used.
        /// </summary>
        private static void AddAreaLoad_In_LoadElementsPreview(ModelLibrary.Collections collections, Element el, Vector3[] points, Vector3 semiCorsiaWidth, LoadTemplateItem lti)
        {
            Vector3 s1 = points[0] - semiCorsiaWidth;
            Vector3 s2 = points[0] + semiCorsiaWidth;
            Vector3 s3 = points[1] - semiCorsiaWidth;
            Vector3 s4 = points[1] + semiCorsiaWidth;
            AreaLoadElement a = new AreaLoadElement();
            a.Points = new Vector3[] { (s1), (s2), (s3), (s4) };
            a.Direction = -Vector3.UnitZ;
            // The preview area load is attached to the first bridge in the collection, not to the
            // quad it came from.
            a.ElementKey = collections.Bridges.Collection.First().Key;
            a.ElementType = ElementTypeEnum.Bridge;
            a.IdLoadTemplate = lti.IdLoadTemplate;
            a.LoadElementDirection = LoadElementDirectionEnum.Vertical;
            collections.LoadElementsPreview.Insert(a);
        }

        private static void DrawVehicleLineLoad(ref GraphicsDevice _dev, ref Camera _camera, Color color, Vector3[] points, Vector3 y, LoadTemplateItem lti, float offsetZ, float scaleLoadFactorLine, ref Vector3[] front)
        {
            front[0] = points[0];
            front[1] = points[1];
            front[2] = points[1] + lti.LoadValue * Vector3.UnitZ * scaleLoadFactorLine;
            front[3] = points[0] + lti.LoadValue * Vector3.UnitZ * scaleLoadFactorLine;
            XNALibrary.Geometry.Patch.Draw(ref front, color, ModelDrawer.LineLoadSettings.Alpha, true);
            XNALibrary.Geometry.Patch.Draw(ref front, color, ModelDrawer.LineLoadSettings.Alpha, false);
            if ((points[0] - points[1]).Length() > 0)
            {
                ModelDrawer.DrawArrow(front[3], front[0], Color.Black, 1.0f);
                ModelDrawer.DrawArrow(front[2], front[1], Color.Black, 1.0f);
            }
        }

        /// <summary>
        /// Adds one line load piece to the preview, attached to the element it came from and
        /// pointing down along -Z.
        /// </summary>
        private static void AddLineLoad_In_LoadElementsPreview(Collections collections, Element el, Vector3[] points, LoadTemplateItem lti)
        {
            LineLoadElement l = new LineLoadElement();
            // The points array is stored as it is, so the preview element and the caller share the
            // same array.
            l.Points = points;
            l.Direction = - Vector3.UnitZ;
            l.ElementKey = el.Key; 
            l.ElementType = el.TypeElem; 
            l.IdLoadTemplate = lti.IdLoadTemplate;
            l.LoadElementDirection = LoadElementDirectionEnum.Vertical; 
            collections.LoadElementsPreview.Insert(l);
        }

        /// <summary>
        /// Draws the vehicles of a schema for one vehicle load condition. Nothing is drawn when
        /// point loads are hidden, the condition is unknown or is not a vehicle condition, the
        /// position is 0, or the schema key is unknown.
        /// </summary>
        public static void DrawVehichles(ref GraphicsDevice _dev, ref Camera _camera, ref Collections Collections, int IdLoadCondition, int selectedSchema, int position, Color BodyColor, float Alpha, Color ColorBorder, float ThicknessBorder)
        {
            if (ModelDrawer.PointLoadSettings.IsVisible == false)
                return;
            
            if (!Collections.LoadConditions.ContainsKey(IdLoadCondition))
                return;

            if (position == 0)
                return;
            
            WizardBridge wizardData = (ModelLibrary.Model.GetIstance().WizardData as WizardBridge);
            LoadCondition currloadCondition = Collections.LoadConditions[IdLoadCondition];
            if (currloadCondition.IsVehicle() == false)
                return;
            Schema s = null;
            if (Collections.Templates.ContainsKey(selectedSchema))
            {
                s = (Schema)Collections.Templates[selectedSchema];
            }
            else
                return;
            // The caller's border thickness is ignored: vehicle outlines and cones are drawn with
            // thickness 0.
            ThicknessBorder = 0;
            float scaleLoadFactor = ModelDrawer.ScaleFactorLoad * ModelDrawer.PointLoadSettings.ScaleFactor;
            // ipath counts only the paths that have a vehicle template with VehicleLoad purpose.
            // That index, not the raw path index, is what GetAbscissa receives as the lane.
            int ipath = -1;
            float L_bridge = wizardData.getLenghtBridge();
            foreach (VehiclePath vp in s.Paths.Values)
            {
                if (Collections.Templates.ContainsKey(vp.Vehicle))
                {

                    TemplateBase VehicleTemplateBase = Collections.Templates[vp.Vehicle];
                    if (VehicleTemplateBase.PurposeType == PurposeTypeEnum.VehicleLoad)
                    {
                        ipath++;
                        LoadTemplate VehicleLoadTemplate = VehicleTemplateBase as LoadTemplate;

                        float Lveicolo;
                        float Wveicolo;
                        VehicleLoadTemplate.GetVehicleDimension(out Lveicolo, out Wveicolo);

                        bool opposite = vp.Opposite;
                        int N = vp.NumVehicles;
                        bool spostaVeicolo;
                        // With NumVehicles -1 the path is filled with replicas until
                        // DisegnaVeicolo reports one past the deck end. The do-while always draws
                        // replica 0, and it also draws the replica that crosses the end.
                        if (N == -1)
                        {
                            int i = 0;
                            do
                            {
                                spostaVeicolo = DisegnaVeicolo(Collections, s, vp, VehicleLoadTemplate, Lveicolo, Wveicolo, position, ipath, i, L_bridge,
                                       IdLoadCondition, scaleLoadFactor, ref _dev, ref _camera, BodyColor, ColorBorder, ThicknessBorder);
                                i++;
                            }
                            while (!spostaVeicolo);
                        }
                        else
                        {
                            // A fixed count draws all N replicas even when some fall off the deck;
                            // those are only faded by DisegnaVeicolo.
                            for (int i = 0; i < N; i++)
                            {
                                spostaVeicolo = DisegnaVeicolo(Collections, s, vp, VehicleLoadTemplate, Lveicolo, Wveicolo, position, ipath, i, L_bridge,
                                       IdLoadCondition, scaleLoadFactor, ref _dev, ref _camera, BodyColor, ColorBorder, ThicknessBorder);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Performs the same replication as DrawVehichles, but builds preview elements instead of
        /// drawing. It also accepts conditions of the serpeggio, frenatura and centrifuga kinds,
        /// not only vehicle ones.
        /// </summary>
        public static void AddVehichles_In_LoadElementsPreview(Collections Collections, int IdLoadCondition, int selectedSchema, int position)
        {
            if (ModelDrawer.PointLoadSettings.IsVisible == false)
                return;
            
            if (!Collections.LoadConditions.ContainsKey(IdLoadCondition))
                return;

            if (position == 0)
                return;

            if (!Collections.LoadConditions[IdLoadCondition].IsVehicleOrSerpeggioOrFrenaturaOrCentrifuga())
                return;

            Schema s = null;
            if (Collections.Templates.ContainsKey(selectedSchema))
            {
                s = (Schema)Collections.Templates[selectedSchema];
            }
            else
                return;

            int ipath = -1;
            // The bridge length comes from Model.wizardBridge, whereas DrawVehichles reads it
            // through Model.GetIstance().WizardData.
            float L_bridge = Model.wizardBridge.getLenghtBridge();
            foreach (VehiclePath vp in s.Paths.Values)
            {
                if (Collections.Templates.ContainsKey(vp.Vehicle))
                {

                    TemplateBase VehicleTemplateBase = Collections.Templates[vp.Vehicle];
                    if (VehicleTemplateBase.PurposeType == PurposeTypeEnum.VehicleLoad)
                    {
                        ipath++;
                        LoadTemplate VehicleLoadTemplate = VehicleTemplateBase as LoadTemplate;
                        float Lveicolo, Wveicolo, Xmin, Xmax, Ymin, Ymax;
                        VehicleLoadTemplate.GetVehicleDimension(out Lveicolo, out Wveicolo, out Xmin, out Xmax, out Ymin, out Ymax);
                        bool opposite = vp.Opposite;
                        int N = vp.NumVehicles;
                        bool spostaveicolo;
                        if (N == -1)
                        {
                            int i = 0;
                            do
                            {
                                spostaveicolo = AddVehicleLoad_In_LoadElementsPreview(Collections, s, vp, VehicleLoadTemplate, Lveicolo, Wveicolo, Xmin, Xmax, Ymin, Ymax,
                                       position, ipath, i, L_bridge, IdLoadCondition);
                                i++;
                            }
                            while (!spostaveicolo);
                        }
                        else
                        {
                            for (int i = 0; i < N; i++)
                            {
                                spostaveicolo = AddVehicleLoad_In_LoadElementsPreview(Collections, s, vp, VehicleLoadTemplate, Lveicolo, Wveicolo, Xmin, Xmax, Ymin, Ymax,
                                       position, ipath, i, L_bridge, IdLoadCondition);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds one VehicleLoadElement for replica IndiceReplica of a path and inserts it into
        /// the preview when it carries at least one point load. The element holds an eight-point
        /// footprint box, one point load and one wheel per item of the condition, and axle
        /// cylinders pairing items at equal X. Returns whether this replica is past the deck end,
        /// which drives the replication loops.
        /// </summary>
        private static bool AddVehicleLoad_In_LoadElementsPreview(Collections Collections, Schema schema, VehiclePath vp, LoadTemplate VehicleLoadTemplate, float Lveicolo, float Wveicolo, float Xmin, float Xmax, float Ymin, float Ymax, int position, int lane, int IndiceReplica, float L_bridge, int IdLoadCondition)
        {
            VehicleLoadElement vle = new VehicleLoadElement();
            vle.Direction = - Vector3.UnitZ ;
            vle.ElementKey = Collections.Bridges.Collection.First().Key;
            vle.ElementType = ElementTypeEnum.Bridge;
            vle.IdLoadTemplate = VehicleLoadTemplate.Key;
            vle.LoadElementDirection = LoadElementDirectionEnum.Vertical;

            BridgeDefinition BridgeDefinition = Model.wizardBridge.GetBridgeDefinition();
            
            bool spostaveicolo = false;

            // These fixed sizes are in model units. The footprint bottom sits Zmin above the
            // profile, its top ring is raised by coeffRidGeometrica, and Zmin and Zgiu are also
            // the lower bounds for wheel length and width.
            float coeffRidGeometrica = 200;
            float Zmin = 20;
            float Zgiu = 15;
            float Alpha = 0.1f;
            float AlphaStandard = 1f;

            Vector3 p;
            Vector3 neg;
            Vector3 pos;

            float R;
            Vector3 normShadow;

            // Replicas are spaced one vehicle length apart, upstream (-X) for normal paths and
            // downstream (+X) for opposite ones.
            Vector3 y = new Vector3(0, 0, 0);
            if (vp.Opposite)
            {
                y = new Vector3(IndiceReplica * Lveicolo, 0.0f, 0);
            }
            else
            {
                y = new Vector3(-IndiceReplica * Lveicolo, 0.0f, 0);
            }

            // vp.Corsia is one-based, hence the -1 when reading the lane ordinate.
            float xx = schema.GetAbscissa(position, lane, null) + y.X;
            float yy = schema.GetOrdinataCorsia(vp.Corsia - 1);
            // Example: abscissa 5 and Lveicolo 12 on a normal path give xx 5 for replica 0 (kept)
            // and xx -7 for replica 1, which is below 0 and stops an open-ended loop. An opposite
            // path stops once xx exceeds L_bridge.
            if (vp.Opposite)
                spostaveicolo = xx > L_bridge;
            else
                spostaveicolo = xx < 0;
            p = new Vector3(xx, yy, 0.0f);

            if (Lveicolo > 0)
            {
                // Xx2 is the midpoint of the vehicle's X extent. It is added to both X corners, so
                // an asymmetric extent shifts the box.
                float Xx2 = (Xmin + Xmax) / 2;
                Vector3[] ss = new Vector3[8];
                float Lfactor = 0.95f;
                float Wfactor = 0.95f; // enlarge with respect to Schema poly
                float Margin = 1.25f; // shadow margin distance in transfersal direction
                // Replicas overlap less when their box is shrunk to 95%. A single vehicle keeps
                // the full box. At the ends of a row the factor on the outer side is set back to
                // 1: Wfactor, on the Xmax corners, for replica 0 of a normal path, and Lfactor, on
                // the Xmin corners, for the last. Opposite paths swap the two.
                if (vp.NumVehicles == 1)
                    Wfactor = Lfactor = 1f;
                else if (!vp.Opposite)
                {
                    if (IndiceReplica == 0)
                        Wfactor = 1f;
                    else if (IndiceReplica == vp.NumVehicles - 1)
                        Lfactor = 1f;
                }
                else if (IndiceReplica == 0)
                    Lfactor = 1f;
                else if (IndiceReplica == vp.NumVehicles - 1)
                    Wfactor = 1f;

                // Example: Xmin -6, Xmax 6 and a middle replica give Xx2 0 and corners at xx-5.7
                // and xx+5.7, with Y from yy+1.25·Ymin to yy+1.25·Ymax. Each corner is raised to
                // Zmin plus the profile elevation at its own X.
                ss[0] = new Vector3(xx + Lfactor * Xmin + Xx2, yy + Margin * Ymin, Zmin);
                ss[0] = ss[0] + Model.wizardBridge.GetBridgeElevations().GetZ(ss[0].X) * Vector3.UnitZ;
                ss[1] = new Vector3(xx + Lfactor * Xmin + Xx2, yy + Margin * Ymax, Zmin);
                ss[1] = ss[1] + Model.wizardBridge.GetBridgeElevations().GetZ(ss[1].X) * Vector3.UnitZ;
                ss[2] = new Vector3(xx + Wfactor * Xmax + Xx2, yy + Margin * Ymax, Zmin);
                ss[2] = ss[2] + Model.wizardBridge.GetBridgeElevations().GetZ(ss[2].X) * Vector3.UnitZ;
                ss[3] = new Vector3(xx + Wfactor * Xmax + Xx2, yy + Margin * Ymin, Zmin);
                ss[3] = ss[3] + Model.wizardBridge.GetBridgeElevations().GetZ(ss[3].X) * Vector3.UnitZ;

                ModelDrawer.ThicknessFine();

                for (int k = 0; k < 4; k++)
                {
                    ss[k] = BridgeDefinition.GetCurvaturaCorrezione(ss[k]);
                    AddCurrentDisplacement(Collections, ref ss[k]);
                    // Points 4 to 7 copy the corrected and displaced bottom corners and are raised
                    // by coeffRidGeometrica, forming the top ring of the box that
                    // DrawVehichleLoadElement outlines.
                    ss[k + 4] = ss[k];
                    // ombreggia gli schemi sotto l'impalcato
                    ss[k + 4].Z += coeffRidGeometrica;

                }
                vle.Points = ss;
                ss = null;
            }
            bool first = true;
            foreach (LoadTemplateItem ltiv in VehicleLoadTemplate.LoadtemplateItemList.Values)
            {
                if (ltiv.IdLoadCondition == IdLoadCondition)
                {
                    // Half the item's length and width are clamped to at least Zmin and Zgiu, so
                    // items with zero size still get a visible wheel.
                    float length = Math.Max(ltiv.Length / 2, Zmin);
                    float width = Math.Max(ltiv.Width / 2, Zgiu);
                    float Y = ltiv.Y;
                    float X = ltiv.X;
                    if (length > 0)
                    {
                        p = new Vector3(xx, yy, 0) + Y * Vector3.UnitY + X * Vector3.UnitX + length * Vector3.UnitZ;
                        // Loads whose point lies off the span [0, L_bridge] get alpha 0.1, others
                        // 1; the alpha is stored on the point and wheel elements.
                        if (p.X < 0 || p.X > L_bridge)
                        {
                            Alpha = 0.1f;
                        }
                        else
                        {
                            Alpha = AlphaStandard;
                        }

                        p = p + Model.wizardBridge.GetBridgeElevations().GetZ(p.X) * Vector3.UnitZ;
                        // The wheel axis runs across the deck through p, from pos to neg, and
                        // spans the item's clamped half width.
                        pos = p + Vector3.UnitY * (width / 2);
                        neg = p - Vector3.UnitY * (width / 2);

                        #region correzione
                        // The curvature correction of the centre point also yields R and
                        // normShadow, which DirVehicleLoad turns into the load direction.
                        p = BridgeDefinition.GetCurvaturaCorrezione(p, out R, out normShadow);
                        pos = BridgeDefinition.GetCurvaturaCorrezione(pos);
                        neg = BridgeDefinition.GetCurvaturaCorrezione(neg);
                        #endregion


                        AddCurrentDisplacement(Collections, ref p);
                        AddCurrentDisplacement(Collections, ref pos);
                        AddCurrentDisplacement(Collections, ref neg);
                        // The arrow tip is one wheel radius above the corrected, displaced centre,
                        // so it sits on top of the wheel cylinder.
                        Vector3 top = p + Vector3.UnitZ * length;//move on the top of the pointload

                        Vector3 dir = -ltiv.DirVehicleLoad(R, normShadow);
                        vle.PointLoads.Add(new PointLoadElement() { IdLoadTemplate = ltiv.IdLoadTemplate, Key = ltiv.Chiave, Point = top, Direction = dir, Alpha = Alpha });
                        vle.WheelLoads.Add(new WheelLoadElement() { Key = ltiv.Key, P1 = pos, P2 = neg, radius = length, Alpha = Alpha });
                    }
                }
            }

            // Pairs items at equal X into axles. For each unpaired item i (the last is never a
            // start), the first other item j with the same X and condition gets an axle. The axle
            // runs from 0.55 lengths beyond i's Y to 0.55 lengths short of j's Y, with radius
            // length2/6.
            if (first)
            {
                List<int> forbidden = new List<int>();
                for (int i = 0; i < VehicleLoadTemplate.LoadtemplateItemList.Values.Count - 1; i++)
                {
                    if (!forbidden.Contains(i))
                    {
                        LoadTemplateItem ltiv = VehicleLoadTemplate.LoadtemplateItemList.Values[i];
                        if (ltiv.IdLoadCondition == IdLoadCondition)
                        {
                            float length = Math.Max(ltiv.Length / 2, Zmin);
                            float Y1 = ltiv.Y + length * 0.55f;
                            float X1 = ltiv.X;
                            for (int j = 0; j < VehicleLoadTemplate.LoadtemplateItemList.Values.Count; j++)
                            {
                                if (VehicleLoadTemplate.LoadtemplateItemList.Values[j].IdLoadCondition == IdLoadCondition)
                                {
                                    float length2 = Math.Max(VehicleLoadTemplate.LoadtemplateItemList.Values[j].Length / 2, Zmin);
                                    float Y2 = VehicleLoadTemplate.LoadtemplateItemList.Values[j].Y - length2 * 0.55f;
                                    float X2 = VehicleLoadTemplate.LoadtemplateItemList.Values[j].X;
                                    float radius = length2 / 6;

                                    // X values are compared exactly, so axles only form between
                                    // items whose X are identical floats.
                                    if (i != j && VehicleLoadTemplate.LoadtemplateItemList.Values[i].X == VehicleLoadTemplate.LoadtemplateItemList.Values[j].X)
                                    {
                                        p = new Vector3(xx, yy, 0) + Y1 * Vector3.UnitY + X1 * Vector3.UnitX + length * Vector3.UnitZ;
                                        float z1 = Model.wizardBridge.GetBridgeElevations().GetZ(p.X);
                                        p.Z = p.Z + z1;
                                        neg = new Vector3(xx, yy, 0) + Y2 * Vector3.UnitY + X2 * Vector3.UnitX + length2 * Vector3.UnitZ;
                                        float z2 = Model.wizardBridge.GetBridgeElevations().GetZ(neg.X);
                                        neg.Z = neg.Z + z2;

                                        if (p.X < 0 || p.X > L_bridge)
                                        {
                                            Alpha = 0.1f;
                                        }
                                        else
                                        {
                                            Alpha = AlphaStandard;
                                        }

                                        #region correzione
                                        p = BridgeDefinition.GetCurvaturaCorrezione(p);
                                        neg = BridgeDefinition.GetCurvaturaCorrezione(neg);

                                        AddCurrentDisplacement(Collections, ref p);
                                        AddCurrentDisplacement(Collections, ref neg);
                                        #endregion

                                        // Both ends are marked as used so that j does not start a
                                        // second axle later. An already paired j can still be
                                        // chosen again as the partner of a later i.
                                        if (!forbidden.Contains(i))
                                            forbidden.Add(i);
                                        if (!forbidden.Contains(j))
                                            forbidden.Add(j);
                                        vle.WheelLoads.Add(new WheelLoadElement() { Key = ltiv.Key, P1 = p, P2 = neg, radius = radius, Alpha = Alpha });
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Replicas with no item for this condition produce no preview element.
            if (vle.PointLoads.Count > 0)
            {
                Collections.LoadElementsPreview.Insert(vle);
            }

            return spostaveicolo;
        }
        
        /// <summary>
        /// Draws a preview VehicleLoadElement: the black outline of its footprint box, one arrow
        /// per point load, and one cone per wheel or axle. Elements with no point loads draw
        /// nothing.
        /// </summary>
        internal static void DrawVehichleLoadElement(ref GraphicsDevice _dev, ref Camera _camera, ref Collections collections, Element e, VehicleLoadElement l, Color c, float alpha, Color color, int v, int idLoadConditionView)
        {
            if (l.PointLoads.Count > 0)
            {
                Color color1 = Color.Black;
                float thicknessborder = ModelDrawer.ThicknessBold();
                if (l.Points != null)
                {
                    // Each pass draws a bottom edge, the matching top edge (indices +4) and a
                    // vertical joining corner i to i+4.
                    for (int i = 0; i < 4; i++)
                    {
                        int next = i + 1 < 4 ? i + 1 : 0;
                        XNALibrary.Geometry.Polyline.Draw(l.Points[i], l.Points[next], color1, thicknessborder, true);
                        XNALibrary.Geometry.Polyline.Draw(l.Points[i + 4], l.Points[next + 4], color1, thicknessborder, true);
                        XNALibrary.Geometry.Polyline.Draw(l.Points[i], l.Points[i + 4], color1, thicknessborder, true);
                    }
                }

                float scaleLoadPoint = ModelDrawer.GetScaleFactorLoadPoint();
                foreach (PointLoadElement p in l.PointLoads)
                {
                    // The load value is read from the vehicle template through the point's Key, so
                    // the arrow follows later edits to the template value.
                    LoadTemplateItem lii = (collections.Templates[l.IdLoadTemplate] as LoadTemplate).LoadtemplateItemList[p.Key];
                    Vector3 point = p.Point;
                    // The arrow tail is placed LoadValue·scale along the stored Direction from the
                    // load point, so arrow length grows with the load.
                    ModelDrawer.DrawArrow(point + lii.LoadValue * scaleLoadPoint * p.Direction, point, c, p.Alpha);
                }
                int WheelLoadShadow = 12;
                foreach (WheelLoadElement wheel in l.WheelLoads)
                {
                    // Wheels use a fixed segment argument of 12 and their own stored alpha.
                    Cone.Draw(wheel.P1, wheel.P2, wheel.radius, wheel.radius, c, WheelLoadShadow, wheel.Alpha, true, color1, thicknessborder);
                }
            }
        
        }
        /// <summary>
        /// Draws replica IndiceReplica of a path directly. It places the replica along X like
        /// AddVehicleLoad_In_LoadElementsPreview, draws a footprint box and a wheel cone with load
        /// arrows per item, then brown axle cones. Returns true once the replica is past the deck
        /// end.
        /// </summary>
        private static bool DisegnaVeicolo(Collections Collections, Schema schema, VehiclePath vp, LoadTemplate Veicolo, float Lveicolo, float Wveicolo, int position, int lane, int IndiceReplica,
                                           float L_bridge, int IdLoadCondition, float scaleLoadFactor, ref GraphicsDevice _dev, ref Camera _camera, Color BodyColor, Color ColorBorder, float ThicknessBorder)
        {
            ThicknessBorder = 0;
            BridgeDefinition BridgeDefinition = Model.wizardBridge.GetBridgeDefinition();
            int sphereCup = 6;
            int wheelShadow = 3;
            float cylHeightAxe = 30;
            float cylHeight = 15;
            float Alpha = 0.1f;
            float AlphaStandard = 1;
            float AlphaWheel = AlphaStandard;

            // The arrow scale passed in is divided by 50 for the vertical and normal arrows drawn
            // here.
            scaleLoadFactor = scaleLoadFactor / 50;
            Vector3 p;
            Vector3 neg;
            Vector3 pos;

            float R;
            Vector3 normShadow;

            bool spostaveicolo = false;

            Vector3 y = new Vector3(0, 0, 0);
            if (vp.Opposite)
            {
                y = new Vector3(IndiceReplica * Lveicolo, 0.0f, 0);
            }
            else
            {
                y = new Vector3(-IndiceReplica * Lveicolo, 0.0f, 0);
            }

            float xx = schema.GetAbscissa(position, lane, null) + y.X;
            float yy = schema.GetOrdinataCorsia(vp.Corsia - 1);
            if (vp.Opposite)
                spostaveicolo = xx > L_bridge;
            else
                spostaveicolo = xx < 0;
            p = new Vector3(xx, yy, 0.0f);

            if (Lveicolo > 0)
            {
                Vector3[] ss = new Vector3[4];
                Vector3[] sh = new Vector3[4];
                float Lfactor = 0.95f;
                float Margin = 1.25f; // shadow margin distance in transfersal direction 
                // The footprint is centred on xx, 0.95 vehicle lengths long and 1.25 vehicle
                // widths wide, with its bottom 30 units above the profile. Corner 0 reads the
                // elevation through a different GetZ overload than the other three.
                ss[0] = new Vector3(xx - Lfactor * Lveicolo / 2, yy - Margin * Wveicolo / 2, cylHeightAxe);
                ss[0] = ss[0] + Model.wizardBridge.GetBridgeElevations().GetZ(ss[0].X, 3, 0f, false) * Vector3.UnitZ;
                ss[1] = new Vector3(xx - Lfactor * Lveicolo / 2, yy + Margin * Wveicolo / 2, cylHeightAxe);
                ss[1] = ss[1] + Model.wizardBridge.GetBridgeElevations().GetZ(ss[1].X) * Vector3.UnitZ;
                ss[2] = new Vector3(xx + Lfactor * Lveicolo / 2, yy + Margin * Wveicolo / 2, cylHeightAxe);
                ss[2] = ss[2] + Model.wizardBridge.GetBridgeElevations().GetZ(ss[2].X) * Vector3.UnitZ;
                ss[3] = new Vector3(xx + Lfactor * Lveicolo / 2, yy - Margin * Wveicolo / 2, cylHeightAxe);
                ss[3] = ss[3] + Model.wizardBridge.GetBridgeElevations().GetZ(ss[3].X) * Vector3.UnitZ;



                // The whole box is faded only when all four corners lie before X 0 or beyond
                // L_bridge.
                if (ss.Max(pt => pt.X) < 0 || ss.Min(pt => pt.X) > L_bridge)
                {
                    AlphaWheel = Alpha;
                }
                else
                {
                    AlphaWheel = AlphaStandard;
                }

                ModelDrawer.ThicknessFine();

                for (int i = 0; i < 4; i++)
                {
                    ss[i] = BridgeDefinition.GetCurvaturaCorrezione(ss[i]);
                    AddCurrentDisplacement(Collections, ref ss[i]);
                    // The second ring copies the corrected bottom corners and is raised 200 units,
                    // and the loop below joins the two rings.
                    sh[i] = ss[i];
                    // ombreggia gli schemi sotto l'impalcato
                    sh[i].Z += 200;
                }

                for (int i = 0; i < 4; i++)
                {
                    // i = 3 gives next = 0, closing both rings.
                    int next = i + 1 < 4 ? i + 1 : i + 1 - 4;
                    XNALibrary.Geometry.Polyline.Draw(ss[i], ss[next], ColorBorder, ThicknessBorder, true);
                    XNALibrary.Geometry.Polyline.Draw(sh[i], sh[next], ColorBorder, ThicknessBorder, true);
                    XNALibrary.Geometry.Polyline.Draw(ss[i], sh[i], ColorBorder, ThicknessBorder, true);
                }

                ss = null;
                sh = null;
            }
            bool first = true;
            foreach (LoadTemplateItem ltiv in Veicolo.LoadtemplateItemList.Values)
            {
                if (ltiv.IdLoadCondition == IdLoadCondition)
                {
                    // The minimum half length here is 30 rather than the 20 used in the preview
                    // version, so drawn wheels are larger.
                    float length = Math.Max(ltiv.Length / 2, cylHeightAxe);
                    float width = Math.Max(ltiv.Width / 2, cylHeight);
                    float Y = ltiv.Y;
                    float X = ltiv.X;
                    if (length > 0)
                    {
                        p = new Vector3(xx, yy, 0) + Y * Vector3.UnitY + X * Vector3.UnitX + length * Vector3.UnitZ;

                        // AlphaWheel is set again from each item's own X, so an item on the deck
                        // is opaque even when the box was faded.
                        if (p.X < 0 || p.X > L_bridge)
                        {
                            AlphaWheel = Alpha;
                        }
                        else
                        {
                            AlphaWheel = AlphaStandard;
                        }

                        p = p + Model.wizardBridge.GetBridgeElevations().GetZ(p.X) * Vector3.UnitZ;
                        pos = p + Vector3.UnitY * (width / 2);
                        neg = p - Vector3.UnitY * (width / 2);

                        #region correzione
                        p = BridgeDefinition.GetCurvaturaCorrezione(p, out R, out normShadow);
                        pos = BridgeDefinition.GetCurvaturaCorrezione(pos);
                        neg = BridgeDefinition.GetCurvaturaCorrezione(neg);

                        AddCurrentDisplacement(Collections, ref p);
                        #endregion

                        Vector3 top = p + Vector3.UnitZ * length;//move on the top of the pointload
                        // A vertical arrow is always drawn. When R is finite, as on a curved deck,
                        // a second arrow is drawn along normShadow from the wheel top.
                        ModelDrawer.DrawArrow(top + ltiv.LoadValue * scaleLoadFactor * Vector3.UnitZ, top, ModelDrawer.PointLoadSettings.Color, AlphaWheel);

                        if (!float.IsInfinity(R))
                        {
                            top = p + normShadow * length;//move on the top of the pointload
                            ModelDrawer.DrawArrow(top + ltiv.LoadValue * scaleLoadFactor * normShadow, top, ModelDrawer.PointLoadSettings.Color, AlphaWheel);
                        }
                      
                        // The wheel cone runs between pos and neg, both curvature corrected but
                        // not displaced, with its radius equal to the clamped half length.
                        Cone.Draw(pos, neg, length, length, BodyColor, sphereCup, AlphaWheel, true, ColorBorder, ThicknessBorder);
                    }
                }
            }
            // Axles are paired as in the preview version, except that j is not filtered by load
            // condition, so items of other conditions can close an axle.
            if (first)
            {
                List<int> forbidden = new List<int>();
                for (int i = 0; i < Veicolo.LoadtemplateItemList.Values.Count - 1; i++)
                {
                    if (!forbidden.Contains(i))
                    {
                        LoadTemplateItem ltiv = Veicolo.LoadtemplateItemList.Values[i];
                        if (ltiv.IdLoadCondition == IdLoadCondition)
                        {
                            float length = Math.Max(ltiv.Length / 2, cylHeightAxe);
                            float Y1 = ltiv.Y + length * 0.55f;
                            float X1 = ltiv.X;
                            for (int j = 0; j < Veicolo.LoadtemplateItemList.Values.Count; j++)
                            {
                                LoadTemplateItem ltiv2 = Veicolo.LoadtemplateItemList.Values[j];
                                float length2 = Math.Max(ltiv2.Length / 2, cylHeightAxe);
                                float Y2 = ltiv2.Y - length2 * 0.55f;
                                float X2 = ltiv2.X;
                                float radius = length2 / 6;

                                if (i != j && Veicolo.LoadtemplateItemList.Values[i].X == ltiv2.X)
                                {
                                    p = new Vector3(xx, yy, 0) + Y1 * Vector3.UnitY + X1 * Vector3.UnitX + length * Vector3.UnitZ;
                                    float z1 = Model.wizardBridge.GetBridgeElevations().GetZ(p.X);
                                    p.Z = p.Z + z1;
                                    neg = new Vector3(xx, yy, 0) + Y2 * Vector3.UnitY + X2 * Vector3.UnitX + length2 * Vector3.UnitZ;
                                    float z2 = Model.wizardBridge.GetBridgeElevations().GetZ(neg.X);
                                    neg.Z = neg.Z + z2;

                                    if (p.X < 0 || p.X > L_bridge)
                                    {
                                        AlphaWheel = Alpha;
                                    }
                                    else
                                    {
                                        AlphaWheel = AlphaStandard;
                                    }

                                    #region correzione
                                    p = BridgeDefinition.GetCurvaturaCorrezione(p);
                                    neg = BridgeDefinition.GetCurvaturaCorrezione(neg);

                                    AddCurrentDisplacement(Collections, ref p);
                                    AddCurrentDisplacement(Collections, ref neg);
                                    #endregion

                                    if (!forbidden.Contains(i))
                                        forbidden.Add(i);
                                    if (!forbidden.Contains(j))
                                        forbidden.Add(j);
                                    XNALibrary.Geometry.Cone.Draw(p, neg, radius, radius, Color.Brown, wheelShadow, AlphaWheel, true, ColorBorder, ThicknessBorder);
                                    break;
                                }
                            }
                        }
                    }

                }
            }
            return spostaveicolo;
        }

        /// <summary>
        /// Lifts a point by the displaced shape of the deck quad below it when results are shown.
        /// </summary>
        private static void AddCurrentDisplacement(Collections Collections, ref Vector3 p)
        {
            Element el;
            AddCurrentDisplacement(Collections, ref p, out el);
        }
        
        private static void AddCurrentDisplacement(Collections Collections, ref Vector3 p, out Element el)
        {
            el = null;
            float? Distance;
            // With no response type selected the point is left unchanged and el stays null.
            if (ModelDrawer.ResponseType != UtilityLibrary.Tipi.ResponseTypeEnum.None)
            {
                // A vertical ray starts 100 units above the point and points down; the first
                // bridge quad it catches supplies the displacement.
                if(Quad.CatchNearRayIntersectedBridge(UtilityLibrary.Tipi.ViewDirectionEnum.Net, UtilityLibrary.Tipi.ViewTypeEnum.D3, new Ray(p + 100 * Vector3.UnitZ, -Vector3.UnitZ), false, out Quad q, out Distance))
                {
                    el = q;
                    // Only the Z component is applied, at 0.9 times the quad's current
                    // displacement for the response scale factor.
                    Vector3 displacements = 0.9f * q.DisplacementsCurrent(ModelDrawer.ScaleFactorResponse, p, 2, true);
                    p.Z += displacements.Z;
                }
            }
        }

        /// <summary>
        /// Builds the concentrated loads that the vehicles of the combination row's schema put on
        /// the deck quads. It returns an empty list when no template carries the row's schema.
        /// Each vehicle path is replicated either a fixed number of times or, when
        /// NumVehicles is -1, until a replica leaves the deck.
        /// </summary>
        public static List<Element> ComputePointLoadVehichle(Collections Collections, Analysis an, int LoadCombinationKey, int subKey, Vector3 dirAnalisi, bool isSeismicAnalysis, SortedList<int, LoadCombination> LoadCombinations, SortedList<int, LoadCondition> LoadConditions, float? Xdyn, bool plotLoads)
        {
            List<Element> StaticLoad = new List<Element>();
            int Position;
            int schemaKey = 0;
            LoadCombination loadComb = LoadCombinations[LoadCombinationKey];
            GetPositionVehicleLoad(Collections, loadComb, subKey, out schemaKey, out Position);
            // With no schema there is no vehicle to place, whatever the position.
            if (schemaKey == -1)
                return StaticLoad;
            
            if (plotLoads)
            {
                // When loads are plotted, the resolved schema and position are announced through
                // the ModelDrawer event before any loads are built.
                ModelDrawer.UpdateLoadControl_RaiseEvent(schemaKey, Position);
            }
            Schema s = null;
            if (Collections.Templates.ContainsKey(schemaKey))
            {
                s = (Schema)Collections.Templates[schemaKey];
            }

            int ipath = -1;
            float L_bridge = Model.wizardBridge.getLenghtBridge();
            // Paths are filtered and counted as in the drawing routines, so the lane index passed
            // on matches theirs.
            foreach (VehiclePath vp in s.Paths.Values)
            {
                if (Collections.Templates.ContainsKey(vp.Vehicle))
                {

                    TemplateBase VehicleTemplateBase = Collections.Templates[vp.Vehicle];
                    if (VehicleTemplateBase.PurposeType == PurposeTypeEnum.VehicleLoad)
                    {
                        ipath++;
                        LoadTemplate VehicleLoadTemplate = VehicleTemplateBase as LoadTemplate;
                        
                        float Lveicolo;
                        float Wveicolo;

                        VehicleLoadTemplate.GetVehicleDimension(out Lveicolo, out Wveicolo);
                        
                        int N = vp.NumVehicles;
                        bool spostaveicolo;
                        // With NumVehicles -1 the replica that crosses the deck end is still
                        // computed. Its axles outside [0, L_bridge] are dropped by
                        // ComputePointLoadThisVehichle.
                        if (N == -1)
                        {
                            int i = 0;
                            do
                            {

                                spostaveicolo = ComputePointLoadThisVehichle(ref StaticLoad, Collections, s, vp, VehicleLoadTemplate, Lveicolo, Position, ipath, i, L_bridge, an, loadComb, subKey, dirAnalisi, LoadCombinations, LoadConditions, Xdyn);
                                i++;
                            }
                            while (!spostaveicolo);
                        }
                        else
                        {
                            for (int i = 0; i < N; i++)
                            {
                                spostaveicolo = ComputePointLoadThisVehichle(ref StaticLoad, Collections, s, vp, VehicleLoadTemplate, Lveicolo, Position, ipath, i, L_bridge, an, loadComb, subKey, dirAnalisi, LoadCombinations, LoadConditions, Xdyn);
                                // Unlike DrawVehichles, a fixed count stops at the first replica
                                // that reports leaving the deck; the loads of that replica are
                                // already added.
                                if (spostaveicolo)
                                    break;
                            }
                        }
                    }
                }
            }
            return StaticLoad;
        }

        /// <summary>
        /// Appends one point StaticLoad per loaded axle of one replica. Each axle is placed at its
        /// template offset from the replica origin, kept only on the span, corrected for curvature
        /// and projected down onto the deck quad below it. Returns whether the replica has left the
        /// deck.
        /// </summary>
        private static bool ComputePointLoadThisVehichle(ref List<Element> StaticLoad, Collections Collections, Schema schema, VehiclePath vp, LoadTemplate Veicolo, float Lveicolo, int position, int lane, int IndiceReplica, float L_bridge,
                                                            Analysis an, LoadCombination loadComb, int subKey, Vector3 dirAnalisi, SortedList<int, LoadCombination> LoadCombinations, SortedList<int, LoadCondition> LoadConditions, float? Xdyn)
        {
            bool spostaVeicolo = false;

            Vector3 y = new Vector3(0, 0, 0);
            if (vp.Opposite)
            {
                y = new Vector3(IndiceReplica * Lveicolo, 0.0f, 0);
            }
            else
            {
                y = new Vector3(-IndiceReplica * Lveicolo, 0.0f, 0);
            }

            // Xdyn is passed to GetAbscissa, while the drawing and preview routines pass null.
            float xx = schema.GetAbscissa(position, lane, Xdyn) + y.X;
            float yy = schema.GetOrdinataCorsia(vp.Corsia - 1);
            if (vp.Opposite)
                spostaVeicolo = xx > L_bridge;
            else
                spostaVeicolo = xx < 0;
            Vector3 pp = new Vector3(xx, yy, 0.0f);

            foreach (LoadTemplateItem ltiv in Veicolo.LoadtemplateItemList.Values)
            {
                // The axle force magnitude is the combination coefficient for its condition times
                // LoadValue times the vehicle's DynamicCoefficient. A zero product skips the axle.
                // LoadConditions must contain the item's condition id, or the SortedList indexer
                // throws.
                float coeffKeyQuads = CommonObjectManagement.LoadTemplateManager.GetCoefficient(loadComb, subKey, LoadConditions[ltiv.IdLoadCondition], ltiv)  * ltiv.LoadValue * Veicolo.DynamicCoefficient;

                if (coeffKeyQuads != 0)
                {
                    float Y = ltiv.Y;
                    float X = ltiv.X;
                    
                    Vector3 p = pp + Y * Vector3.UnitY + X * Vector3.UnitX;
                    // Axles whose X falls before 0 or beyond L_bridge add no load, so a replica
                    // partly off the deck loads only its axles on the span.
                    if (!(p.X < 0 || p.X > L_bridge))
                    {
                        // The point takes the profile elevation without the wheel lift used in
                        // drawing, so the quad search starts from the running surface.
                        p.Z += Model.wizardBridge.GetBridgeElevations().GetZ(p.X);
                        float R;
                        Vector3 normShadow;
                        p = Model.wizardBridge.GetBridgeDefinition().GetCurvaturaCorrezione(p, out R, out normShadow);

                        Vector3[] PuntiVer = new Vector3[1];
                        PuntiVer[0] = p;
                        Quad q;
                        float? Distance;

                        // An axle over no quad is dropped. The ray starts 100 units above the
                        // corrected point and points down.
                        if (Quad.CatchNearRayIntersectedBridge(UtilityLibrary.Tipi.ViewDirectionEnum.Net, UtilityLibrary.Tipi.ViewTypeEnum.D3, new Ray(PuntiVer[0] + 100 * Vector3.UnitZ, -Vector3.UnitZ), false, out q, out Distance))
                        {
                            Vector3[] pointLoad = new Vector3[1];

                            // Seismic analyses load along the analysis direction, otherwise along
                            // DirVehicleLoad from the curvature radius and normal; the magnitude
                            // is coeffKeyQuads in both cases.
                            pointLoad[0] = coeffKeyQuads * (an.IsSeismic ? dirAnalisi : ltiv.DirVehicleLoad(R, normShadow));
                            if (pointLoad[0].Length() > 0)
                            {
                                // A zero vector is not passed on. ComputeMassNodalForce rewrites
                                // the force in place for the analysis and condition before it is
                                // stored.
                                CommonObjectManagement.LoadTemplateManager.ComputeMassNodalForce(ref pointLoad[0], an, LoadConditions[ltiv.IdLoadCondition]);
                                // The load is stored on the hit quad's key, with the corrected
                                // axle point as its application point.
                                StaticLoad.Add(new StaticLoad(LoadDistributionEnum.Point, ElementTypeEnum.Quad, q.Key, pointLoad, null, PuntiVer));
                            }
                        }
                    }
                }
            }
            return spostaVeicolo;
        }
        
        /// <summary>
        /// Finds the X range [x1, x2] occupied by vehicles that share lane corsia, together with
        /// the exclusion flags and L1/L2 values of the last path found there. The lane area and
        /// line load routines use this range to split their loads. When no path qualifies, both
        /// ends become 0.
        /// </summary>
        public static void GetVehiclesAbscissa(Collections Collections, int selectedSchema, int position, int corsia, float? Xdyn, out float x1, out float x2, out bool excludeAreaLoadInVehicleArea, out bool excludeLineLoadInVehicleArea, out float areaLoadL1, out float areaLoadL2, out float lineLoadL1, out float lineLoadL2)
        {
            bool validPath = false;
            // The range starts unbounded so that the first qualifying path sets it; later paths
            // can only narrow it.
            x1 = float.MinValue;
            x2 = float.MaxValue;

            float minVeic;
            float maxVeic;

            Schema s = (Schema)Collections.Templates[selectedSchema];
            // Defaults come from the path at index corsia, which assumes lane index and path index
            // coincide; a qualifying path overrides them below.
            excludeAreaLoadInVehicleArea = s.Paths.Values[corsia].excludeAreaLoadInVehicleArea;
            excludeLineLoadInVehicleArea = s.Paths.Values[corsia].excludeLineLoadInVehicleArea;
            areaLoadL1 = s.Paths.Values[corsia].AreaLoadL1;
            areaLoadL2 = s.Paths.Values[corsia].AreaLoadL2;
            lineLoadL1 = s.Paths.Values[corsia].LineLoadL1;
            lineLoadL2 = s.Paths.Values[corsia].LineLoadL2;

            // iPathLoaded counts every path and gives the lane whose centre the vehicle is offset
            // from. ipath counts only valid vehicle paths and is the lane index given to
            // GetAbscissa.
            int ipath = -1;
            int iPathLoaded = -1;
            VehiclePath currentVp = s.Paths.Values[corsia];

            BridgeDefinition bridgeDefinition = Model.wizardBridge.GetBridgeDefinition();
            // Only the minimum and maximum ordinate of the target lane are kept; the middle output
            // is discarded.
            bridgeDefinition.GetOrdinateCorsia(corsia, out float yMinC1, out _, out float yMaxC1);
            foreach (VehiclePath vp in s.Paths.Values)
            {
                iPathLoaded++;
                if (Collections.Templates.ContainsKey(vp.Vehicle))
                {

                    TemplateBase tBase = Collections.Templates[vp.Vehicle];
                    if (tBase.PurposeType == PurposeTypeEnum.VehicleLoad)
                    {
                        ipath++;
                        LoadTemplate Veicolo = tBase as LoadTemplate;
                        float Lveicolo, Wveicolo, Xmin, Xmax, yMinVeic, yMaxVeic;
                        Veicolo.GetVehicleDimension(out Lveicolo, out Wveicolo, out Xmin, out Xmax, out yMinVeic, out yMaxVeic);
                        // The vehicle's Y extent is moved onto the centre of its own lane to
                        // compare it with the target lane band.
                        bridgeDefinition.GetOrdinateCorsia(iPathLoaded, out _, out float yCorsia, out _);

                        yMaxVeic += yCorsia;
                        yMinVeic += yCorsia;

                        // The first test is an ordinary overlap of the two Y intervals. The next
                        // two only hold when the band is reported with yMaxC1 below yMinC1,
                        // catching a vehicle edge strictly inside it. The lane's own path always
                        // qualifies.
                        if ((yMinVeic < yMaxC1 && yMinC1 < yMaxVeic) ||
                               (yMaxC1 < yMinVeic && yMinVeic < yMinC1) ||
                               (yMaxC1 < yMaxVeic && yMaxVeic < yMinC1) ||
                               vp == currentVp)
                        {
                            float x0 = s.GetAbscissa(position, ipath, Xdyn);
                            float y0 = s.GetOrdinataCorsia(vp.Corsia - 1);

                            minVeic = x0;
                            maxVeic = x0;
                            foreach (LoadTemplateItem lti in Veicolo.LoadtemplateItemList.Values)
                            {
                                minVeic = Math.Min(minVeic, x0 + lti.X);
                                maxVeic = Math.Max(maxVeic, x0 + lti.X);
                            }
                            // Example: x0 10, axles at X -2 and +2, D[3] 1 and D[1] 1.5 give x1 7
                            // and x2 13.5. Taking Max and Min intersects ranges when several paths
                            // qualify.
                            x1 = Math.Max(x1, minVeic - Veicolo.D[3]);
                            x2 = Math.Min(x2, maxVeic + Veicolo.D[1]);
                            float length = x2 - x1;
                            // Several vehicles extend the range by (N-1) range lengths on the side
                            // they are replicated to. Continuing the example with 3 vehicles on a
                            // normal path, x1 becomes 7 - 2·6.5 = -6.
                            if (vp.NumVehicles > 1)
                            {
                                if (vp.Opposite)
                                    x2 = x2 + (vp.NumVehicles - 1) * length;
                                else
                                    x1 = x1 - (vp.NumVehicles - 1) * length;
                            }
                            // A zero-width range is widened by 0.01 so that it stays a usable
                            // interval.
                            if (x1 == x2)
                            {
                                x2 = x2 + 0.01f;
                            }

                            // Each qualifying path overwrites the flags and lengths, so the last
                            // qualifying path in list order decides them.
                            excludeAreaLoadInVehicleArea = vp.excludeAreaLoadInVehicleArea;
                            excludeLineLoadInVehicleArea = vp.excludeLineLoadInVehicleArea;
                            areaLoadL1 = vp.AreaLoadL1;
                            areaLoadL2 = vp.AreaLoadL2;
                            lineLoadL1 = vp.LineLoadL1;
                            lineLoadL2 = vp.LineLoadL2;

                            validPath = true;
                        }
                    }
                }
            }
            if (!validPath)
            {
                x1 = x2 = 0;
            }
        }

        /// <summary>
        /// Lists the corrected position, curvature radius and normal of every item of every valid
        /// vehicle path at the given position, together with the template items involved. Both
        /// lists stay empty for an unknown schema.
        /// </summary>
        public static void GetVehiclesPositionLoads(Collections Collections, int selectedSchema, int position, float? Xdyn, out List<PointAndCurvatureRay> points, out List<LoadTemplateItem> items)
        {
            BridgeDefinition bridgeDefinition = Model.wizardBridge.GetBridgeDefinition();
            items = new List<LoadTemplateItem>();
            Schema schema = null;
            points = new List<PointAndCurvatureRay>();
            if (Collections.Templates.ContainsKey(selectedSchema))
            {
                schema = (Schema)Collections.Templates[selectedSchema];
            }
            else
                return;

            int ipath = -1;
            foreach (VehiclePath vp in schema.Paths.Values)
            {
                if (Collections.Templates.ContainsKey(vp.Vehicle))
                {

                    TemplateBase tBase = Collections.Templates[vp.Vehicle];
                    if (tBase.PurposeType == PurposeTypeEnum.VehicleLoad)
                    {
                        ipath++;
                        LoadTemplate Veicolo = tBase as LoadTemplate;

                        float x0 = schema.GetAbscissa(position, ipath, Xdyn);
                        float y0 = schema.GetOrdinataCorsia(vp.Corsia - 1);

                        Vector3 pos = new Vector3(x0, y0, 0.0f);

                        // Items are merged with Union, which drops entries already present. A
                        // vehicle template shared by two paths adds its items once, while points
                        // gets one entry per item per path.
                        items = items.Union(Veicolo.LoadtemplateItemList.Values).ToList();

                        foreach (LoadTemplateItem ltiv in Veicolo.LoadtemplateItemList.Values)
                        {
                            float width = ltiv.Length;
                            float Y = ltiv.Y;
                            float X = ltiv.X;
                            // Each point is lifted by the item's full Length above the profile,
                            // not by the clamped half length used when drawing.
                            Vector3 p = pos + Y * Vector3.UnitY + X * Vector3.UnitX + width * Vector3.UnitZ;
                            p += Model.wizardBridge.GetBridgeElevations().GetZ(p.X) * Vector3.UnitZ;

                            float R;
                            Vector3 nn;
                            p = bridgeDefinition.GetCurvaturaCorrezione(p, out R, out nn);
                            PointAndCurvatureRay par = new PointAndCurvatureRay { p = p, R = R, normal = nn };
                            points.Add(par);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns whether the ray hits any visible bridge and outputs the nearest one with its
        /// distance. Nothing is picked while the bridge layer is hidden.
        /// </summary>
        public static bool CatchNearRayIntersected(Collections Collections, Camera _camera, Ray Ray, out Bridge bridge, out float? Distance)
        {
            bool taken = false;
            bridge = null;
            Distance = null;
            if (ModelDrawer.BridgeSettings.IsVisible == false)
                return taken;
            
            // Normalizing changes only this method's copy of the ray, because Ray is a struct
            // passed by value, so distances are compared along a unit direction.
            Ray.Direction.Normalize();

            float? Currdistance = null;
            float? distance = null;
            int key = 0;
            foreach (Bridge b in Collections.Bridges.Collection.Values)
            {
                if (!BridgeOperations.IsVisible(Collections, _camera, b))
                    continue;
                if (!BridgeOperations.IsRayIntersect(Collections, b, Ray, out distance))
                continue;
                taken = true;
                // A later hit replaces the current one only when strictly nearer, so on equal
                // distances the earlier bridge in the collection wins.
                if (Currdistance != null && !(distance < Currdistance))
                    continue;
                Currdistance = distance;
                key = b.Key;
            }
            // The bridge and distance are only set for a positive key; otherwise the method can
            // return true with bridge null.
            if (taken && Currdistance != null && key > 0)
            {
                bridge = Collections.Bridges.Get(key).GetAs<Bridge>();
                Distance = Currdistance;
            }
            return taken;
        }

        /// <summary>
        /// Tests a ray against one bridge. A box in the bridge's local frame gives a quick
        /// rejection. The first quad the ray hits, or failing that the first vertex element, then
        /// supplies the distance.
        /// </summary>
        private static bool IsRayIntersect(Collections Collections, Bridge bridge, Ray ray, out float? Distance)
        {
            bool result = false;
            Distance = null;
            float? distance = null;

            float var_L = bridge.L;
            float var_B = bridge.B;
            float var_H = bridge.H;

            // The box spans X from 0 to L, Y across ±B/2 and Z from 0 to H, so it matches the deck
            // only while the bridge lies in that local frame.
            Vector3 min = new Vector3(0, -var_B / 2, 0);
            Vector3 max = new Vector3(var_L, var_B / 2, var_H);
            BoundingBox BB = new BoundingBox(min, max);
            if (BB.Intersects(ray) != null)
            {
                foreach (int qkey in bridge.QuadKeys)
                {
                    // The loop stops at the first quad hit in QuadKeys order, which is not
                    // necessarily the nearest.
                    if (Collections.Quads.Collection[qkey].IsRayIntersect(ray, out distance))
                    {
                        Operations.CheckDistance(ref Distance, distance);
                        break;
                    }
                }
                if (Distance != null)
                    result = true;
                else
                {
                    // Vertex elements are tested only when no quad was hit.
                    foreach (int vkey in bridge.VertexKeys)
                    {
                        Vertex v = Collections.Vertices.Collection[vkey];
                        if (ModelManagement.ComputationalElementsOperations.VertexOperations.IsRayIntersected(ref Collections, v, ray, out distance))
                        {
                            Operations.CheckDistance(ref Distance, distance);
                            break;
                        }
                    }
                    if (Distance != null)
                        result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Deletes every quad, vertex element, solid, truss and restraint that the bridge lists,
        /// empties those key lists, and removes the foundation group templates named by the bridge.
        /// </summary>
        internal static void DeleteComputationalElements(Collections collections, Bridge _obj)
        {
            // Keys are walked from last to first, as the delete calls may change the bridge's key
            // lists while the loop runs.
            for (int i = _obj.QuadKeys.Count - 1; i >= 0; i--)
            {
                Quad q = collections.Quads.Get(_obj.QuadKeys[i]).GetAs<Quad>();
                q.Delete(null);
            }
            _obj.QuadKeys.Clear();
            // QuadSpanKeys is cleared here without deleting anything through it.
            _obj.QuadSpanKeys.Clear();

            for (int i = _obj.VertexKeys.Count - 1; i >= 0; i--)
            {
                Vertex v = collections.Vertices.Get(_obj.VertexKeys.ElementAt(i)).GetAs<Vertex>();
                ModelManagement.ComputationalElementsOperations.VertexOperations.Delete(collections, v);
            }
            _obj.VertexKeys.Clear();

            for (int i = _obj.SolidKeys.Count - 1; i >= 0; i--)
            {
                Solid s = collections.Solids.Get(_obj.SolidKeys.ElementAt(i)).GetAs<Solid>();
                ModelManagement.ComputationalElementsOperations.SolidOperations.Delete(collections, s);
            }

            _obj.SolidKeys.Clear();

            for (int i = _obj.TrussKeys.Count - 1; i >= 0; i--)
            {
                Truss t = collections.Truss.Get(_obj.TrussKeys.ElementAt(i)).GetAs<Truss>();
                ModelManagement.ComputationalElementsOperations.TrussOperations.Delete(collections, t);
            }

            _obj.TrussKeys.Clear();

            for (int i = _obj.SurfaceRestraints.Count - 1; i >= 0; i--)
            {
                // Restraint keys missing from the collection are skipped instead of failing, and
                // the list is cleared afterwards either way.
                if (collections.SurfaceRestraints.ContainsKey(_obj.SurfaceRestraints[i]))
                {
                    SurfaceRestraint sr = collections.SurfaceRestraints.Get(_obj.SurfaceRestraints[i]).GetAs<SurfaceRestraint>();
                    SurfaceRestraintOperations.Delete(collections, sr, false);
                }
            }

            _obj.SurfaceRestraints.Clear();

            for (int i = _obj.GeometryLineRestraintKeys.Count - 1; i >= 0; i--)
            {
                if (collections.GeometryLineRestraints.ContainsKey(_obj.GeometryLineRestraintKeys.ElementAt(i)))
                {
                    GeometryLineRestraint sr = collections.GeometryLineRestraints.Get(_obj.GeometryLineRestraintKeys.ElementAt(i)).GetAs<GeometryLineRestraint>();
                    GeometryLineRestraintOperations.Delete(collections, sr);
                }
            }

            _obj.GeometryLineRestraintKeys.Clear();

            // Foundation groups are named by index from 1 to the abutment and pile count of the
            // wizard bridge. The first template with each name is emptied and then removed.
            int nSpan = Model.wizardBridge.CountAbutmentAndPile();
            for (int i = 1; i <= nSpan; i++)
            {
                string GroupName = _obj.getFoundationName(i);
                IEnumerable<TemplateBase> kl = collections.Templates.Values.Cast<TemplateBase>().Where(x => x.Name == GroupName);

                if (kl.Count() > 0)
                {
                    TemplateBase t = kl.First();
                    ((t as Objects.Object.GroupObjects).ElementKeys).Clear();
                    collections.Templates.Remove(t.Key);
                }
            }
        }

        /// <summary>
        /// Float wrappers over System.Math for the geometry above; tan is used for the skew shift
        /// of the lane abscissae.
        /// </summary>
        private static float sqrt(float x)
        {
            return (float)Math.Sqrt(x);
        }

        private static float sq(float x)
        {
            return (float)(x * x);
        }

        private static float tan(float x)
        {
            return (float)Math.Tan(x);
        }

        private static float atan(float x)
        {
            return (float)Math.Atan(x);
        }

        private static float sin(float x)
        {
            return (float)Math.Sin(x);
        }

        private static float cos(float x)
        {
            return (float)Math.Cos(x);
        }

        /// <summary>
        /// Returns -1, 0 or 1 as a float.
        /// </summary>
        private static float sign(float x)
        {
            return Math.Sign(x);
        }

        /// <summary>
        /// Reports whether a template is still referenced: a schema by any schema combination entry
        /// of the wizard bridge, and a template in the vehicle load purpose group by any schema
        /// path as its vehicle, area load or line load.
        /// </summary>
        public static bool CatchIfTemplateIsUsed(TemplateBase t,Collections collections)
        {
            if (t.PurposeType == PurposeTypeEnum.Schema)
            {
                foreach (SchemaCombinationDefinitionData S in Model.wizardBridge.SchemaCombinationDataList)
                {
                    if (S.Schema == t.Key)
                    {
                        return true;
                    }
                }
            }
            // The group test lets area and line load templates be checked through the same path
            // scan as vehicles, whenever PurposeTypeManager places them in that group.
            if (PurposeTypeManager.SamePurposeTypeGroup(t.PurposeType,PurposeTypeEnum.VehicleLoad))
            {
                foreach (KeyValuePair<int, TemplateBase> Ta in collections.Templates)
                {
                    if (Ta.Value.PurposeType == PurposeTypeEnum.Schema)
                    {
                        // The scan returns on the first reference found, so a template used
                        // several times is reported once.
                        foreach (KeyValuePair<int, VehiclePath> Y in (Ta.Value as Schema).Paths)
                        {
                            if (Y.Value.Vehicle == t.Key)
                            {
                                return true;
                            }
                            if(Y.Value.AreaLoad == t.Key)
                            {
                                return true;
                            }
                            if (Y.Value.LineLoad == t.Key)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }
    }
}
