/*
 * Draws the live preview of a shape while the user is still picking its points, without adding
 * anything to the model. DrawElementInDrawing picks one preview routine from the current
 * ModeOfUseEnum value. Each routine reads the nodes already picked from ModelDesigner.Nodes and
 * adds a temporary trailing vertex for the cursor, taken either from ModelSnapOperations.SnapFound
 * or from _camera.MousePositionInDrawingPlane. It then draws that vertex list as an outline, a
 * surface or a parametric dome or drum. All routines share the static device, camera, colour and
 * settings fields of ModelDrawer, and their output depends on how many nodes have been picked so
 * far.
 */
using Microsoft.Xna.Framework;
using ResourcesManager;
using System;
using System.Linq;
using UtilityLibrary.Tipi;
using XNALibrary.UIDeviceControl;
using XNALibrary.Geometry;
using XNALibrary;
using Microsoft.Xna.Framework.Graphics;
using ModelLibrary;
using ModelManagement.GeometryElementsOperations;
using Objects;

namespace ModelManagement
{
    public static partial class ModelDrawer
    {
        // Disegna su una collezione di disegni, sul disegno selezionato, tralasciando
        // il sistema di riferimento (analoga alla AddElementInDrawing)
        private static void DrawElementInDrawing(ModeOfUseEnum ModeOfUse, ref Collections collections)
        {
            // Each mode family has its own routine; a mode not listed falls to default and draws
            // nothing. Several modes share one routine because they only need the picked points
            // joined to the cursor.
            switch (ModeOfUse)
            {
                case ModeOfUseEnum.DesignDomeBy4Points:
                    DrawDomeBy4PointsInDrawing(ref collections, ModeOfUse);
                    break;

                case ModeOfUseEnum.DesignDomeBy4Points2:
                    DrawDomeBy4Points2InDrawing(ref collections, ModeOfUse);
                    break;

                case ModeOfUseEnum.DesignDrumBy4Points:
                    DrawDrumBy4PointsInDrawing(ref collections, ModeOfUse);
                    break;

                case ModeOfUseEnum.DesignDrumBy3Points:
                    DrawDrumBy3PointsInDrawing(ref collections, ModeOfUse);
                    break;

                case ModeOfUseEnum.DesignGeometryPanelBy2Points:
                    // This mode is drawn by GeometryPanelOperations rather than by a routine in
                    // this file, and receives the device and camera by reference.
                    ModelManagement.GeometryElementsOperations.GeometryPanelOperations.DrawGeometryPanelBy2Points(ref _dev, ref _camera, ref collections);
                    break;

                // For every one of these modes the preview is the chain of picked nodes ending at
                // the current snap point.
                case ModeOfUseEnum.GeometryLineByNPoints:
                case ModeOfUseEnum.GeometryMeshByNPoints:
                case ModeOfUseEnum.PackageBy2Points:
                case ModeOfUseEnum.PackageByNPoints:
                case ModeOfUseEnum.GeometryPolylineByNPoints:
                case ModeOfUseEnum.DesignArchBy2Points:
                case ModeOfUseEnum.GeometryArchBy3Points:
                case ModeOfUseEnum.GeometryCircleBy2Points:
                case ModeOfUseEnum.GeometryRibBy2Points:
                case ModeOfUseEnum.GeometryBeamBy2Points:
                case ModeOfUseEnum.GeometryColumnBy2Points:
                case ModeOfUseEnum.GeometryWallBy2Points:
                case ModeOfUseEnum.LoadLineBy2Points:
                case ModeOfUseEnum.LoadLineByNPoints:
                case ModeOfUseEnum.ConstraintLineByNPoints:
                case ModeOfUseEnum.LinearMeasurement:
                    DrawPolylineInDrawing();
                    break;

                // These modes draw the same chain, then draw the selectable nodes of ModelDesigner
                // on top so the user can see which existing nodes can be picked.
                case ModeOfUseEnum.NodesByOnePoint:
                case ModeOfUseEnum.GeometryFluxGeneratorsByOnePoint:
                case ModeOfUseEnum.GeometryMeshByNPointsWithArea:
                    DrawPolylineInDrawing();
                    ModelManagement.GeometryElementsOperations.NodeOperations.Draw(ModelDesigner.NodesKeysSelectable.ToArray(), true);
                    break;

                // Every area and opening mode listed here is previewed as a closed outline that
                // runs through the picked nodes and the mouse point.
                case ModeOfUseEnum.GeometryAreaBy4Points:
                case ModeOfUseEnum.GeometryAreaByRadius:
                case ModeOfUseEnum.GeometryAreaByRectangular:
                case ModeOfUseEnum.OpeningBy4Points:
                case ModeOfUseEnum.OpeningByRadius:
                case ModeOfUseEnum.DesignOpeningBy2Points:
                case ModeOfUseEnum.GeometryAreaByNPoints:
                case ModeOfUseEnum.OpeningByNPoints:
                case ModeOfUseEnum.OpeningByRectangular:
                case ModeOfUseEnum.LoadAreaBy4Points:
                    DrawAreaBy4PointsInDrawing();
                    break;

                // This is the only mode that gets a 3D slab preview; the routine draws it only
                // when a GeometryPanel is the selected element.
                case ModeOfUseEnum.GeometryAreaBy2Points:
                    DrawAreaBy2PointsInDrawing(ref collections);
                    break;

                case ModeOfUseEnum.VaultBy8PointsRibShape:
                    DrawVaultBy8PointInDrawing();
                    break;

                default:
                    break;
            }

            return;
        }

        // Disegna linee generiche (analoga alla UpdateSpaceSegmentOfReferenceSystemIn)
        private static void DrawPolylineInDrawing()
        {
            // Builds an open chain from the picked nodes plus the snap point. For example, with
            // two picked nodes the array holds three vertices: both nodes, then the snap point.
            int Count = 0;
            Node node;
            Microsoft.Xna.Framework.Vector3[] PolyPoints;
            float NodePointSize;

            NodePointSize = 3 * ThicknessBold();
            // The array has one slot more than the node collection, which leaves room for the
            // trailing snap vertex.
            PolyPoints = new Microsoft.Xna.Framework.Vector3[ModelDesigner.Nodes.Collection.Count + 1];

            // Disegna i nodi che definiscono il poligono temporaneo
            foreach (Node node_ in ModelDesigner.Nodes.Collection.Values)
            {
                // Picked nodes are drawn as markers three times the bold line thickness, so they
                // stand out from the line itself.
                node_.Draw(NodePointSize, _colorNodeSelected);
                PolyPoints[Count] = node_.Point;
                Count++;
            }

            // With no picked node there is nothing to join, so only the empty array is created and
            // nothing is drawn.
            if (Count > 0)
            {
                // The temporary node is built at the snap point rather than the raw mouse
                // position, so the preview ends where the next click would snap.
                node = new Node("temp", ModelSnapOperations.SnapFound.Point);
                node.Draw(NodePointSize, _colorNodeSelected);
                PolyPoints[Count] = node.Point;
                Count++;

                // The second argument is false here, while the area previews pass true for the
                // same call.
                Polyline.Draw(ref PolyPoints, false, _colorNodeSelected, true);
            }
            PolyPoints = null;
        }

        // Disegna linee generiche (analoga alla UpdateSpaceSegmentOfReferenceSystemIn)
        private static void DrawGeometryPanelBy2PointsInDrawing()
        {
            // Gathers up to four panel points. The array has a fixed size of four, whatever the
            // number of picked nodes.
            int Count = 0;
            Microsoft.Xna.Framework.Vector3[] PolyPoints;
            float NodePointSize;

            NodePointSize = 3 * ThicknessBold();
            PolyPoints = new Microsoft.Xna.Framework.Vector3[4];

            // Disegna i nodi che definiscono il poligono temporaneo
            foreach (Node node_ in ModelDesigner.Nodes.Collection.Values)
            {
                node_.Draw(NodePointSize, _colorNodeSelected);
                PolyPoints[Count] = node_.Point;
                Count++;
            }

            // Only when exactly one node has been picked is the mouse position on the drawing
            // plane, not the snap point, added as the second vertex.
            if (Count == 1)
            {
                Microsoft.Xna.Framework.Vector3 pnt = _camera.MousePositionInDrawingPlane(true);

                Node node_ = new Node("temp", pnt);
                node_.Draw(NodePointSize, _colorNodeSelected);
                PolyPoints[Count] = node_.Point;
                Count++;
            }

            // The polyline always receives all four slots; any slot not filled by the loop or the
            // one-node branch keeps its default value.
            Polyline.Draw(ref PolyPoints, false, _colorNodeSelected, false);
            PolyPoints = null;
        }

        // Disegna an area by 2 points in drawing
        private static void DrawAreaBy2PointsInDrawing(ref Collections collections)
        {
            // Both conditions must hold: at least one picked node, and a GeometryPanel currently
            // selected in ModelDesigner.
            if (ModelDesigner.Nodes.Count > 0 && ModelDesigner.ElementSelected is Objects.GeometryPanel)
            {
                Microsoft.Xna.Framework.Vector3[] points = new Microsoft.Xna.Framework.Vector3[4];
                int c = 0;
                Node node0 = ModelDesigner.Nodes.Collection.First().Value.GetAs<Node>();

                // Builds a rectangle with vertical sides from two diagonal corners, node0 and the
                // mouse point. For example, node0 (0,0,0) and mouse (4,0,3) give (0,0,0), (4,0,0),
                // (4,0,3), (0,0,3).
                points[c] = node0.Point;
                points[++c] = _camera.MousePositionInDrawingPlane(true);
                points[c].Z = node0.Z;

                // The mouse position is read a second time for the opposite corner. Its own Z is
                // kept, and that Z is copied into the fourth vertex.
                Node node1 = new Node("temp", _camera.MousePositionInDrawingPlane(true));
                points[++c] = node1.Point;
                points[++c] = node0.Point;
                points[c].Z = node1.Z;

                // Offset of 1000 units along the camera view ray. Subtracting it moves a face away
                // from the camera along the ray, and adding it moves a face toward the camera.
                Microsoft.Xna.Framework.Vector3 normal = -1000.0f * _camera.CameraRay.Direction;
                Microsoft.Xna.Framework.Vector3[] parallelFacePoints1 = new Microsoft.Xna.Framework.Vector3[4];
                Microsoft.Xna.Framework.Vector3[] parallelFacePoints2 = new Microsoft.Xna.Framework.Vector3[4];
                Microsoft.Xna.Framework.Vector3[] parallelFacePoints3 = new Microsoft.Xna.Framework.Vector3[4];
                Microsoft.Xna.Framework.Vector3[] parallelFacePoints4 = new Microsoft.Xna.Framework.Vector3[4];
                int i = 0;

                foreach (Microsoft.Xna.Framework.Vector3 point in points)
                {
                    // Each offset face is stored twice, once in the original vertex order and once
                    // reversed (index 3 - i), so the same quad is handed to Patch.Draw in both
                    // windings.
                    parallelFacePoints1[i] = points[i] - normal;
                    parallelFacePoints2[i] = points[3 - i] - normal;
                    parallelFacePoints3[i] = points[i] + normal;
                    parallelFacePoints4[i] = points[3 - i] + normal;

                    ++i;
                }

                // All four offset faces are filled with the opening colour, each with the same
                // remaining Patch.Draw arguments.
                Patch.Draw(ref parallelFacePoints1, _openingSettings.Color, 1, true);
                Patch.Draw(ref parallelFacePoints2, _openingSettings.Color, 1, true);
                Patch.Draw(ref parallelFacePoints3, _openingSettings.Color, 1, true);
                Patch.Draw(ref parallelFacePoints4, _openingSettings.Color, 1, true);

                // Only the base rectangle and the first offset face get a closed outline; the
                // other three faces are drawn as fills only.
                Polyline.Draw(ref points, true, _colorNodeSelected, false);
                Polyline.Draw(ref parallelFacePoints1, true, _colorNodeSelected, false);

                points = null;
                parallelFacePoints1 = null;
                parallelFacePoints2 = null;
                parallelFacePoints3 = null;
                parallelFacePoints4 = null;

            }
        }

        // Disegna linee generiche (analoga alla UpdateSpaceSegmentOfReferenceSystemIn)
        private static void DrawAreaBy4PointsInDrawing()
        {
            // Builds a closed outline from the picked nodes plus the raw mouse position on the
            // drawing plane, without snapping.
            int Count = 0, i;
            Node node;
            // PolyPoints gets one spare slot for the mouse vertex. NewPolyPoints is assigned only
            // when at least one node exists.
            Microsoft.Xna.Framework.Vector3[] PolyPoints = new Microsoft.Xna.Framework.Vector3[ModelDesigner.Nodes.Count + 1], NewPolyPoints;
            float NodePointSize;

            NodePointSize = 3 * ThicknessBold();

            // Disegna i nodi che definiscono il poligono temporaneo
            foreach (Node node_ in ModelDesigner.Nodes.Collection.Values)
            {
                node_.Draw(NodePointSize, _colorNodeSelected);
                PolyPoints[Count] = node_.Point;
                Count++;
            }

            if (ModelDesigner.Nodes.Count > 0)
            {
                // The cursor vertex uses the mouse position on the drawing plane rather than
                // SnapFound, unlike the polyline and dome previews.
                node = new Node("temp", _camera.MousePositionInDrawingPlane(true));
                node.Draw(NodePointSize, _colorNodeSelected);
                PolyPoints[Count] = node.Point;

                // Count++ is a post-increment, so the new array gets old Count + 1 slots and Count
                // then equals that size. For example, with 3 picked nodes both arrays hold 4
                // vertices, and the loop copies all four.
                NewPolyPoints = new Microsoft.Xna.Framework.Vector3[Count++ + 1];

                for (i = 0; i < Count; i++)
                {
                    NewPolyPoints[i] = PolyPoints[i];
                }

                // The outline is closed back to the first node, so with one picked node the
                // preview is a segment and with three it is a quadrilateral.
                Polyline.Draw(ref NewPolyPoints, true, _colorNodeSelected, false);
            }
            PolyPoints = null;
            NewPolyPoints = null;
        }

        // Disegna a custom shape dome in 4 points (seconda variante)
        private static void DrawDomeBy4Points2InDrawing(ref Collections collections, ModeOfUseEnum ModeOfUse)
        {
            int Count = 0;
            Node node;
            // Dome preview whose shape is refined by each extra picked point, with the snap point
            // standing in for the next click. Marker size is three times the bold thickness,
            // smaller than in the other dome routine.
            Microsoft.Xna.Framework.Vector3[] PolyPoints = new Microsoft.Xna.Framework.Vector3[ModelDesigner.Nodes.Count + 1];
            Microsoft.Xna.Framework.Vector3[] DomePoints;
            float NodePointSize;

            NodePointSize = 3 * ThicknessBold();

            // Disegna i nodi che definiscono il poligono temporaneo
            foreach (Node node_ in ModelDesigner.Nodes.Collection.Values)
            {
                node_.Draw(NodePointSize, _colorNodeSelected);
                PolyPoints[Count] = node_.Point;
                Count++;
            }

            if (ModelDesigner.Nodes.Count > 0)
            {
                // The snap point becomes the last vertex and drives whatever dome dimension the
                // next click would fix.
                node = new Node("temp", ModelSnapOperations.SnapFound.Point);
                node.Draw(NodePointSize, _colorNodeSelected);
                PolyPoints[Count] = node.Point;
                // The outline shows at most four vertices, so any points past the fourth are left
                // out of the polyline.
                DomePoints = new Microsoft.Xna.Framework.Vector3[System.Math.Min(Count + 1, 4)];

                for (int i_ = 0; i_ < System.Math.Min(Count + 1, 4); ++i_)
                {
                    DomePoints[i_] = PolyPoints[i_];
                }

                // DomePoints is closed back to the first point, so the picked base points and
                // cursor appear as a closed figure under the dome.
                Polyline.Draw(ref DomePoints, true, _colorNodeSelected, false);
                DomePoints = null;

                Microsoft.Xna.Framework.Vector3 p1 = new Microsoft.Xna.Framework.Vector3();
                Microsoft.Xna.Framework.Vector3 p2 = new Microsoft.Xna.Framework.Vector3();
                Microsoft.Xna.Framework.Vector3 p3 = new Microsoft.Xna.Framework.Vector3();
                float r1 = 0;
                float r2 = 0;
                float r3 = 0;
                float r4 = 0;
                float s1 = 0;
                float s2 = 0;
                float s3 = 0;

                // p1 is the dome centre and p2 is the radius point flattened to p1's height. r1 is
                // the outer radius, the horizontal distance plus half the dome thickness, and r2
                // is the inner radius, clamped at zero. For example, p1 (0,0,0), snap (3,4,2) and
                // thickness 0.4 give r1 5.2, r2 4.8, s2 5.2 and s3 0.
                if (Count == 1)
                {
                    p1 = PolyPoints[0];
                    p2 = node.Point;
                    p2.Z = p1.Z; // OutPoint = InPoint
                    r1 = (p1 - p2).Length() + 0.5f * ModelDesigner.DomeThickness;
                    r2 = System.Math.Max(0, r1 - ModelDesigner.DomeThickness);
                    r3 = r1;
                    s1 = r2;
                    s2 = r1;
                    s3 = 0;
                }
                else if (Count == 2)
                {
                    p1 = PolyPoints[0];
                    p2 = PolyPoints[1];
                    p2.Z = p1.Z; // OutPoint = InPoint
                    // The height point p3 sits above p1 at the snap Z plus half the thickness, so
                    // s2 is the absolute value of that rise. For example, p1 at Z 0, snap Z 2 and
                    // thickness 0.4 give s2 2.2.
                    p3 = p1 + (node.Z - p1.Z + 0.5f * ModelDesigner.DomeThickness) * Microsoft.Xna.Framework.Vector3.UnitZ;
                    r1 = (p1 - p2).Length() + 0.5f * ModelDesigner.DomeThickness;
                    r2 = System.Math.Max(0, r1 - ModelDesigner.DomeThickness);
                    r3 = r1;
                    s1 = r2;
                    s2 = (p1 - p3).Length();
                    s3 = 0;
                }
                else if (Count == 3)
                {
                    p1 = PolyPoints[0];
                    p2 = PolyPoints[1];
                    p2.Z = p1.Z; // OutPoint = InPoint
                    // Once three nodes are picked, the height comes from the third node instead of
                    // the cursor. The cursor then sets s3 as its distance from p3.
                    p3 = p1 + (PolyPoints[2].Z - p1.Z) * Microsoft.Xna.Framework.Vector3.UnitZ;
                    r1 = (p1 - p2).Length() + 0.5f * ModelDesigner.DomeThickness;
                    r2 = System.Math.Max(0, r1 - ModelDesigner.DomeThickness);
                    r3 = r1;
                    s1 = r2;
                    s2 = (p1 - p3).Length();
                    // s3 gets half the thickness added only when the cursor is at least one
                    // thickness away from p3. For example, with thickness 0.4, a distance of 0.3
                    // stays 0.3 while 1.0 becomes 1.2.
                    if ((node.Point - p3).Length() < ModelDesigner.DomeThickness) s3 = (node.Point - p3).Length(); // OutPointHeight
                    else s3 = (node.Point - p3).Length() + 0.5f * ModelDesigner.DomeThickness; // OutPointHeight
                }

                // r4 is set after the branches, so it equals the clamped thickness whatever the
                // count. With four or more picked nodes no branch matches, and every other p, r
                // and s value stays zero.
                r4 = System.Math.Max(0, ModelDesigner.DomeThickness);

                // The axis is passed as p2 - p1. In Draw2, r4 comes before s3, which is the
                // reverse of the order used by DomeDraw.Draw in the other dome routine.
                DomeDraw.Draw2(ref _dev, ref _camera, p1, p2 - p1, r1, r3, s2, r2, s1, r4, s3, 0, 360, 24, 24,
                                        _colorNodeSelected,
                                        _domeSettings.Alpha, Microsoft.Xna.Framework.Color.LightGray, _domeSettings.Alpha,
                                        Microsoft.Xna.Framework.Color.Black, ThicknessFine());
            }
            PolyPoints = null;
        }

        // Disegna a custom shape dome in 4 points
        private static void DrawDomeBy4PointsInDrawing(ref Collections collections, ModeOfUseEnum modeofuse)
        {
            int Count = 0;
            Node node;
            // Dome preview like the second variant, but s3 and r4 are derived differently and the
            // markers are four times the bold thickness.
            Microsoft.Xna.Framework.Vector3[] PolyPoints = new Microsoft.Xna.Framework.Vector3[ModelDesigner.Nodes.Count + 1];
            Microsoft.Xna.Framework.Vector3[] DomePoints;
            float NodePointSize;

            NodePointSize = 4 * ThicknessBold();

            // Disegna i nodi che definiscono il poligono temporaneo
            foreach (Node node_ in ModelDesigner.Nodes.Collection.Values)
            {
                node_.Draw(NodePointSize, _colorNodeSelected);
                PolyPoints[Count] = node_.Point;
                Count++;
            }

            if (ModelDesigner.Nodes.Count > 0)
            {
                node = new Node("temp", ModelSnapOperations.SnapFound.Point);
                node.Draw(NodePointSize, _colorNodeSelected);
                PolyPoints[Count] = node.Point;
                DomePoints = new Microsoft.Xna.Framework.Vector3[System.Math.Min(Count + 1, 4)];

                for (int i_ = 0; i_ < System.Math.Min(Count + 1, 4); ++i_)
                {
                    DomePoints[i_] = PolyPoints[i_];
                }

                Polyline.Draw(ref DomePoints, true, _colorNodeSelected, false);
                DomePoints = null;

                Microsoft.Xna.Framework.Vector3 p1 = new Microsoft.Xna.Framework.Vector3();
                Microsoft.Xna.Framework.Vector3 p2 = new Microsoft.Xna.Framework.Vector3();
                Microsoft.Xna.Framework.Vector3 p3 = new Microsoft.Xna.Framework.Vector3();
                float r1 = 0;
                float r2 = 0;
                float r3 = 0;
                float r4 = 0;
                float s1 = 0;
                float s2 = 0;
                float s3 = 0;

                // With one picked node every dimension comes from the radius. r1 = distance + half
                // the thickness, s2 and r4 equal r1, and s1 and s3 equal the clamped inner value
                // r2.
                if (Count == 1)
                {
                    p1 = PolyPoints[0];
                    p2 = node.Point;
                    p2.Z = p1.Z; // OutPoint = InPoint
                    r1 = (p1 - p2).Length() + 0.5f * ModelDesigner.DomeThickness;
                    r2 = System.Math.Max(0, r1 - ModelDesigner.DomeThickness);
                    r3 = r1;
                    s1 = r2;
                    s2 = r1;
                    s3 = r2;
                    r4 = r1;
                }
                else if (Count == 2)
                {
                    p1 = PolyPoints[0];
                    p2 = PolyPoints[1];
                    p2.Z = p1.Z; // OutPoint = InPoint
                    // Here p3 is raised to the snap Z with no half-thickness offset, and the half
                    // thickness is added to s2 instead. For example, p1 at Z 0, snap Z 2 and
                    // thickness 0.4 give s2 2.2, s3 1.8 and r4 2.2.
                    p3 = p1 + (node.Z - p1.Z) * Microsoft.Xna.Framework.Vector3.UnitZ;
                    r1 = (p1 - p2).Length() + 0.5f * ModelDesigner.DomeThickness;
                    r2 = System.Math.Max(0, r1 - ModelDesigner.DomeThickness);
                    r3 = r1;
                    s1 = r2;
                    // s3 mirrors r2: it is the height reduced by one thickness, clamped at zero.
                    s2 = (p1 - p3).Length() + 0.5f * ModelDesigner.DomeThickness;
                    s3 = System.Math.Max(0, s2 - ModelDesigner.DomeThickness);
                    r4 = s2;
                }
                else if (Count == 3)
                {
                    p1 = PolyPoints[0];
                    p2 = PolyPoints[1];
                    p2.Z = p1.Z; // OutPoint = InPoint
                    p3 = p1 + (PolyPoints[2].Z - p1.Z) * Microsoft.Xna.Framework.Vector3.UnitZ;
                    r1 = (p1 - p2).Length() + 0.5f * ModelDesigner.DomeThickness;
                    r2 = System.Math.Max(0, r1 - ModelDesigner.DomeThickness);
                    r3 = r1;
                    s1 = r2;
                    s2 = (p1 - p3).Length() + 0.5f * ModelDesigner.DomeThickness;
                    s3 = System.Math.Max(0, s2 - ModelDesigner.DomeThickness);
                    // r4 is the signed height of the cursor above p1, so a cursor below p1 gives a
                    // negative value.
                    r4 = node.Point.Z - p1.Z;
                }

                // The arguments follow the order r1, r3, s2, r2, s1, s3, r4. With four or more
                // picked nodes the branches are skipped, so the points and radii stay zero.
                DomeDraw.Draw(ref _dev, ref _camera, p1, p2 - p1, r1, r3, s2, r2, s1, s3, r4, 0, 360, 24, 24,
                                        _colorNodeSelected,
                                        _domeSettings.Alpha, Microsoft.Xna.Framework.Color.LightGray, _domeSettings.Alpha,
                                        Microsoft.Xna.Framework.Color.Black, ThicknessFine());
            }
            PolyPoints = null;
        }

        // Disegna a custom shape drum in 3 points
        private static void DrawDrumBy3PointsInDrawing(ref Collections collections, ModeOfUseEnum modeofuse)
        {
            int Count = 0;
            Node node;
            // Drum preview with a single radius. Markers use a fixed size of 4 rather than a
            // multiple of ThicknessBold.
            Microsoft.Xna.Framework.Vector3[] PolyPoints = new Microsoft.Xna.Framework.Vector3[ModelDesigner.Nodes.Count + 1];
            Microsoft.Xna.Framework.Vector3[] DomePoints;

            // Disegna i nodi che definiscono il poligono temporaneo
            foreach (Node node_ in ModelDesigner.Nodes.Collection.Values)
            {
                node_.Draw(4, _colorNodeSelected);
                PolyPoints[Count] = node_.Point;
                Count++;
            }

            if (ModelDesigner.Nodes.Count > 0)
            {
                node = new Node("temp", ModelSnapOperations.SnapFound.Point);
                node.Draw(4, _colorNodeSelected);
                PolyPoints[Count] = node.Point;
                DomePoints = new Microsoft.Xna.Framework.Vector3[System.Math.Min(Count + 1, 4)];

                for (int i_ = 0; i_ < System.Math.Min(Count + 1, 4); ++i_)
                {
                    DomePoints[i_] = PolyPoints[i_];
                }

                Polyline.Draw(ref DomePoints, true, _colorNodeSelected, false);
                DomePoints = null;

                Microsoft.Xna.Framework.Vector3 p1 = new Microsoft.Xna.Framework.Vector3();
                Microsoft.Xna.Framework.Vector3 p2 = new Microsoft.Xna.Framework.Vector3();
                Microsoft.Xna.Framework.Vector3 z = new Microsoft.Xna.Framework.Vector3();
                Microsoft.Xna.Framework.Vector3 x = new Microsoft.Xna.Framework.Vector3();
                Microsoft.Xna.Framework.Vector3 y = new Microsoft.Xna.Framework.Vector3();
                float r1 = 0;


                // p2 starts equal to p1, so with only one picked node the drum has zero height. y
                // is the base centre used to turn x into a direction.
                p1 = PolyPoints[0];
                p2 = p1;
                y = p1;
                z = Microsoft.Xna.Framework.Vector3.UnitZ;

                // With one node, the snap point flattened to the base height sets the radius. For
                // example, p1 (0,0,0) and snap (3,4,7) give r1 5.
                if (Count == 1)
                {
                    x = node.Point;
                    x.Z = y.Z; // OutPoint = InPoint
                    r1 = (p1 - x).Length();
                }
                else if (Count == 2)
                {
                    // With two nodes, the second node fixes the radius and the cursor's Z lifts p2
                    // straight above p1 to set the height. With three or more nodes neither branch
                    // runs, so r1 stays 0 and p2 stays p1.
                    p2 = p1 + (node.Z - p1.Z) * Microsoft.Xna.Framework.Vector3.UnitZ;
                    x = PolyPoints[1];
                    x.Z = y.Z; // OutPoint = InPoint
                    r1 = (p1 - x).Length();
                }

                // x becomes the unit horizontal direction from the centre toward the radius point.
                x -= y;

                x.Normalize();

                // Crossing UnitZ with x gives the horizontal direction perpendicular to x. For
                // example, x (1,0,0) gives (0,1,0).
                Microsoft.Xna.Framework.Vector3 direzione = Microsoft.Xna.Framework.Vector3.Cross(z, x);

                // r1 is passed for both radius arguments, so this drum is a straight cylinder.
                // DrumThickness fills all three thickness arguments under
                // ThicknessLawEnum.Specified.
                DrumDraw.Draw(ref _dev, ref _camera, p1, p2, z, x, direzione, y, r1, r1, 0, 360,
                    ThicknessLawEnum.Specified,
                    ModelDesigner.DrumThickness, ModelDesigner.DrumThickness, ModelDesigner.DrumThickness,
                    _colorNodeSelected,
                    _drumSettings.Alpha, Microsoft.Xna.Framework.Color.Black, ThicknessFine(), 24, 6);

            }
            PolyPoints = null;
        }

        // Disegna a custom shape drum in 4 points
        private static void DrawDrumBy4PointsInDrawing(ref Collections collections, ModeOfUseEnum modeofuse)
        {
            int Count = 0;
            Node node;
            // Drum preview with two radii taken from separate points. Its point outline is drawn
            // open, unlike the other dome and drum previews.
            Microsoft.Xna.Framework.Vector3[] PolyPoints = new Microsoft.Xna.Framework.Vector3[ModelDesigner.Nodes.Count + 1];
            Microsoft.Xna.Framework.Vector3[] DomePoints;

            // Disegna i nodi che definiscono il poligono temporaneo
            foreach (Node node_ in ModelDesigner.Nodes.Collection.Values)
            {
                node_.Draw(4, _colorNodeSelected);
                PolyPoints[Count] = node_.Point;
                Count++;
            }

            if (ModelDesigner.Nodes.Count > 0)
            {
                node = new Node("temp", ModelSnapOperations.SnapFound.Point);
                node.Draw(4, _colorNodeSelected);
                PolyPoints[Count] = node.Point;

                // The outline is limited to the first four vertices. The same count sizes the
                // array and bounds the copy loop.
                int count = System.Math.Min(Count + 1, 4);
                DomePoints = new Microsoft.Xna.Framework.Vector3[count];

                for (int i_ = 0; i_ < count; ++i_)
                {
                    DomePoints[i_] = PolyPoints[i_];
                }

                // The second argument is false, so the base points are shown as an open chain
                // rather than closed back to the first.
                Polyline.Draw(ref DomePoints, false, _colorNodeSelected, false);
                DomePoints = null;

                Microsoft.Xna.Framework.Vector3 p1 = new Microsoft.Xna.Framework.Vector3();
                Microsoft.Xna.Framework.Vector3 p2 = new Microsoft.Xna.Framework.Vector3();
                Microsoft.Xna.Framework.Vector3 z = new Microsoft.Xna.Framework.Vector3();
                Microsoft.Xna.Framework.Vector3 x = new Microsoft.Xna.Framework.Vector3();
                Microsoft.Xna.Framework.Vector3 y = new Microsoft.Xna.Framework.Vector3();
                float r1 = 0;
                float r2 = 0;


                p1 = PolyPoints[0];
                y = p1;
                z = Microsoft.Xna.Framework.Vector3.UnitZ;

                // With one node both radii follow the cursor, so r1 equals r2, and p2 equals p1,
                // which gives zero height.
                if (Count == 1)
                {
                    p2 = p1;
                    x = node.Point;
                    x.Z = y.Z; // OutPoint = InPoint
                    r1 = (p1 - x).Length();
                    r2 = r1;
                }
                else if (Count == 2)
                {
                    p2 = p1;
                    x = PolyPoints[1];
                    x.Z = y.Z; // OutPoint = InPoint
                    Microsoft.Xna.Framework.Vector3 p3 = node.Point;
                    p3.Z = y.Z;
                    r1 = (p1 - x).Length();
                    r2 = (p1 - p3).Length();
                }
                else if (Count == 3)
                {
                    // With three nodes both radii are fixed and the cursor Z only lifts p2 above
                    // p1. With four or more nodes no branch runs, so p2 keeps its zero default and
                    // r1 and r2 stay 0.
                    p2 = p1 + (node.Z - p1.Z) * Microsoft.Xna.Framework.Vector3.UnitZ;
                    x = PolyPoints[1];
                    x.Z = y.Z; // OutPoint = InPoint
                    Microsoft.Xna.Framework.Vector3 p3 = PolyPoints[2];
                    p3.Z = y.Z;
                    r1 = (p1 - x).Length();
                    r2 = (p1 - p3).Length();
                }

                // As in the three-point drum, x is turned into the unit radial direction from the
                // base centre toward the first radius point.
                x -= y;
                x.Normalize();

                Microsoft.Xna.Framework.Vector3 direzione = Microsoft.Xna.Framework.Vector3.Cross(z, x);

                // Unlike the three-point drum, r1 and r2 are passed separately, so the radius can
                // differ between the two ends.
                DrumDraw.Draw(ref _dev, ref _camera, p1, p2, z, x, direzione, y, r1, r2, 0, 360, ThicknessLawEnum.Specified,
                    ModelDesigner.DrumThickness, ModelDesigner.DrumThickness, ModelDesigner.DrumThickness,
                    _colorNodeSelected,
                    _drumSettings.Alpha, Microsoft.Xna.Framework.Color.Black, ThicknessFine(), 24, 6);
            }
            PolyPoints = null;
        }
    }
}
