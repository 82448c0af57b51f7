/*
 * Builds, edits, picks and draws geometry frames, the two-node members of the model, and turns
 * each one into computational nodes, frames, rigid links and joints. Geometry flows in one
 * direction. Node positions and rigid-link lengths feed SetFrameSegments, which lays the
 * beam-column template out as segments, and Mesh turns those segments into elements.
 * AddInCollection checks a new frame against the existing ones with CatchIntersector and may split
 * both before inserting. Rigid-link lengths come from ray hits against neighbouring solids in
 * RayIntersectWithPatchSolid. After analysis, SetChordRotations reads frame results back into end
 * rotations and their limits.
 */
using CommonObject;
using EventLoggerAndDebug;
using Microsoft.Xna.Framework;
using ModelManagement.ComputationalElementsOperations;
using ModelManagement.Load;
using Objects;
using Objects.ComputationalElements;
using Objects.Loads;
using Objects.Material;
using Objects.Object;
using Objects.Others;
using Objects.Section;
using Objects.Template;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using UtilityLibrary;
using UtilityLibrary.Matematics;
using UtilityLibrary.Tipi;
using UtilityLibrary.Vector3F;
using XNALibrary;
using XNALibrary.Geometry;
using XNALibrary.UIDeviceControl;

namespace ModelManagement.GeometryElementsOperations
{
    /// <summary>
    /// All members are static and share the display and selection state held in ModelDrawer,
    /// ModelSelector and ModelDesigner. Methods without a collections argument read
    /// ModelLibrary.Model.GetIstance().Collections instead.
    /// </summary>
    public static class GeometryFrameOperations
    {

        /// <summary>
        /// Convert list of int keys in list of Element objects
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="Collection"></param>
        /// <param name="Keys"></param>
        /// <returns></returns>
        public static SortedList<int, Element> GetList<T>(ElementCollection<T> Collection, int[] Keys) where T : Element
        {
            SortedList<int, Element> list = new SortedList<int, Element>();

            // Result keys are positions 0..n-1 in Keys, not element keys, so a repeated key gives
            // a repeated entry. For Keys {7, 3, 7} the list holds 0→element 7, 1→element 3,
            // 2→element 7.
            for (var i = 0; i < Keys.Length; i++)
                list.Add(i, Collection.Get(Keys[i]));

            return list;
        }

        /// <summary>
        /// Returns each frame segment's section template keyed by its position in segment order,
        /// rigid segments included. Segments using templates 12, 12, 15 give 0→template 12,
        /// 1→template 12, 2→template 15. The explicit cast throws InvalidCastException if a
        /// referenced template is not a FrameSectionTemplateBase.
        /// </summary>
        public static SortedList<int, FrameSectionTemplateBase> GetFrameSectionTemplateList(ModelLibrary.Collections Collections, GeometryFrame f)
        {
            int[] Keys = new int[f.FrameSegments.Collection.Count];
            int cont = 0;

            foreach (FrameSegment frameSegment in f.FrameSegments.Collection.Values)
                Keys[cont++] = frameSegment.SectionKey;

            var sections = new SortedList<int, FrameSectionTemplateBase>();

            // Positions restart at 0, so the result is indexed like the order of the segment
            // collection, not by segment key.
            for (int i = 0; i < Keys.Length; i++)
                sections.Add(i, (FrameSectionTemplateBase)Collections.Templates[Keys[i]]);

            return sections;
        }

        /// <summary>
        /// Straight-line distance between the first and second node, ignoring rigid links: nodes at
        /// (0,0,0) and (3,4,0) give 5. The ref parameter is only read.
        /// </summary>
        public static float GetLength(ref ModelLibrary.Collections Collections, GeometryFrame f)
        {
            Vector3 v = new Vector3();
            v = Collections.Nodes.Collection[f.NodeKeys[0]].Point;
            v -= Collections.Nodes.Collection[f.NodeKeys[1]].Point;
            return v.Length();
        }


        /// <summary>
        /// Picks the visible geometry frame whose computational frames are hit nearest along the
        /// ray. Returns false with both outputs null when geometry frames are hidden globally or
        /// nothing is hit.
        /// </summary>
        public static bool CatchNearRayIntersected(ModelLibrary.Collections Collections,
            Camera _camera,
            Ray Ray,
            out GeometryFrame GeometryFrame, out float? Distance)
        {

            bool GFintersected = false;
            GeometryFrame = null;
            Distance = null;
            if (!ModelDrawer.GeometryFrameSettings.IsVisible) return GFintersected;
            // The ray is normalized first so the distances returned for different frames are on
            // one scale and can be compared.
            Ray.Direction = Vector3.Normalize(Ray.Direction);
            /*GF corretta*/
            float? minDist = null;
            float? newDist = null;
            // key holds the parent of the nearest hit frame. It is read only when GFintersected is
            // true, so its starting 0 never reaches the caller.
            int key = 0;
            foreach (GeometryFrame gf in Collections.GeometryFrames.Collection.Values)
            {
                // Hidden frames are skipped using the same visibility rule as drawing in the
                // camera's current view.
                if (IsVisible(Collections, _camera, gf))
                    foreach (int k in gf.GetFrameKeysList())
                    {
                        Frame f = Collections.Frames.Get(k).GetAs<Frame>();
                        // Each child Frame is hit-tested with the current extrusion and shrink
                        // display flags, so picking follows the shape as drawn.
                        bool GFint = FrameOperations.IsRayIntersect(Collections, f, Ray, ModelDrawer.GeometryFrameSettings.IsExtruded, ModelDrawer.GeometryFrameSettings.IsShrink, out newDist);
                        if (GFint)
                        {
                            GFintersected = true;
                            // The first hit seeds minDist, and after that only a strictly nearer
                            // hit replaces it, so on a tie the frame found first wins.
                            if (minDist == null || (newDist < minDist))
                            {
                                minDist = newDist;
                                key = gf.Key;
                            }
                        }
                    }
            }
            if (GFintersected)
            {
                // The geometry frame is fetched again by key from the model collection rather than
                // reusing the loop variable.
                GeometryFrame = Collections.GeometryFrames.Get(key).GetAs<GeometryFrame>();
                Distance = minDist;
            }
            return GFintersected;
        }

        /// <summary>
        /// calculate the chordrotations in the frames of geometry frames
        /// </summary>
        /// <param name="collections"></param>
        public static void SetChordRotations(ModelLibrary.Collections collections)
        {
            // Visits every geometry frame. Frames with no computational frames are left unchanged
            // by the overload.
            foreach (var item in collections.GeometryFrames.Collection.Values)
            {
                SetChordRotations(collections, item);
            }
        }

        /// <summary>
        /// calculate the chordrotations in a frames of a geometry frame
        /// </summary>
        /// <param name="collections"></param>
        /// <param name="gf"></param>
        public static void SetChordRotations(ModelLibrary.Collections collections, GeometryFrame gf)
        {
            // With no meshed frames there is nothing to read, so the stored rotations and limits
            // keep their previous values.
            if (gf.FrameKeys.Count == 0)
            {
                return;
            }
            // F1 is the first and F2 the last frame in FrameKeys order, i.e. the node i and node j
            // ends. With a single frame both refer to the same element.
            var F1 = collections.Frames.Get(gf.FrameKeys.First()).GetAs<Frame>();
            var F2 = collections.Frames.Get(gf.FrameKeys.Last()).GetAs<Frame>();
            // l is the full node-to-node length of the geometry frame, rigid links included, while
            // F1.L and F2.L are the lengths of the end frames alone.
            var l = (collections.Nodes.Get(gf.Node2).GetAs<Node>().Point - collections.Nodes.Get(gf.Node1).GetAs<Node>().Point).Length();
            // Each rotation is the absolute value of three terms: a displacement difference across
            // the end frame divided by its length, that frame's local end rotation, and a
            // displacement difference across the whole geometry frame divided by l. Y uses U[4],
            // U[6] with LocalRotations[1] and [3]; Z uses U[0], U[2] with LocalRotations[0] and
            // [2]. The whole-frame term is the same value at both ends: for Y it is (F1.U[4] −
            // F2.U[6]) / l, written once as a subtraction of its negative and once as an addition.
            gf.ChordRotation1Y = Math.Abs((F1.Status.U[6] - F1.Status.U[4]) / F1.L + F1.Status.LocalRotations[1] - (F2.Status.U[6] - F1.Status.U[4]) / l);
            gf.ChordRotation1Z = Math.Abs((F1.Status.U[2] - F1.Status.U[0]) / F1.L + F1.Status.LocalRotations[0] - (F2.Status.U[2] - F1.Status.U[0]) / l);
            gf.ChordRotation2Y = Math.Abs((F2.Status.U[4] - F2.Status.U[6]) / F2.L + F2.Status.LocalRotations[3] + (F1.Status.U[4] - F2.Status.U[6]) / l);
            gf.ChordRotation2Z = Math.Abs((F2.Status.U[0] - F2.Status.U[2]) / F2.L + F2.Status.LocalRotations[2] + (F1.Status.U[0] - F2.Status.U[2]) / l);
            // Limits are computed per end: true selects the node i forces of F1, false the node j
            // forces of F2.
            gf.LimitChordRotation1Z = GetLimitChordRotationZ(collections, F1, true);
            gf.LimitChordRotation2Z = GetLimitChordRotationZ(collections, F2, false);
            gf.LimitChordRotation1Y = GetLimitChordRotationY(collections, F1, true);
            gf.LimitChordRotation2Y = GetLimitChordRotationY(collections, F2, false);
        }

        /// <summary>
        /// calculate the limit value of the chordrotation for the z direction 
        /// </summary>
        /// <param name="collections"></param>
        /// <param name="first">true if first is the node i else false if first is the node j</param>
        /// <returns></returns>
        private static double GetLimitChordRotationZ(ModelLibrary.Collections collections,Frame f, bool first)
        {
            // l comes from the parent geometry frame found through f.ParentKey, so f must belong
            // to a geometry frame still present in the collection.
            var gf = collections.GeometryFrames.Get(f.ParentKey).GetAs<GeometryFrame>();
            var l = (collections.Nodes.Get(gf.Node2).GetAs<Node>().Point - collections.Nodes.Get(gf.Node1).GetAs<Node>().Point).Length();
            // The section must be a RectangularSectionTemplate. For any other section type the
            // as-cast yields null and the next line throws NullReferenceException.
            RectangularSectionTemplate rst = collections.Templates[f.SectionTemplateKey] as RectangularSectionTemplate;
            var concrete = collections.Templates[rst.GetMaterialKey()];
            var rebbar = collections.Templates[rst.ReinforcementMaterialKey];
            // Areas are scaled by 100, lengths and strengths by 10, forces by 1000 and moments by
            // 10000 before entering the formula. Inputs must therefore be in the units these fixed
            // factors expect.
            double Ag = rst.GetA() * 100;
            // fc stays 1 unless the material is concrete with one of the two listed constitutive
            // laws, and fus stays 1 unless the rebar template is steel. The formula then runs with
            // 1 in their place.
            double fc = 1;
            double fus = 1;
            if (concrete.PurposeType == UtilityLibrary.Tipi.PurposeTypeEnum.ConcreteMaterial)
            {
                ConcreteMaterial cm = concrete as ConcreteMaterial;
                if (cm.ConstitutiveLaw == UtilityLibrary.Tipi.ConstitutiveLawConcreteEnum.BradeviaCon1)
                    fc = cm.fc1;
                else if(cm.ConstitutiveLaw == UtilityLibrary.Tipi.ConstitutiveLawConcreteEnum.BradeviaCon11)
                    fc = cm.fc;
            }
            if (rebbar.PurposeType == UtilityLibrary.Tipi.PurposeTypeEnum.SteelMaterial)
                fus = (rebbar as SteelMaterial).fydTraz;
            fc *= 10;
            fus *= 10;
            // H is B less two Clat and L is H less Csup and Cinf, both scaled by 10; H0 and L0 are
            // the full H and B scaled. With B = 30, Clat = 3, H = 50, Csup = Cinf = 4 this gives H
            // = 240, L = 420, H0 = 500, L0 = 300.
            double H = (rst.B - rst.Clat * 2) * 10;
            double L = (rst.H - rst.Csup - rst.Cinf) * 10;
            double H0 = rst.H * 10;
            double L0 = rst.B * 10;
            double Nsd = 0;
            double Mx = 0;
            double Vy = 0;
            // Node i takes F1x, M1z, F1y and node j takes F2x, M2z, F2y. Mx affects the result
            // only through its sign below.
            if (first)
            {
                Nsd = f.F1x;
                Mx = f.M1z;
                Vy = f.F1y;
            }
            else
            {
                Nsd = f.F2x;
                Mx = f.M2z;
                Vy = f.F2y;
            }
            Nsd *= 1000;
            Mx *= 10000;
            Vy *= 1000;
            // p is the axial force over Ag·fc. Unu = 0.016 · 0.30^p / 1.5, so p = 0 gives about
            // 0.0107, and Unu shrinks as p grows.
            double p = (Nsd) / (Ag * fc);
            double Unu = 0.016 * Math.Pow(0.30, p) / 1.5;
            // Each layer's bar area is count · π · d² / 4, then scaled by 100. Three bars of
            // diameter 2 give about 9.42, scaled to about 942.
            double Asupp = rst.Nsup * (float)Math.PI * rst.Dsup * rst.Dsup / 4f;
            double Ainfp = rst.Ninf * (float)Math.PI * rst.Dinf * rst.Dinf / 4f;
            Asupp *= 100;
            Ainfp *= 100;
            double Trac = 0;
            double Compr = 0;
            // Which layer is Compr and which is Trac depends on both the end and the sign of Mx.
            // At node i a positive Mx takes Ainfp as Compr; at node j a positive Mx takes Ainfp as
            // Trac. The same sign therefore picks opposite layers at the two ends, and each area
            // is divided by Ag·fc.
            if (first)
            {
                if(Mx>0)
                {
                    Compr = Ainfp * fus / (Ag * fc);
                    Trac = Asupp * fus / (Ag * fc);
                }
                else
                {
                    Trac = Ainfp * fus / (Ag * fc);
                    Compr = Asupp * fus / (Ag * fc);
                }
            }
            else
            {
                if (Mx > 0)
                {
                    Trac = Ainfp * fus / (Ag * fc);
                    Compr = Asupp * fus / (Ag * fc);
                }
                else
                {
                    Compr = Ainfp * fus / (Ag * fc);
                    Trac = Asupp * fus / (Ag * fc);
                }
            }
            // Both ratios are held at 0.01 or more, so a layer with no bars still gives a finite,
            // positive Compr / Trac in the power term.
            Trac = Math.Max(0.01d, Trac);
            Compr = Math.Max(0.01d, Compr);

            // sum adds, for the sup, inf and lateral counts, the number of gaps times the square
            // of the gap length: H/(Nsup−1), H/(Ninf−1) and L/(1+Nlat), the last counted on two
            // sides. For Nsup = 3 and H = 240 the first term is 2 · 120² = 28800.
            double Ashb = (100 / rst.Sh * 2 * rst.Nvb * (float)Math.PI * rst.Ds * rst.Ds / 4f)*100f;
            double s = rst.Sh * 10;
            double sum = (rst.Nsup - 1) * Math.Pow(H / (rst.Nsup - 1), 2);
            sum += (rst.Ninf - 1) * Math.Pow(H / (rst.Ninf - 1), 2);
            sum += 2 * (1 + rst.Nlat) * Math.Pow(L / (1 + rst.Nlat), 2);
            // alfas multiplies three factors, each 1 minus a ratio, and peff is Ashb over L0·s.
            // Their product alfas·peff·fus/fc is the exponent of 25, so a larger product raises
            // the limit.
            double alfas = (1 - s / (2 * H)) * (1 - s / (2 * L)) * (1 - sum / (6 * L * H));
            double peff = Ashb / (L0 * s);
            // Ls is half the geometry frame's node-to-node length, and it enters the result as
            // (Ls/H0)^0.35.
            double Ls = 0.5 * l;
            // The result is Unu · (Compr/Trac · fc)^0.225 · (Ls/H0)^0.35 · 25^(alfas·peff·fus/fc),
            // as an absolute value. Because / and * evaluate left to right, the 0.225 power
            // applies to (Compr/Trac) multiplied by fc.
            double Ulu = Math.Abs(Unu * Math.Pow(Compr / Trac * fc, 0.225) * Math.Pow(Ls / H0, 0.35) * Math.Pow(25, alfas * peff * fus / fc));
            return Ulu;
        }



        /// <summary>
        /// calculate the limit value of the chordrotation for the y direction 
        /// </summary>
        /// <param name="collections"></param>
        /// <param name="first">true if first is the node i else false if first is the node j</param>
        /// <returns></returns>
        private static double GetLimitChordRotationY(ModelLibrary.Collections collections, Frame f, bool first)
        {
            // Same chain as GetLimitChordRotationZ with the section's sides swapped. L now pairs
            // with the sup and inf counts and H with the lateral count, and H0 and L0 trade places
            // in peff and in the length term.
            var gf = collections.GeometryFrames.Get(f.ParentKey).GetAs<GeometryFrame>();
            var l = (collections.Nodes.Get(gf.Node2).GetAs<Node>().Point - collections.Nodes.Get(gf.Node1).GetAs<Node>().Point).Length();
            RectangularSectionTemplate rst = collections.Templates[f.SectionTemplateKey] as RectangularSectionTemplate;
            var concrete = collections.Templates[rst.GetMaterialKey()];
            var rebbar = collections.Templates[rst.ReinforcementMaterialKey];
            double Ag = rst.GetA() * 100;
            double fc = 1;
            double fus = 1;
            if (concrete.PurposeType == UtilityLibrary.Tipi.PurposeTypeEnum.ConcreteMaterial)
            {
                ConcreteMaterial cm = concrete as ConcreteMaterial;
                if (cm.ConstitutiveLaw == UtilityLibrary.Tipi.ConstitutiveLawConcreteEnum.BradeviaCon1)
                    fc = cm.fc1;
                else if(cm.ConstitutiveLaw == UtilityLibrary.Tipi.ConstitutiveLawConcreteEnum.BradeviaCon11)
                    fc = cm.fc;
            }
            if (rebbar.PurposeType == UtilityLibrary.Tipi.PurposeTypeEnum.SteelMaterial)
                fus = (rebbar as SteelMaterial).fydTraz;
            fc *= 10;
            fus *= 10;
            double H = (rst.B - rst.Clat * 2) * 10;
            double L = (rst.H - rst.Csup - rst.Cinf) * 10;
            double L0 = rst.B * 10;
            double H0 = rst.H * 10;
            double Nsd = 0;
            double My = 0;
            double Vz = 0;
            // Forces come from f.Status.F: entries 8, 5 and 4 at node i, 9, 7 and 6 at node j. Nsd
            // enters p exactly as in the Z direction.
            if (first)
            {
                Nsd = f.Status.F[8];
                My = f.Status.F[5];
                Vz = f.Status.F[4];
            }
            else
            {
                Nsd = f.Status.F[9];
                My = f.Status.F[7];
                Vz = f.Status.F[6];
            }
            Nsd *= 1000;
            My *= 10000;
            Vz *= 1000;
            double p = (Nsd) / (Ag * fc);
            double Unu = 0.016 * Math.Pow(0.30, p) / 1.5;
            // Trac and Compr are both 1 here, so the power term reduces to fc^0.225 and no layer
            // is chosen by moment sign.
            double Trac = 1;
            double Compr = 1;
            // Ashb here is Nhb bars of diameter Ds scaled by 100, without the per-spacing factor
            // used in the Z direction.
            double Ashb = rst.Nhb * (float)Math.PI * rst.Ds * rst.Ds / 4f*100;
            double s = rst.Sh * 10;
            double sum = (rst.Nsup - 1) * Math.Pow(L / (rst.Nsup - 1), 2);
            sum += (rst.Ninf - 1) * Math.Pow(L / (rst.Ninf - 1), 2);
            sum += 2 * (1 + rst.Nlat) * Math.Pow(H / (1 + rst.Nlat), 2);
            double alfas = (1 - s / (2 * L)) * (1- s / (2 * H)) * (1 - sum / (6 * H * L));
            double peff = Ashb / (H0 * s);
            double Ls = 0.5 * l;
            double Ulu = Math.Abs(Unu * Math.Pow(Compr / Trac * fc, 0.225) * Math.Pow(Ls / L0, 0.35) * Math.Pow(25, alfas * peff * fus / fc));
            return Ulu;
        }






        /// <summary>
        /// Tests the ray against the side faces of a prism built from the frame's first template
        /// section, running along local x. Returns true if any face is hit and lowers Distance to
        /// the nearest hit; Distance is never raised, so callers seed it with their current best.
        /// End caps are not tested.
        /// </summary>
        public static bool RayIntersectWithPatchSolid(ModelLibrary.Collections _collection, GeometryFrame _g, Ray ray, ref float? Distance)
        {
            /*GF corretta*/
            bool intersect = false;
            // Only ItemList.Values[0] is used, so a template with several sections is tested with
            // its first one along the whole length. Alignment is applied, but the Dy and Dz
            // offsets are passed as 0.
            BeamColumnTemplateItem key = (_collection.Templates[_g.BeamColumnTemplateKey] as BeamColumnTemplate).ItemList.Values[0];
            FrameSectionTemplateBase t = _collection.Templates[key.SectionKey] as FrameSectionTemplateBase;
            Vector3FCollection v = t.Polygon(_g.Align, 0f, 0f);

            // v1 is the same collection as v, so both ends of every face share one cross-section.
            Vector3FCollection v1 = v;
            Node n1 = _collection.Nodes.Get(_g.Node1).GetAs<Node>();
            Node n2 = _collection.Nodes.Get(_g.Node2).GetAs<Node>();
            // The solid extends 10 beyond each node along local x. With nodes 4 apart, the faces
            // run from x = −10 to x = 14.
            float ax = -10f;
            float ax1 = (n2.Point - n1.Point).Length() + 10;
            try
            {

                int vertexCount = v.Count;
                float? Distance1 = Distance;
                // Polygon vertices are indexed from 1, and the last side wraps from vertexCount
                // back to 1. A 4-vertex section yields faces 1-2, 2-3, 3-4 and 4-1.
                for (int i = 1; i <= vertexCount; i++)
                {
                    int k = 1;
                    if (i == vertexCount)
                    {
                        k = 1;
                    }
                    else
                    {
                        k = i + 1;
                    }
                    Vector3 bottomLeft = v.Get(i).Point;
                    bottomLeft.X = ax;
                    Vector3 bottomRight = v.Get(k).Point;
                    bottomRight.X = ax;
                    Vector3 topRight = v1.Get(k).Point;
                    topRight.X = ax1;
                    Vector3 topLeft = v1.Get(i).Point;
                    topLeft.X = ax1;
                    // Corners are built in the frame's local system, with x along the member, and
                    // moved to global coordinates before the patch test.
                    bottomLeft = _g.ReferenceSystem.GetVector3InGlobalReferenceSystem(bottomLeft);
                    bottomRight = _g.ReferenceSystem.GetVector3InGlobalReferenceSystem(bottomRight);
                    topRight = _g.ReferenceSystem.GetVector3InGlobalReferenceSystem(topRight);
                    topLeft = _g.ReferenceSystem.GetVector3InGlobalReferenceSystem(topLeft);
                    // Distance1 starts at the caller's Distance, is passed by reference to every
                    // face test, and carries over between faces.
                    if (PickingEngine.RayIntersectsPatch(ref ray, ref bottomLeft, ref bottomRight, ref topRight, ref topLeft, ref Distance1))
                    {
                        // Distance only drops. If the caller passes null, the lifted comparison is
                        // false and Distance stays null, although intersect still becomes true.
                        if (Distance1 < Distance)
                        {
                            Distance = Distance1;
                        }
                        intersect = true;
                    }
                }
            }
            catch (Exception x)
            {
                // An exception is logged and swallowed, and the method returns whether a face was
                // hit before the failure.
                string name = "Error in XNALibrary.Geometry.RayIntersectWithPatchSolid";
                Logger.Log(x, name);
            }
            return intersect;
        }

        /// <summary>
        /// Uses the camera's current view direction.
        /// </summary>
        public static bool IsVisible(ModelLibrary.Collections Collections, Camera _camera, GeometryFrame f)
        {
            return IsVisible(Collections, _camera.ViewDirection, f);
        }


        /// <summary>
        /// Requires both the global geometry-frame display flag and f.Visible. The User_View_100
        /// view and every non-3D view also test the two nodes against the drawing planes; other 3D
        /// views use the two flags only.
        /// </summary>
        public static bool IsVisible(ModelLibrary.Collections Collections, UtilityLibrary.Tipi.ViewDirectionEnum ViewDirection, GeometryFrame f)
        {
            bool visible = ModelDrawer.GeometryFrameSettings.IsVisible && f.Visible;
            if (visible)
            {
                if (ViewDirection == UtilityLibrary.Tipi.ViewDirectionEnum.User_View_100)
                {
                    bool b = true;
                    int cont = 0;
                    // YPlus is the negated W of the top drawing plane plus the node tolerance,
                    // compared against each node's Z. A node above it hides the frame whatever the
                    // band test says.
                    float YPlus = -DrawingPlane.TopPlane.W + UtilityLibrary.Matematics.Operations.ToleranceNode;
                    // cont counts nodes outside the band between the bottom and top drawing
                    // planes. The band test hides the frame only when both nodes are outside (cont
                    // = 2), so a frame with one node inside stays visible.
                    for (int i = 0; i < 2; i++)
                    {
                        var p = Collections.Nodes.Collection[f.NodeKeys[i]].Point;
                        if (p.Z > YPlus)
                            visible = false;
                        if (DrawingPlane.PointIsBetwenBottomAndTopDrawingPlane(p, true))
                            b = b && true;
                        else
                        {
                            b = b && false;
                            cont++;
                        }
                    }
                    if (!b && cont > 1)
                    {
                        visible = false;
                    }
                }
                else if (!UtilityLibrary.Tipi.ViewDirectionManager.Is3Dview(ViewDirection))
                {
                    // Same two-node band test without the Z check, using the default mode of
                    // PointIsBetwenBottomAndTopDrawingPlane.
                    bool b = true;
                    int cont = 0;
                    for (int i = 0; i < 2; i++)
                    {
                        if (DrawingPlane.PointIsBetwenBottomAndTopDrawingPlane(Collections.Nodes.Collection[f.NodeKeys[i]].Point))
                            b = b && true;
                        else
                        {
                            b = b && false;
                            cont++;
                        }
                    }
                    if (!b && cont > 1)
                    {
                        visible = false;
                    }
                }
            }
            return visible;
        }

        /// <summary>
        /// Compares geometryFrame with every frame in the collection using AlignNodes codes.
        /// Returns true as soon as a coincident frame is found; otherwise returns false, with Info
        /// holding one entry per frame it touches or crosses. Info is created before any return, so
        /// callers can always read it.
        /// </summary>
        public static bool CatchIntersector(ModelLibrary.Collections Collections, GeometryFrame geometryFrame, out List<InfoIntersection> Info)
        {
            Info = new List<InfoIntersection>();
            // An empty model gives false with an empty Info.
            if (Collections.GeometryFrames.Count == 0) return false;
            int[] AlgnNodes = new int[2];
            InfoIntersection infoI;
            foreach (GeometryFrame gf in Collections.GeometryFrames.Collection.Values)
            {
                int sumAllign = 0;
                // AlgnNodes[i] is the code of the new frame's node i against the existing frame's
                // segment, and sumAllign adds the two codes. The loop bound is the existing
                // frame's node count, which fits the two-slot array for two-node frames.
                for (int i = 0; i < gf.NodeKeys.Length; i++)
                {
                    AlgnNodes[i] = UtilityLibrary.Matematics.Operations.AlignNodes(Collections.Nodes.Get(geometryFrame.NodeKeys[i]).GetAs<Node>().Point, Collections.Nodes.Get(gf.NodeKeys[0]).GetAs<Node>().Point, Collections.Nodes.Get(gf.NodeKeys[1]).GetAs<Node>().Point);
                    sumAllign += AlgnNodes[i];
                }
                // Both codes of magnitude 1 count as coincident, except when both are −1 (sum −2).
                // Codes 1 and 1, or 1 and −1, stop the scan with true; −1 and −1 do not.
                if (Math.Abs(AlgnNodes[0]) == 1 && Math.Abs(AlgnNodes[1]) == 1 && sumAllign > -gf.NodeKeys.Length)
                    return true;
                // One code 0 and the other 1 records the new frame's node with code 1 as the
                // contact point, typed Node_NODEInGeometryFrame_1, and skips the crossing test for
                // this frame.
                if (AlgnNodes[0] == 0 || AlgnNodes[1] == 0)
                {
                    if (AlgnNodes[0] == 1 || AlgnNodes[1] == 1)
                    {
                        infoI = new InfoIntersection();
                        infoI.TypeIntersection = UtilityLibrary.Tipi.TypeIntersectionEnum.Node_NODEInGeometryFrame_1;
                        infoI.ElementIntersected = gf;
                        if (AlgnNodes[0] == 1)
                        {
                            infoI.PointIntersection = Collections.Nodes.Get(geometryFrame.NodeKeys[0]).GetAs<Node>().Point;
                        }
                        else
                        {
                            infoI.PointIntersection = Collections.Nodes.Get(geometryFrame.NodeKeys[1]).GetAs<Node>().Point;
                        }
                        Info.Add(infoI);
                        infoI = null;
                        continue;
                    }
                }
                // Otherwise v3 = v1 × v2 of the two unit directions. A zero length means parallel
                // lines, which add no entry.
                Vector3 v1 = Collections.Nodes.Get(geometryFrame.NodeKeys[1]).GetAs<Node>().Point - Collections.Nodes.Get(geometryFrame.NodeKeys[0]).GetAs<Node>().Point;
                v1.Normalize();
                Vector3 v2 = Collections.Nodes.Get(gf.NodeKeys[1]).GetAs<Node>().Point - Collections.Nodes.Get(gf.NodeKeys[0]).GetAs<Node>().Point;
                v2.Normalize();
                Vector3 v3 = Vector3.Cross(v1, v2);
                if (v3.Length() != 0)
                {
                    // The plane contains the existing frame's line and the direction v3. A ray
                    // along the new frame from its first node meets this plane at the point of the
                    // new frame's line nearest the existing line; for lines that cross, that is
                    // the crossing point.
                    v3 += Collections.Nodes.Get(gf.NodeKeys[0]).GetAs<Node>().Point;
                    Vector4 plane = Operations.GetPlane(Collections.Nodes.Get(gf.NodeKeys[0]).GetAs<Node>().Point, Collections.Nodes.Get(gf.NodeKeys[1]).GetAs<Node>().Point, v3);
                    Ray ray = new Ray(Collections.Nodes.Get(geometryFrame.NodeKeys[0]).GetAs<Node>().Point, v1);
                    Vector3 inersectionPoint = new Vector3();
                    if (UtilityLibrary.Matematics.Operations.FindIntersectionRayAndPlane(plane, ray, out inersectionPoint))
                    {
                        // The point is then classified against both segments. Code 1 on both gives
                        // Node_NESSUNONODEInGeometryFrame_2; code 1 on the new frame with another
                        // positive code on the existing one gives
                        // EdgeGeometryFrame_NESSUNONODEInGeometryFrame_4. Other combinations add
                        // nothing.
                        AlgnNodes[0] = UtilityLibrary.Matematics.Operations.AlignNodes(inersectionPoint, Collections.Nodes.Get(geometryFrame.NodeKeys[0]).GetAs<Node>().Point, Collections.Nodes.Get(geometryFrame.NodeKeys[1]).GetAs<Node>().Point);
                        AlgnNodes[1] = UtilityLibrary.Matematics.Operations.AlignNodes(inersectionPoint, Collections.Nodes.Get(gf.NodeKeys[0]).GetAs<Node>().Point, Collections.Nodes.Get(gf.NodeKeys[1]).GetAs<Node>().Point);
                        if (AlgnNodes[0] == 1)
                        {
                            if (AlgnNodes[1] == 1)
                            {
                                infoI = new InfoIntersection();
                                infoI.TypeIntersection = UtilityLibrary.Tipi.TypeIntersectionEnum.Node_NESSUNONODEInGeometryFrame_2;
                                infoI.ElementIntersected = gf;
                                infoI.PointIntersection = inersectionPoint;
                                Info.Add(infoI);
                            }
                            else if (AlgnNodes[1] > 0)
                            {
                                infoI = new InfoIntersection();
                                infoI.TypeIntersection = UtilityLibrary.Tipi.TypeIntersectionEnum.EdgeGeometryFrame_NESSUNONODEInGeometryFrame_4;
                                infoI.ElementIntersected = gf;
                                infoI.PointIntersection = inersectionPoint;
                                Info.Add(infoI);
                            }
                        }
                    }
                }
            }
            // Reaching the end means no coincident frame was found.
            return false;
        }

        /// <summary>
        /// Inserts myGF, splitting it and the frames it crosses when the user agrees. Returns true
        /// only when myGF coincides with an existing frame: then nothing is inserted, an error is
        /// shown and the indirect selection is deleted. Every other path returns false.
        /// </summary>
        public static bool AddInCollection(ref ModelLibrary.Collections collections, GeometryFrame myGF)
        {
            if (CatchIntersector(collections, myGF, out List<InfoIntersection> Info))
            {
                JobDialogs.Show(() => MessageBoxWindow.Show("GeometryFrame is coincident with another existing GeometryFrame!", Software.NameHiStrA, MessageBoxButton.OK, MessageBoxImage.Error));
                ModelSelector.DeleteElementsInCollectionsIndirectSelected(collections);
                return true;
            }
            // With intersections the user is asked whether to divide; without them the frame goes
            // straight in.
            if (Info.Count > 0)
            {
                // Any answer other than No counts as agreeing to divide.
                bool divideElements = JobDialogs.Ask(() => MessageBoxWindow.Show("GeometryFrame intersect with another existing GeometryFrame: divide elements?"
                , Software.NameHiStrA, MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.No, true);
                if (divideElements)
                {
                    // Only types _1 and _2 split the existing frame. It is deleted with its
                    // computational elements, then two clones are inserted: one from its first
                    // node to a node at the intersection point, and one from there to its second
                    // node. Each clone's origin moves to its own first node before
                    // SetFrameSegments lays out segments for its new length, and type _4 entries
                    // leave the existing frame whole.
                    foreach (var item in Info)
                    {
                        switch (item.TypeIntersection)
                        {
                            case UtilityLibrary.Tipi.TypeIntersectionEnum.Node_NODEInGeometryFrame_1:
                            case UtilityLibrary.Tipi.TypeIntersectionEnum.Node_NESSUNONODEInGeometryFrame_2:
                                GeometryFrame gFrame = (GeometryFrame)item.ElementIntersected;
                                Delete(collections, gFrame);
                                GeometryFrame new_gFrame = new GeometryFrame();
                                new_gFrame = gFrame.Clone<GeometryFrame>();
                                collections.GeometryFrames.Insert(new_gFrame);
                                Node n = collections.Nodes.Get(gFrame.NodeKeys[0]).GetAs<Node>();
                                new_gFrame.NodeKeys[0] = n.Key;
                                new_gFrame.ReferenceSystem.Origin = n.Point;
                                n = NodeOperations.AddNodeInModelAtPoint(ref collections, item.PointIntersection);
                                new_gFrame.NodeKeys[1] = n.Key;
                                SetFrameSegments(collections, new_gFrame);
                                new_gFrame = null;
                                new_gFrame = new GeometryFrame();
                                new_gFrame = gFrame.Clone<GeometryFrame>();
                                collections.GeometryFrames.Insert(new_gFrame);
                                new_gFrame.NodeKeys[0] = n.Key;
                                new_gFrame.ReferenceSystem.Origin = n.Point;
                                n = collections.Nodes.Get(gFrame.NodeKeys[1]).GetAs<Node>();
                                new_gFrame.NodeKeys[1] = n.Key;
                                SetFrameSegments(collections, new_gFrame);
                                new_gFrame = null;
                                break;
                        }
                    }
                }
                // myGF's end nodes are then placed at the points of the first and last
                // ModelDesigner nodes through AddNodeInModelAtPoint, whether or not the user chose
                // to divide.
                Node newNode = NodeOperations.AddNodeInModelAtPoint(ref collections, ModelDesigner.Nodes.Collection.First().Value.GetAs<Node>().Point);
                myGF.NodeKeys[0] = newNode.Key;
                newNode = NodeOperations.AddNodeInModelAtPoint(ref collections, ModelDesigner.Nodes.Collection.Last().Value.GetAs<Node>().Point);
                myGF.NodeKeys[1] = newNode.Key;
                // Only types _4 and _2 cut myGF itself; a _1 contact lies at one of myGF's own
                // nodes and needs no cut along it.
                IEnumerable<InfoIntersection> info_Edge = Info.Where(x => x.TypeIntersection == UtilityLibrary.Tipi.TypeIntersectionEnum.EdgeGeometryFrame_NESSUNONODEInGeometryFrame_4 || x.TypeIntersection == UtilityLibrary.Tipi.TypeIntersectionEnum.Node_NESSUNONODEInGeometryFrame_2);
                if (divideElements && info_Edge.Count() > 0)
                {
                    /*Ordino linfo intersection per coordinata*/
                    var NodeI = collections.Nodes.Get(myGF.NodeKeys[0]).GetAs<Node>().Point;
                    // Cut points are sorted by distance from node i, so consecutive points bound
                    // consecutive pieces. With myGF from x = 0 to 10 and cuts at 7 and 3, the
                    // pieces are 0–3, 3–7 and 7–10, each a separate copy of myGF; myGF itself is
                    // not inserted on this path.
                    var s = info_Edge.OrderBy(x => (x.PointIntersection - NodeI).Length());
                    int cc = 0;
                    GeometryFrame newGF;
                    Node oldnode = null;
                    Node laststNewNode = null;
                    // Pieces of length 0.1 or less are not created, but the cut node still becomes
                    // the start of the next piece. A cut 0.05 from node i drops the first piece,
                    // and the next one starts at 0.05.
                    float toll = 0.1f;
                    foreach (var info in s)
                    {
                        cc++;
                        // The first iteration differs from the others only in starting oldnode at
                        // myGF's node i.
                        if (cc == 1)
                        {
                            oldnode = collections.Nodes.Get(myGF.NodeKeys[0]).GetAs<Node>();
                            laststNewNode = NodeOperations.AddNodeInModelAtPoint(ref collections, info.PointIntersection);
                            if ((oldnode.Point - laststNewNode.Point).Length() > toll)
                            {
                                newGF = new GeometryFrame();
                                newGF.CopyFrom(myGF);
                                collections.GeometryFrames.Insert(newGF);
                                newGF.NodeKeys[0] = oldnode.Key;
                                newGF.NodeKeys[1] = laststNewNode.Key;
                                newGF.ReferenceSystem.Origin = oldnode.Point;
                                SetFrameSegments(collections, newGF);
                                newGF = null;
                            }
                            oldnode = laststNewNode;
                        }
                        else
                        {
                            laststNewNode = NodeOperations.AddNodeInModelAtPoint(ref collections, info.PointIntersection);
                            if ((oldnode.Point - laststNewNode.Point).Length() > toll)
                            {
                                newGF = new GeometryFrame();
                                newGF.CopyFrom(myGF);
                                collections.GeometryFrames.Insert(newGF);
                                newGF.NodeKeys[0] = oldnode.Key;
                                newGF.NodeKeys[1] = laststNewNode.Key;
                                newGF.ReferenceSystem.Origin = oldnode.Point;
                                SetFrameSegments(collections, newGF);
                                newGF = null;
                            }
                            oldnode = laststNewNode;
                        }
                    }
                    // The last piece runs from the last cut to node j. If that gap is 0.1 or less,
                    // the last geometry frame in the collection is instead stretched to end at
                    // node j, after that node is put in the indirect selection.
                    laststNewNode = collections.Nodes.Get(myGF.NodeKeys[1]).GetAs<Node>();
                    if ((oldnode.Point - laststNewNode.Point).Length() > toll)
                    {
                        newGF = new GeometryFrame();
                        newGF.CopyFrom(myGF);
                        collections.GeometryFrames.Insert(newGF);
                        newGF.NodeKeys[0] = oldnode.Key;
                        newGF.NodeKeys[1] = laststNewNode.Key;
                        newGF.ReferenceSystem.Origin = oldnode.Point;
                        SetFrameSegments(collections, newGF);
                        newGF = null;
                    }
                    else
                    {
                        newGF = collections.GeometryFrames.Collection.Last().Value.GetAs<GeometryFrame>();
                        laststNewNode = collections.Nodes.Get(myGF.NodeKeys[1]).GetAs<Node>();
                        NodeOperations.AddNodeInCollectionsIndirectSelected(collections, laststNewNode);
                        laststNewNode = collections.Nodes.Get(myGF.NodeKeys[1]).GetAs<Node>();
                        newGF.NodeKeys[1] = laststNewNode.Key;
                        SetFrameSegments(collections, newGF);
                    }
                }
                else
                {
                    // When the user declines, or all contacts are of type _1, myGF is inserted
                    // whole.
                    AddThisInCollection(ref collections, myGF);
                    SetFrameSegments(collections, myGF);
                }
            }
            else
            {
                AddThisInCollection(ref collections, myGF);
                SetFrameSegments(collections, myGF);
            }
            // On every path that does not return early, myGF is registered in its group under
            // myGF.Key and TryDeleteNode then runs on the collection.
            GroupObjectOperations.AddInGroupObjects(collections, myGF.KeyGroupObjects, myGF.Key, myGF.TypeElem);
            ModelSelector.TryDeleteNode(collections, true, true);
            return false;
        }

        /// <summary>
        /// Inserts into the model and also records the frame in the indirect selection under a
        /// fresh key from that set.
        /// </summary>
        private static void AddThisInCollection(ref ModelLibrary.Collections collections, GeometryFrame myGF)
        {
            collections.GeometryFrames.Insert(myGF);
            int key = ModelSelector.CollectionsIndirectSelected.GeometryFrames.newKey;
            ModelSelector.CollectionsIndirectSelected.GeometryFrames.Collection.TryAdd(key, myGF);
        }

        /// <summary>
        /// Builds the local axes: e1 from node 1 to node 2, e2 = Z × e1, e3 = e1 × e2, with the
        /// origin at node 1. A frame along +X gets e2 = +Y and e3 = +Z. When e1 is near vertical
        /// the cross product is shorter than MesherAngularToll and e2 falls back to +Y, so a frame
        /// along +Z gets e3 = Z × Y = −X.
        /// </summary>
        internal static void SetGeometry(ModelLibrary.Collections Collections, GeometryFrame f)
        {
            Vector3 node1 = Collections.Nodes.Collection[f.NodeKeys[0]].Point;
            Vector3 node2 = Collections.Nodes.Collection[f.NodeKeys[1]].Point - node1;
            node2.Normalize();
            Vector3 e2 = Vector3.Cross(Vector3.UnitZ, node2);
            if (e2.Length() < DefaultValues.MesherAngularToll)
            {
                e2 = Vector3.UnitY;
            }
            e2.Normalize();
            Vector3 e3 = Vector3.Cross(node2, e2);
            e3.Normalize();
            f.ReferenceSystem.Set(node2, e2, e3, node1);
        }

        /// <summary>
        /// A frame not in the collection is ignored. Otherwise its frames, links and joints are
        /// removed first, then its still-present nodes go into the indirect selection, and only
        /// then is the frame itself dropped; the nodes themselves remain in the model here.
        /// </summary>
        public static void Delete(ModelLibrary.Collections collections, GeometryFrame _obj)
        {
            if (collections.GeometryFrames.Collection.ContainsKey(_obj.Key))
            {
                ///cancello le delete associate a questo geometryframe
                DeleteComputationalElements(collections, _obj);
                foreach (var k in _obj.NodeKeys)
                {
                    if (collections.Nodes.Collection.ContainsKey(k))
                    {
                        Node n = collections.Nodes.Get(k).GetAs<Node>();
                        NodeOperations.AddNodeInCollectionsIndirectSelected(collections, n);
                    }
                }
                collections.GeometryFrames.RemoveByKey(_obj.Key);
            }
        }

        /// <summary>
        /// Removes each frame (with its loads), rigid link and joint listed on the geometry frame,
        /// skipping keys no longer in the model, then clears each key list.
        /// </summary>
        internal static void DeleteComputationalElements(ModelLibrary.Collections collections, GeometryFrame myGeometryFrame)
        {
            ///cancello le delete associate a questo geometryframe
            for (int i = myGeometryFrame.FrameKeys.Count - 1; i >= 0; i--)
            {
                // Lists are walked from the end, which keeps the remaining indices valid even if a
                // delete call also removes the key from this list.
                int k = myGeometryFrame.FrameKeys[i];
                if (collections.Frames.ContainsKey(k))
                {
                    Frame frame = collections.Frames.Get(k).GetAs<Frame>();
                    // The frame's loads are removed after the frame, using the Frame object
                    // already fetched.
                    FrameOperations.Delete(frame);
                    LoadElementOperations.DeleteAllLoads(collections, frame);
                }
            }
            myGeometryFrame.FrameKeys.Clear();
            for (int i = myGeometryFrame.RigidLinkKeys.Count - 1; i >= 0; i--)
            {
                int k = myGeometryFrame.RigidLinkKeys[i];
                if (collections.Links.Collection.ContainsKey(k))
                {
                    Link rl = collections.Links.Get(k).GetAs<Link>();
                    LinkOperations.Delete(collections, rl);
                }
            }
            myGeometryFrame.RigidLinkKeys.Clear();
            for (int i = myGeometryFrame.JointKeys.Count - 1; i >= 0; i--)
            {
                int k = myGeometryFrame.JointKeys[i];
                if (collections.Joints.Collection.ContainsKey(k))
                {
                    Joint j = collections.Joints.Get(k).GetAs<Joint>();
                    JointOperations.Delete(collections,j);
                }
            }
            myGeometryFrame.JointKeys.Clear();
        }

        /// <summary>
        /// Adds unselected geometry frames to the direct selection by projecting their two nodes to
        /// screen. In intersect mode a frame qualifies if either node lies in [Xmin, Xmax] × [Ymin,
        /// Ymax] or its projected segment crosses the rectangle; otherwise both nodes must lie
        /// inside. Frames already selected are skipped, so none is added twice.
        /// </summary>
        public static void CatchInRectangularSelection(Camera Camera, bool IntersectMode, float Xmin, float Xmax, float Ymin, float Ymax, ModelLibrary.Collections Collections)
        {
            int count = 2;
            Vector3[] Nodesp = new Vector3[count];
            /*GF Corretta*/
            Ray ray = Camera.CameraRay;
            foreach (GeometryFrame g in Collections.GeometryFrames.Collection.Values)
            {
                if (!g.Selected)
                {
                    Nodesp[0] = Collections.Nodes.Get(g.NodeKeys[0]).Point;
                    Nodesp[1] = Collections.Nodes.Get(g.NodeKeys[1]).Point;
                    Vector3 Avarage = Nodesp[0] + Nodesp[1];
                    Avarage.X = 0.5f * Avarage.X;
                    Avarage.Y = 0.5f * Avarage.Y;
                    Avarage.Z = 0.5f * Avarage.Z;
                    float startDist = Vector3.Dot(Vector3.Subtract(Avarage, ray.Position), ray.Direction);
                    bool add;
                    if (IntersectMode)
                    {
                        add = false;
                        for (int i = 0; i < count; i++)
                        {
                            Vector3 cordSpace = Camera.Project(Nodesp[i]);

                            // The loop stops at the first node inside, so add ends true if either
                            // node is inside.
                            add = ((cordSpace.X >= Xmin) && (cordSpace.X <= Xmax) && (cordSpace.Y >= Ymin) && (cordSpace.Y <= Ymax));
                            if (add == true)
                            {
                                break;//almeno un punto dell'elemento è interno alla selezione quindi esco dal ciclo
                            }
                        }
                        // With both nodes outside, the segment can still cross the box; for
                        // example, (−10, 5) to (110, 5) crosses a box 0–100 × 0–10.
                        if (add == false)
                        {
                            /*Controllo se linea interseca la selezione*/
                            Vector3 cordSpace1 = Camera.Project(Nodesp[0]);
                            Vector3 cordSpace2 = Camera.Project(Nodesp[1]);
                            add = ModelOperations.CheckIfLineIntersectRectangleSelection(cordSpace1, cordSpace2, Xmin, Xmax, Ymin, Ymax);
                        }
                    }
                    else
                    {
                        // Window mode combines the two node tests with AND, so one node outside
                        // rejects the frame.
                        add = true;
                        for (int i = 0; i < count; i++)
                        {
                            Vector3 cordSpace = Camera.Project(Nodesp[i]);
                            add = add && ((cordSpace.X >= Xmin) && (cordSpace.X <= Xmax) && (cordSpace.Y >= Ymin) && (cordSpace.Y <= Ymax));
                        }
                    }
                    if (add == true)
                    {
                        // The Selected flag and the selection entry are set together, with the key
                        // taken from newKey of the direct-selection set.
                        g.Selected = true;
                        int key = ModelSelector.CollectionsDirectSelected.GeometryFrames.newKey;
                        ModelSelector.CollectionsDirectSelected.GeometryFrames.Collection.TryAdd(key, g);
                    }
                }
            }
        }

        /// <summary>
        /// Snaps to the extension of a geometry frame connected to the last ModelDesigner node. For
        /// each such frame the pick ray is cut with a plane through that node, and the hit is
        /// accepted when it lies beyond either end of the frame's line but within R of it. Point is
        /// the foot on the line and GFkey the frame's key; without ModelDesigner nodes or a
        /// qualifying hit, the result is false with Point zero and key 0.
        /// </summary>
        public static bool CatchOsnapNear(
                                               Camera Camera,
                                                        ModelLibrary.Collections Collections,
                                                        Ray Ray,
                                                        float R,
                                                        bool IsInDrawingPlane,
                                                        out int GFkey,
                                                        out Vector3 Point)
        {
            bool catched = false;
            float? Distance = null;
            Point = Vector3.Zero;
            GFkey = 0;
            if (ModelDesigner.Nodes.Count == 0)
                return catched;
            /*GF corretta*/

            Node n = ModelDesigner.Nodes.LastNode();
            // dir1 is the normalized pick direction; the side vector used below is dir1 ×
            // CameraUPvector.
            Ray.Direction = Vector3.Normalize(Ray.Direction);
            float d;
             Vector3 dir1 = Ray.Direction;
            /*Prendo il piano (facendo passare per nx e ny) e ortogonale al piano che devo intersecare ( ovvero il cameraUp)*/
           
            foreach (int id in n.GeometryFrameConnected)
            {
                GeometryFrame g = Collections.GeometryFrames.Collection[id];
                Node n1 = Collections.Nodes.Collection[g.NodeKeys[0]];
                Node n2 = Collections.Nodes.Collection[g.NodeKeys[1]];
                Vector3 dir2 =(n2.Point- n1.Point);
                dir2.Normalize();
                 Vector3 dir3 = Camera.CameraUPvector;
                Vector3 v;
                // The plane normal v is dir2 × up, except when dir2 is exactly perpendicular to
                // the side vector but not to up, where dir2 × side is used. A frame exactly
                // perpendicular to both is skipped.
                float dotWithUp = Vector3.Dot(dir2, dir3);
                float dotWithSide = Vector3.Dot(dir2, Vector3.Cross(dir1, dir3));
                if (dotWithUp != 0 && dotWithSide != 0)
                {
                    v = Vector3.Cross(dir2, dir3);
                }
                else if (dotWithUp != 0 && dotWithSide == 0)
                {
                    v = Vector3.Cross(dir2, Vector3.Cross(dir1, dir3));
                }
                else
                {
                    if (dotWithUp == 0 && dotWithSide != 0)
                    {
                        v = Vector3.Cross(dir2, dir3);
                    }
                    else
                    {
                        continue;
                    }
                }
                Vector3 IntersectionPoint = new Vector3();
                // The plane is v·x − v·n = 0, so it passes through the last node n.
                if (UtilityLibrary.Matematics.Operations.FindIntersectionRayAndPlane(new Vector4(v.X, v.Y, v.Z, -v.X * n.X - v.Y * n.Y - v.Z * n.Z), Ray, out IntersectionPoint))
                {
                    /*controllo distanza*/
                    Vector3 Dist;
                    Dist = new Vector3();
                    // distXtemp is the perpendicular distance from the hit to the frame's line,
                    // and distX its position along the line from node 1. Frame (0,0,0)–(4,0,0),
                    // hit (5, 0.2, 0) and R = 0.5 give distX = 5 > 4 and distXtemp = 0.2 < 0.5, so
                    // Point = (5,0,0).
                    float distXtemp = Vector3.Cross(((IntersectionPoint - n1.Point)), dir2).Length();
                    float distX = Vector3.Dot(((IntersectionPoint - n1.Point)), dir2);
                    float mydist = (n2.Point - n1.Point).Length();
                    // Only positions before node 1 or past node 2 are taken.
                    if (distX < 0 || distX > mydist)
                    {
                        if (distXtemp < R)
                        {
                            Dist = n1.Point + Vector3.Multiply(dir2, distX);
                            Vector3 delta = Vector3.Subtract(Dist, Ray.Position);
                            d = Vector3.Dot(delta, Ray.Direction);
                            Vector3 cross = Vector3.Cross(delta, Ray.Direction);
                            float dis = cross.Length();
                            // The first candidate is taken whatever its sign along the ray. Later
                            // ones replace it only when in front of the ray origin (d > 0) and
                            // nearer.
                            if (Distance == null)
                            {
                                catched = true;
                                Distance = d;
                                Point = Dist;
                                GFkey = id;
                            }
                            else if (d > 0 && d < Distance)
                            {
                                catched = true;
                                Distance = d;
                                Point = Dist;
                                GFkey = id;
                            }
                        }
                    }
                }
            }
            return catched;
        }

        /// <summary>
        /// Draws the local axes at 15% of the node-to-node length, so a frame 4 long gets axes 0.6
        /// long. In extruded display the axes are shifted along e2 and e3 by the first segment
        /// section's alignment offset.
        /// </summary>
        public static void DrawReferenceSystem(GeometryFrame f)
        {
            ModelLibrary.Collections collections = ModelLibrary.Model.GetIstance().Collections;
            float scale = GetLength(ref collections, f) * 0.15f;

            Vector3 deltaZ = Vector3.Zero;
            if (ModelDrawer.GeometryFrameSettings.IsExtruded)
            {
                FrameSegment fs = f.FrameSegments.Collection.First().Value as FrameSegment;
                FrameSectionTemplateBase fsb = collections.Templates[fs.SectionKey] as FrameSectionTemplateBase;
                float dy = f.Dy;
                float dz = f.Dz;
                // GetAlignment updates dy and dz through ref from the frame's Dy, Dz and Align.
                fsb.GetAlignment(f.Align, ref dy, ref dz);
                deltaZ = f.ReferenceSystem.e2 * dy + f.ReferenceSystem.e3 * dz;
            }
            ModelDrawer.DrawReferenceSystem(f.ReferenceSystem, deltaZ, scale);
        }

        /// <summary>
        /// Draws a geometry frame through its computational children: each Frame with the
        /// geometry-frame settings, each rigid Link with the link settings, and each joint's nodes.
        /// Keys missing from the model are skipped, and the parent's Selected state is passed down.
        /// Any exception is caught and ignored, ending this frame's drawing without notice.
        /// </summary>
        public static void Draw(GeometryFrame g, Microsoft.Xna.Framework.Color Color, float Alpha, Microsoft.Xna.Framework.Color ColorBorder, float ThicknessBorder, bool textureOn)
        {
            ModelLibrary.Collections Collections = ModelLibrary.Model.GetIstance().Collections;
            try
            {
                if ((g.FrameKeys != null) && (g.FrameKeys.Count > 0))
                {
                    foreach (int k in g.FrameKeys)
                    {
                        if (Collections.Frames.Collection.ContainsKey(k))
                        {
                            Frame frame = Collections.Frames.Get(k).GetAs<Frame>();
                            FrameOperations.Draw(frame, ModelDrawer.GeometryFrameSettings, g.Selected);
                        }
                    }
                }
                if ((g.RigidLinkKeys != null) && (g.RigidLinkKeys.Count > 0))
                {
                    foreach (int k in g.RigidLinkKeys)
                    {
                        if (Collections.Links.Collection.ContainsKey(k))
                        {
                            Link rl = Collections.Links.Get(k).GetAs<Link>();
                            LinkOperations.Draw(rl, ModelDrawer.LinkSettings, g.Selected);
                        }
                    }
                }
                if ((g.JointKeys != null) && (g.JointKeys.Count > 0))
                {
                    foreach (int k in g.JointKeys)
                    {
                        if (Collections.Joints.ContainsKey(k))
                        {
                            int[] nodealgn = (Collections.Joints.Collection[k].GetAs<Joint>().NodeKeys);
                            NodeOperations.Draw(nodealgn, true);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Draws the textured side of the first non-rigid segment over the full node-to-node length
        /// (0 to GetLength), then returns. vectemp[0] and vectemp[1], with LocalAxesAngle, place
        /// local points in global space.
        /// </summary>
        private static void DrawLateralSurface(
                                       ref Microsoft.Xna.Framework.Graphics.GraphicsDevice dev,
                                       ref Camera Camera,
                                   ref ModelLibrary.Collections collections,
                                   ref GeometryFrame g,
                                   ref Vector3[] vectemp,
                                   Microsoft.Xna.Framework.Color ColorBorder,
                                   float ThicknessBorder)
        {
            FrameSectionTemplateBase sb;
            Vector3FCollection v1, v2;
            Vector3 p1, p2, p3, p4;
            float ax1, ax2;
            foreach (FrameSegment e in g.FrameSegments.Collection.Values)
            {
                if (e.FrameSegmentType != FrameSegmentTypeEnum.Rigid)
                {
                    sb = (FrameSectionTemplateBase)collections.Templates[e.SectionKey];
                    // v1 and v2 are the same cross-section, so every face is a straight quad along
                    // the member.
                    v1 = sb.Polygon(g.Align, g.Dy, g.Dz);
                    v2 = ((FrameSectionTemplateBase)collections.Templates[e.SectionKey]).Polygon(g.Align, g.Dy, g.Dz);
                    ax1 = 0f;
                    ax2 = GetLength(ref collections, g);

                    if (v1.Collection.Count == v2.Collection.Count)
                    {
                        TemplateBase materialTemplate = collections.Templates[sb.GetMaterialKey()];
                        TextureF TextureF = collections.Textures.Collection[materialTemplate.IdTexture];
                        // Vertices are 1-based: faces join vertex i−1 to i for i = 2..Count, and
                        // one more face closes the ring from Count back to 1, so a rectangle gives
                        // four faces.
                        for (int i = 2; i <= v1.Collection.Count; i++)
                        {
                            p1 = v1.Collection[i - 1].Point;
                            p2 = v1.Collection[i].Point;
                            p3 = v2.Collection[i].Point;
                            p4 = v2.Collection[i - 1].Point;
                            p1.X = ax1;
                            p2.X = ax1;
                            p3.X = ax2;
                            p4.X = ax2;
                            p1 = UtilityLibrary.Matematics.Operations.FramePolygonLocalToGlobal(vectemp[0], vectemp[1], p1, g.LocalAxesAngle);
                            p2 = UtilityLibrary.Matematics.Operations.FramePolygonLocalToGlobal(vectemp[0], vectemp[1], p2, g.LocalAxesAngle);
                            p3 = UtilityLibrary.Matematics.Operations.FramePolygonLocalToGlobal(vectemp[0], vectemp[1], p3, g.LocalAxesAngle);
                            p4 = UtilityLibrary.Matematics.Operations.FramePolygonLocalToGlobal(vectemp[0], vectemp[1], p4, g.LocalAxesAngle);
                            Patch.Draw(p1, p2, p3, p4, TextureF.Texture2DXNA, TextureF.ScaleFactor, true);
                        }
                        p1 = v1.Collection[v1.Collection.Count].Point;
                        p2 = v1.Collection[1].Point;
                        p3 = v2.Collection[1].Point;
                        p4 = v2.Collection[v1.Collection.Count].Point;
                        p1.X = ax1;
                        p2.X = ax1;
                        p3.X = ax2;
                        p4.X = ax2;
                        p1 = UtilityLibrary.Matematics.Operations.FramePolygonLocalToGlobal(vectemp[0], vectemp[1], p1, g.LocalAxesAngle);
                        p2 = UtilityLibrary.Matematics.Operations.FramePolygonLocalToGlobal(vectemp[0], vectemp[1], p2, g.LocalAxesAngle);
                        p3 = UtilityLibrary.Matematics.Operations.FramePolygonLocalToGlobal(vectemp[0], vectemp[1], p3, g.LocalAxesAngle);
                        p4 = UtilityLibrary.Matematics.Operations.FramePolygonLocalToGlobal(vectemp[0], vectemp[1], p4, g.LocalAxesAngle);
                        Patch.Draw(p1, p2, p3, p4, TextureF.Texture2DXNA, TextureF.ScaleFactor, true);
                        // A second pass draws the long edge through every vertex in the border
                        // colour, covering the closing face too.
                        for (int i = 2; i <= v1.Collection.Count; i++)
                        {
                            p1 = v1.Collection[i - 1].Point;
                            p2 = v1.Collection[i].Point;
                            p3 = v2.Collection[i].Point;
                            p4 = v2.Collection[i - 1].Point;
                            p1.X = ax1;
                            p2.X = ax1;
                            p3.X = ax2;
                            p4.X = ax2;
                            p1 = UtilityLibrary.Matematics.Operations.FramePolygonLocalToGlobal(vectemp[0], vectemp[1], p1, g.LocalAxesAngle);
                            p2 = UtilityLibrary.Matematics.Operations.FramePolygonLocalToGlobal(vectemp[0], vectemp[1], p2, g.LocalAxesAngle);
                            p3 = UtilityLibrary.Matematics.Operations.FramePolygonLocalToGlobal(vectemp[0], vectemp[1], p3, g.LocalAxesAngle);
                            p4 = UtilityLibrary.Matematics.Operations.FramePolygonLocalToGlobal(vectemp[0], vectemp[1], p4, g.LocalAxesAngle);
                            XNALibrary.Geometry.Polyline.Draw(p2, p3, ColorBorder, 0, false);
                            XNALibrary.Geometry.Polyline.Draw(p4, p1, ColorBorder, 0, false);
                        }
                        return;
                    }


                }
            }
        }

        /// <summary>
        /// Flat-coloured variant: each non-rigid segment is drawn between its own X1 and X2 with
        /// BodyColor and Alpha, and the loop continues over all segments.
        /// </summary>
        private static void DrawLateralSurface(
                                       ref Microsoft.Xna.Framework.Graphics.GraphicsDevice dev,
                                       ref Camera Camera,
                                   ref ModelLibrary.Collections collections,
                                   ref GeometryFrame g,
                                   ref Vector3[] vectemp,
                                   Microsoft.Xna.Framework.Color BodyColor,
                                   float Alpha,
                                   Microsoft.Xna.Framework.Color ColorBorder,
                                   float ThicknessBorder)
        {
            Vector3FCollection v1, v2;
            Vector3 p1, p2, p3, p4;
            float ax1, ax2;
            foreach (FrameSegment e in g.FrameSegments.Collection.Values)
            {
                if (e.FrameSegmentType != FrameSegmentTypeEnum.Rigid)
                {
                    v1 = ((FrameSectionTemplateBase)collections.Templates[e.SectionKey]).Polygon(g.Align, g.Dy, g.Dz);
                    v2 = ((FrameSectionTemplateBase)collections.Templates[e.SectionKey]).Polygon(g.Align, g.Dy, g.Dz);
                    ax1 = e.X1;
                    ax2 = e.X2;

                    if (v1.Collection.Count == v2.Collection.Count)
                    {
                        for (int i = 2; i <= v1.Collection.Count; i++)
                        {
                            p1 = v1.Collection[i - 1].Point;
                            p2 = v1.Collection[i].Point;
                            p3 = v2.Collection[i].Point;
                            p4 = v2.Collection[i - 1].Point;
                            p1.X = ax1;
                            p2.X = ax1;
                            p3.X = ax2;
                            p4.X = ax2;
                            p1 = UtilityLibrary.Matematics.Operations.FramePolygonLocalToGlobal(vectemp[0], vectemp[1], p1, g.LocalAxesAngle);
                            p2 = UtilityLibrary.Matematics.Operations.FramePolygonLocalToGlobal(vectemp[0], vectemp[1], p2, g.LocalAxesAngle);
                            p3 = UtilityLibrary.Matematics.Operations.FramePolygonLocalToGlobal(vectemp[0], vectemp[1], p3, g.LocalAxesAngle);
                            p4 = UtilityLibrary.Matematics.Operations.FramePolygonLocalToGlobal(vectemp[0], vectemp[1], p4, g.LocalAxesAngle);
                            XNALibrary.Geometry.Patch.Draw(p1, p2, p3, p4, BodyColor, Alpha);
                        }
                        p1 = v1.Collection[v1.Collection.Count].Point;
                        p2 = v1.Collection[1].Point;
                        p3 = v2.Collection[1].Point;
                        p4 = v2.Collection[v1.Collection.Count].Point;
                        p1.X = ax1;
                        p2.X = ax1;
                        p3.X = ax2;
                        p4.X = ax2;
                        p1 = UtilityLibrary.Matematics.Operations.FramePolygonLocalToGlobal(vectemp[0], vectemp[1], p1, g.LocalAxesAngle);
                        p2 = UtilityLibrary.Matematics.Operations.FramePolygonLocalToGlobal(vectemp[0], vectemp[1], p2, g.LocalAxesAngle);
                        p3 = UtilityLibrary.Matematics.Operations.FramePolygonLocalToGlobal(vectemp[0], vectemp[1], p3, g.LocalAxesAngle);
                        p4 = UtilityLibrary.Matematics.Operations.FramePolygonLocalToGlobal(vectemp[0], vectemp[1], p4, g.LocalAxesAngle);
                        XNALibrary.Geometry.Patch.Draw(p1, p2, p3, p4, BodyColor, Alpha);
                        for (int i = 2; i <= v1.Collection.Count; i++)
                        {
                            p1 = v1.Collection[i - 1].Point;
                            p2 = v1.Collection[i].Point;
                            p3 = v2.Collection[i].Point;
                            p4 = v2.Collection[i - 1].Point;
                            p1.X = ax1;
                            p2.X = ax1;
                            p3.X = ax2;
                            p4.X = ax2;
                            p1 = UtilityLibrary.Matematics.Operations.FramePolygonLocalToGlobal(vectemp[0], vectemp[1], p1, g.LocalAxesAngle);
                            p2 = UtilityLibrary.Matematics.Operations.FramePolygonLocalToGlobal(vectemp[0], vectemp[1], p2, g.LocalAxesAngle);
                            p3 = UtilityLibrary.Matematics.Operations.FramePolygonLocalToGlobal(vectemp[0], vectemp[1], p3, g.LocalAxesAngle);
                            p4 = UtilityLibrary.Matematics.Operations.FramePolygonLocalToGlobal(vectemp[0], vectemp[1], p4, g.LocalAxesAngle);
                            XNALibrary.Geometry.Polyline.Draw(p2, p3, ColorBorder, 0, false);
                            XNALibrary.Geometry.Polyline.Draw(p4, p1, ColorBorder, 0, false);
                        }
                    }


                }
            }
        }


        private static void DrawEndSection(
                          ref Microsoft.Xna.Framework.Graphics.GraphicsDevice dev,
                          ref Camera Camera,
                             ref ModelLibrary.Collections collections,
                             ref GeometryFrame g,
                             ref Vector3[] vectemp,
                             float X,
                             Microsoft.Xna.Framework.Color Color,
                             float Alpha,
                             Microsoft.Xna.Framework.Color ColorBorder,
                             float ThicknessBorder)
        {
            /*GF corretta*/
            Vector3[] vec;
            /*Casto perinvertire la concavità*/
            if (X == g.RigidLink1)
            {
                // At the RigidLink1 abscissa the first segment's section is used with its vertices
                // reversed; at any other X the last segment's section keeps its stored order, so
                // the two caps wind in opposite directions.
                int sectionKey = ((FrameSegment)g.FrameSegments.Collection.First().Value).SectionKey;
                Vector3FCollection pc = ((FrameSectionTemplateBase)collections.Templates[sectionKey]).Polygon(g.Align, g.Dy, g.Dz);
                vec = new Vector3[pc.Count];
                int c = pc.Count;
                for (int i = 0; i < pc.Count; i++)
                {
                    // c starts at Count and counts down, so vec[0] takes the last vertex: 4
                    // vertices give vec = p4, p3, p2, p1.
                    vec[i] = pc.Collection[c--].Point;
                    vec[i].X = X;
                    vec[i] = UtilityLibrary.Matematics.Operations.FramePolygonLocalToGlobal(vectemp[0], vectemp[1], vec[i], g.LocalAxesAngle);
                }
            }
            else
            {
                int sectionKey = ((FrameSegment)g.FrameSegments.Collection.Last().Value).SectionKey;
                Vector3FCollection pc = ((FrameSectionTemplateBase)collections.Templates[sectionKey]).Polygon(g.Align, g.Dy, g.Dz);
                vec = new Vector3[pc.Count];
                // Filling from the top index keeps the stored order, with vec[i−1] taking polygon
                // vertex i.
                for (int i = pc.Count; i > 0; i--)
                {
                    vec[i - 1] = pc.Collection[i].Point;
                    vec[i - 1].X = X;
                    vec[i - 1] = UtilityLibrary.Matematics.Operations.FramePolygonLocalToGlobal(vectemp[0], vectemp[1], vec[i - 1], g.LocalAxesAngle);
                }
            }
            XNALibrary.Geometry.Patch.Draw(ref vec, Color, Alpha, true);
            XNALibrary.Geometry.Polyline.Draw(ref vec, true, ColorBorder, false);
            vec = null;
        }

        /// <summary>
        /// Draws one band per item of the frame's line-load template whose IdLoadCondition matches,
        /// with height equal to the load value times the current line-load scale. A
        /// LoadTemplateLineKey that is not in the templates draws nothing.
        /// </summary>
        public static void DrawLoadLine(ref Microsoft.Xna.Framework.Graphics.GraphicsDevice _dev,
                    ref Camera _camera,
                              ref ModelLibrary.Collections Collections,
                              GeometryFrame g,
                              Microsoft.Xna.Framework.Color myColor,
                              float Alpha,
                              Microsoft.Xna.Framework.Color ColorBorder,
                              float ThicknessBorder,
                              int IdLoadCondition)
        {
            /*GF corretta*/
            if (Collections.Templates.ContainsKey(g.LoadTemplateLineKey))
            {
                foreach (LoadTemplateItem lti in ((LoadTemplate)Collections.Templates[g.LoadTemplateLineKey]).LoadtemplateItemList.Values.Where(x => x.IdLoadCondition == IdLoadCondition))
                {
                    Vector3 Dir = g.GetLoadDirection((UtilityLibrary.Tipi.ElementLoadDirectionEnum)lti.IdLoadDirection, lti.DirX, lti.DirY, lti.DirZ);
                    float LoadValue = lti.LoadValue * ModelDrawer.GetScaleFactorLoadLine();
                    DrawLoadLinePatch(ref _dev, ref _camera, ref Collections, g, myColor, Alpha, ColorBorder, ThicknessBorder, LoadValue, Dir);
                }
            }
        }

        /// <summary>
        /// Builds a quad beside the member. v[0] and v[1] are the nodes pulled inward by the rigid
        /// links along e1, both moved against LoadDir by a clearance, and v[2], v[3] sit a further
        /// LoadValue out. For LoadDir (0,0,−1), clearance 0.15 and LoadValue 2, the band spans 0.15
        /// to 2.15 above the member, with arrows drawn from the far edge to the near one.
        /// </summary>
        private static void DrawLoadLinePatch(
            ref Microsoft.Xna.Framework.Graphics.GraphicsDevice _dev,
            ref Camera _camera,
                                    ref ModelLibrary.Collections Collections,
                                    GeometryFrame g,
                                    Microsoft.Xna.Framework.Color BodyColor,
                                    float Alpha,
                                    Microsoft.Xna.Framework.Color ColorBorder,
                                    float ThicknessBorder,
                                    float LoadValue,
                                    Vector3 LoadDir)
        {
            /*GF corretta*/
            Vector3[] v = new Vector3[4];
            v[0] = Collections.Nodes.Get(g.NodeKeys[0]).GetAs<Node>().Point;
            v[1] = Collections.Nodes.Get(g.NodeKeys[1]).GetAs<Node>().Point;
            v[0] += g.RigidLink1 * g.ReferenceSystemE1;
            v[1] -= g.RigidLink2 * g.ReferenceSystemE1;

            float smalltoll = 0;
            Vector3 deltaLoadLine;
            // The clearance is half the largest section dimension over all segments when
            // FrameSettings (not GeometryFrameSettings) is extruded, otherwise twice the bold line
            // thickness.
            if (ModelDrawer.FrameSettings.IsExtruded)
            {
                foreach (FrameSegment fs in g.FrameSegments.Collection.Values)
                {
                    if (Collections.Templates.ContainsKey(fs.SectionKey))
                    {
                        FrameSectionTemplateBase fst = Collections.Templates[fs.SectionKey] as FrameSectionTemplateBase;
                        smalltoll = Math.Max(smalltoll, fst.GetMaxDimension() / 2);
                    }
                }
            }
            else
            {
                smalltoll = 2 * ModelDrawer.ThicknessBold();
            }

            deltaLoadLine = Vector3.Multiply(LoadDir, -smalltoll);
            v[1] = v[1] + deltaLoadLine;
            v[0] = v[0] + deltaLoadLine;
            deltaLoadLine = Vector3.Multiply(LoadDir, -LoadValue);
            v[2] = v[1] + deltaLoadLine;
            v[3] = v[0] + deltaLoadLine;
            // The quad is filled once as given and once with reversed vertex order, then outlined.
            XNALibrary.Geometry.Patch.Draw(ref v, BodyColor, Alpha, true);
            XNALibrary.Geometry.Patch.Draw(v[3], v[2], v[1], v[0], BodyColor, Alpha);
            XNALibrary.Geometry.Polyline.Draw(ref v, true, ColorBorder, false);
            ModelDrawer.DrawArrow(v[3], v[0], ColorBorder, 1);
            ModelDrawer.DrawArrow(v[2], v[1], ColorBorder, 1);
            v = null;
        }

        public static bool CatchIfTemplateIsUsed(TemplateBase t, ModelLibrary.Collections collections)
        {
            // True if any geometry frame uses t, tested in parallel. Load templates are decided by
            // the model's load elements alone, but the test runs only once per frame, so with no
            // geometry frames the answer is false for every template.
            return collections.GeometryFrames.Collection.Values.Cast<GeometryFrame>().AsParallel().Where(f => CatchIfTemplateIsUsed(collections, t, f)).Count() > 0;
        }


        /// <summary>
        /// Sections are matched against segment keys, the beam-column template against the frame's
        /// key. The three member load types are looked up in the model load elements, whatever
        /// member f is.
        /// </summary>
        private static bool CatchIfTemplateIsUsed(ModelLibrary.Collections coll, TemplateBase t, GeometryFrame f)
        {
            switch (t.PurposeType)
            {

                /*tutte le sezioni in ogni caso*/
                case PurposeTypeEnum.RectangularSection:
                // A section template matches when any segment, rigid or deformable, uses it; no
                // match falls through to false.
                case PurposeTypeEnum.Sezioni_Asta_DoppioT:
                    foreach (BaseObject item in f.FrameSegments.Collection.Values)
                    {
                        if (((FrameSegment)item).SectionKey == t.Key)
                            return true;
                    }
                    break;
                case PurposeTypeEnum.BeamColumn:
                    return f.BeamColumnTemplateKey == t.Key;
                case PurposeTypeEnum.AreaLoad:
                    return coll.LoadElements.CatchIfTemplateIsUsed(t);
                case PurposeTypeEnum.LineLoad:
                    return coll.LoadElements.CatchIfTemplateIsUsed(t);
                case PurposeTypeEnum.PointLoad:
                    return coll.LoadElements.CatchIfTemplateIsUsed(t);
                default:
                    return false;
            }
            return false;
        }


        /// <summary>
        /// Do copy clone 
        /// </summary>
        /// <param name="collections"></param>
        /// <param name="dx"></param>
        /// <returns></returns>
        internal static bool DoCopy(ModelLibrary.Collections collections, Vector3 dx)
        {
            bool alreadyexist = false;

            // Each directly selected frame is copied and moved by dx. The copy is unselected, has
            // no child frame keys or name, is flagged modified, and its origin is moved by dx.
            // SetFrameSegments runs while the copy still refers to the source nodes, which gives
            // the same layout because a translation keeps the length.
            foreach (GeometryFrame item in ModelSelector.CollectionsDirectSelected.GeometryFrames.Collection.Values)
            {
                GeometryFrame newGF = new GeometryFrame();
                /*Clono il GF copio il vettore dei frame segment*/
                newGF.CopyFrom(item);
                newGF.Selected = false;
                newGF.FrameKeys.Clear();
                newGF.Name = null;
                newGF.IsGeometryModified = true;
                newGF.ReferenceSystem.Origin += dx;
                SetFrameSegments(collections, newGF);
                int i = -1;
                // Node keys are then replaced, position by position, by the keys of
                // TranslateNode's result for each source node.
                foreach (var nodeKey in item.NodeKeys)
                {
                    i++;
                    Node node = collections.Nodes.Get(nodeKey).GetAs<Node>();
                    node = NodeOperations.TranslateNode(ref collections, node, dx);
                    newGF.NodeKeys[i] = node.Key;
                }
                // A true result from AddInCollection means a coincident frame: copying stops and
                // true is returned, while copies made earlier stay.
                alreadyexist = AddInCollection(ref collections, newGF);
                if (alreadyexist == true)
                {
                    break;
                }
            }
            return alreadyexist;
        }

        /// <summary>
        /// Set The FrameSegment vector with the correct frame segment based on current BeamColumnTemplate
        /// </summary>
        /// <param name="f"></param>
        public static float SetFrameSegments(ModelLibrary.Collections collections, GeometryFrame f)
        {
            // Returns the largest GetH over the deformable segments' sections; rigid segments do
            // not count.
            float maxSectionHeight = 0;
            BeamColumnTemplate bct = (BeamColumnTemplate)collections.Templates[f.BeamColumnTemplateKey];
            Vector3 v1 = collections.Nodes.Get(f.Node1).GetAs<Node>().Point;
            Vector3 dir = collections.Nodes.Get(f.Node2).GetAs<Node>().Point - v1;
            // Template items share the length between the rigid links in proportion to their L, so
            // the sum of L values only serves as a ratio base.
            float totalDistance = dir.Length() - f.RigidLink1 - f.RigidLink2;/*Non faccio replicare gli elementi solo sulla parte interna!!!*/
            float cumulatedLength = 0;
            foreach (BeamColumnTemplateItem bcti in bct.ItemList.Values)
            {
                cumulatedLength += bcti.L;
            }
            /*Calcolo dove fare tagliare i frame segment abscissa internaljoint*/
            float previousDistance = 0;
            float currentDistance = 0;

            // −1 marks no internal joint. It can never lie strictly between two running distances,
            // which start at 0.
            float abscissaInternalJoint = -1;

            if (f.InternalJoint)
            {
                // The abscissa is measured from node 1: InternalJointAbscissa 0.5, RigidLink1 0.3
                // and an inner length of 4.5 give 2.55.
                abscissaInternalJoint = f.RigidLink1 + f.InternalJointAbscissa * totalDistance;
            }

            // Segments are built on a scratch frame with f's key, then assigned to f below.
            GeometryFrame myf = new GeometryFrame() { Key = f.Key };
            f.FrameSegments.Clear();
            /*link 1*/
            if (f.RigidLink1 > 0)
            {
                // Nodes 5 apart, RigidLink1 0.3, RigidLink2 0.2 and items with L 1 and 2 give
                // Rigid 0–0.3, Deformable 0.3–1.8, Deformable 1.8–4.8 and Rigid 4.8–5.0. Each
                // rigid segment takes the first or last item's section key.
                currentDistance += f.RigidLink1;
                myf.InsertFrameSegment(previousDistance, currentDistance, bct.ItemList.Values.First().SectionKey, FrameSegmentTypeEnum.Rigid);
                previousDistance = currentDistance;
            }
            foreach (BeamColumnTemplateItem bcti in bct.ItemList.Values)
            {
                // A joint strictly inside an item's range splits that item into two deformable
                // segments at the joint, so a joint at 2.55 turns the second item into 1.8–2.55
                // and 2.55–4.8. A joint exactly on a boundary splits nothing.
                currentDistance += (totalDistance * bcti.L / cumulatedLength);
                /*aggiungere internal joint*/
                if (previousDistance < abscissaInternalJoint && abscissaInternalJoint < currentDistance)
                {
                    FrameSectionTemplateBase sectionSegment = (collections.Templates[bcti.SectionKey] as FrameSectionTemplateBase);
                    maxSectionHeight = Math.Max(maxSectionHeight, sectionSegment.GetH());
                    myf.InsertFrameSegment(previousDistance, abscissaInternalJoint, bcti.SectionKey, FrameSegmentTypeEnum.Deformable);
                    myf.InsertFrameSegment(abscissaInternalJoint, currentDistance, bcti.SectionKey, FrameSegmentTypeEnum.Deformable);
                }
                else
                {
                    FrameSectionTemplateBase sectionSegment = (collections.Templates[bcti.SectionKey] as FrameSectionTemplateBase);
                    maxSectionHeight = Math.Max(maxSectionHeight, sectionSegment.GetH());
                    myf.InsertFrameSegment(previousDistance, currentDistance, bcti.SectionKey, FrameSegmentTypeEnum.Deformable);
                }
                previousDistance = currentDistance;
            }
            /*link 2*/
            if (f.RigidLink2 > 0)
            {
                currentDistance += f.RigidLink2;
                myf.InsertFrameSegment(previousDistance, currentDistance, bct.ItemList.Values.Last().SectionKey, FrameSegmentTypeEnum.Rigid);
                previousDistance = currentDistance;
            }

            if (f.FrameSegments.Count != myf.FrameSegments.Count)
            {
                f.FrameSegments = myf.FrameSegments;
                f.IsGeometryModified = true;
            }
            else
            {
                for (int i = 0; i < myf.FrameSegments.Count; i++)
                {
                    if (((FrameSegment)f.FrameSegments.Collection.ElementAt(i).Value).SectionKey == ((FrameSegment)myf.FrameSegments.Collection.ElementAt(i).Value).SectionKey
                        && ((FrameSegment)f.FrameSegments.Collection.ElementAt(i).Value).X1 == ((FrameSegment)myf.FrameSegments.Collection.ElementAt(i).Value).X1
                        && ((FrameSegment)f.FrameSegments.Collection.ElementAt(i).Value).X2 == ((FrameSegment)myf.FrameSegments.Collection.ElementAt(i).Value).X2
                        )
                    {
                        continue;
                    }
                    else
                    {
                        f.FrameSegments = myf.FrameSegments;
                        f.IsGeometryModified = true;
                        break;
                    }
                }
            }
            return maxSectionHeight;
        }

        /// <summary>
        /// Same abscissa as SetFrameSegments computes, measured from node 1 and including the first
        /// rigid link; −1 when the frame has no internal joint.
        /// </summary>
        private static float GetAbscissaInternalJoint(ModelLibrary.Collections collections, GeometryFrame f)
        {
            Vector3 v1 = collections.Nodes.Get(f.Node1).GetAs<Node>().Point;
            Vector3 dir = collections.Nodes.Get(f.Node2).GetAs<Node>().Point - v1;
            float totalDistance = dir.Length() - f.RigidLink1 - f.RigidLink2;/*Non faccio replicare gli elementi solo sulla parte interna!!!*/


            float abscissaInternalJoint = -1;
            if (f.InternalJoint)
            {
                abscissaInternalJoint = f.RigidLink1 + f.InternalJointAbscissa * totalDistance;
            }
            return abscissaInternalJoint;
        }

        /// <summary>
        /// Turns the frame segments into a standalone list of elements keyed 1, 2, 3… in creation
        /// order, with keys local to the list. Each segment end gets a Node and a NodeC whose
        /// master is that node, and consecutive segments share the node at their common end. A
        /// deformable segment longer than ToleranceNode becomes a Timoshenko Frame with 5 sections
        /// and a rigid segment becomes a Link; each is a slave of its two NodeCs.
        /// </summary>
        public static SortedList<int, Element> Mesh(CancellationToken ct, ref ModelLibrary.Collections collections, GeometryFrame gf)
        {
            SortedList<int, Element> MeshedElements = new SortedList<int, Element>();
            int newKeyElement = 0;
            /*utilizzando i dati della gf grik collections ed album collections creo la mesh e la aggiungo ai collection*/
            Node FirstNode = null;
            Node SecondNode = null;
            NodeC FirstNodeC = null;
            NodeC SecondNodeC = null;
            /*GF corretta*/
            float abscissaInternalJoint = GetAbscissaInternalJoint(collections, gf);


            foreach (FrameSegment frameSegment in gf.FrameSegments.Collection.Values)
            {
                int TempSection = frameSegment.SectionKey;
                float X1 = frameSegment.X1;
                float X2 = frameSegment.X2;
                // Segment abscissas are local x values, converted to global points through the
                // frame's reference system.
                Vector3 AbsFirstNodeGlobal = new Vector3(X1, 0, 0);
                Vector3 AbsSecondNodeGlobal = new Vector3(X2, 0, 0);
                AbsFirstNodeGlobal = gf.ReferenceSystem.GetVector3InGlobalReferenceSystem(AbsFirstNodeGlobal);
                AbsSecondNodeGlobal = gf.ReferenceSystem.GetVector3InGlobalReferenceSystem(AbsSecondNodeGlobal);
                // For the first segment, keys 1 (Node) and 2 (NodeC) mark its start, 3 and 4 its
                // end, and 5 the Frame. The next segment reuses 3 and 4 as its start and begins
                // new keys at 6.
                if (FirstNode == null)
                {
                    FirstNode = new Node(++newKeyElement, AbsFirstNodeGlobal);
                    MeshedElements.Add(FirstNode.Key, FirstNode);
                    FirstNodeC = new NodeC() { NodeKey = FirstNode.Key };
                    FirstNodeC.Key = ++newKeyElement;
                    FirstNodeC.MasterElements.Add(new KeyElementTypePair(FirstNode.Key, FirstNode.TypeElem));
                    MeshedElements.Add(FirstNodeC.Key, FirstNodeC);
                }
                else
                {
                    FirstNode = SecondNode;
                    // When a segment starts at the internal joint, the shared node gets a second
                    // NodeC and a Joint that is a slave of both NodeCs, so the two sides meet at
                    // one node through the joint rather than through a single NodeC. Continuing
                    // the example: key 6 is the new NodeC, 7 the Joint, then 8 and 9 the end node
                    // and its NodeC, and 10 the Frame.
                    if ((Math.Abs(X1 - abscissaInternalJoint)) < UtilityLibrary.Matematics.Operations.ToleranceNode)
                    {
                        FirstNodeC = SecondNodeC;
                        /*creo un nuovo node c per il nodo e gli assegno un elemento master;*/
                        SecondNodeC = new NodeC() { NodeKey = SecondNode.Key };
                        SecondNodeC.Key = ++newKeyElement;
                        SecondNodeC.MasterElements.Add(new KeyElementTypePair(SecondNode.Key, SecondNode.TypeElem));
                        MeshedElements.Add(SecondNodeC.Key, SecondNodeC);

                        /**Aggiungo un internal joint si cui master sarà il nuovo node di SecondNodeConstraint */

                        Joint internalJ = new Joint();
                        internalJ.ParentKey = gf.Key;
                        internalJ.ParentTypeElement = gf.TypeElem;
                        // Both joint node keys refer to the same node, since FirstNode was just
                        // set to SecondNode.
                        internalJ.NodeKey1 = FirstNode.Key;
                        internalJ.NodeKey2 = SecondNode.Key;
                        internalJ.NodeCKey1 = FirstNodeC.Key;
                        internalJ.NodeCKey2 = SecondNodeC.Key;
                        internalJ.ReferenceSystem = new ReferenceSystem(gf.ReferenceSystem);
                        internalJ.ReferenceSystemOrigin = AbsFirstNodeGlobal;
                        internalJ.LocalAxesAngle = gf.LocalAxesAngle;
                        /*sono dentro un geometryframe quindi s eil nodo è dell'internal joint allora prendo le costanti
                         * a cui soggiogare i parametri di globalJoint dell'internal joint altrimenti sono dentro un geometryframe senza internal joint quindi 
                         * soggiogo alla assenza di vincoli
                         * */
                        internalJ.Properties = gf.InternalJointProperties;

                        internalJ.Key = ++newKeyElement;
                        FirstNodeC.SlaveElements.Add(new KeyElementTypePair(internalJ.Key, internalJ.TypeElem));
                        SecondNodeC.SlaveElements.Add(new KeyElementTypePair(internalJ.Key, internalJ.TypeElem));
                        MeshedElements.Add(internalJ.Key, internalJ);
                        FirstNodeC = SecondNodeC;
                    }
                    else
                    {
                        /*pongo nodeconstrain1 sullo stesso nodo di nodeconstrain2 del precedente*/
                        FirstNodeC = SecondNodeC;
                    }
                }
                SecondNode = new Node(++newKeyElement, AbsSecondNodeGlobal);
                MeshedElements.Add(SecondNode.Key, SecondNode);
                /*creo una nuova constrain per il nodo e gli assegno un master così il nodo sarà soggiogato al state dell'elemento e media i constrain
                dagli altri elementi che interessano lo stesso nodo;
                */
                SecondNodeC = new NodeC() { NodeKey = SecondNode.Key };
                SecondNodeC.Key = ++newKeyElement;
                SecondNodeC.MasterElements.Add(new KeyElementTypePair(SecondNode.Key, SecondNode.TypeElem));
                MeshedElements.Add(SecondNodeC.Key, SecondNodeC);


                FrameSegmentTypeEnum typeSegment = frameSegment.FrameSegmentType;

                if (typeSegment != FrameSegmentTypeEnum.Rigid)
                {
                    // A deformable segment no longer than ToleranceNode still gets its end Node
                    // and NodeC, but no Frame.
                    if (X2 - X1 > UtilityLibrary.Matematics.Operations.ToleranceNode)
                    {
                        Frame newFrame = new Frame();
                        newFrame.NodeKey1 = FirstNode.Key;
                        newFrame.NodeKey2 = SecondNode.Key;
                        newFrame.NodeCKey1 = FirstNodeC.Key;
                        newFrame.NodeCKey2 = SecondNodeC.Key;
                        newFrame.SectionTemplateKey = TempSection;
                        newFrame.NSections = 5;
                        newFrame.ReferenceSystem = new ReferenceSystem(gf.ReferenceSystem);
                        newFrame.ReferenceSystemOrigin = AbsFirstNodeGlobal;
                        newFrame.LocalAxesAngle = gf.LocalAxesAngle;
                        newFrame.ParentKey = gf.Key;
                        newFrame.ParentTypeElement = gf.TypeElem;
                        // L is the segment length X2 − X1.
                        newFrame.L = X2 - X1;
                        newFrame.BeamTheory = TypeBeamEnum.Timoshenko_Beam;
                        newFrame.Key = ++newKeyElement;
                        newFrame.SectionTemplateKey = frameSegment.SectionKey;
                        FirstNodeC.SlaveElements.Add(new KeyElementTypePair(newFrame.Key, newFrame.TypeElem));
                        SecondNodeC.SlaveElements.Add(new KeyElementTypePair(newFrame.Key, newFrame.TypeElem));
                        MeshedElements.Add(newFrame.Key, newFrame);
                    }
                }
                else
                {
                    // si aggiungono i Link rigidi che corrispondono a dei FrameElement 6DOF
                    Link newLink = new Link();
                    newLink.NodeKey1 = FirstNode.Key;
                    newLink.NodeKey2 = SecondNode.Key;
                    newLink.NodeCKey1 = FirstNodeC.Key;
                    newLink.NodeCKey2 = SecondNodeC.Key;
                    newLink.ReferenceSystem = new ReferenceSystem(gf.ReferenceSystem);
                    newLink.ReferenceSystemOrigin = AbsFirstNodeGlobal;
                    newLink.ParentKey = gf.Key;
                    newLink.ParentTypeElement = gf.TypeElem;
                    newLink.LocalAxesAngle = gf.LocalAxesAngle;
                    newLink.Key = ++newKeyElement;
                    FirstNodeC.SlaveElements.Add(new KeyElementTypePair(newLink.Key, newLink.TypeElem));
                    SecondNodeC.SlaveElements.Add(new KeyElementTypePair(newLink.Key, newLink.TypeElem));
                    MeshedElements.Add(newLink.Key, newLink);
                }
            }
            return MeshedElements;
        }

        /// <summary>
        /// ottiene il punto sulla superfice intersecata
        /// </summary>
        /// <param name="collection"></param>
        /// <param name="gf"></param>
        /// <param name="P"></param>
        /// <param name="dir"></param>
        /// <returns></returns>
        public static Vector3 GetPointOnSurface(ModelLibrary.Collections collection, GeometryFrame gf, Vector3 P, Vector3 dir)
        {
            Ray ray = new Ray(P, dir);
            float max = float.MaxValue;
            float? min = new float?(max);
            float? newMin = min;
            if (GeometryFrameOperations.RayIntersectWithPatchSolid(collection, gf, ray, ref newMin) && newMin < min && newMin != null)
            {
                min = newMin;
            }
            float minDist = min.Value;
            // Without a hit minDist stays at float.MaxValue, which selects P.
            return minDist < max ? P + minDist * dir : P;
        }

        /// <summary>
        /// Recomputes both rigid links of every geometry frame from where its axis enters the
        /// solids of the other frames meeting it. Element events stay suspended for the whole pass
        /// and are resumed at the end.
        /// </summary>
        public static void SetRigidLinks(ref ModelLibrary.Collections _collection)
        {
            Element.SuspendEvents = true;
            /*GF corretta*/
            foreach (GeometryFrame g in _collection.GeometryFrames.Collection.Values)
            {
                int NodeID1 = g.Node1;
                int NodeID2 = g.Node2;
                Node FirstNode = _collection.Nodes.Get(NodeID1).GetAs<Node>();
                Node SecondNode = _collection.Nodes.Get(NodeID2).GetAs<Node>();
                // ray starts at node 1 and points toward node 2, tested against frames connected
                // at node 2. ray1 starts at node 2 and points back, tested against frames
                // connected at node 1.
                Ray ray = new Ray(_collection.Nodes.Collection[g.Node1].GetAs<Node>().Point, g.ReferenceSystemE1);
                Ray ray1 = new Ray(_collection.Nodes.Collection[g.Node2].GetAs<Node>().Point, -g.ReferenceSystemE1);
                float BaseDistance = (SecondNode.Point - FirstNode.Point).Length();
                // Distance starts at the full length, so with no hit the link is 0.
                float? Distance = BaseDistance;
                float? newDistance = Distance;
                foreach (int Key in SecondNode.GeometryFrameConnected)
                {
                    GeometryFrame gfr = _collection.GeometryFrames.Get(Key).GetAs<GeometryFrame>();
                    if (gfr.Key == g.Key)
                    {
                        continue;
                    }
                    if (GeometryFrameOperations.RayIntersectWithPatchSolid(_collection, gfr, ray, ref newDistance) && newDistance < Distance && newDistance != null)
                    {
                        Distance = newDistance;
                    }
                }
                // RigidLink2 is the length left past the nearest hit: length 5 with a hit at 4.8
                // gives 0.2. A hit counts only when RayIntersectWithPatchSolid lowers newDistance
                // below Distance.
                g.RigidLink2 = BaseDistance - (Distance.Value);
                Distance = BaseDistance;
                newDistance = Distance;
                foreach (int Key in FirstNode.GeometryFrameConnected)
                {
                    GeometryFrame gfr = _collection.GeometryFrames.Get(Key).GetAs<GeometryFrame>();
                    if (gfr.Key == g.Key)
                    {
                        continue;
                    }
                    if (GeometryFrameOperations.RayIntersectWithPatchSolid(_collection, gfr, ray1, ref newDistance) && newDistance < Distance && newDistance != null)
                    {
                        Distance = newDistance;
                    }
                }
                // RigidLink1 is measured the same way, from node 2 back toward node 1.
                g.RigidLink1 = BaseDistance - (Distance.Value);
                // Segments are rebuilt with the new links, and the frame is flagged modified even
                // if the links did not change.
                SetFrameSegments(_collection, g);
                g.IsGeometryModified = true;
            }
            Element.SuspendEvents = false;
        }
        /// <summary>
        /// Resets rigid links on _g, then on every frame connected at either of its nodes; _g is
        /// handled again if it is listed among those. A null _g does nothing.
        /// </summary>
        public static void SetRigidLink(ref ModelLibrary.Collections _collection, GeometryFrame _g)
        {
            if (_g != null)
            {
                SetThisRigidLink(ref _collection, _g);
                int NodeID1 = _g.Node1;
                int NodeID2 = _g.Node2;
                Node FirstNode = _collection.Nodes.Get(NodeID1).GetAs<Node>();
                Node SecondNode = _collection.Nodes.Get(NodeID2).GetAs<Node>();
                foreach (int Key in FirstNode.GeometryFrameConnected)
                {
                    GeometryFrame gfr = _collection.GeometryFrames.Get(Key).GetAs<GeometryFrame>();
                    SetThisRigidLink(ref _collection, gfr);
                }
                foreach (int Key in SecondNode.GeometryFrameConnected)
                {
                    GeometryFrame gfr = _collection.GeometryFrames.Get(Key).GetAs<GeometryFrame>();
                    SetThisRigidLink(ref _collection, gfr);
                }
            }
        }
        /// <summary>
        /// Marks both rigid links as custom, sets them to 0, rebuilds the segments and flags the
        /// frame modified.
        /// </summary>
        private static void SetThisRigidLink(ref ModelLibrary.Collections _collection, GeometryFrame _g)
        {
            if (_g != null)
            {
                // Events are suspended only if they were not already, and resumed only in that
                // case. A caller such as SetRigidLinks that suspended them keeps them suspended.
                bool suspendEvents = Element.SuspendEvents;
                if (!suspendEvents)
                    Element.SuspendEvents = true;
                _g.CustomRigidLink1 = true;
                _g.CustomRigidLink2 = true;
                _g.RigidLink1 = 0;
                _g.RigidLink2 = 0;
                if (!suspendEvents)
                    Element.SuspendEvents = false;
                if (!(_g.CustomRigidLink1 == true && _g.CustomRigidLink2 == true))
                {
                    Node FirstNode = _collection.Nodes.Get(_g.Node1).GetAs<Node>();
                    Node SecondNode = _collection.Nodes.Get(_g.Node2).GetAs<Node>();
                    float BaseDistance = (SecondNode.Point - FirstNode.Point).Length();
                    float? Distance;
                    float? newDistance;
                    if (_g.CustomRigidLink2 == false)
                    {
                        Distance = BaseDistance;
                        newDistance = Distance;
                        Ray ray = new Ray(_collection.Nodes.Collection[_g.Node1].GetAs<Node>().Point, _g.ReferenceSystemE1);
                        foreach (int Key in SecondNode.GeometryFrameConnected)
                        {
                            GeometryFrame gfr = _collection.GeometryFrames.Get(Key).GetAs<GeometryFrame>();
                            if (gfr.Key == _g.Key)
                            {
                                continue;
                            }
                            if (GeometryFrameOperations.RayIntersectWithPatchSolid(_collection, gfr, ray, ref newDistance) && newDistance < Distance && newDistance != null)
                            {
                                Distance = newDistance;
                            }
                        }
                        _g.RigidLink2 = BaseDistance - (Distance.Value);
                    }
                    if (_g.CustomRigidLink1 == false)
                    {
                        Distance = BaseDistance;
                        newDistance = Distance;
                        Ray ray1 = new Ray(_collection.Nodes.Collection[_g.Node2].GetAs<Node>().Point, -_g.ReferenceSystemE1);
                        foreach (int Key in FirstNode.GeometryFrameConnected)
                        {
                            GeometryFrame gfr = _collection.GeometryFrames.Get(Key).GetAs<GeometryFrame>();
                            if (gfr.Key == _g.Key)
                            {
                                continue;
                            }
                            if (GeometryFrameOperations.RayIntersectWithPatchSolid(_collection, gfr, ray1, ref newDistance) && newDistance < Distance && newDistance != null)
                            {
                                Distance = newDistance;
                            }
                        }
                        _g.RigidLink1 = BaseDistance - (Distance.Value);
                    }
                }
                // Segments follow the link values now stored on the frame.
                SetFrameSegments(_collection, _g);
                _g.IsGeometryModified = true;
            }
        }

        /// <summary>
        /// Asks each geometry frame in turn and returns true at the first one that reports a snap.
        /// Nothing is checked while geometry frames are hidden globally.
        /// </summary>
        internal static bool FindSnap(ref List<SnapPoint> found, UtilityLibrary.Tipi.ViewDirectionEnum ViewDirection, ModelLibrary.Collections collections, Ray ray, float toll, bool PointIsInTopPlane, bool PointIsInBottomPlane, UtilityLibrary.Tipi.ModeOfUseEnum ModeOfUse)
        {
            if (!ModelDrawer.GeometryFrameSettings.IsVisible) return false;
            /*GF corretta*/
            foreach (GeometryFrame frame in collections.GeometryFrames.Collection.Values)
            {
                if (FindSnap(ref found, ViewDirection, collections, frame, ray, toll, PointIsInTopPlane, PointIsInBottomPlane, ModeOfUse))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// For a frame visible in this view, passes the two node positions to
        /// ModelSnapOperations.FindSnap. A node key missing from the model leaves that entry as the
        /// default zero vector.
        /// </summary>
        private static bool FindSnap(ref List<SnapPoint> found, UtilityLibrary.Tipi.ViewDirectionEnum ViewDirection, ModelLibrary.Collections collections, GeometryFrame g, Ray ray, float toll, bool PointIsInTopPlane, bool PointIsInBottomPlane, UtilityLibrary.Tipi.ModeOfUseEnum ModeOfUse)
        {
            bool found1 = false;
            if (!IsVisible(collections, ViewDirection, g))
                return found1;
            Vector3[] v = new Vector3[2];
            if (collections.Nodes.Collection.ContainsKey(g.Node1))
                v[0] = collections.Nodes.Get(g.Node1).GetAs<Node>().Point;
            if (collections.Nodes.Collection.ContainsKey(g.Node2))
                v[1] = collections.Nodes.Get(g.Node2).GetAs<Node>().Point;
            found1 = ModelSnapOperations.FindSnap(ref found, v, ray, toll, PointIsInTopPlane, PointIsInBottomPlane);
            v = null;
            return found1;
        }

        /// <summary>
        /// Gives the group key to the frame and to all its frames, links and joints. Frames and
        /// links are looked up without a presence check, while a missing joint is logged as a
        /// warning and skipped.
        /// </summary>
        internal static void SetGroupKey(GroupObjects gr, ModelLibrary.Collections Collections, GeometryFrame geometryFrame)
        {
            geometryFrame.KeyGroupObjects = gr.Key;
            foreach (int k in geometryFrame.FrameKeys)
            {
                Collections.Frames.Collection[k].KeyGroupObjects = gr.Key;
            }
            foreach (int k in geometryFrame.RigidLinkKeys)
            {
                Collections.Links.Collection[k].KeyGroupObjects = gr.Key;
            }
            foreach (int k in geometryFrame.JointKeys)
            {
                if (Collections.Joints.ContainsKey(k))
                {
                    Collections.Joints.Collection[k].KeyGroupObjects = gr.Key;
                }
                else
                {
                    Logger.Log("Unable to find joint element " + k + " generated from geometryFrame " + geometryFrame.Name, DebugLevel.Warning);
                }
            }
        }
    }
}
