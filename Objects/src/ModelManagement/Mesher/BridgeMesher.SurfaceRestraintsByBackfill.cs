/*
 * Builds soil-restraint faces for the bridge model by walking the wizard's element list and, for
 * each abutment or pier whose SpintaPassivaSX or SpintaPassivaDX flag is set, computing the
 * corners of up to three quadrilateral faces on that side of the element. Each face is clamped to
 * a height derived from Hsp1 or Hsp2, and it is skipped when the clamp leaves nothing.
 * AddSurfaceRestraints fills shared corner and key buffers and inserts four new nodes into
 * tempSortedElements. It then hands those buffers to AddSurfRestr, which appends one
 * SurfaceRestraint keyed right after the nodes. Both methods take keys from
 * tempSortedElements.Count, so every face produced adds exactly five consecutive keys.
 */
using ModelLibrary;
using System;
using System.Collections.Generic;
using System.Linq;
using UtilityLibrary;
using UtilityLibrary.Matematics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Xml;
using ModelLibrary.Wizard.Bridge;
using static System.Math;

namespace ModelManagement.Mesher
{
    public static partial class BridgeMesher
    {
        /// <summary>
        /// For each element after the first, reads its reference X from Abscissa at the previous
        /// index and lays out faces on the negative-X side (SX flag, Hsp1, MaterialGeo1Key) and on
        /// the positive-X side (DX flag, Hsp2, MaterialGeo2Key). The transverse extent of every
        /// face runs along the normale vector rebuilt below, so the incoming normale value is
        /// discarded. Z is measured so that the sloped face ends at 0 and the backfill face starts
        /// there. Of the ref parameters, only tempSortedElements is written. Elements that are
        /// neither a Pier nor an Abutment of kind Sinistra or Destra produce no faces even when a
        /// flag is set.
        /// </summary>
        private static void AddSurfaceRestraints(System.Threading.CancellationToken ct, ref System.Collections.Generic.SortedList<int, Objects.Element> tempSortedElements, ref List<Objects.Element> SpanElements, ref ModelLibrary.Collections collections, ref Objects.Bridge bridge, List<Span> spanList, System.Collections.Generic.List<float> Abscissa, BackFill backfill, int Nstrati, float Width, float Y, Microsoft.Xna.Framework.Vector3 normale, int loadConditionKey)
        {
            // Converts the wizard's inclination from degrees to radians; for example, 30 degrees
            // gives about 0.5236.
            float angle_Rad = Model.wizardBridge.GetBridgeDefinition().InclinationAngle * (float)(PI / 180.0);
            // The transverse direction lies in the XY plane with Z fixed at 0, so adding it to a
            // corner never changes that corner's height. At 0 degrees it is (0, -1, 0); at 30
            // degrees it is about (-0.5, -0.866, 0), so faces are skewed in X as the inclination
            // grows.
            normale = new Microsoft.Xna.Framework.Vector3(-(float)Sin(angle_Rad), -(float)Cos(angle_Rad), 0);
            float _Z1;
            float _Z2;
            float _hRestraint;
            float prevZ = 0;
            Objects.Node nodo;
            // Maps corner index 0 to 3 onto the node created for the current face; it is cleared
            // before each face so indices never collide on Add.
            System.Collections.Generic.SortedList<int, Objects.Node> tempy = new System.Collections.Generic.SortedList<int, Objects.Node>();

            // Key and corner buffers shared by every face. Each face overwrites all four slots
            // before use, and the same two arrays are passed to AddSurfRestr each time.
            int[] nodeKeys = new int[4] { 1, 1, 1, 1 };
            Microsoft.Xna.Framework.Vector3[] points = new Microsoft.Xna.Framework.Vector3[4] { Microsoft.Xna.Framework.Vector3.Zero, Microsoft.Xna.Framework.Vector3.Zero, Microsoft.Xna.Framework.Vector3.Zero, Microsoft.Xna.Framework.Vector3.Zero };

            // Transverse offsets are divided by this so that their Y component equals the nominal
            // width. At 30 degrees, a width of 1.2 becomes 1.386 along normale, which gives a Y
            // shift of -1.2 and an X shift of -0.693, which is -1.2 times tan 30.
            float cosAngle = (float)Cos(angle_Rad);
            float rifX;
            int geoKey = 0;
            // Keys are derived from the collection size, which assumes the existing keys run
            // without gaps from 1 to Count. Otherwise a new node key can clash, and SortedList.Add
            // throws ArgumentException.
            int lastKey = tempSortedElements.Count;
            // Index 0 is never processed, and element i takes its position from Abscissa at i - 1,
            // so Abscissa needs at least Count - 1 entries or ElementAt throws.
            for (int i = 1; i < Model.wizardBridge.DataList.Count; i++)//parte dal 2° elemento ovvero da indice 1.
            {
                BridgeElement data = Model.wizardBridge.DataList[i] as BridgeElement;
                // Entries that are not BridgeElement give null from the as cast and are skipped
                // silently.
                if (data != null)
                {
                    // Half-widths projected through the inclination: _xb2 from the element's w2,
                    // _xc from WidthTopPile and _xf from the bridge Width. With Width 10 at 30
                    // degrees, _xf = 5 / 0.866 ≈ 5.774.
                    float _xb2 = data.w2 / 2f / cosAngle;
                    float _xc = Model.wizardBridge.GetBridgeDefinition().WidthTopPile / 2f / cosAngle;
                    float _xf = Model.wizardBridge.GetBridgeDefinition().Width / 2f / cosAngle;

                    #region SX restraints
                    // Negative-X side. Each of the three type tests below is a separate if, and
                    // each sets its own _hRestraint, prevZ and rifX before building faces.
                    if (data.SpintaPassivaSX)
                    {
                        // The SX side uses the first geotechnical material for every face it
                        // creates; the DX side switches to MaterialGeo2Key.
                        geoKey = data.MaterialGeo1Key;
                        #region Constraints ABUTMENTS: I TYPE
                        // Left-hand abutment: up to three faces, a vertical one beside the lower
                        // block, a sloped one above it and a backfill face starting at Z = 0.
                        if (data is ModelLibrary.Wizard.Bridge.Abutment && ((ModelLibrary.Wizard.Bridge.Abutment)data).AbutmentKind == UtilityLibrary.Tipi.kindOfAbutment.Sinistra)
                        {
                            geoKey = data.MaterialGeo1Key;
                            #region B2
                            // Top of the restrained zone, relative to the Z = 0 level used below.
                            // With Hsp1 = 5, H = 2 and Hf = 1, it is 2, so all three bands are
                            // reachable; with Hsp1 = 2.5 it is -0.5, so the sloped face is cut at
                            // -0.5 and the backfill face is skipped.
                            _hRestraint = data.Hsp1 - data.H - data.Hf;
                            // Stored on every restraint of this element as its Zg, independent of
                            // which band the face belongs to.
                            prevZ = _hRestraint;
                            // Reference X of this element; all corner X values below are offsets
                            // from it.
                            rifX = Abscissa.ElementAt(i - 1);
                            /*sopra la mensola b2*/
                            _Z1 = -data.H - data.Hf;
                            // The vertical band runs from -H - Hf up to -H, lowered to _hRestraint
                            // when that is below -H. With H = 2, Hf = 1 and _hRestraint = -2.5,
                            // the band becomes -3 to -2.5.
                            _Z2 = Min(_hRestraint, -data.H);
                            // A non-positive band height means the restrained zone ends below this
                            // band, so no nodes or restraint are created and no keys are used.
                            if (_Z2 > _Z1)
                            {
                                // A vertical rectangle in the plane X = rifX - b1 - B1f. Corners 0
                                // and 3 lie on the +normale side at w2/2 + w3 + W3f, and corners 1
                                // and 2 on the -normale side at w2/2 + w1 + W1f, giving the order
                                // bottom+, bottom-, top-, top+.
                                points[0] = new Microsoft.Xna.Framework.Vector3(rifX - data.b1 - data.B1f, 0, _Z1) + normale * (data.w2 / 2f + data.w3 + data.W3f) / cosAngle;
                                points[1] = new Microsoft.Xna.Framework.Vector3(rifX - data.b1 - data.B1f, 0, _Z1) - normale * (data.w2 / 2f + data.w1 + data.W1f) / cosAngle;
                                points[2] = new Microsoft.Xna.Framework.Vector3(rifX - data.b1 - data.B1f, 0, _Z2) - normale * (data.w2 / 2f + data.w1 + data.W1f) / cosAngle;
                                points[3] = new Microsoft.Xna.Framework.Vector3(rifX - data.b1 - data.B1f, 0, _Z2) + normale * (data.w2 / 2f + data.w3 + data.W3f) / cosAngle;

                                // Only the local map is reset here; the nodes already added to
                                // tempSortedElements for earlier faces stay.
                                tempy.Clear();
                                // Re-seeded from Count before every face so that keys continue
                                // after everything added so far. With Count = 100, the nodes get
                                // 101 to 104, the restraint gets 105, and the next face starts at
                                // 106.
                                lastKey = tempSortedElements.Count;
                                for (int ii = 0; ii < 4; ii++)
                                {
                                    // Pre-increment, so the first node key is Count + 1 and never
                                    // reuses Count itself.
                                    nodo = new Objects.Node(++lastKey, points[ii]);
                                    tempSortedElements.Add(nodo.Key, nodo);
                                    #region Generate Nodes
                                    nodeKeys[ii] = nodo.Key;
                                    tempy.Add(ii, nodo);
                                    #endregion

                                }

                                // The restraint takes the next key after the four nodes because
                                // lastKey is passed by ref and advanced once more inside.
                                AddSurfRestr(ref tempSortedElements, ref lastKey, nodeKeys, points, geoKey, loadConditionKey, prevZ);
                            }
                            /*sotto la mensola b2*/
                            _Z1 = -data.H;
                            // The sloped band always starts at -H and ends at 0, or lower when
                            // _hRestraint is below 0. With H = 2 and _hRestraint = 2, it spans -2
                            // to 0 in full.
                            _Z2 = Min(_hRestraint, 0);
                            if (_Z2 > _Z1)
                            {
                                // The bottom edge at Z = -H sits at rifX - b1 with the wider w3
                                // and w1 offsets. The top edge at Z = 0 sits at rifX with only the
                                // w2/2 half-width, so the face leans and narrows upward.
                                points[0] = new Microsoft.Xna.Framework.Vector3(rifX - data.b1, 0, -data.H) + normale * (data.w2 / 2f + data.w3) / cosAngle;
                                points[1] = new Microsoft.Xna.Framework.Vector3(rifX - data.b1, 0, -data.H) - normale * (data.w2 / 2f + data.w1) / cosAngle;
                                points[2] = new Microsoft.Xna.Framework.Vector3(rifX, 0, 0) - normale * (data.w2 / 2f) / cosAngle;
                                points[3] = new Microsoft.Xna.Framework.Vector3(rifX, 0, 0) + normale * (data.w2 / 2f) / cosAngle;

                                // GetPlane is given the point (0, 0, _Z2) and the normal UnitZ, so
                                // the plane is horizontal at the clamped height.
                                Microsoft.Xna.Framework.Vector4 plane = Operations.GetPlane(new Microsoft.Xna.Framework.Vector3(0, 0, _Z2), Microsoft.Xna.Framework.Vector3.UnitZ);
                                // The side edges 0 to 3 and 1 to 2 are cast as rays toward that
                                // plane, and the hits overwrite the top corners 3 and 2. When _Z2
                                // is 0 the top corners stay where they were, and for a lower _Z2
                                // the face is shortened along its own slope.
                                Operations.FindIntersectionRayAndPlane(
                                    plane,
                                    new Microsoft.Xna.Framework.Ray(points[0], points[3] - points[0]),
                                    out points[3]);
                                Operations.FindIntersectionRayAndPlane(
                                    plane,
                                    new Microsoft.Xna.Framework.Ray(points[1], points[2] - points[1]),
                                    out points[2]);

                                tempy.Clear();
                                lastKey = tempSortedElements.Count;
                                for (int ii = 0; ii < 4; ii++)
                                {
                                    nodo = new Objects.Node(++lastKey, points[ii]);
                                    tempSortedElements.Add(nodo.Key, nodo);
                                    #region Generate Nodes
                                    nodeKeys[ii] = nodo.Key;
                                    tempy.Add(ii, nodo);
                                    #endregion

                                }

                                AddSurfRestr(ref tempSortedElements, ref lastKey, nodeKeys, points, geoKey, loadConditionKey, prevZ);
                            }

                            /*vincolo spinta passiva terreno di riempimento*/
                            #region backfill part
                            _Z2 = Min(_hRestraint, backfill.GetZ(rifX, 3, 0));
                            // The backfill band starts at Z = 0, where the sloped face ends. Its
                            // top is the smaller of _hRestraint and backfill.GetZ at rifX, so it
                            // is skipped when either one is at or below 0.
                            _Z1 = 0;
                            if (_Z2 > _Z1)
                            {
                                // A trapezoid in the plane X = rifX, whose half-width grows from
                                // _xc at Z = 0 to _xf at the top; corners 0 and 3 are on the
                                // +normale side.
                                points[0] = new Microsoft.Xna.Framework.Vector3(rifX, 0, _Z1) + normale * _xc;
                                points[1] = new Microsoft.Xna.Framework.Vector3(rifX, 0, _Z1) - normale * _xc;
                                points[2] = new Microsoft.Xna.Framework.Vector3(rifX, 0, _Z2) - normale * _xf;
                                points[3] = new Microsoft.Xna.Framework.Vector3(rifX, 0, _Z2) + normale * _xf;

                                tempy.Clear();
                                lastKey = tempSortedElements.Count;
                                for (int ii = 0; ii < 4; ii++)
                                {
                                    nodo = new Objects.Node(++lastKey, points[ii]);
                                    tempSortedElements.Add(nodo.Key, nodo);
                                    #region Generate Nodes
                                    nodeKeys[ii] = nodo.Key;
                                    tempy.Add(ii, nodo);
                                    #endregion

                                }

                                // Uses the same geoKey and prevZ as the two faces above, so all
                                // faces of this abutment share material and Zg.
                                AddSurfRestr(ref tempSortedElements, ref lastKey, nodeKeys, points, geoKey, loadConditionKey, prevZ);
                            }
                            #endregion
                            #endregion
                        }
                        #endregion
                        #region Constraints PIERS
                        // A pier is centred on rifX, so its faces are offset by b2/2 rather than
                        // the full b2, and no backfill face is built.
                        if (data is Pier)
                        {
                            /*sopra la mensola b2*/
                            _hRestraint = data.Hsp1 - data.H - data.Hf;
                            // Like the abutment case, this is Hsp1 - H - Hf, and it decides which
                            // of the two bands survive.
                            prevZ = _hRestraint;
                            // Reads the same Abscissa slot as the abutment branch; only the X
                            // offsets below differ.
                            rifX = Abscissa.ElementAt(i - 1);
                            _Z1 = -data.H - data.Hf;
                            _Z2 = Min(_hRestraint, -data.H);
                            if (_Z2 > _Z1)
                            {
                                // Vertical rectangle at X = rifX - b2/2 - b1 - B1f, with the same
                                // transverse widths and corner order as the abutment's.
                                points[0] = new Microsoft.Xna.Framework.Vector3(rifX - data.b2 / 2f - data.b1 - data.B1f, 0, _Z1) + normale * (data.w2 / 2f + data.w3 + data.W3f) / cosAngle;
                                points[1] = new Microsoft.Xna.Framework.Vector3(rifX - data.b2 / 2f - data.b1 - data.B1f, 0, _Z1) - normale * (data.w2 / 2f + data.w1 + data.W1f) / cosAngle;
                                points[2] = new Microsoft.Xna.Framework.Vector3(rifX - data.b2 / 2f - data.b1 - data.B1f, 0, _Z2) - normale * (data.w2 / 2f + data.w1 + data.W1f) / cosAngle;
                                points[3] = new Microsoft.Xna.Framework.Vector3(rifX - data.b2 / 2f - data.b1 - data.B1f, 0, _Z2) + normale * (data.w2 / 2f + data.w3 + data.W3f) / cosAngle;

                                tempy.Clear();
                                lastKey = tempSortedElements.Count;
                                for (int ii = 0; ii < 4; ii++)
                                {
                                    nodo = new Objects.Node(++lastKey, points[ii]);
                                    tempSortedElements.Add(nodo.Key, nodo);
                                    #region Generate Nodes
                                    nodeKeys[ii] = nodo.Key;
                                    tempy.Add(ii, nodo);
                                    #endregion

                                }

                                AddSurfRestr(ref tempSortedElements, ref lastKey, nodeKeys, points, geoKey, loadConditionKey, prevZ);
                            }
                            /*sotto la mensola b2*/
                            _Z1 = -data.H;
                            _Z2 = Min(_hRestraint, 0);
                            if (_Z2 > _Z1)
                            {
                                // The sloped face runs from X = rifX - b2/2 - b1 at Z = -H to X =
                                // rifX - b2/2 at Z = 0, and it is cut at _Z2 by the same ray-plane
                                // step.
                                points[0] = new Microsoft.Xna.Framework.Vector3(rifX - data.b2 / 2f - data.b1, 0, -data.H) + normale * (data.w2 / 2f + data.w3) / cosAngle;
                                points[1] = new Microsoft.Xna.Framework.Vector3(rifX - data.b2 / 2f - data.b1, 0, -data.H) - normale * (data.w2 / 2f + data.w1) / cosAngle;
                                points[2] = new Microsoft.Xna.Framework.Vector3(rifX - data.b2 / 2f, 0, 0) - normale * (data.w2 / 2f) / cosAngle;
                                points[3] = new Microsoft.Xna.Framework.Vector3(rifX - data.b2 / 2f, 0, 0) + normale * (data.w2 / 2f) / cosAngle;

                                Microsoft.Xna.Framework.Vector4 plane = Operations.GetPlane(new Microsoft.Xna.Framework.Vector3(0, 0, _Z2), Microsoft.Xna.Framework.Vector3.UnitZ);
                                Operations.FindIntersectionRayAndPlane(
                                    plane,
                                    new Microsoft.Xna.Framework.Ray(points[0], points[3] - points[0]),
                                    out points[3]);
                                Operations.FindIntersectionRayAndPlane(
                                    plane,
                                    new Microsoft.Xna.Framework.Ray(points[1], points[2] - points[1]),
                                    out points[2]);

                                tempy.Clear();
                                lastKey = tempSortedElements.Count;
                                for (int ii = 0; ii < 4; ii++)
                                {
                                    nodo = new Objects.Node(++lastKey, points[ii]);
                                    tempSortedElements.Add(nodo.Key, nodo);
                                    #region Generate Nodes
                                    nodeKeys[ii] = nodo.Key;
                                    tempy.Add(ii, nodo);
                                    #endregion

                                }

                                AddSurfRestr(ref tempSortedElements, ref lastKey, nodeKeys, points, geoKey, loadConditionKey, prevZ);
                            }
                        }
                        #endregion
                        #region Constraints ABUTMENTS: II TYPE
                        // A right-hand abutment seen from its SX side: the faces move a full b2
                        // further toward negative X than the left-hand case, and no backfill face
                        // is built on this side.
                        if (data is ModelLibrary.Wizard.Bridge.Abutment && ((ModelLibrary.Wizard.Bridge.Abutment)data).AbutmentKind == UtilityLibrary.Tipi.kindOfAbutment.Destra)
                        {
                            /*sopra la mensola b2*/
                            _hRestraint = data.Hsp1 - data.H - data.Hf;
                            // Reassigned here, so when only this branch runs, Zg comes from this
                            // element's own Hsp1.
                            prevZ = _hRestraint;
                            rifX = Abscissa.ElementAt(i - 1);
                            _Z1 = -data.H - data.Hf;
                            _Z2 = Min(_hRestraint, -data.H);
                            if (_Z2 > _Z1)
                            {
                                // Vertical rectangle at X = rifX - b2 - b1 - B1f; the corner order
                                // matches the other SX rectangles.
                                points[0] = new Microsoft.Xna.Framework.Vector3(rifX - data.b2 - data.b1 - data.B1f, 0, _Z1) + normale * (data.w2 / 2f + data.w3 + data.W3f) / cosAngle;
                                points[1] = new Microsoft.Xna.Framework.Vector3(rifX - data.b2 - data.b1 - data.B1f, 0, _Z1) - normale * (data.w2 / 2f + data.w1 + data.W1f) / cosAngle;
                                points[2] = new Microsoft.Xna.Framework.Vector3(rifX - data.b2 - data.b1 - data.B1f, 0, _Z2) - normale * (data.w2 / 2f + data.w1 + data.W1f) / cosAngle;
                                points[3] = new Microsoft.Xna.Framework.Vector3(rifX - data.b2 - data.b1 - data.B1f, 0, _Z2) + normale * (data.w2 / 2f + data.w3 + data.W3f) / cosAngle;

                                tempy.Clear();
                                lastKey = tempSortedElements.Count;
                                for (int ii = 0; ii < 4; ii++)
                                {
                                    nodo = new Objects.Node(++lastKey, points[ii]);
                                    tempSortedElements.Add(nodo.Key, nodo);
                                    #region Generate Nodes
                                    nodeKeys[ii] = nodo.Key;
                                    tempy.Add(ii, nodo);
                                    #endregion

                                }

                                AddSurfRestr(ref tempSortedElements, ref lastKey, nodeKeys, points, geoKey, loadConditionKey, prevZ);
                            }
                            /*sotto la mensola b2*/
                            _Z1 = -data.H;
                            _Z2 = Min(_hRestraint, 0);
                            if (_Z2 > _Z1)
                            {
                                // The sloped face rises from X = rifX - b2 - b1 at Z = -H to X =
                                // rifX - b2 at Z = 0.
                                points[0] = new Microsoft.Xna.Framework.Vector3(rifX - data.b2 - data.b1, 0, -data.H) + normale * (data.w2 / 2f + data.w3) / cosAngle;
                                points[1] = new Microsoft.Xna.Framework.Vector3(rifX - data.b2 - data.b1, 0, -data.H) - normale * (data.w2 / 2f + data.w1) / cosAngle;
                                points[2] = new Microsoft.Xna.Framework.Vector3(rifX - data.b2, 0, 0) - normale * (data.w2 / 2f) / cosAngle;
                                points[3] = new Microsoft.Xna.Framework.Vector3(rifX - data.b2, 0, 0) + normale * (data.w2 / 2f) / cosAngle;

                                Microsoft.Xna.Framework.Vector4 plane = Operations.GetPlane(new Microsoft.Xna.Framework.Vector3(0, 0, _Z2), Microsoft.Xna.Framework.Vector3.UnitZ);
                                Operations.FindIntersectionRayAndPlane(
                                    plane,
                                    new Microsoft.Xna.Framework.Ray(points[0], points[3] - points[0]),
                                    out points[3]);
                                Operations.FindIntersectionRayAndPlane(
                                    plane,
                                    new Microsoft.Xna.Framework.Ray(points[1], points[2] - points[1]),
                                    out points[2]);

                                tempy.Clear();
                                lastKey = tempSortedElements.Count;
                                for (int ii = 0; ii < 4; ii++)
                                {
                                    nodo = new Objects.Node(++lastKey, points[ii]);
                                    tempSortedElements.Add(nodo.Key, nodo);
                                    #region Generate Nodes
                                    nodeKeys[ii] = nodo.Key;
                                    tempy.Add(ii, nodo);
                                    #endregion

                                }

                                AddSurfRestr(ref tempSortedElements, ref lastKey, nodeKeys, points, geoKey, loadConditionKey, prevZ);
                            }
                        }
                        #endregion
                    }
                    #endregion SX restraints
                    #region DX restraints

                    // Positive-X side, the mirror of the SX block: heights come from Hsp2, and X
                    // offsets are added using b3 and B3f in place of b1 and B1f.
                    if (data.SpintaPassivaDX)
                    {
                        // Overwrites geoKey set by the SX block, so when both flags are set each
                        // side keeps its own material.
                        geoKey = data.MaterialGeo2Key;
                        #region Constraints ABUTMENTS: I TYPE
                        // Tests the list entry directly rather than data, but it is the same
                        // object that the as cast produced.
                        if (Model.wizardBridge.DataList[i] is ModelLibrary.Wizard.Bridge.Abutment && ((ModelLibrary.Wizard.Bridge.Abutment)Model.wizardBridge.DataList[i]).AbutmentKind == UtilityLibrary.Tipi.kindOfAbutment.Sinistra)
                        {
                            /*sopra la mensola b2*/
                            _hRestraint = data.Hsp2 - data.H - data.Hf;
                            prevZ = _hRestraint;
                            rifX = Abscissa.ElementAt(i - 1);
                            _Z1 = -data.H - data.Hf;
                            _Z2 = Min(_hRestraint, -data.H);
                            if (_Z2 > _Z1)
                            {
                                // Vertical rectangle at X = rifX + b2 + b3 + B3f, using the same
                                // +normale and -normale widths as the SX rectangles.
                                points[0] = new Microsoft.Xna.Framework.Vector3(rifX + data.b2 + data.b3 + data.B3f, 0, _Z1) + normale * (data.w2 / 2f + data.w3 + data.W3f) / cosAngle;
                                points[1] = new Microsoft.Xna.Framework.Vector3(rifX + data.b2 + data.b3 + data.B3f, 0, _Z1) - normale * (data.w2 / 2f + data.w1 + data.W1f) / cosAngle;
                                points[2] = new Microsoft.Xna.Framework.Vector3(rifX + data.b2 + data.b3 + data.B3f, 0, _Z2) - normale * (data.w2 / 2f + data.w1 + data.W1f) / cosAngle;
                                points[3] = new Microsoft.Xna.Framework.Vector3(rifX + data.b2 + data.b3 + data.B3f, 0, _Z2) + normale * (data.w2 / 2f + data.w3 + data.W3f) / cosAngle;

                                tempy.Clear();
                                lastKey = tempSortedElements.Count;
                                for (int ii = 0; ii < 4; ii++)
                                {
                                    nodo = new Objects.Node(++lastKey, points[ii]);
                                    tempSortedElements.Add(nodo.Key, nodo);
                                    #region Generate Nodes
                                    nodeKeys[ii] = nodo.Key;
                                    tempy.Add(ii, nodo);
                                    #endregion

                                }

                                AddSurfRestr(ref tempSortedElements, ref lastKey, nodeKeys, points, geoKey, loadConditionKey, prevZ);
                            }
                            /*sotto la mensola b2*/
                            _Z1 = -data.H;
                            _Z2 = Min(_hRestraint, 0);
                            if (_Z2 > _Z1)
                            {
                                // The sloped face runs from X = rifX + b2 + b3 at Z = -H to X =
                                // rifX + b2 at Z = 0.
                                points[0] = new Microsoft.Xna.Framework.Vector3(rifX + data.b2 + data.b3, 0, -data.H) + normale * (data.w2 / 2f + data.w3) / cosAngle;
                                points[1] = new Microsoft.Xna.Framework.Vector3(rifX + data.b2 + data.b3, 0, -data.H) - normale * (data.w2 / 2f + data.w1) / cosAngle;
                                // _xb2 equals w2/2/cosAngle, the same top half-width the other
                                // sloped faces write out inline.
                                points[2] = new Microsoft.Xna.Framework.Vector3(rifX + data.b2, 0, 0) - normale * _xb2;
                                points[3] = new Microsoft.Xna.Framework.Vector3(rifX + data.b2, 0, 0) + normale * _xb2;

                                Microsoft.Xna.Framework.Vector4 plane = Operations.GetPlane(new Microsoft.Xna.Framework.Vector3(0, 0, _Z2), Microsoft.Xna.Framework.Vector3.UnitZ);
                                Operations.FindIntersectionRayAndPlane(
                                    plane,
                                    new Microsoft.Xna.Framework.Ray(points[0], points[3] - points[0]),
                                    out points[3]);
                                Operations.FindIntersectionRayAndPlane(
                                    plane,
                                    new Microsoft.Xna.Framework.Ray(points[1], points[2] - points[1]),
                                    out points[2]);

                                tempy.Clear();
                                lastKey = tempSortedElements.Count;
                                for (int ii = 0; ii < 4; ii++)
                                {
                                    nodo = new Objects.Node(++lastKey, points[ii]);
                                    tempSortedElements.Add(nodo.Key, nodo);
                                    #region Generate Nodes
                                    nodeKeys[ii] = nodo.Key;
                                    tempy.Add(ii, nodo);
                                    #endregion

                                }

                                AddSurfRestr(ref tempSortedElements, ref lastKey, nodeKeys, points, geoKey, loadConditionKey, prevZ);
                            }
                        }
                        #endregion
                        #region Constraints PIERS
                        // Pier on the DX side: centred like the SX pier case, but with offsets
                        // added using b2/2 and b3.
                        if (Model.wizardBridge.DataList[i] is Pier)
                        {
                            /*sopra la mensola b2*/
                            _hRestraint = data.Hsp2 - data.H - data.Hf;
                            prevZ = _hRestraint;
                            rifX = Abscissa.ElementAt(i - 1);
                            _Z1 = -data.H - data.Hf;
                            _Z2 = Min(_hRestraint, -data.H);
                            if (_Z2 > _Z1)
                            {
                                // Vertical rectangle at X = rifX + b2/2 + b3 + B3f.
                                points[0] = new Microsoft.Xna.Framework.Vector3(rifX + data.b2 / 2f + data.b3 + data.B3f, 0, _Z1) + normale * (data.w2 / 2f + data.w3 + data.W3f) / cosAngle;
                                points[1] = new Microsoft.Xna.Framework.Vector3(rifX + data.b2 / 2f + data.b3 + data.B3f, 0, _Z1) - normale * (data.w2 / 2f + data.w1 + data.W1f) / cosAngle;
                                points[2] = new Microsoft.Xna.Framework.Vector3(rifX + data.b2 / 2f + data.b3 + data.B3f, 0, _Z2) - normale * (data.w2 / 2f + data.w1 + data.W1f) / cosAngle;
                                points[3] = new Microsoft.Xna.Framework.Vector3(rifX + data.b2 / 2f + data.b3 + data.B3f, 0, _Z2) + normale * (data.w2 / 2f + data.w3 + data.W3f) / cosAngle;

                                tempy.Clear();
                                lastKey = tempSortedElements.Count;
                                for (int ii = 0; ii < 4; ii++)
                                {
                                    nodo = new Objects.Node(++lastKey, points[ii]);
                                    tempSortedElements.Add(nodo.Key, nodo);
                                    #region Generate Nodes
                                    nodeKeys[ii] = nodo.Key;
                                    tempy.Add(ii, nodo);
                                    #endregion

                                }

                                AddSurfRestr(ref tempSortedElements, ref lastKey, nodeKeys, points, geoKey, loadConditionKey, prevZ);
                            }
                            /*sotto la mensola b2*/
                            _Z1 = -data.H;
                            _Z2 = Min(_hRestraint, 0);
                            if (_Z2 > _Z1)
                            {
                                // The sloped face runs from X = rifX + b2/2 + b3 at Z = -H to X =
                                // rifX + b2/2 at Z = 0.
                                points[0] = new Microsoft.Xna.Framework.Vector3(rifX + data.b2 / 2f + data.b3, 0, -data.H) + normale * (data.w2 / 2f + data.w3) / cosAngle;
                                points[1] = new Microsoft.Xna.Framework.Vector3(rifX + data.b2 / 2f + data.b3, 0, -data.H) - normale * (data.w2 / 2f + data.w1) / cosAngle;
                                points[2] = new Microsoft.Xna.Framework.Vector3(rifX + data.b2 / 2f, 0, 0) - normale * (data.w2 / 2f) / cosAngle;
                                points[3] = new Microsoft.Xna.Framework.Vector3(rifX + data.b2 / 2f, 0, 0) + normale * (data.w2 / 2f) / cosAngle;

                                Microsoft.Xna.Framework.Vector4 plane = Operations.GetPlane(new Microsoft.Xna.Framework.Vector3(0, 0, _Z2), Microsoft.Xna.Framework.Vector3.UnitZ);
                                Operations.FindIntersectionRayAndPlane(
                                    plane,
                                    new Microsoft.Xna.Framework.Ray(points[0], points[3] - points[0]),
                                    out points[3]);
                                Operations.FindIntersectionRayAndPlane(
                                    plane,
                                    new Microsoft.Xna.Framework.Ray(points[1], points[2] - points[1]),
                                    out points[2]);

                                tempy.Clear();
                                lastKey = tempSortedElements.Count;
                                for (int ii = 0; ii < 4; ii++)
                                {
                                    nodo = new Objects.Node(++lastKey, points[ii]);
                                    tempSortedElements.Add(nodo.Key, nodo);
                                    #region Generate Nodes
                                    nodeKeys[ii] = nodo.Key;
                                    tempy.Add(ii, nodo);
                                    #endregion

                                }

                                AddSurfRestr(ref tempSortedElements, ref lastKey, nodeKeys, points, geoKey, loadConditionKey, prevZ);
                            }
                        }
                        #endregion
                        #region Constraints ABUTMENTS: II TYPE
                        // Right-hand abutment on its DX side: up to three faces, including the
                        // backfill face, with X offsets using only b3 and B3f.
                        if (Model.wizardBridge.DataList[i] is ModelLibrary.Wizard.Bridge.Abutment && ((ModelLibrary.Wizard.Bridge.Abutment)Model.wizardBridge.DataList[i]).AbutmentKind == UtilityLibrary.Tipi.kindOfAbutment.Destra)
                        {
                            #region B2
                            /*sopra la mensola b2*/
                            _hRestraint = data.Hsp2 - data.H - data.Hf;
                            prevZ = _hRestraint;
                            rifX = Abscissa.ElementAt(i - 1);
                            _Z1 = -data.H - data.Hf;
                            _Z2 = Min(_hRestraint, -data.H);
                            if (_Z2 > _Z1)
                            {
                                // Corner order is mirrored compared with the other rectangles:
                                // corners 0 and 3 are on the -normale side and 1 and 2 on the
                                // +normale side.
                                points[0] = new Microsoft.Xna.Framework.Vector3(rifX + data.b3 + data.B3f, 0, _Z1) - normale * (data.w2 / 2f + data.w1 + data.W1f) / cosAngle;
                                points[1] = new Microsoft.Xna.Framework.Vector3(rifX + data.b3 + data.B3f, 0, _Z1) + normale * (data.w2 / 2f + data.w3 + data.W3f) / cosAngle;
                                points[2] = new Microsoft.Xna.Framework.Vector3(rifX + data.b3 + data.B3f, 0, _Z2) + normale * (data.w2 / 2f + data.w3 + data.W3f) / cosAngle;
                                points[3] = new Microsoft.Xna.Framework.Vector3(rifX + data.b3 + data.B3f, 0, _Z2) - normale * (data.w2 / 2f + data.w1 + data.W1f) / cosAngle;

                                tempy.Clear();
                                lastKey = tempSortedElements.Count;
                                for (int ii = 0; ii < 4; ii++)
                                {
                                    nodo = new Objects.Node(++lastKey, points[ii]);
                                    tempSortedElements.Add(nodo.Key, nodo);
                                    #region Generate Nodes
                                    nodeKeys[ii] = nodo.Key;
                                    tempy.Add(ii, nodo);
                                    #endregion

                                }

                                AddSurfRestr(ref tempSortedElements, ref lastKey, nodeKeys, points, geoKey, loadConditionKey, prevZ);
                            }
                            /*sotto la mensola b2*/
                            _Z1 = -data.H;
                            _Z2 = Min(_hRestraint, 0);
                            if (_Z2 > _Z1)
                            {
                                // Here _Z1 already holds -H, so the bottom edge is at the same
                                // height as the written -H in the other sloped faces; the sides
                                // are mirrored as in the rectangle above.
                                points[0] = new Microsoft.Xna.Framework.Vector3(rifX + data.b3, 0, _Z1) - normale * (data.w2 / 2f + data.w1) / cosAngle;
                                points[1] = new Microsoft.Xna.Framework.Vector3(rifX + data.b3, 0, _Z1) + normale * (data.w2 / 2f + data.w3) / cosAngle;
                                points[2] = new Microsoft.Xna.Framework.Vector3(rifX, 0, 0) + normale * (data.w2 / 2f) / cosAngle;
                                points[3] = new Microsoft.Xna.Framework.Vector3(rifX, 0, 0) - normale * (data.w2 / 2f) / cosAngle;

                                Microsoft.Xna.Framework.Vector4 plane = Operations.GetPlane(new Microsoft.Xna.Framework.Vector3(0, 0, _Z2), Microsoft.Xna.Framework.Vector3.UnitZ);
                                Operations.FindIntersectionRayAndPlane(
                                    plane,
                                    new Microsoft.Xna.Framework.Ray(points[0], points[3] - points[0]),
                                    out points[3]);
                                Operations.FindIntersectionRayAndPlane(
                                    plane,
                                    new Microsoft.Xna.Framework.Ray(points[1], points[2] - points[1]),
                                    out points[2]);

                                tempy.Clear();
                                lastKey = tempSortedElements.Count;
                                for (int ii = 0; ii < 4; ii++)
                                {
                                    nodo = new Objects.Node(++lastKey, points[ii]);
                                    tempSortedElements.Add(nodo.Key, nodo);
                                    #region Generate Nodes
                                    nodeKeys[ii] = nodo.Key;
                                    tempy.Add(ii, nodo);
                                    #endregion

                                }

                                AddSurfRestr(ref tempSortedElements, ref lastKey, nodeKeys, points, geoKey, loadConditionKey, prevZ);
                            }

                            /*vincolo spinta passiva terreno di riempimento*/
                            #region backfill part
                            _Z2 = Min(_hRestraint, backfill.GetZ(rifX, 3, 0));
                            _Z1 = 0;
                            if (_Z2 > _Z1)
                            {
                                // The same trapezoid as the left-hand backfill face, from _xc at Z
                                // = 0 to _xf at the top, but with corners 0 and 3 on the -normale
                                // side.
                                points[0] = new Microsoft.Xna.Framework.Vector3(rifX, 0, _Z1) - _xc * normale;
                                points[1] = new Microsoft.Xna.Framework.Vector3(rifX, 0, _Z1) + _xc * normale;
                                points[2] = new Microsoft.Xna.Framework.Vector3(rifX, 0, _Z2) + _xf * normale;
                                points[3] = new Microsoft.Xna.Framework.Vector3(rifX, 0, _Z2) - _xf * normale;

                                tempy.Clear();
                                lastKey = tempSortedElements.Count;
                                for (int ii = 0; ii < 4; ii++)
                                {
                                    nodo = new Objects.Node(++lastKey, points[ii]);
                                    tempSortedElements.Add(nodo.Key, nodo);
                                    #region Generate Nodes
                                    nodeKeys[ii] = nodo.Key;
                                    tempy.Add(ii, nodo);
                                    #endregion

                                }

                                AddSurfRestr(ref tempSortedElements, ref lastKey, nodeKeys, points, geoKey, loadConditionKey, prevZ);
                            }
                            #endregion
                            #endregion
                        }
                        #endregion
                    }
                    #endregion DX restraints




                }
            }//parte dal 2° elemento ovvero da indice 1.

            // Only the local reference is dropped; the nodes it pointed to remain in
            // tempSortedElements.
            tempy = null;

        }
        /// <summary>
        /// Appends one surface restraint over the four given corners. Its key is taken by advancing
        /// the caller's lastKey, so the caller's next Count-based seed lands after it. Zg receives
        /// the caller's _hRestraint for the element.
        /// </summary>
        private static void AddSurfRestr(ref System.Collections.Generic.SortedList<int, Objects.Element> tempSortedElements, ref int lastKey, int[] nodeKeys, Microsoft.Xna.Framework.Vector3[] points, int GeotecnicalMaterialKey, int loadConditionKey, float Zg)
        {
            // The caller refills nodeKeys and points for the next face after this returns.
            Objects.SurfaceRestraint surReastraint;
            // Translations 1 and 3 and rotation 2 are Fixed, while translation 2 and rotations 1
            // and 3 are Elastic. The thickness-like H comes from ModelDesigner.RestraintH for
            // every restraint.
            surReastraint = new Objects.SurfaceRestraint(nodeKeys, points)
            {
                Key = ++lastKey,
                H = ModelDesigner.RestraintH,

                U1mechBehaviourType = UtilityLibrary.Tipi.MechanicalBehaviourTypeEnum.Fixed,
                U2mechBehaviourType = UtilityLibrary.Tipi.MechanicalBehaviourTypeEnum.Elastic,
                U3mechBehaviourType = UtilityLibrary.Tipi.MechanicalBehaviourTypeEnum.Fixed,
                R1mechBehaviourType = UtilityLibrary.Tipi.MechanicalBehaviourTypeEnum.Elastic,
                R2mechBehaviourType = UtilityLibrary.Tipi.MechanicalBehaviourTypeEnum.Fixed,
                R3mechBehaviourType = UtilityLibrary.Tipi.MechanicalBehaviourTypeEnum.Elastic,
                MaterialKey = GeotecnicalMaterialKey,
                LoadConditionKey = loadConditionKey,
                Zg = Zg
            };
            #region Add SurfaceRestraint to tempSortedElements
            // Throws ArgumentException if the key already exists, which happens only when existing
            // keys are not contiguous from 1.
            tempSortedElements.Add(surReastraint.Key, surReastraint);
            #endregion Add SurfaceRestraint to tempSortedElements
        }
    }
}
