/*
 * Holds the model operations for geometry panels, which are flat four-node elements whose node
 * positions come from the shared node collection through their NodeKeys. The code registers panels
 * after a duplicate check, computes end setbacks and end normals where panels meet at a common
 * point, and tests panels against pick rays, selection rectangles, drawing planes and snap rays.
 * It also draws panels, their mesh quads and their area and line loads, deletes panels with their
 * openings and mesh, and copies selected panels. Most methods read the collections passed in
 * together with static state in ModelDrawer.GeometryPanelSettings, ModelSelector and
 * ModelDesigner. Vertex builders shift node slots 0 and 3 by DuNode1 and slots 1 and 2 by DuNode2,
 * and when the panel is extruded they offset by half a thickness along Normal.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using EventLoggerAndDebug;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Objects;
using Objects.Loads;
using Objects.Others;
using Objects.Template;
using UtilityLibrary;
using XNALibrary;
using XNALibrary.Geometry;
using XNALibrary.UIDeviceControl;
using Matematics = UtilityLibrary.Matematics;
using Tipi = UtilityLibrary.Tipi;

namespace ModelManagement.GeometryElementsOperations
{
    /// <summary>
    /// Stateless static helpers: every method works only on the collections and panels it receives
    /// plus the static selector, designer and drawer settings, so callers must keep those globals
    /// consistent before calling.
    /// </summary>
    public static class GeometryPanelOperations
    {
        /// <summary>
        /// Returns true when the panel was rejected as coincident and false when it was added, so a
        /// true result means "not inserted". On rejection the indirect selection is deleted from
        /// the collections in both branches, and a dialog appears only when showMessages is set.
        /// </summary>
        public static bool AddInCollection(ref ModelLibrary.Collections collections, GeometryPanel myGP, bool showMessages = true)
        {
            if (CatchSame(ref collections, myGP))
            {
                if (showMessages)
                {
                    // The message box runs through JobDialogs.Show as a lambda rather than being
                    // called directly.
                    JobDialogs.Show(() => MessageBoxWindow.Show("GeometryPanel is coincident with another existing GeometryPanel!", Software.NameHiStrA, MessageBoxButton.OK, MessageBoxImage.Hand));
                    // The same deletion runs in the silent branch below, so the showMessages flag
                    // only decides whether the dialog appears.
                    ModelSelector.DeleteElementsInCollectionsIndirectSelected(collections);
                    return true;
                }
                else
                {
                    ModelSelector.DeleteElementsInCollectionsIndirectSelected(collections);
                    return true;
                }
            }

            // The panel is inserted into the model before it is indexed anywhere else, so the
            // steps that follow see it already in collections.
            collections.GeometryPanels.Insert(myGP);
            // The key comes from the indirect-selection collection's own counter, not from
            // myGP.Key, so the panel can sit under a different key there than in the model.
            int key = ModelSelector.CollectionsIndirectSelected.GeometryPanels.newKey;
            // TryAdd leaves the indirect-selection collection unchanged if that key is already
            // taken.
            ModelSelector.CollectionsIndirectSelected.GeometryPanels.Collection.TryAdd(key, myGP);
            // Group membership is updated last, using the panel's key and element type after it
            // has been inserted.
            ModelManagement.ComputationalElementsOperations.GroupObjectOperations.AddInGroupObjects(collections, myGP.KeyGroupObjects, myGP.Key, myGP.TypeElem);
            return false;
        }

        /// <summary>
        /// Two panels count as coincident when their node-key arrays hold the same keys in any
        /// order, because both arrays are sorted before being compared position by position. For
        /// example, a candidate with keys {7,3,5,1} matches an existing panel with {5,1,7,3}, since
        /// both sort to {1,3,5,7}. The panel itself is not skipped, so this must run before the
        /// candidate is inserted, or it will match itself.
        /// </summary>
        public static bool CatchSame(ref ModelLibrary.Collections Collections, GeometryPanel geometryPanel)
        {
            //controllo che non ci siano elementi coincidenti

            if (Collections.GeometryPanels.Count == 0) return false;

            int[] myGPNode;
            GeometryPanel myGP_;
            // A scratch panel holds the candidate's sorted keys, which are computed once outside
            // the loop.
            GeometryPanel myGP = new GeometryPanel();
            myGP.NodeKeys = Matematics.Operations.OrdinaVettore(geometryPanel.NodeKeys);
            foreach (GeometryPanel _myGP in Collections.GeometryPanels.Collection.Values)
            {
                myGP_ = _myGP;
                myGPNode = new int[myGP_.NodeKeys.Length];
                // Each existing panel's keys are sorted the same way so the order in which nodes
                // were picked does not matter.
                myGPNode = Matematics.Operations.OrdinaVettore(myGP_.NodeKeys);
                bool isEqual = true;
                // The loop bound is the existing panel's key count, and the candidate's sorted
                // array is indexed with the same bound, so both panels are expected to have the
                // same number of keys.
                for (int i = 0; i < myGP_.NodeKeys.Length; i++)
                {
                    // The comparison keeps going over every position instead of breaking early;
                    // one mismatch is enough to make isEqual false.
                    isEqual = isEqual && myGPNode[i] == myGP.NodeKeys[i];
                }
                if (isEqual)
                    return true;
                myGPNode = null;
            }
            return false;
        }

        /// <summary>
        /// Returns the lowest node Z of the panel, for example 0 for nodes at heights 0, 0, 3 and
        /// 3. A panel with no node keys returns positive infinity.
        /// </summary>
        public static float GetMinimumLevel(ModelLibrary.Collections collections, GeometryPanel t)
        {
            float level = float.PositiveInfinity;
            foreach (int u in t.NodeKeys)
            {
                level = Math.Min(collections.Nodes.Get(u).GetAs<Node>().Point.Z, level);
            }
            return level;
        }

        /// <summary>
        /// Returns the highest node Z of the panel, for example 3 for nodes at heights 0, 0, 3 and
        /// 3. A panel with no node keys returns negative infinity.
        /// </summary>
        public static float GetMaximumLevel(ModelLibrary.Collections collections, GeometryPanel t)
        {
            float level = float.NegativeInfinity;
            foreach (int u in t.NodeKeys)
            {
                level = Math.Max(collections.Nodes.Get(u).GetAs<Node>().Point.Z, level);
            }
            return level;
        }

        /// <summary>
        /// Resets every setback of the panel to its base state. The face offsets DeltaA and DeltaB
        /// are taken from GetOffset, all six end extensions are set to zero, and both end normals
        /// are set to the alignment E3 axis. SetDefaultValues then recomputes the alignment from
        /// nodes 1 and 2.
        /// </summary>
        public static void ImpostaArretramenti(ModelLibrary.Collections c, GeometryPanel t)
        {
            t.DeltaA = t.GetOffset(true);
            t.DeltaB = t.GetOffset(false);
            t.DeltaEx1 = 0;
            t.DeltaEx1A = 0;
            t.DeltaEx1B = 0;
            t.DeltaEx2 = 0;
            t.DeltaEx2A = 0;
            t.DeltaEx2B = 0;
            t.Normals[0] = t.ReferenceSystemAlignmentE3;
            t.Normals[1] = t.ReferenceSystemAlignmentE3;

            SetDefaultValues(c, t);
        }

        /// <summary>
        /// Computes the setbacks at one end of _t, the end whose node lies at the shared point cs;
        /// _isCs1 is true when that is node 1. With ArretraPianoComputazionale the axis-line
        /// setback DeltaEx1 or DeltaEx2 is computed from where the offset reference lines meet.
        /// With ArretraFacceGeometriche the face-A and face-B setbacks are computed, their average
        /// overwrites that end's DeltaEx, and the end normal is set. Returns false only when the
        /// axis stage finds more than one meeting point; in that case the face stage does not run.
        /// </summary>
        private static bool ImpostaArretramenti(ModelLibrary.Collections c, ref List<GeometryPanel> listOfTraceInCs, ref GeometryPanel _t, Vector3 cs, bool _isCs1, float tolDist, float tolAlfa, bool ArretraPianoComputazionale, bool ArretraFacceGeometriche)
        {
            if (ArretraPianoComputazionale)
            {
                bool isOnLeft = false;
                Vector3 _p1 = Vector3.Zero;
                Vector3 _p2 = Vector3.Zero;
                // Besides returning the meeting points keyed by distance, this call fills _p1 and
                // _p2 with _t's reference line offset by DeltaModel, and these are the base points
                // for the projection below.
                SortedList<float, Vector3> listOfPoints = GetListOfPointsModel(c, ref listOfTraceInCs, cs, _t, _isCs1, ref _p1, ref _p2, ref isOnLeft, tolDist, tolAlfa);
                // No meeting point gives a zero setback at this end. Exactly one gives a projected
                // setback. More than one returns false and leaves that end's DeltaEx as it was.
                if (listOfPoints.Count > 0)
                {
                    //se l'ho trovato
                    if (listOfPoints.Count > 1)
                    {
                        //problemi
                        return false;
                    }
                    else
                    {
                        //calcolo l'offset
                        Vector3 _p = listOfPoints.First().Value;
                        Vector3 _delta;
                        if (_isCs1)
                        {
                            // For example, with E1 = (1,0,0), _p1 at the origin and the meeting
                            // point at (-0.3,0,0), DeltaEx1 becomes 0.3. A meeting point at
                            // (0.2,0,0) gives -0.2, so DeltaEx1 is positive when the point lies on
                            // the negative E1 side of _p1.
                            _delta = _p - _p1;
                            //se sono a sinistra il senso è positivo e quindi non devo invertire dei segni, se sono a destra il senso è negativo ma l'offset è sempre positivo e quindi devo invertire
                            _t.DeltaEx1 = -MyExtensions.ScalarProduct2D(_delta, _t.ReferenceSystemE1);
                        }
                        else
                        {
                            _delta = _p - _p2;
                            // At end 2 the sign is not flipped, so DeltaEx2 is positive when the
                            // meeting point lies on the positive E1 side of _p2.
                            _t.DeltaEx2 = MyExtensions.ScalarProduct2D(_delta, _t.ReferenceSystemE1);
                        }
                    }
                }
                else
                {
                    if (_isCs1)
                    {
                        _t.DeltaEx1 = 0;
                    }
                    else
                    {
                        _t.DeltaEx2 = 0;
                    }
                }
                listOfPoints = null;
            }

            if (ArretraFacceGeometriche)
            {
                //faccio anche per le facce
                Vector3 _p1A = Vector3.Zero;
                Vector3 _p2A = Vector3.Zero;
                Vector3 _p1B = Vector3.Zero;
                Vector3 _p2B = Vector3.Zero;
                Vector3? intersectionPointA = null;
                Vector3? intersectionPointB = null;
                // The face lists are keyed by the angle to each neighbouring panel rather than by
                // distance, so First and Last below select the smallest and the largest angle.
                SortedList<float, Vector3> listOfPointsA = GetListOfPointsFaceA(c, ref listOfTraceInCs, cs, _t, _isCs1, ref _p1A, ref _p2A, tolDist, tolAlfa);
                SortedList<float, Vector3> listOfPointsB = GetListOfPointsFaceB(c, ref listOfTraceInCs, cs, _t, _isCs1, ref _p1B, ref _p2B, tolDist, tolAlfa);
                if (listOfPointsA.Count > 0)
                {
                    //se l'ho trovato
                    if (_isCs1)
                    {
                        // At end 1, face A uses the neighbour with the smallest angle. At end 2 it
                        // uses the largest angle.
                        intersectionPointA = listOfPointsA.First().Value;
                        float distA = listOfPointsA.First().Key;
                    }
                    else
                    {
                        intersectionPointA = listOfPointsA.Last().Value;
                        float distA = listOfPointsA.Last().Key;
                    }
                }
                if (listOfPointsB.Count > 0)
                {
                    //se l'ho trovato
                    if (_isCs1)
                    {
                        // Face B takes the opposite extreme from face A: the largest angle at end
                        // 1 and the smallest at end 2.
                        intersectionPointB = listOfPointsB.Last().Value;
                        float distB = listOfPointsB.Last().Key;
                    }
                    else
                    {
                        intersectionPointB = listOfPointsB.First().Value;
                        float distB = listOfPointsB.First().Key;
                    }
                }

                if (intersectionPointA != null)
                {
                    //calcolo l'offset
                    if (_isCs1)
                    {
                        // The face setbacks use the same signed projection on E1 as the axis
                        // setback, measured from the face's own offset end point _p1A or _p2A.
                        Vector3 _deltaA = (Vector3)intersectionPointA - _p1A;
                        _t.DeltaEx1A = -MyExtensions.ScalarProduct2D(_deltaA, _t.ReferenceSystemE1);
                    }
                    else
                    {
                        Vector3 _deltaA = (Vector3)intersectionPointA - _p2A;
                        _t.DeltaEx2A = MyExtensions.ScalarProduct2D(_deltaA, _t.ReferenceSystemE1);
                    }
                }
                else
                {
                    // Without a face point the setback is zero and the point falls back to the
                    // face's own end point, so a point is still available for the normal computed
                    // below.
                    if (_isCs1)
                    {
                        _t.DeltaEx1A = 0;
                        intersectionPointA = _p1A;
                    }
                    else
                    {
                        _t.DeltaEx2A = 0;
                        intersectionPointA = _p2A;
                    }
                }

                if (intersectionPointB != null)
                {
                    //calcolo l'offset
                    if (_isCs1)
                    {
                        // Face B is measured from _p1B or _p2B, which are offset by DeltaB; with
                        // the same meeting point this can give a setback that differs from face A.
                        Vector3 _deltaB = (Vector3)intersectionPointB - _p1B;
                        _t.DeltaEx1B = -MyExtensions.ScalarProduct2D(_deltaB, _t.ReferenceSystemE1);
                    }
                    else
                    {
                        Vector3 _deltaB = (Vector3)intersectionPointB - _p2B;
                        _t.DeltaEx2B = MyExtensions.ScalarProduct2D(_deltaB, _t.ReferenceSystemE1);
                    }
                }
                else
                {
                    if (_isCs1)
                    {
                        _t.DeltaEx1B = 0;
                        intersectionPointB = _p1B;
                    }
                    else
                    {
                        _t.DeltaEx2B = 0;
                        intersectionPointB = _p2B;
                    }
                }

                listOfPointsA = null;
                listOfPointsB = null;
                ///
                /// uso la direzione per ridurre il valore di arretramento sul retro perche è il lato della faccia appena esterna
                /// mentre uso la direzione per aumentarla sulla faccia esterna perche è il lato della faccia appena interna
                /// 
                /// però non si vedono bene le aperture e quindi aumento tutto il pannello e le faccie mendiante eventuali arretramenti del modello
                if (_isCs1)
                {
                    // The end setback is the mean of the two face setbacks; for example, A = 0.1
                    // and B = 0.3 give DeltaEx1 = 0.2. The end normal is the unit vector from the
                    // face-A point to the face-B point, so it follows the line where the two faces
                    // are cut.
                    _t.DeltaEx1 = 0.5f * (_t.DeltaEx1A + _t.DeltaEx1B); /// l'esternoè il B e l'interno è l'A
                    _t.Normals[0] = Vector3.Normalize((Vector3)intersectionPointB - (Vector3)intersectionPointA);
                }
                else
                {
                    // Same as end 1, but the result is stored in DeltaEx2 and Normals[1].
                    _t.DeltaEx2 = 0.5f * (_t.DeltaEx2A + _t.DeltaEx2B); /// l'esterno è il B e l'interno è l'A
                    _t.Normals[1] = Vector3.Normalize((Vector3)intersectionPointB - (Vector3)intersectionPointA);
                }
            }
            return true;
        }

        /// <summary>
        /// Offsets _t's node 1 and node 2 along Normal by DeltaModel to form its reference line.
        /// Each other panel at cs whose angle exceeds tolAlfa has its own DeltaModel line
        /// intersected with that line. Each intersection is stored under its distance from _t's far
        /// end, which is node 2 when _isCs1 is true and node 1 otherwise. isOnLeft is derived from
        /// the smallest angle seen.
        /// </summary>
        private static SortedList<float, Vector3> GetListOfPointsModel(ModelLibrary.Collections c, ref List<GeometryPanel> listOfTraceInCs, Vector3 cs, GeometryPanel _t, bool _isCs1, ref Vector3 _p1, ref Vector3 _p2, ref bool isOnLeft, float tolDist, float tolAlfa)
        {
            SortedList<float, Vector3> listOfPoints = new SortedList<float, Vector3>();

            Vector3 trP_1 = _t.GetNode(c, 1).Point;
            Vector3 trP_2 = _t.GetNode(c, 2).Point;
            float dist;
            float dSpess = _t.DeltaModel;
            Vector3 n = _t.Normal;
            n *= dSpess;
            _p1 = trP_1 + n;
            _p2 = trP_2 + n;
            float allAlfa = float.MaxValue;

            foreach (GeometryPanel tr in listOfTraceInCs)
            {
                // Tells GetAlfa which end of tr touches cs: true when tr's node 1 is within
                // tolDist of the shared point.
                bool PtCsIsTheSameP1 = Vector3.Distance(tr.GetNode(c, 1).Point, cs) < tolDist;

                // Reference comparison, so _t is skipped even though it is also in the list of
                // panels at cs.
                if (_t != tr)
                {
                    float alfa = GetAlfa(c, _t, tr, _isCs1, PtCsIsTheSameP1);
                    // The minimum is taken over every other panel, including those that the
                    // tolAlfa test below then skips.
                    allAlfa = Math.Min(allAlfa, alfa);
                    // GetAlfa returns angles in [0, 2π), so this skips neighbours whose direction
                    // from cs is within tolAlfa of _t's own direction, such as a panel folding
                    // back along _t.
                    if (Math.Abs(alfa) > tolAlfa)
                    {
                        //calcolo l'intersezione
                        dSpess = tr.DeltaModel;
                        n = tr.Normal;
                        n *= dSpess;
                        Vector3 p3 = tr.GetNode(c, 1).Point + n;
                        Vector3 p4 = tr.GetNode(c, 2).Point + n;

                        Vector3 _pInt = Vector3.Zero;
                        // Both segments use the Internal interval option, so only intersections
                        // that the helper accepts under that option are kept.
                        if (Matematics.Operations.FindIntersectionTwoLines(p3, p4, _p1, _p2, out _pInt, Tipi.IntervalEnum.Internal, Tipi.IntervalEnum.Internal, -1))
                        {
                            //calcolo la distanza dal cs
                            if (_isCs1)
                            {
                                dist = Vector3.Distance(_pInt, trP_2);
                            }
                            else
                            {
                                dist = Vector3.Distance(_pInt, trP_1);
                            }
                            //se non esiste una trave più vicina a questa allora inserisco
                            if (!listOfPoints.ContainsKey(dist))
                            {
                                if (listOfPoints.Count > 0)
                                {
                                    if (Math.Abs(listOfPoints.Last().Key - dist) > tolDist)
                                    {
                                        if (listOfPoints.Count > 0)
                                            listOfPoints.Add(dist, _pInt);
                                    }
                                }
                                else if (listOfPoints.Count == 0)
                                {
                                    listOfPoints.Add(dist, _pInt);
                                }
                            }
                        }
                    }
                }
            }
            // isOnLeft is true when every neighbour lies more than half a turn counterclockwise.
            // It is also true when there are no neighbours, because allAlfa then stays at
            // float.MaxValue.
            if (allAlfa > Math.PI)
            {
                isOnLeft = true;
            }
            else
            {
                isOnLeft = false;
            }
            return listOfPoints;
        }

        /// <summary>
        /// Builds the three points for the planar angle at the shared point. The vertex is t1's end
        /// at cs, the first arm runs to t1's far node, and the second arm runs to t2's node that is
        /// not at cs. When t2's node 1 is at cs, node 2 is used as that node.
        /// </summary>
        private static float GetAlfa(ModelLibrary.Collections c, GeometryPanel t1, GeometryPanel t2, bool t1_isCs1, bool t2_isCs1_)
        {
            Vector3 p1, p2;
            if (t1_isCs1)
            {
                p1 = t1.GetNode(c, 2).Point;
                p2 = t1.GetNode(c, 1).Point;
            }
            else
            {
                p1 = t1.GetNode(c, 1).Point;
                p2 = t1.GetNode(c, 2).Point;
            }
            Vector3 p3;
            if (t2_isCs1_)
            {
                p3 = t2.GetNode(c, 2).Point;
            }
            else
            {
                p3 = t2.GetNode(c, 1).Point;
            }

            return GetAlfa(p1, p2, p3);
        }
        /// <summary>
        /// Returns the counterclockwise angle in the XY plane from direction p2→p1 to direction
        /// p2→p3, in [0, 2π); Z is dropped first, so the angle is taken in plan. For example, with
        /// p2 at the origin, p1 = (1,0) and p3 = (0,1), the dot product is 0, the cross Z is +1 and
        /// the angle is π/2. With p3 = (0,-1) the cross Z is -1, giving 2π - π/2 = 3π/2.
        /// </summary>
        private static float GetAlfa(Vector3 p1, Vector3 p2, Vector3 p3)
        {
            float alfa = 0;
            Vector3 d1 = p1 - p2;
            Vector3 d2 = p3 - p2;
            d1.Z = 0;
            d2.Z = 0;
            d1.Normalize();
            d2.Normalize();
            var _dotProduct = Vector3.Dot(d1, d2);
            var _z = Vector3.Cross(d1, d2).Z;
            alfa = (float)Math.Acos(_dotProduct);
            if (_z < 0) alfa = MathHelper.TwoPi - alfa;
            return alfa;
        }

        /// <summary>
        /// Offsets _t's reference line by DeltaA to get face A, then intersects it with the
        /// matching face of each neighbour above tolAlfa. Entries are keyed by angle. A neighbour
        /// with no intersection still contributes an entry at face A's own end point at cs, so the
        /// projected setback from that entry is zero. When two neighbours give the same angle, the
        /// first one is kept.
        /// </summary>
        private static SortedList<float, Vector3> GetListOfPointsFaceA(ModelLibrary.Collections c, ref List<GeometryPanel> listOfTraceInCs,
                                                                            Vector3 cs, GeometryPanel _t, bool _isCs1,
                                                                            ref Vector3 _p1A, ref Vector3 _p2A, float tolDist, float tolAlfa)
        {
            SortedList<float, Vector3> listOfPoints = new SortedList<float, Vector3>();
            float dSpess = _t.DeltaA;
            Vector3 n = _t.Normal;
            n *= dSpess;
            _p1A = _t.GetNode(c, 1).Point + n;
            _p2A = _t.GetNode(c, 2).Point + n;
            foreach (GeometryPanel tr in listOfTraceInCs)
            {
                if (_t != tr)
                {
                    bool PtCsIsTheSameP1A = Vector3.Distance(tr.GetNode(c, 1).Point, cs) < tolDist;
                    float alfa = GetAlfa(c, _t, tr, _isCs1, PtCsIsTheSameP1A);
                    if (Math.Abs(alfa) > tolAlfa)
                    {
                        // vedo se provengono intersezioni
                        //prendo le facce di tr bastata sul facciale di provenienza
                        if (_isCs1)
                        {
                            // The neighbour face on the same side as _t's face A depends on the
                            // end and on which end of tr touches cs. At end 1 it is tr's B face
                            // when tr starts at cs and its A face otherwise; end 2 uses the
                            // reverse choice.
                            if (PtCsIsTheSameP1A) dSpess = tr.DeltaB;
                            else dSpess = tr.DeltaA;
                        }
                        else
                        {
                            if (PtCsIsTheSameP1A) dSpess = tr.DeltaA;
                            else dSpess = tr.DeltaB;
                        }
                        n = tr.Normal;
                        n *= dSpess;
                        var _p1A_tr = tr.GetNode(c, 1).Point + n;
                        var _p2A_tr = tr.GetNode(c, 2).Point + n;
                        Vector3 _pInt = Vector3.Zero;
                        if (Matematics.Operations.FindIntersectionTwoLines(_p1A_tr, _p2A_tr, _p1A, _p2A, out _pInt, Tipi.IntervalEnum.Internal, Tipi.IntervalEnum.Internal, -1))
                        {
                            if (!listOfPoints.ContainsKey(alfa))
                            {
                                listOfPoints.Add(alfa, _pInt);
                            }
                        }
                        else
                        {
                            // The fallback point equals face A's end point at cs, so in
                            // ImpostaArretramenti the delta for this entry is zero.
                            if (_isCs1)
                                _pInt = _p1A;
                            else
                                _pInt = _p2A;
                            if (!listOfPoints.ContainsKey(alfa))
                            {
                                listOfPoints.Add(alfa, _pInt);
                            }
                        }
                    }
                }
            }
            return listOfPoints;
        }

        /// <summary>
        /// Mirror of GetListOfPointsFaceA for face B: _t is offset by DeltaB, and the neighbour
        /// face choice is swapped so the matching side is used.
        /// </summary>
        private static SortedList<float, Vector3> GetListOfPointsFaceB(ModelLibrary.Collections c, ref List<GeometryPanel> listOfTraceInCs,
                                                                         Vector3 cs, GeometryPanel _t, bool _isCs1,
                                                                        ref Vector3 _p1B, ref Vector3 _p2B, float tolDist, float tolAlfa)
        {
            SortedList<float, Vector3> listOfPoints = new SortedList<float, Vector3>();
            float dSpess = _t.DeltaB;
            Vector3 n = _t.Normal;
            n *= dSpess;
            _p1B = _t.GetNode(c, 1).Point + n;
            _p2B = _t.GetNode(c, 2).Point + n;

            foreach (GeometryPanel tr in listOfTraceInCs)
            {
                if (_t != tr)
                {

                    bool PtCsIsTheSameP1B = Vector3.Distance(tr.GetNode(c, 1).Point, cs) < tolDist;
                    float alfa = GetAlfa(c, _t, tr, _isCs1, PtCsIsTheSameP1B);
                    if (Math.Abs(alfa) > tolAlfa)
                    {
                        //vedo se provengono intersezioni
                        ////prendo le facce di tr bastata sul facciale di provenienza
                        if (_isCs1)
                        {
                            // At end 1, tr's A face is used when tr starts at cs and its B face
                            // otherwise; end 2 uses the reverse choice.
                            if (PtCsIsTheSameP1B) dSpess = tr.DeltaA;
                            else dSpess = tr.DeltaB;
                        }
                        else
                        {
                            if (PtCsIsTheSameP1B) dSpess = tr.DeltaB;
                            else dSpess = tr.DeltaA;
                        }
                        n = tr.Normal;
                        n *= dSpess;
                        var _p1B_tr = tr.GetNode(c, 1).Point + n;
                        var _p2B_tr = tr.GetNode(c, 2).Point + n;
                        Vector3 _pInt = Vector3.Zero;
                        if (Matematics.Operations.FindIntersectionTwoLines(_p1B_tr, _p2B_tr, _p1B, _p2B, out _pInt, Tipi.IntervalEnum.Internal, Tipi.IntervalEnum.Internal, -1))
                        {
                            if (!listOfPoints.ContainsKey(alfa))
                            {
                                listOfPoints.Add(alfa, _pInt);
                            }
                        }
                        else
                        {
                            // As for face A, a missing intersection falls back to face B's own end
                            // point at cs, which gives a zero setback.
                            if (_isCs1)
                                _pInt = _p1B;
                            else
                                _pInt = _p2B;
                            if (!listOfPoints.ContainsKey(alfa))
                            {
                                listOfPoints.Add(alfa, _pInt);
                            }
                        }
                    }
                }
            }
            return listOfPoints;
        }

        /// <summary>
        /// Finds the nearest visible panel hit by the ray and returns it together with its
        /// distance. When nothing is hit, both outputs stay null and the method returns false.
        /// </summary>
        public static bool CatchNearRayIntersected(ModelLibrary.Collections Collections, Camera _camera, Ray Ray, out GeometryPanel GeometryPanel, out float? Distance)
        {
            float? DistanceCurrent;
            float? MinDistance;
            bool found = false;
            GeometryPanel = null;
            Distance = null;
            // Nothing is pickable while panels are hidden globally, so the method exits before
            // doing any work.
            if (!ModelDrawer.GeometryPanelSettings.IsVisible) return found;

            // Ray is a value type passed by copy, so this normalizes only the local copy. The
            // distances reported are then measured in world units along a unit direction.
            Ray.Direction.Normalize();

            MinDistance = null;
            DistanceCurrent = null;
            int myKey = 0;

            // With a parallelism degree of 1 the iterations never run concurrently, which is what
            // lets the lambda update found, MinDistance, myKey and DistanceCurrent without
            // locking. Raising this value would require synchronizing those variables.
            int maxDegreeOfParallelism = 1;

            Parallel.ForEach(Collections.GeometryPanels.Collection.Values, new ParallelOptions { MaxDegreeOfParallelism = maxDegreeOfParallelism },
                (_obj, loopState) =>
                {
                    GeometryPanel g = _obj;
                    if (IsVisible(Collections, _camera, g) && IsRayIntersect(Collections, g, Ray, out DistanceCurrent))
                    {
                        found = true;
                        // The strict less-than keeps the first panel found when two panels are hit
                        // at equal distance.
                        if (!MinDistance.HasValue || DistanceCurrent < MinDistance)
                        {
                            MinDistance = DistanceCurrent;
                            myKey = g.Key;
                        }
                    }
                    return;
                });

            if (found)
            {
                // The result is read back from the collection by the winning key rather than from
                // the loop variable.
                GeometryPanel = Collections.GeometryPanels.Get(myKey).GetAs<GeometryPanel>();
                Distance = MinDistance;
            }
            return found;
        }

        /// <summary>
        /// Collects every visible panel hit by the ray, in visiting order and not sorted by
        /// distance. The output list is always set, and it is empty when nothing is hit.
        /// </summary>
        public static bool CatchListRayIntersected(ModelLibrary.Collections Collections, Camera _camera, Ray Ray, out List<GeometryPanel> GeometryPanels)
        {
            float? DistanceCurrent;
            Ray.Direction.Normalize();
            bool found = false;
            GeometryPanels = null;
            List<GeometryPanel> _geometryPanels = new List<GeometryPanel>();
            DistanceCurrent = null;

            // A degree of 1 keeps the List.Add calls in the lambda sequential; List is not
            // thread-safe, so a higher degree would need a concurrent collection.
            int maxDegreeOfParallelism = 1;


            Parallel.ForEach(from GeometryPanel e in Collections.GeometryPanels.Collection.Values
                             select e, new ParallelOptions { MaxDegreeOfParallelism = maxDegreeOfParallelism },
                (_obj, loopState) =>
                {
                    GeometryPanel g = _obj;
                    if (IsVisible(Collections, _camera, g) && IsRayIntersect(Collections, g, Ray, out DistanceCurrent))
                    {
                        found = true;
                        _geometryPanels.Add(g);
                    }
                    return;
                });

            GeometryPanels = _geometryPanels;
            return found;
        }

        public static bool IsVisible(ModelLibrary.Collections Collections, Camera Camera, GeometryPanel GP)
        {
            return IsVisible(Collections, Camera.ViewDirection, GP);
        }

        /// <summary>
        /// A panel is visible only when panels are shown globally and the panel's own Visible flag
        /// is set. In View3D it is then hidden when two or more of its four nodes lie outside the
        /// band between the bottom and top drawing planes; one node outside still leaves it
        /// visible. In views that are not 3D, the same test applies, but a hidden panel is shown
        /// again if the segment from node 1 to node 2 crosses the top plane. Other 3D views skip
        /// the plane tests.
        /// </summary>
        public static bool IsVisible(ModelLibrary.Collections Collections, Tipi.ViewDirectionEnum ViewDirection, GeometryPanel GP)
        {
            bool isVisible = ModelDrawer.GeometryPanelSettings.IsVisible && GP.Visible;

            if (isVisible)
            {
                if (ViewDirection == Tipi.ViewDirectionEnum.View3D)
                {
                    bool areInside = true;
                    int trueCount = 0;
                    // Indexes NodeKeys 0 to 3, so the panel must have at least four node keys.
                    // trueCount counts the nodes that are outside the band.
                    for (int i = 0; i < 4; i++)
                    {
                        if (DrawingPlane.PointIsBetwenBottomAndTopDrawingPlane(Collections.Nodes.Collection[GP.NodeKeys[i]].Point, false, false))
                        {
                            areInside = areInside;
                        }
                        else
                        {
                            areInside = false && areInside;
                            trueCount += 1;
                        }
                    }

                    // trueCount greater than 1 already implies that areInside is false, so the
                    // count alone decides.
                    if (!areInside && trueCount > 1) isVisible = false;

                }
                else if (!Tipi.ViewDirectionManager.Is3Dview(ViewDirection))
                {
                    bool areInside = true;
                    int trueCount = 0;
                    for (int i = 0; i < 4; i++)
                    {
                        if (DrawingPlane.PointIsBetwenBottomAndTopDrawingPlane(Collections.Nodes.Collection[GP.NodeKeys[i]].Point, false, false))
                        {
                            areInside = areInside;
                        }
                        else
                        {
                            areInside = false && areInside;
                            trueCount += 1;
                        }
                    }

                    if (!areInside && trueCount > 1) isVisible = false;

                    // The top-plane test uses only the first edge, from NodeKey1 to NodeKey2, and
                    // runs only when the band test has hidden the panel.
                    if (!isVisible && Matematics.Operations.IsIntersectWithPlane(DrawingPlane.TopPlane, Collections.Nodes.Collection[GP.NodeKey1].Point, Collections.Nodes.Collection[GP.NodeKey2].Point))
                    {
                        isVisible = true;
                    }
                }
            }
            return isVisible;
        }

        /// <summary>
        /// Draws the panel's local axes with a length of 20% of the shorter of edges p1–p2 and
        /// p2–p3; for example, edges of 5 and 3 give axes of 0.6. When panels are extruded, the
        /// axes are shifted 0.55 of the thickness along Normal, just past the half-thickness face.
        /// </summary>
        public static void DrawReferenceSystem(ref ModelLibrary.Collections Collections, GeometryPanel g)
        {
            float Length = 0;
            Vector3 p1 = Collections.Nodes.Collection[g.NodeKeys[0]].Point;
            Vector3 p2 = Collections.Nodes.Collection[g.NodeKeys[1]].Point;
            Vector3 p3 = Collections.Nodes.Collection[g.NodeKeys[2]].Point;

            Length = Math.Min((p3 - p2).Length(), (p2 - p1).Length()) * 0.2f;
            Vector3 Shift = Vector3.Zero;
            if (ModelDrawer.GeometryPanelSettings.IsExtruded)
                Shift = Vector3.Multiply(g.Normal, 0.55f * g.Thickness);
            ModelDrawer.DrawReferenceSystem(g.ReferenceSystem, Shift, Length);
        }

        internal static void UpdateFaces(ModelLibrary.Collections _collections, GeometryPanel geometryPanel)
        {

        }

        /// <summary>
        /// Draws a preview panel while the designer has exactly one node placed. The rubber-band
        /// point p2 comes from the current snap and is forced to p1's height. The vertical extent
        /// comes from grid levels: in View3D the current grid coordinates are used, and in other
        /// views the levels at or below and above p2.Z. If no upper level lies above the lower one,
        /// nothing is drawn.
        /// </summary>
        internal static void DrawGeometryPanelBy2Points(ref GraphicsDevice _dev, ref Camera _camera, ref ModelLibrary.Collections Collections)
        {
            //se ho già un nodo
            if (ModelDesigner.Nodes.Count == 1)
            {
                Microsoft.Xna.Framework.Vector3 p1 = ModelDesigner.Nodes.Collection.First().Value.GetAs<Node>().Point;
                Microsoft.Xna.Framework.Vector3 p2 = ModelSnapOperations.SnapFound.Point;
                p2.Z = p1.Z;
                //trovo i livelli disponibili
                Objects.Object.GridCoordinate gcMin = new Objects.Object.GridCoordinate();
                Objects.Object.GridCoordinate gcMax = new Objects.Object.GridCoordinate();
                if (_camera.ViewDirection == Tipi.ViewDirectionEnum.View3D)
                {
                    gcMin = ModelManagement.ModelGridOperations.GetCurrentGridCoordinate(Tipi.DirectionEnum.Y, true);
                    gcMax = ModelManagement.ModelGridOperations.GetCurrentGridCoordinate(Tipi.DirectionEnum.Y, false);
                }
                else
                {
                    gcMin = ModelManagement.ModelGridOperations.GetGridCoordinateEqualOrLowerThan(Collections, Tipi.DirectionEnum.Y, p2.Z);
                    gcMax = ModelManagement.ModelGridOperations.GetGridCoordinateUpperThan(Collections, Tipi.DirectionEnum.Y, p2.Z);
                }
                if (gcMax.Coordinate <= gcMin.Coordinate) return;

                float level = gcMax.Coordinate;
                // When p2.Z is within ToleranceNode above gcMin, or below it, the base moves to
                // gcMin and the top edge goes to gcMax. The next branch puts the base at gcMax and
                // the other edge at gcMin. If neither test applies, the height is set to the
                // horizontal length p1–p2.
                if (p2.Z - gcMin.Coordinate < Matematics.Operations.ToleranceNode)
                {
                    p1.Z = gcMin.Coordinate;
                    p2.Z = gcMin.Coordinate;
                    level = gcMax.Coordinate;
                }
                else if (p2.Z - gcMax.Coordinate < Matematics.Operations.ToleranceNode)
                {
                    p1.Z = gcMax.Coordinate;
                    p2.Z = gcMax.Coordinate;
                    level = gcMin.Coordinate;
                }
                else
                {
                    level = (p2 - p1).Length();
                }
                // p3 and p4 sit above p2 and p1 at the chosen level, so p1, p2, p3 and p4 form a
                // vertical rectangle.
                Microsoft.Xna.Framework.Vector3 p3 = new Microsoft.Xna.Framework.Vector3(p2.X, p2.Y, level);
                Microsoft.Xna.Framework.Vector3 p4 = new Microsoft.Xna.Framework.Vector3(p1.X, p1.Y, level);

                //CREO GEOMETRYPANEL IN TEMPORARY
                GeometryPanel myGP = new GeometryPanel();
                // The preview frame has its origin at p1, x along p1→p2, y toward p4, and z as
                // their cross product, which makes z the face normal.
                Microsoft.Xna.Framework.Vector3 o = p1;
                Microsoft.Xna.Framework.Vector3 xAxis = p2 - p1;
                Microsoft.Xna.Framework.Vector3 yAxis = p4 - p1;
                xAxis.Normalize();
                yAxis.Normalize();
                Microsoft.Xna.Framework.Vector3 zAxis = Microsoft.Xna.Framework.Vector3.Cross(xAxis, yAxis);
                zAxis.Normalize();
                myGP.ReferenceSystem.Set(xAxis, yAxis, zAxis, o);
                // Uses the designer's material, the same horizontal alignment for both ends and
                // the same thickness for both sides.
                myGP.SetProperties(ModelDesigner.MasonryMaterialKey,p1, p2, ModelDesigner.HorizzontalAlignment, ModelDesigner.HorizzontalAlignment, ModelDesigner.GeomPanelThickness, ModelDesigner.GeomPanelThickness);

                // The front face is built with DxFace true and the back face with false. The loop
                // then closes the slab with four side patches that join vertex i to vertex j on
                // both faces, where j wraps from 3 to 0.
                Vector3[] verts = GetPatchVertices(myGP, p1, p2, p3, p4, true);
                Polyline.Draw(ref verts, true, Microsoft.Xna.Framework.Color.Black);
                Patch.Draw(ref verts, ModelDrawer.GeometryPanelSettings.Color, ModelDrawer.GeometryPanelSettings.Alpha, true);
                Vector3[] verts2 = GetPatchVertices(myGP, p1, p2, p3, p4, false);
                Polyline.Draw(ref verts2, true, Microsoft.Xna.Framework.Color.Black);
                Patch.Draw(ref verts2, ModelDrawer.GeometryPanelSettings.Color, ModelDrawer.GeometryPanelSettings.Alpha, false);
                for (int i = 0; i < 4; i++)
                {
                    int j = (i + 1) > 3 ? 0 : (i + 1);
                    Patch.Draw(verts[i], verts2[i], verts2[j], verts[j], ModelDrawer.GeometryPanelSettings.Color, ModelDrawer.GeometryPanelSettings.Alpha);
                }
                verts = null;
                verts2 = null;
            }
        }

        /// <summary>
        /// If the panel has generated mesh quads and the model holds any quads, the mesh is drawn
        /// instead of the panel itself. Otherwise both panel faces and, when extruded, four grey
        /// side faces are drawn in two passes: first the fills without borders, then the borders
        /// without fills. This puts every outline on top of all the faces. Node markers are added
        /// when exactly one element is selected.
        /// </summary>
        public static void DrawInView3D(ref GraphicsDevice _dev, ref Camera _camera, ref ModelLibrary.Collections Collections, GeometryPanel g, Microsoft.Xna.Framework.Color BodyColor, float Alpha, Microsoft.Xna.Framework.Color ColorBorder, float ThicknessBorder, Tipi.ModeOfUseEnum modeOfUse)
        {
            Color alphaGreyColor = Color.Gray * Alpha;
            BodyColor *= Alpha;
            Vector4? gouraudColor = null;
            if (g.QuadKeys.Count > 0 && Collections.Quads.Count > 0)
            {
                // Alpha was already applied above, so in the mesh branch the body colour is scaled
                // by Alpha squared; for example, Alpha 0.5 gives 0.25.
                BodyColor *= Alpha;
                //se ho generato la mesh quindi ho computazionale disegno quella, la faccia sopra e sotto in colore normale e le facce laterali in grigiochiaro
                //l'aggiungo solo per visualizzazione GUI
                foreach (int key1 in g.QuadKeys)
                {
                    Quad q = Collections.Quads.Get(key1).GetAs<Quad>();
                    //faccia 1
                    q.DrawPatch(BodyColor, ColorBorder, ThicknessBorder, 0, 1, 2, 3, ModelDrawer.GeometryPanelSettings.IsExtruded, false, 0f, false, gouraudColor);
                    //faccia 2
                    q.DrawPatch(BodyColor, ColorBorder, ThicknessBorder, 3, 2, 1, 0, ModelDrawer.GeometryPanelSettings.IsExtruded, false, 0f, false, gouraudColor);
                    // gouraudColor is always null in this method, so the grey quad sides depend
                    // only on the extruded setting.
                    if (ModelDrawer.GeometryPanelSettings.IsExtruded || gouraudColor != null)
                    {
                        for (int i = 0; i < 4; i++)
                        {
                            int j = ((i + 1) == 4 ? 0 : (i + 1));
                            q.DrawPatch(alphaGreyColor, ColorBorder, i, j, false, 0, false, ThicknessBorder, false);
                        }
                    }
                }
            }
            else
            {
                //faccia 1
                GeometryPanelOperations.DrawGeometryPanelPatch(ref _dev, ref _camera, ref Collections, g, BodyColor, ColorBorder, ThicknessBorder, 0, 1, 2, 3, false, true);
                //faccia 2
                GeometryPanelOperations.DrawGeometryPanelPatch(ref _dev, ref _camera, ref Collections, g, BodyColor, ColorBorder, ThicknessBorder, 3, 2, 1, 0, false, true);

                if (ModelDrawer.GeometryPanelSettings.IsExtruded)
                {
                    //laterali grigi
                    GeometryPanelOperations.DrawGeometryPanelPatch(ref _dev, ref _camera, ref Collections, g, alphaGreyColor, ColorBorder, ThicknessBorder, 0, 1, g.DuNode1(), g.DuNode2(), false, true);
                    GeometryPanelOperations.DrawGeometryPanelPatch(ref _dev, ref _camera, ref Collections, g, alphaGreyColor, ColorBorder, ThicknessBorder, 1, 2, g.DuNode2(), g.DuNode2(), false, true);
                    GeometryPanelOperations.DrawGeometryPanelPatch(ref _dev, ref _camera, ref Collections, g, alphaGreyColor, ColorBorder, ThicknessBorder, 2, 3, g.DuNode2(), g.DuNode1(), false, true);
                    GeometryPanelOperations.DrawGeometryPanelPatch(ref _dev, ref _camera, ref Collections, g, alphaGreyColor, ColorBorder, ThicknessBorder, 3, 0, g.DuNode1(), g.DuNode1(), false, true);

                }

                //faccia 1
                GeometryPanelOperations.DrawGeometryPanelPatch(ref _dev, ref _camera, ref Collections, g, BodyColor, ColorBorder, ThicknessBorder, 0, 1, 2, 3, true, false);
                //faccia 2
                GeometryPanelOperations.DrawGeometryPanelPatch(ref _dev, ref _camera, ref Collections, g, BodyColor, ColorBorder, ThicknessBorder, 3, 2, 1, 0, true, false);

                if (ModelDrawer.GeometryPanelSettings.IsExtruded)
                {
                    //laterali grigi
                    GeometryPanelOperations.DrawGeometryPanelPatch(ref _dev, ref _camera, ref Collections, g, alphaGreyColor, ColorBorder, ThicknessBorder, 0, 1, g.DuNode1(), g.DuNode2(), true, false);
                    GeometryPanelOperations.DrawGeometryPanelPatch(ref _dev, ref _camera, ref Collections, g, alphaGreyColor, ColorBorder, ThicknessBorder, 1, 2, g.DuNode2(), g.DuNode2(), true, false);
                    GeometryPanelOperations.DrawGeometryPanelPatch(ref _dev, ref _camera, ref Collections, g, alphaGreyColor, ColorBorder, ThicknessBorder, 2, 3, g.DuNode2(), g.DuNode1(), true, false);
                    GeometryPanelOperations.DrawGeometryPanelPatch(ref _dev, ref _camera, ref Collections, g, alphaGreyColor, ColorBorder, ThicknessBorder, 3, 0, g.DuNode1(), g.DuNode1(), true, false);
                }
            }

            if (ModelSelector.NumOfElementsSelected == 1)
            {
                NodeOperations.Draw(g.NodeKeys, g.Selected);
            }
        }

        /// <summary>
        /// Textured rendering: both faces are filled with the texture without outlines, and the
        /// four thickness strips are drawn in SectionColor with outline and fill. Node markers are
        /// always drawn.
        /// </summary>
        public static void DrawInView3D(ref GraphicsDevice _dev, ref Camera _camera, ref ModelLibrary.Collections Collections, GeometryPanel g, Texture2D texture, float scaleFactorTexture, Microsoft.Xna.Framework.Color SectionColor, Microsoft.Xna.Framework.Color ColorBorder, float ThicknessBorder)
        {
            DrawGeometryPanelPatch(ref _dev, ref _camera, ref Collections, g, texture, scaleFactorTexture, ColorBorder, ThicknessBorder, 2, 3, 0, 1);
            DrawGeometryPanelPatch(ref _dev, ref _camera, ref Collections, g, texture, scaleFactorTexture, ColorBorder, ThicknessBorder, 3, 2, 1, 0);
            GeometryPanelOperations.DrawGeometryPanelPatch(ref _dev, ref _camera, ref Collections, g, SectionColor, ColorBorder, ThicknessBorder, 0, 1, g.DuNode1(), g.DuNode2(), true, true);
            GeometryPanelOperations.DrawGeometryPanelPatch(ref _dev, ref _camera, ref Collections, g, SectionColor, ColorBorder, ThicknessBorder, 1, 2, g.DuNode2(), g.DuNode2(), true, true);
            GeometryPanelOperations.DrawGeometryPanelPatch(ref _dev, ref _camera, ref Collections, g, SectionColor, ColorBorder, ThicknessBorder, 2, 3, g.DuNode2(), g.DuNode1(), true, true);
            GeometryPanelOperations.DrawGeometryPanelPatch(ref _dev, ref _camera, ref Collections, g, SectionColor, ColorBorder, ThicknessBorder, 3, 0, g.DuNode1(), g.DuNode1(), true, true);
            NodeOperations.Draw(g.NodeKeys);
        }

        /// <summary>
        /// In this view only the thickness strip along the edge from node 2 to node 3 is drawn,
        /// filled and outlined, with the body colour scaled by Alpha.
        /// </summary>
        public static void DrawInViewXY(ref GraphicsDevice _dev, ref Camera _camera, ref ModelLibrary.Collections Collections, GeometryPanel g, Microsoft.Xna.Framework.Color BodyColor, float Alpha, Microsoft.Xna.Framework.Color ColorBorder, float ThicknessBorder)
        {
            BodyColor *= Alpha;
            GeometryPanelOperations.DrawGeometryPanelPatch(ref _dev, ref _camera, ref Collections, g, BodyColor, ColorBorder, ThicknessBorder, 2, 3, g.DuNode2(), g.DuNode1(), true, true);
            NodeOperations.Draw(g.NodeKeys);
        }

        /// <summary>
        /// Draws one thickness strip between two nodes; DrawBorder and DrawPatch let callers split
        /// the outline and the fill into separate passes.
        /// </summary>
        internal static void DrawGeometryPanelPatch(ref GraphicsDevice _dev, ref Camera _camera, ref ModelLibrary.Collections Collections, GeometryPanel g, Microsoft.Xna.Framework.Color BodyColor, Microsoft.Xna.Framework.Color ColorBorder, float ThicknessBorder, int NodeKey1, int NodeKey2, Vector3 Du1, Vector3 Du2, bool DrawBorder, bool DrawPatch)
        {
            Vector3[] verts = GetGeometryPanelPatchVertices(ref Collections, g, NodeKey1, NodeKey2, Du1, Du2);
            if (DrawBorder) Polyline.Draw(ref verts, true, ColorBorder);
            if (DrawPatch) Patch.Draw(ref verts, BodyColor, 1f, true);
            verts = null;
        }

        /// <summary>
        /// Builds the strip that spans the panel's thickness between two nodes, shifted by Du1 and
        /// Du2. Points 0 and 1 lie half of GetThickness(key, false) below the mid-plane along
        /// Normal, and points 2 and 3 lie half of GetThickness(key, true) above it. For example, a
        /// false-side thickness of 0.3 puts points 0 and 1 at -0.15 along Normal.
        /// </summary>
        internal static Vector3[] GetGeometryPanelPatchVertices(ref ModelLibrary.Collections Collections, GeometryPanel g, int NodeKey1, int NodeKey2, Vector3 Du1, Vector3 Du2)
        {
            //sono 4 ma i nodi sono 2
            //devo capire se quello che ho sovrapposto al piano è di testa o di coda
            //in base a quella cosa sposto o in avanti o indietro i nodi
            Vector3[] points = new Vector3[4];
            points[0] = Microsoft.Xna.Framework.Vector3.Add(Collections.Nodes.Collection[g.NodeKeys[NodeKey1]].Point, Du1);
            points[0] = Microsoft.Xna.Framework.Vector3.Add(points[0], Vector3.Multiply(g.Normal, -0.5f * g.GetThickness(NodeKey1, false)));

            points[1] = Microsoft.Xna.Framework.Vector3.Add(Collections.Nodes.Collection[g.NodeKeys[NodeKey2]].Point, Du2);
            points[1] = Microsoft.Xna.Framework.Vector3.Add(points[1], Vector3.Multiply(g.Normal, -0.5f * g.GetThickness(NodeKey2, false)));

            points[2] = Microsoft.Xna.Framework.Vector3.Add(Collections.Nodes.Collection[g.NodeKeys[NodeKey2]].Point, Du2);
            points[2] = Microsoft.Xna.Framework.Vector3.Add(points[2], Vector3.Multiply(g.Normal, 0.5f * g.GetThickness(NodeKey2, true)));

            points[3] = Microsoft.Xna.Framework.Vector3.Add(Collections.Nodes.Collection[g.NodeKeys[NodeKey1]].Point, Du1);
            points[3] = Microsoft.Xna.Framework.Vector3.Add(points[3], Vector3.Multiply(g.Normal, 0.5f * g.GetThickness(NodeKey1, true)));

            return points;
        }

        /// <summary>
        /// Textured strip between two nodes that uses the single Thickness on both sides and no end
        /// shifts; it is outlined first and then filled.
        /// </summary>
        private static void DrawGeometryPanelPatch(ref GraphicsDevice _dev, ref Camera _camera, ref ModelLibrary.Collections Collections, GeometryPanel g, Texture2D texture, float scaleFactor, Microsoft.Xna.Framework.Color ColorBorder, float ThicknessBorder, int NodeKey1, int NodeKey2)
        {
            Vector3[] verts = new Vector3[4];
            verts[0] = Microsoft.Xna.Framework.Vector3.Add(Collections.Nodes.Collection[g.NodeKeys[NodeKey1]].Point, Vector3.Multiply(g.Normal, -0.5f * g.Thickness));
            verts[1] = Microsoft.Xna.Framework.Vector3.Add(Collections.Nodes.Collection[g.NodeKeys[NodeKey2]].Point, Vector3.Multiply(g.Normal, -0.5f * g.Thickness));
            verts[2] = Microsoft.Xna.Framework.Vector3.Add(Collections.Nodes.Collection[g.NodeKeys[NodeKey2]].Point, Vector3.Multiply(g.Normal, 0.5f * g.Thickness));
            verts[3] = Microsoft.Xna.Framework.Vector3.Add(Collections.Nodes.Collection[g.NodeKeys[NodeKey1]].Point, Vector3.Multiply(g.Normal, 0.5f * g.Thickness));
            Polyline.Draw(ref verts, true, ColorBorder);
            Patch.Draw(ref verts, texture, scaleFactor, true);
            verts = null;
        }

        /// <summary>
        /// Unlike the two-node strip overload, the outline here is drawn with the given
        /// ThicknessBorder.
        /// </summary>
        private static void DrawGeometryPanelPatch(ref GraphicsDevice _dev, ref Camera _camera, ref ModelLibrary.Collections Collections, GeometryPanel g,
                                                   Microsoft.Xna.Framework.Color BodyColor, Microsoft.Xna.Framework.Color ColorBorder, float ThicknessBorder,
                                                   int NodeKey1, int NodeKey2, int NodeKey3, int NodeKey4, bool DrawBorder, bool DrawPatch)
        {
            Vector3[] verts = GetPatchVertices(ref Collections, g, NodeKey1, NodeKey2, NodeKey3, NodeKey4);
            if (DrawBorder) Polyline.Draw(ref verts, true, ColorBorder, ThicknessBorder);
            if (DrawPatch) Patch.Draw(ref verts, BodyColor, 1f, true);
            verts = null;
        }

        private static void DrawGeometryPanelPatch(ref GraphicsDevice _dev, ref Camera _camera, ref ModelLibrary.Collections Collections, GeometryPanel g,
                                                   Texture2D texture, float scaleFactor, Microsoft.Xna.Framework.Color ColorBorder, float ThicknessBorder,
                                                   int NodeKey1, int NodeKey2, int NodeKey3, int NodeKey4)
        {
            Vector3[] verts = GetPatchVertices(ref Collections, g, NodeKey1, NodeKey2, NodeKey3, NodeKey4);
            Patch.Draw(ref verts, texture, scaleFactor, true);
            verts = null;
        }

        /// <summary>
        /// Builds a face from four explicit positions. DxFace selects the positive or negative side
        /// of Normal. Positions 0 and 1 use the thickness of index 0 and positions 2 and 3 use
        /// index 2. Without extrusion the mid-plane vertices are returned.
        /// </summary>
        internal static Vector3[] GetPatchVertices(GeometryPanel g, Vector3 NodeKey1, Vector3 NodeKey2,
                                                   Vector3 NodeKey3, Vector3 NodeKey4, bool DxFace)
        {
            float _m = 1;
            if (!DxFace) _m = -1f;
            Vector3[] points = new Vector3[4];
            points[0] = Vector3.Add(NodeKey1, g.DuNode1());
            points[1] = Vector3.Add(NodeKey2, g.DuNode2());
            points[2] = Vector3.Add(NodeKey3, g.DuNode2());
            points[3] = Vector3.Add(NodeKey4, g.DuNode1());
            if (ModelDrawer.GeometryPanelSettings.IsExtruded)
            {
                Vector3 shift = Vector3.Multiply(g.Normal, _m * 0.5f * g.GetThickness(0, DxFace));
                points[0] += shift;
                points[1] += shift;
                shift = Vector3.Multiply(g.Normal, _m * 0.5f * g.GetThickness(2, DxFace));
                points[2] += shift;
                points[3] += shift;
            }

            return points;
        }

        /// <summary>
        /// The face side is inferred from the first two indices: ascending, as in 0,1,2,3, gives
        /// the front face offset by +0.5·GetThickness(i, true). Descending, as in 3,2,1,0, gives
        /// the back face offset by −0.5·GetThickness(i, false), with the opposite winding. The Du
        /// shifts follow the slot rather than the node: slots 0 and 3 get DuNode1 and slots 1 and 2
        /// get DuNode2. This matches each node's own end for those two orders.
        /// </summary>
        internal static Vector3[] GetPatchVertices(ref ModelLibrary.Collections Collections, GeometryPanel g,
                                                   int NodeKey1, int NodeKey2, int NodeKey3, int NodeKey4, Tipi.ModeOfUseEnum ModeOfUse = Tipi.ModeOfUseEnum.Real)
        {
            bool DxFace = true;
            float _m = 1;
            if (NodeKey1 > NodeKey2)
            {
                _m = -1;
                DxFace = false;
            }

            Vector3[] points = new Vector3[4];
            points[0] = Vector3.Add(Collections.Nodes.Collection[g.NodeKeys[NodeKey1]].Point, g.DuNode1());
            points[1] = Vector3.Add(Collections.Nodes.Collection[g.NodeKeys[NodeKey2]].Point, g.DuNode2());
            points[2] = Vector3.Add(Collections.Nodes.Collection[g.NodeKeys[NodeKey3]].Point, g.DuNode2());
            points[3] = Vector3.Add(Collections.Nodes.Collection[g.NodeKeys[NodeKey4]].Point, g.DuNode1());
            if (ModelDrawer.GeometryPanelSettings.IsExtruded)
            {
                points[0] = points[0] + Vector3.Multiply(g.Normal, _m * 0.5f * g.GetThickness(NodeKey1, DxFace));
                points[1] = points[1] + Vector3.Multiply(g.Normal, _m * 0.5f * g.GetThickness(NodeKey2, DxFace));
                points[2] = points[2] + Vector3.Multiply(g.Normal, _m * 0.5f * g.GetThickness(NodeKey3, DxFace));
                points[3] = points[3] + Vector3.Multiply(g.Normal, _m * 0.5f * g.GetThickness(NodeKey4, DxFace));
            }

            return points;
        }

        /// <summary>
        /// Draws each item of the area-load template that belongs to the given load condition. The
        /// value is scaled by the drawer's area factor. Positive values are drawn on the front
        /// winding. Other values are drawn on the reversed winding with the sign flipped, so a zero
        /// value produces a flat patch.
        /// </summary>
        public static void DrawLoadArea(ref GraphicsDevice _dev, ref Camera _camera, ref ModelLibrary.Collections Collections, GeometryPanel g, AreaLoadElement l, Microsoft.Xna.Framework.Color myColor, float Alpha, Microsoft.Xna.Framework.Color ColorBorder, float ThicknessBorder, int IdLoadCondition)
        {
            IEnumerable<LoadTemplateItem> loads = ((LoadTemplate)Collections.Templates[l.IdLoadTemplate]).LoadtemplateItemList.Values.Where(x => x.IdLoadCondition == IdLoadCondition);

            foreach (LoadTemplateItem value in loads)
            {
                Vector3 LoadDir = g.GetLoadDirection((Tipi.ElementLoadDirectionEnum)value.IdLoadDirection, (float)value.DirX, (float)value.DirY, (float)value.DirZ);
                float LoadValue = (float)value.LoadValue * ModelDrawer.GetScaleFactorLoadArea();
                if (LoadValue > 0)
                {
                    //faccia 1
                    GeometryPanelOperations.DrawLoadAreaPatch(ref _dev, ref _camera, ref Collections, g, myColor, Alpha, ColorBorder, ThicknessBorder, 0, 1, 2, 3, LoadValue, LoadDir);
                }
                else
                {
                    //faccia 2
                    GeometryPanelOperations.DrawLoadAreaPatch(ref _dev, ref _camera, ref Collections, g, myColor, Alpha, ColorBorder, ThicknessBorder, 3, 2, 1, 0, -LoadValue, LoadDir);
                }
            }
        }

        /// <summary>
        /// The load is drawn as a box: the panel outline is shifted by -LoadValue·LoadDir for the
        /// front winding, and the reversed winding flips _m, so the shift comes out as -value·dir
        /// for both signs of the original load. For example, a load of +2 shifts by -2·dir and a
        /// load of -2 by +2·dir. Arrows then run from the shifted corners to the nodes, and the cap
        /// is drawn in both windings with four walls.
        /// </summary>
        private static void DrawLoadAreaPatch(ref GraphicsDevice _dev, ref Camera _camera, ref ModelLibrary.Collections Collections, GeometryPanel g, Microsoft.Xna.Framework.Color BodyColor, float Alpha, Microsoft.Xna.Framework.Color ColorBorder, float ThicknessBorder, int NodeKey1, int NodeKey2, int NodeKey3, int NodeKey4, float LoadValue, Microsoft.Xna.Framework.Vector3 LoadDir)
        {
            float _m = 1;
            if (NodeKey1 > NodeKey2)
            {
                _m = -1;
            }
            Microsoft.Xna.Framework.Vector3 vShiftLoad = Microsoft.Xna.Framework.Vector3.Multiply(LoadDir, _m * -LoadValue);
            Microsoft.Xna.Framework.Vector3[] points = new Microsoft.Xna.Framework.Vector3[4];
            points[0] = Collections.Nodes.Collection[g.NodeKeys[NodeKey1]].Point;
            points[0] += vShiftLoad;
            points[1] = Collections.Nodes.Collection[g.NodeKeys[NodeKey2]].Point;
            points[1] += vShiftLoad;
            points[2] = Collections.Nodes.Collection[g.NodeKeys[NodeKey3]].Point;
            points[2] += vShiftLoad;
            points[3] = Collections.Nodes.Collection[g.NodeKeys[NodeKey4]].Point;
            points[3] += vShiftLoad;
            ModelDrawer.DrawArrow(points[0], Collections.Nodes.Collection[g.NodeKeys[NodeKey1]].Point, ColorBorder);
            ModelDrawer.DrawArrow(points[1], Collections.Nodes.Collection[g.NodeKeys[NodeKey2]].Point, ColorBorder);
            ModelDrawer.DrawArrow(points[2], Collections.Nodes.Collection[g.NodeKeys[NodeKey3]].Point, ColorBorder);
            ModelDrawer.DrawArrow(points[3], Collections.Nodes.Collection[g.NodeKeys[NodeKey4]].Point, ColorBorder);
            Polyline.Draw(ref points, true, ColorBorder);
            Patch.Draw(ref points, BodyColor, Alpha, true);

            //metto anche le facce laterali
            Patch.Draw(points[3], points[2], points[1], points[0], BodyColor, Alpha);
            Patch.Draw(Collections.Nodes.Collection[g.NodeKeys[NodeKey1]].Point, points[0], points[1], Collections.Nodes.Collection[g.NodeKeys[NodeKey2]].Point, BodyColor, Alpha);
            Patch.Draw(Collections.Nodes.Collection[g.NodeKeys[NodeKey2]].Point, points[1], points[2], Collections.Nodes.Collection[g.NodeKeys[NodeKey3]].Point, BodyColor, Alpha);
            Patch.Draw(Collections.Nodes.Collection[g.NodeKeys[NodeKey3]].Point, points[2], points[3], Collections.Nodes.Collection[g.NodeKeys[NodeKey4]].Point, BodyColor, Alpha);
            Patch.Draw(Collections.Nodes.Collection[g.NodeKeys[NodeKey4]].Point, points[3], points[0], Collections.Nodes.Collection[g.NodeKeys[NodeKey1]].Point, BodyColor, Alpha);


            points = null;
        }

        /// <summary>
        /// Draws each line-load item of the given load condition as a strip, using the drawer's
        /// line-load scale; the panel is used only to resolve the load direction.
        /// </summary>
        public static void DrawLoadLine(ref GraphicsDevice _dev, ref Camera _camera, ref ModelLibrary.Collections Collections, GeometryPanel g, LineLoadElement l, Microsoft.Xna.Framework.Color myColor, float Alpha, Microsoft.Xna.Framework.Color ColorBorder, float ThicknessBorder, int IdLoadCondition)
        {
            IEnumerable<LoadTemplateItem> loads = ((LoadTemplate)Collections.Templates[l.IdLoadTemplate]).LoadtemplateItemList.Values.Where(x => x.IdLoadCondition == IdLoadCondition);

            foreach (LoadTemplateItem value in loads)
            {
                Vector3 LoadDir = g.GetLoadDirection((Tipi.ElementLoadDirectionEnum)value.IdLoadDirection, (float)value.DirX, (float)value.DirY, (float)value.DirZ);
                float LoadValue = (float)value.LoadValue * ModelDrawer.GetScaleFactorLoadLine();
                DrawLoadLinePatch(ref _dev, ref _camera, ref Collections, g, l, myColor, Alpha, ColorBorder, ThicknessBorder, LoadValue, LoadDir);
            }
        }

        /// <summary>
        /// The strip runs from the load's two points to those points shifted by -LoadValue·LoadDir.
        /// It is filled in both windings and outlined, and its arrows point from the shifted points
        /// back to the loaded line.
        /// </summary>
        private static void DrawLoadLinePatch(ref GraphicsDevice _dev, ref Camera _camera, ref ModelLibrary.Collections Collections, GeometryPanel g, LineLoadElement l, Microsoft.Xna.Framework.Color BodyColor, float Alpha, Microsoft.Xna.Framework.Color ColorBorder, float ThicknessBorder, float LoadValue, Microsoft.Xna.Framework.Vector3 LoadDir)
        {
            Microsoft.Xna.Framework.Vector3 vShiftLoad = Microsoft.Xna.Framework.Vector3.Multiply(LoadDir, -1f * LoadValue);
            Microsoft.Xna.Framework.Vector3[] points = new Microsoft.Xna.Framework.Vector3[4];
            points[0] = l.Points[0];
            points[1] = l.Points[1];
            points[2] = l.Points[1] + vShiftLoad;
            points[3] = l.Points[0] + vShiftLoad;
            Patch.Draw(ref points, BodyColor, Alpha, true);
            //metto anche le facce laterali
            Patch.Draw(points[3], points[2], points[1], points[0], BodyColor, Alpha);
            Polyline.Draw(ref points, true, ColorBorder);

            ModelDrawer.DrawArrow(points[3], points[0], ColorBorder);
            ModelDrawer.DrawArrow(points[2], points[1], ColorBorder);
            points = null;
        }

        /// <summary>
        /// Picks the panel in two steps: a cheap bounding-box test, followed by exact tests on both
        /// faces and the four thickness strips, whose results are folded into Distance through
        /// CheckDistance. If no face is hit, the edge test below can still report a hit at distance
        /// 0.
        /// </summary>
        private static bool IsRayIntersect(ModelLibrary.Collections Collections, GeometryPanel GP, Ray ray, out float? Distance)
        {
            bool found = false;
            Distance = null;
            float? _distaceCurrent = null;
            int NumNodes = GP.NodeKeys.Length;
            Vector3 min = Vector3.Add(Collections.Nodes.Get(GP.NodeKeys[0]).GetAs<Node>().Point, GP.DuNode1());
            Vector3 max = min;

            for (int i = 1; i < NumNodes; i++)
            {
                // Slots 1 and 2 use DuNode2 and slot 3 uses DuNode1, the same shifts that the
                // drawn vertices use.
                min = Vector3.Min(min, Vector3.Add(Collections.Nodes.Get(GP.NodeKeys[i]).GetAs<Node>().Point, (i < 3 ? GP.DuNode2() : GP.DuNode1())));
                max = Vector3.Max(max, Vector3.Add(Collections.Nodes.Get(GP.NodeKeys[i]).GetAs<Node>().Point, (i < 3 ? GP.DuNode2() : GP.DuNode1())));
            }
            // The box is padded by 1.1 times the thickness on every axis to cover the extruded
            // faces; for example, a thickness of 0.3 enlarges each side by 0.33.
            min.X -= GP.Thickness * 1.1f;
            min.Y -= GP.Thickness * 1.1f;
            max.X += GP.Thickness * 1.1f;
            max.Y += GP.Thickness * 1.1f;
            max.Z += GP.Thickness * 1.1f;
            min.Z -= GP.Thickness * 1.1f;
            BoundingBox b = new BoundingBox(min, max);
            if (b.Intersects(ray) != null)
            {
                GeometryPanelOperations.CheckIfPatchIsRayIntersect(ref Collections, GP, 0, 1, 2, 3, ref ray, out _distaceCurrent);
                ModelOperations.CheckDistance(ref Distance, _distaceCurrent);

                GeometryPanelOperations.CheckIfPatchIsRayIntersect(ref Collections, GP, 3, 2, 1, 0, ref ray, out _distaceCurrent);
                ModelOperations.CheckDistance(ref Distance, _distaceCurrent);

                GeometryPanelOperations.CheckIfPatchIsRayIntersect(ref Collections, GP, 0, 1, GP.DuNode1(), GP.DuNode2(), ref ray, out _distaceCurrent);
                ModelOperations.CheckDistance(ref Distance, _distaceCurrent);

                GeometryPanelOperations.CheckIfPatchIsRayIntersect(ref Collections, GP, 1, 2, GP.DuNode2(), GP.DuNode2(), ref ray, out _distaceCurrent);
                ModelOperations.CheckDistance(ref Distance, _distaceCurrent);

                GeometryPanelOperations.CheckIfPatchIsRayIntersect(ref Collections, GP, 2, 3, GP.DuNode2(), GP.DuNode1(), ref ray, out _distaceCurrent);
                ModelOperations.CheckDistance(ref Distance, _distaceCurrent);

                GeometryPanelOperations.CheckIfPatchIsRayIntersect(ref Collections, GP, 3, 0, GP.DuNode1(), GP.DuNode1(), ref ray, out _distaceCurrent);
                ModelOperations.CheckDistance(ref Distance, _distaceCurrent);

                if (Distance != null) found = true;
                else
                {
                    //il selettore potrebbe essere in mezzo a un nodo magari quindi assegno 0 come distanza per dire che è intersecato comunque
                    for (int i = 0; i < 4; i++)
                    {
                        // Each panel edge from node i to node i+1 (with node 3 wrapping to node 0)
                        // is tested against the ray's start point. Any positive result reports a
                        // hit at distance 0.
                        if (Matematics.Operations.AlignNodes(ray.Position, Collections.Nodes.Get(GP.NodeKeys[i]).GetAs<Node>().Point, Collections.Nodes.Get(GP.NodeKeys[i == 3 ? 0 : i + 1]).GetAs<Node>().Point) > 0)
                        {
                            Distance = 0f;
                            found = true;
                        }
                    }
                }
            }
            return found;
        }
        /// <summary>
        /// Builds one panel face for the ray test. The side is taken from comparing the first and
        /// last indices, which gives the same side as the drawing code for the orders 0,1,2,3 and
        /// 3,2,1,0. When extruded, the face is offset by half of the single Thickness.
        /// </summary>
        private static void CheckIfPatchIsRayIntersect(ref ModelLibrary.Collections Collections, GeometryPanel GP, int NodeKey1, int NodeKey2, int NodeKey3, int NodeKey4, ref Ray ray, out float? Distance)
        {
            Distance = null;
            float _m = 1;
            if (NodeKey1 > NodeKey4)
            {
                _m = -1;
            }

            Vector3 p1 = Collections.Nodes.Collection[GP.NodeKeys[NodeKey1]].Point;
            p1 = Vector3.Add(p1, GP.DuNode1());
            if (ModelDrawer.GeometryPanelSettings.IsExtruded)
            {
                p1 = Microsoft.Xna.Framework.Vector3.Add(p1, Microsoft.Xna.Framework.Vector3.Multiply(GP.Normal, _m * 0.5f * GP.Thickness));
            }
            Vector3 p2 = Collections.Nodes.Collection[GP.NodeKeys[NodeKey2]].Point;
            p2 = Vector3.Add(p2, GP.DuNode2());
            if (ModelDrawer.GeometryPanelSettings.IsExtruded)
            {
                p2 = Microsoft.Xna.Framework.Vector3.Add(p2, Microsoft.Xna.Framework.Vector3.Multiply(GP.Normal, _m * 0.5f * GP.Thickness));
            }
            Vector3 p3 = Collections.Nodes.Collection[GP.NodeKeys[NodeKey3]].Point;
            p3 = Vector3.Add(p3, GP.DuNode2());
            if (ModelDrawer.GeometryPanelSettings.IsExtruded)
            {
                p3 = Microsoft.Xna.Framework.Vector3.Add(p3, Microsoft.Xna.Framework.Vector3.Multiply(GP.Normal, _m * 0.5f * GP.Thickness));
            }
            Vector3 p4 = Collections.Nodes.Collection[GP.NodeKeys[NodeKey4]].Point;
            p4 = Vector3.Add(p4, GP.DuNode1());
            if (ModelDrawer.GeometryPanelSettings.IsExtruded)
            {
                p4 = Microsoft.Xna.Framework.Vector3.Add(p4, Microsoft.Xna.Framework.Vector3.Multiply(GP.Normal, _m * 0.5f * GP.Thickness));
            }
            PickingEngine.RayIntersectsPatch(ref ray, ref p1, ref p2, ref p3, ref p4, ref Distance);
        }

        /// <summary>
        /// Builds the thickness strip between two nodes for the ray test, always offset by ±half
        /// the Thickness whether or not panels are drawn extruded.
        /// </summary>
        private static void CheckIfPatchIsRayIntersect(ref ModelLibrary.Collections Collections, GeometryPanel GP, int NodeKey1, int NodeKey2, Vector3 Du1, Vector3 Du2, ref Ray ray, out float? Distance)
        {
            Distance = null;
            //sono 4 ma i nodi sono 2
            //devo capire se quello che ho sovrapposto al piano è di testa o di coda
            //in base a quella cosa sposto o in avanti o indietro i nodi
            Vector3 myNode1, myNode2, myNode3, myNode4;
            myNode1 = Microsoft.Xna.Framework.Vector3.Add(Collections.Nodes.Collection[GP.NodeKeys[NodeKey1]].Point, Du1);
            myNode1 = Microsoft.Xna.Framework.Vector3.Add(myNode1, Microsoft.Xna.Framework.Vector3.Multiply(GP.Normal, -0.5f * GP.Thickness));

            myNode2 = Microsoft.Xna.Framework.Vector3.Add(Collections.Nodes.Collection[GP.NodeKeys[NodeKey2]].Point, Du2);
            myNode2 = Microsoft.Xna.Framework.Vector3.Add(myNode2, Microsoft.Xna.Framework.Vector3.Multiply(GP.Normal, -0.5f * GP.Thickness));

            myNode3 = Microsoft.Xna.Framework.Vector3.Add(Collections.Nodes.Collection[GP.NodeKeys[NodeKey2]].Point, Du2);
            myNode3 = Microsoft.Xna.Framework.Vector3.Add(myNode3, Microsoft.Xna.Framework.Vector3.Multiply(GP.Normal, 0.5f * GP.Thickness));

            myNode4 = Microsoft.Xna.Framework.Vector3.Add(Collections.Nodes.Collection[GP.NodeKeys[NodeKey1]].Point, Du1);
            myNode4 = Microsoft.Xna.Framework.Vector3.Add(myNode4, Microsoft.Xna.Framework.Vector3.Multiply(GP.Normal, 0.5f * GP.Thickness));
            PickingEngine.RayIntersectsPatch(ref ray, ref myNode1, ref myNode2, ref myNode3, ref myNode4, ref Distance);

        }

        /// <summary>
        /// Box selection: each panel's four nodes are projected to screen space and passed with the
        /// drag rectangle to IntersectionTestForGUI. The drag direction, true when the drag ran
        /// right to left, is passed as well. Every panel that passes is added to the bag.
        /// </summary>
        public static bool CatchInRectangularSelection(Camera Camera, ModelLibrary.Collections Collections, Ray Ray, out ConcurrentBag<Element> GeometryPanels)
        {
            bool intersected = false;

            GeometryPanels = new ConcurrentBag<Element>();
            float Xmouse1 = Camera.MousePositionInitial.X;
            float Ymouse1 = Camera.MousePositionInitial.Y;
            float Xmouse2 = Camera.MousePositionCurrent.X;
            float Ymouse2 = Camera.MousePositionCurrent.Y;
            bool direction = Xmouse1 > Xmouse2;
            float xmin = Math.Min(Xmouse1, Xmouse2);
            float xmax = Math.Max(Xmouse1, Xmouse2);
            float ymin = Math.Min(Ymouse1, Ymouse2);
            float ymax = Math.Max(Ymouse1, Ymouse2);

            int numNodes = 4;

            List<Vector2> Points = new List<Vector2>();
            List<Vector2> InitialPoint = new List<Vector2>();
            // The rectangle corners are listed in the order (xmin,ymax), (xmax,ymax), (xmax,ymin),
            // (xmin,ymin) for the intersection helper.
            InitialPoint.Add(new Vector2(xmin, ymax));
            InitialPoint.Add(new Vector2(xmax, ymax));
            InitialPoint.Add(new Vector2(xmax, ymin));
            InitialPoint.Add(new Vector2(xmin, ymin));
            foreach (GeometryPanel GP in Collections.GeometryPanels.Collection.Values)
            {
                Points.Clear();
                //nodi
                for (int i = 0; i < numNodes; i++)
                {
                    Points.Add(Camera.Project2(Collections.Nodes.Get(GP.NodeKeys[i]).Point));
                }
                if (Matematics.Operations.IntersectionTestForGUI(direction, InitialPoint, Points))
                {
                    intersected = true;
                    GeometryPanels.Add(GP);
                }
            }

            return intersected;
        }

        internal static bool CheckIfPointIsInternal(ModelLibrary.Collections Collections, Vector3 point)
        {
            // Requires the designer's selected element to be a GeometryPanel, because the explicit
            // cast throws for any other element type. A dialog is shown when the point is not
            // inside the panel.
            if (!CheckIfPointIsInternal(Collections, (GeometryPanel)ModelDesigner.ElementSelected, point))
            {
                JobDialogs.Show(() => MessageBoxWindow.Show("Unable draw a opening because one point is not internal to the GeometryPanel", Software.NameHiStrA, MessageBoxButton.OK, MessageBoxImage.Asterisk));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Casts rays both ways along the alignment normal from the point and reports it as
        /// internal when either ray hits the panel. Because IsRayIntersect pads its box and has an
        /// edge fallback, points on or near the outline can also count as internal.
        /// </summary>
        internal static bool CheckIfPointIsInternal(ModelLibrary.Collections Collections, GeometryPanel gp, Vector3 point)
        {
            float? disRayP;
            Ray rayP1 = new Ray(point, Vector3.Multiply(gp.ReferenceSystemAlignment.e3, -1));
            Ray rayP2 = new Ray(point, gp.ReferenceSystemAlignment.e3);
            bool isRayIntersect1 = IsRayIntersect(Collections, gp, rayP1, out disRayP);
            bool isRayIntersect2 = IsRayIntersect(Collections, gp, rayP2, out disRayP);
            if (isRayIntersect1 || isRayIntersect2)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Does nothing unless the panel is in the model. Its mesh is removed first without undo
        /// records, then each opening is cloned into the undo element (unless it is already there)
        /// and deleted. A missing opening key raises a dialog and a severe log entry, but the loop
        /// continues. The panel's nodes are not removed here; they are only passed to the indirect
        /// selection. The panel is removed last.
        /// </summary>
        internal static void Delete(ModelLibrary.Collections collections, GeometryPanel _obj, Objects.Object.UndoElement undoEl = null)
        {
            if (collections.GeometryPanels.Collection.ContainsKey(_obj.Key))
            {
                DeleteComputationalElements(collections, _obj, null);
                // Iterating from the end keeps the remaining indices valid if OpeningKeys shrinks
                // while openings are deleted.
                for (int i = _obj.OpeningKeys.Count - 1; i >= 0; i--)
                {
                    int k = _obj.OpeningKeys[i];
                    if (collections.Openings.Collection.ContainsKey(k))
                    {
                        Opening o = collections.Openings.Get(k).GetAs<Opening>();
                        if (undoEl != null && !Objects.Object.UndoElement.ChildrenContainElement(undoEl.Children, o.Key, o.TypeElem)) undoEl.Children.Add(o.Clone());
                        OpeningOperations.Delete(collections, o, null);
                    }
                    else
                    {
                        string errMsg = "Error in GeometryPanelOperations>Delete: OpeningKey not found in modelcollection";
                        JobDialogs.Show(() => MessageBoxWindow.Show(errMsg, Software.NameHiStrA, MessageBoxButton.OK, MessageBoxImage.Error));
                        Logger.Log(errMsg, DebugLevel.Severe);
                    }
                }
                for (int i = _obj.NodeKeys.Length - 1; i >= 0; i--)
                {
                    int k = _obj.NodeKeys[i];
                    if (collections.Nodes.Collection.ContainsKey(k))
                    {
                        Node o = collections.Nodes.Get(k).GetAs<Node>();
                        if (undoEl != null && !Objects.Object.UndoElement.ChildrenContainElement(undoEl.Children, o.Key, o.TypeElem)) undoEl.Children.Add(o.Clone());
                        NodeOperations.AddNodeInCollectionsIndirectSelected(collections, o);
                    }
                }
                collections.GeometryPanels.RemoveByKey(_obj.Key);
            }
        }

        /// <summary>
        /// Each quad that still exists hands its nodes to the indirect selection, cloned into the
        /// undo element first when one is given, and is then removed. QuadKeys is cleared at the
        /// end, including keys that were not found in the collection.
        /// </summary>
        internal static void DeleteComputationalElements(ModelLibrary.Collections collections, GeometryPanel myGP, Objects.Object.UndoElement undoEl = null)
        {
            for (int i = myGP.QuadKeys.Count - 1; i >= 0; i--)
            {
                int k = myGP.QuadKeys[i];
                if (collections.Quads.Collection.ContainsKey(k))
                {
                    foreach (int nodeKey in collections.Quads.Get(k).NodeKeys)
                    {
                        Node o = collections.Nodes.Get(nodeKey).GetAs<Node>();
                        if (undoEl != null && !Objects.Object.UndoElement.ChildrenContainElement(undoEl.Children, o.Key, o.TypeElem)) undoEl.Children.Add(o.Clone());
                        NodeOperations.AddNodeInCollectionsIndirectSelected(collections, o);
                    }
                    collections.Quads.RemoveByKey(k);
                }
            }
            myGP.QuadKeys.Clear();
        }

        /// <summary>
        /// Flags the panel geometry as modified and creates the indirect-selection collection if it
        /// is missing, because the mesh removal adds nodes to it. Node deletion is attempted only
        /// after every mesh node has been gathered.
        /// </summary>
        internal static void DeleteComputationalElements(ref ModelLibrary.Collections collections, int GeometryPanelKey)
        {
            //cancello tutti i modelli computazionali
            GeometryPanel g = collections.GeometryPanels.Get(GeometryPanelKey).GetAs<GeometryPanel>();
            g.IsGeometryModified = true;
            if (ModelSelector.CollectionsIndirectSelected == null) ModelSelector.CollectionsIndirectSelected = new ModelLibrary.Collections(true);
            DeleteComputationalElements(collections, g);
            //cancello i nodi
            ModelSelector.TryDeleteNode(collections, true, true);
        }

        /// <summary>
        /// Recomputes the panel alignment from the positions of its first two nodes.
        /// </summary>
        internal static void SetDefaultValues(ModelLibrary.Collections collections, GeometryPanel g)
        {
            Vector3 n1 = collections.Nodes.Get(g.NodeKey1).GetAs<Node>().Point;
            Vector3 n2 = collections.Nodes.Get(g.NodeKey2).GetAs<Node>().Point;

            g.SetAlignment(n1,n2);

        }

        /// <summary>
        /// Stops at the first panel that yields a snap, in collection order, and returns true; the
        /// snap itself is written into found by the helper.
        /// </summary>
        internal static bool FindSnap(ref List<SnapPoint> found, Tipi.ViewDirectionEnum ViewDirection, ModelLibrary.Collections collections, Ray ray, float toll, bool PointIsInTopPlane, bool PointIsInBottomPlane, Tipi.ModeOfUseEnum ModeOfUse)
        {
            if (!ModelDrawer.GeometryPanelSettings.IsVisible) return false;

            foreach (GeometryPanel g in collections.GeometryPanels.Collection.Values)
            {
                if (FindSnap(ref found, ViewDirection, collections, g, ray, toll, PointIsInTopPlane, PointIsInBottomPlane, ModeOfUse)) return true;
            }

            return false;
        }

        private static bool FindSnap(ref List<SnapPoint> found, Tipi.ViewDirectionEnum ViewDirection, ModelLibrary.Collections collections, GeometryPanel g, Ray ray, float toll, bool PointIsInTopPlane, bool PointIsInBottomPlane, Tipi.ModeOfUseEnum ModeOfUse)
        {
            bool myDraw = GeometryPanelOperations.IsVisible(collections, ViewDirection, g);
            if (!myDraw) return false;

            //per ora vengono intersecati

            if (ModelDrawer.GeometryPanelSettings.IsExtruded)
            {
                // Extruded panels are tested on the front face, then the back face, then the four
                // edges through the thickness, with the first match returning.
                Vector3[] points = GeometryPanelOperations.GetPatchVertices(ref collections, g, 0, 1, 2, 3, Tipi.ModeOfUseEnum.Real);
                if (ModelSnapOperations.FindSnap(ref found, points, ray, toll, PointIsInTopPlane, PointIsInBottomPlane))
                {
                    points = null;
                    return true;
                }
                Vector3[] points2 = GeometryPanelOperations.GetPatchVertices(ref collections, g, 3, 2, 1, 0, Tipi.ModeOfUseEnum.Real);
                if (ModelSnapOperations.FindSnap(ref found, points2, ray, toll, PointIsInTopPlane, PointIsInBottomPlane))
                {
                    points = null;
                    points2 = null;
                    return true;
                }
                Vector3[] spigoli = new Vector3[2];
                for (int i = 0; i < 4; i++)
                {
                    spigoli[0] = points[i];
                    // The back face is listed in the order 3,2,1,0, so points2[3-i] is the same
                    // node as points[i]; for example, i = 0 pairs node 0 on the front with node 0
                    // on the back.
                    spigoli[1] = points2[3 - i];
                    if (ModelSnapOperations.FindSnap(ref found, spigoli, ray, toll, PointIsInTopPlane, PointIsInBottomPlane))
                    {
                        points = null;
                        points2 = null;
                        return true;
                    }
                }
                points = null;
                points2 = null;
                return false;
            }
            else
            {
                // A panel that is not extruded offers only its mid-plane quad for snapping.
                Vector3[] points = GeometryPanelOperations.GetPatchVertices(ref collections, g, 0, 1, 2, 3, ModeOfUse);
                bool found1 = ModelSnapOperations.FindSnap(ref found, points, ray, toll, PointIsInTopPlane, PointIsInBottomPlane);
                points = null;
                return found1;
            }
        }

        public static bool CatchIfTemplateIsUsed(TemplateBase t, ModelLibrary.Collections collections)
        {
            // Reports whether any panel uses the template. Because the load case below does not
            // look at the panel, a load template's result depends only on the load elements, and
            // it is false whenever the model has no panels at all.
            return collections.GeometryPanels.Collection.Values.AsParallel().Cast<GeometryPanel>().Where(q => CatchIfTemplateIsUsed(collections, t, q)).Count() > 0;
        }

        private static bool CatchIfTemplateIsUsed(ModelLibrary.Collections coll, TemplateBase t, GeometryPanel gp)
        {
            // A material template matches through the panel's MaterialKey. Point, line and area
            // load templates are checked against the model's load elements. Every other purpose
            // returns false.
            switch (t.PurposeType)
            {
                case Tipi.PurposeTypeEnum.MasonryMaterial:
                    {
                        if (gp.MaterialKey == t.Key) return true;
                    }
                    break;
                case Tipi.PurposeTypeEnum.PointLoad:
                case Tipi.PurposeTypeEnum.LineLoad:
                case Tipi.PurposeTypeEnum.AreaLoad:
                    {
                        return coll.LoadElements.CatchIfTemplateIsUsed(t);
                    }
                default:
                    break;
            }
            return false;
        }

        /// <summary>
        /// Copies each directly selected panel, shifted by dx. Each clone is unselected, gets empty
        /// mesh and opening lists, is marked modified, loses its name, and has both frames moved by
        /// dx; for example, dx = (2,0,0) moves an origin at (0,0,0) to (2,0,0). Its node keys are
        /// replaced by the keys of the translated nodes. Returns true as soon as a copied panel or
        /// opening is rejected, and false when everything was added.
        /// </summary>
        internal static bool DoCopy(ModelLibrary.Collections collections, Microsoft.Xna.Framework.Vector3 dx)
        {
            bool found = false;
            int number = -1;
            Node _node;
            foreach (GeometryPanel oP in ModelSelector.CollectionsDirectSelected.GeometryPanels.Collection.Values)
            {
                GeometryPanel gP = oP.Clone<GeometryPanel>();
                gP.Selected = false;
                gP.QuadKeys = new List<int>();
                gP.OpeningKeys = new List<int>();
                gP.IsGeometryModified = true;
                gP.Name = null;
                gP.ReferenceSystem.Origin += dx;
                gP.ReferenceSystemAlignment.Origin += dx; 
                number = -1;
                foreach (int nKey in oP.NodeKeys)
                {
                    number += 1;
                    _node = collections.Nodes.Get(nKey).GetAs<Node>();
                    _node = NodeOperations.TranslateNode(ref collections, _node, dx);
                    // The translated node's key is written into the same slot as the source key,
                    // so the node order of the clone matches the original.
                    gP.NodeKeys[number] = _node.Key;
                }
                // AddInCollection is called with messages enabled, so a coincident copy shows the
                // dialog and stops the whole copy at this panel.
                found = AddInCollection(ref collections, gP);
                if (found) break;
                foreach (int oKey in oP.OpeningKeys)
                {
                    Opening o = collections.Openings[oKey].Clone<Opening>();
                    o.Selected = false;
                    o.IsGeometryModified = true;
                    o.Name = null;
                    o.ReferenceSystem.Origin += dx;
                    // Each copied opening is reparented to the new panel's key, which is read
                    // after the panel has been inserted.
                    o.ParentKey = gP.Key;
                    found = OpeningOperations.AddInCollection(collections, o);
                    if (found) return found;
                }
            }
            return found;
        }
    }
}
