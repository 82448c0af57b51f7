/*
 * Picks the object snap point for a picking ray in a 3D model view. FindSnap is the entry point.
 * It first chooses whether candidates must lie in the top or bottom drawing plane, based on the
 * snap option, view direction and mode of use. It then asks each element-type operation class and
 * the reference lines to add candidate SnapPoints to one list. Finally it picks a winner by fixed
 * priority: end point, midpoint, perpendicular point, intersection, then the nearest
 * near/ortho/alignment point. Recently found end points and midpoints are kept for 15 seconds and
 * serve as origins for ortho and alignment tracking lines. The near/far line of the current call
 * is held in static fields that the low-level finders read, so these finders depend on FindSnap
 * running first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using ModelManagement.ComputationalElementsOperations;
using ModelManagement.GeometryElementsOperations;
using Objects.Others;
using UtilityLibrary.Matematics;
using UtilityLibrary.Tipi;
using XNALibrary.UIDeviceControl;

namespace ModelManagement
{
    public static class ModelSnapOperations
    {
        /// <summary>
        /// Ends of the picking segment for the current FindSnap call, read by FindSnapNear and
        /// FindSnapDir as the second line of their line-line intersection; a stale value is used if
        /// those finders run before FindSnap has set them.
        /// </summary>
        private static Vector3 _near;
        private static Vector3 _far;

        /// <summary>
        /// Recently found end points and midpoints, keyed by the DateTime.Now when they were found.
        /// Entries older than 15 seconds are purged at the start of each FindSnap. The rest supply
        /// origins and directions for ortho and alignment tracking in FindSnapElements.
        /// </summary>
        private static SortedList<DateTime, SnapPoint> _listTiming = new SortedList<DateTime, SnapPoint>();
        /// <summary>
        /// Result of the last FindSnap call; it is replaced with a fresh SnapTypeEnum.None snap at
        /// the caller's point on every call, so a failed search leaves the original point with type
        /// None here.
        /// </summary>
        private static SnapPoint _snapFound = new SnapPoint();

        public static SnapPoint SnapFound    //public by MatrixGeometry
        {
            get => _snapFound;
            set => _snapFound = value;
        }

        /// <summary>
        /// Flags for the snap kinds that are enabled; each finder and each priority stage of
        /// FindSnap checks the matching flag before producing or accepting a candidate.
        /// </summary>
        public static SnapSettingStruct SnapSetting = new SnapSettingStruct();
        public static SnapOptionEnum SnapOption = SnapOptionEnum.Auto;

        /// <summary>
        /// Sets the two plane flags that EseguiFoundSnap uses to restrict candidates. With both
        /// false, no plane test is applied. Any view direction outside 0..3 and 100..102 leaves
        /// both flags false.
        /// </summary>
        private static void GetOsnapSettings(ViewDirectionEnum ViewDirection, ModeOfUseEnum ModeOfUse, out bool PointIsInTopPlane, out bool PointIsInBottomPlane)
        {
            PointIsInTopPlane = false;
            PointIsInBottomPlane = false;

            int direction = (int)ViewDirection;
            // For directions 0..3 the global SnapOption decides; only Auto defers to the
            // mode-of-use table, the other options set the flags directly.
            if (direction >= 0 && direction <= 3)
            {
                switch (SnapOption)
                {
                    default:
                        PointIsInTopPlane = PointIsInBottomPlane = false;
                        return;
                    case SnapOptionEnum.Auto:
                        GetOsnapSettingsAuto(ViewDirection, ModeOfUse, out PointIsInTopPlane, out PointIsInBottomPlane);
                        return;
                    case SnapOptionEnum.TopPlane:
                        PointIsInTopPlane = false;
                        PointIsInBottomPlane = false;
                        return;
                    case SnapOptionEnum.BottomPlane:
                        PointIsInTopPlane = false;
                        PointIsInBottomPlane = true;
                        return;
                    case SnapOptionEnum.Drawing:
                        PointIsInTopPlane = true;
                        PointIsInBottomPlane = false;
                        return;
                }
            }

            // Directions 100..102 ignore SnapOption and always use the automatic table.
            if (direction >= 100 && direction <= 102)
                GetOsnapSettingsAuto(ViewDirection, ModeOfUse, out PointIsInTopPlane, out PointIsInBottomPlane);
        }

        /// <summary>
        /// Automatic plane choice. The defaults set first (bottom plane for a Back view, none
        /// otherwise) stay in force for any mode not listed in the switch, and for the Movimenting,
        /// PasteSnap and CopyGeometryNode cases, which break without changes.
        /// </summary>
        private static void GetOsnapSettingsAuto(ViewDirectionEnum ViewDirection, ModeOfUseEnum ModeOfUse, out bool PointIsInTopPlane, out bool PointIsInBottomPlane)
        {
            if (ViewDirection == ViewDirectionEnum.Back)
            {
                PointIsInTopPlane = false;
                PointIsInBottomPlane = true;
            }
            else
                PointIsInTopPlane = PointIsInBottomPlane = false;


            switch (ModeOfUse)
            {
                case ModeOfUseEnum.None:
                case ModeOfUseEnum.AddGeometryFrame:
                case ModeOfUseEnum.AddGeometryFrame2:
                case ModeOfUseEnum.AddGeometryPanel:
                case ModeOfUseEnum.AddGeometryPanel2:
                case ModeOfUseEnum.AddWall:
                case ModeOfUseEnum.AddWall2:
                case ModeOfUseEnum.AddRoof:
                case ModeOfUseEnum.AddRoof2:
                case ModeOfUseEnum.AddRoof3:
                case ModeOfUseEnum.AddGeometryLine:
                case ModeOfUseEnum.AddGeometryLine2:
                case ModeOfUseEnum.AddOpening:
                case ModeOfUseEnum.AddOpening2:
                case ModeOfUseEnum.AddGeometryLineRestraint:
                case ModeOfUseEnum.AddGeometryLineRestraint2:
                case ModeOfUseEnum.AddGeometryPointRestraint:
                case ModeOfUseEnum.AddGeometryPointRestraint2:
                case ModeOfUseEnum.AddGeometryPointFixedRestraint:
                case ModeOfUseEnum.AddGeometryPointFixedRestraint2:
                case ModeOfUseEnum.AddArch:
                case ModeOfUseEnum.AddArch2:
                case ModeOfUseEnum.AddArch3:
                case ModeOfUseEnum.AddBarrelVault:
                case ModeOfUseEnum.AddBarrelVault2:
                case ModeOfUseEnum.AddBarrelVault3:
                case ModeOfUseEnum.AddCloisterVaultTypeA:
                case ModeOfUseEnum.AddCloisterVaultTypeA2:
                case ModeOfUseEnum.AddCloisterVaultTypeB:
                case ModeOfUseEnum.AddCloisterVaultTypeB2:
                case ModeOfUseEnum.AddGeometrySlab:
                case ModeOfUseEnum.AddGeometrySlab2:
                    // Drawing and adding elements use the bottom plane in a Back view; otherwise
                    // top is cleared and bottom keeps its default of false, so no plane test
                    // applies.
                    if (ViewDirection == ViewDirectionEnum.Back)
                    {
                        PointIsInTopPlane = false;
                        PointIsInBottomPlane = true;
                    }
                    else
                        PointIsInTopPlane = false;
                    break;
                case ModeOfUseEnum.Movimenting:
                case ModeOfUseEnum.Movimenting2:
                case ModeOfUseEnum.Movimenting3:
                case ModeOfUseEnum.Movimenting4:
                case ModeOfUseEnum.Movimenting5:
                case ModeOfUseEnum.Movimenting6:
                case ModeOfUseEnum.Movimenting7:
                case ModeOfUseEnum.Movimenting8:
                case ModeOfUseEnum.Movimenting9:
                case ModeOfUseEnum.Movimenting10:
                case ModeOfUseEnum.Movimenting11:
                case ModeOfUseEnum.Movimenting12:
                case ModeOfUseEnum.Movimenting13:
                case ModeOfUseEnum.Movimenting14:
                case ModeOfUseEnum.Movimenting15:
                case ModeOfUseEnum.Movimenting16:
                case ModeOfUseEnum.Movimenting17:
                case ModeOfUseEnum.Movimenting18:
                case ModeOfUseEnum.Movimenting19:
                case ModeOfUseEnum.Movimenting20:
                case ModeOfUseEnum.Movimenting21:
                case ModeOfUseEnum.Movimenting22:
                case ModeOfUseEnum.Movimenting23:
                case ModeOfUseEnum.Movimenting24:
                case ModeOfUseEnum.PasteSnap:
                    break;
                // These modes use the top plane instead of the bottom one in a Back view.
                case ModeOfUseEnum.DoOperation1:
                case ModeOfUseEnum.DoOperation2:
                    if (ViewDirection == ViewDirectionEnum.Back)
                    {
                        PointIsInTopPlane = true;
                        PointIsInBottomPlane = false;
                    }
                    else
                        PointIsInTopPlane = PointIsInBottomPlane = false;
                    break;
                // Moving a point restraint never restricts snaps to a plane, whatever the view.
                case ModeOfUseEnum.MovePointRestraint:
                case ModeOfUseEnum.MovePointRestraint2:
                case ModeOfUseEnum.MovePointRestraint3:
                    PointIsInTopPlane = PointIsInBottomPlane = false;
                    break;
                // The Up/Down reference-line moves force the plane regardless of view direction:
                // Up checks the bottom plane, Down the top plane.
                case ModeOfUseEnum.MoveGeometryPanelLineReferenceUp:
                    PointIsInBottomPlane = true;
                    PointIsInTopPlane = false;
                    break;
                case ModeOfUseEnum.MoveGeometryPanelLineReferenceDown:
                    PointIsInTopPlane = true;
                    PointIsInBottomPlane = false;
                    break;
                case ModeOfUseEnum.CopyGeometryNode:
                case ModeOfUseEnum.CopyGeometryNode2:
                    break;
                case ModeOfUseEnum.CopyGeometryNodeInLayer:
                case ModeOfUseEnum.CopyGeometryNodeInLayer2:
                    if (ViewDirection == ViewDirectionEnum.Back)
                    {
                        PointIsInTopPlane = true;
                        PointIsInBottomPlane = false;
                    }
                    else
                        PointIsInTopPlane = PointIsInBottomPlane = false;
                    break;
                // Dimensioning, beam and roof editing modes follow the same Back-view bottom-plane
                // rule as the adding modes.
                case ModeOfUseEnum.DrawingDimXLocation:
                case ModeOfUseEnum.DrawingDimXLocation2:
                case ModeOfUseEnum.DrawingDimXLocation3:
                case ModeOfUseEnum.DrawingDimXLocation4:
                case ModeOfUseEnum.DrawingDimYZLocation:
                case ModeOfUseEnum.DrawingDimYZLocation2:
                case ModeOfUseEnum.DrawingDimYZLocation3:
                case ModeOfUseEnum.DrawingDimYZLocation4:
                case ModeOfUseEnum.MovingDimHLocation:
                case ModeOfUseEnum.MovingDimHLocation2:
                case ModeOfUseEnum.MovingDimHLocation3:
                case ModeOfUseEnum.MovingDimHLocation4:
                case ModeOfUseEnum.MovingDimVLocation:
                case ModeOfUseEnum.MovingDimVLocation2:
                case ModeOfUseEnum.MovingDimVLocation3:
                case ModeOfUseEnum.SelectFrameBeam1:
                case ModeOfUseEnum.SelectFrameBeam2:
                case ModeOfUseEnum.AddGeometryLineSelected:
                case ModeOfUseEnum.AddGeometryLineSelected2:
                case ModeOfUseEnum.DesignVertex:
                case ModeOfUseEnum.Beam:
                case ModeOfUseEnum.GeometryBeam:
                case ModeOfUseEnum.Edit_BW_Foundation:
                case ModeOfUseEnum.Edit_BW_Foundation2:
                case ModeOfUseEnum.Edit_BR_Roof:
                case ModeOfUseEnum.Edit_BR_Roof2:
                case ModeOfUseEnum.Edit_BR_Roof3:
                case ModeOfUseEnum.AddTruss:
                case ModeOfUseEnum.AddTruss2:
                case ModeOfUseEnum.DeleteBeam:
                case ModeOfUseEnum.AddRingBeam:
                case ModeOfUseEnum.AddRingBeam2:
                case ModeOfUseEnum.AddRingBeam3:
                case ModeOfUseEnum.AddRingBeam4:
                case ModeOfUseEnum.AddRingBeam5:
                case ModeOfUseEnum.AddRingBeam6:
                case ModeOfUseEnum.AddRingBeam7:
                case ModeOfUseEnum.AddRingBeam8:
                case ModeOfUseEnum.AddRingBeam9:
                case ModeOfUseEnum.AddRingBeam10:
                case ModeOfUseEnum.AddRingBeam11:
                case ModeOfUseEnum.AddRingBeam12:
                case ModeOfUseEnum.AddRingBeam13:
                case ModeOfUseEnum.AddRingBeam14:
                case ModeOfUseEnum.AddRingBeam15:
                case ModeOfUseEnum.AddRingBeam16:
                case ModeOfUseEnum.AddRingBeam17:
                case ModeOfUseEnum.AddRingBeam18:
                case ModeOfUseEnum.AddRingBeam19:
                case ModeOfUseEnum.AddRingBeam20:
                case ModeOfUseEnum.AddSolid:
                case ModeOfUseEnum.AddSolid2:
                case ModeOfUseEnum.AddSolid3:
                case ModeOfUseEnum.AddSolid4:
                case ModeOfUseEnum.EnclosureBeamRoof:
                case ModeOfUseEnum.EnclosureBeamRoof2:
                case ModeOfUseEnum.EnclosureBeamRoof3:
                case ModeOfUseEnum.EnclosureBeamRoof4:
                case ModeOfUseEnum.EnclosureBeamRoof5:
                case ModeOfUseEnum.AddReinforcedRoof:
                case ModeOfUseEnum.AddReinforcedRoof2:
                case ModeOfUseEnum.AddReinforcedRoof3:
                case ModeOfUseEnum.AddReinforcedRoof4:
                case ModeOfUseEnum.AddReinforcedRoof5:
                case ModeOfUseEnum.AddLinkBeam:
                case ModeOfUseEnum.AddLinkBeam2:
                    if (ViewDirection == ViewDirectionEnum.Back)
                    {
                        PointIsInTopPlane = false;
                        PointIsInBottomPlane = true;
                    }
                    else
                        PointIsInTopPlane = PointIsInBottomPlane = false;
                    break;
                // Only this mode forces the top plane in every view direction.
                case ModeOfUseEnum.MovingDimXZAlign:
                    PointIsInTopPlane = true;
                    PointIsInBottomPlane = false;
                    break;
            }
        }

        /// <summary>
        /// Entry point. On success it overwrites point with the snapped location, stores the
        /// winning SnapPoint in SnapFound and returns true. On failure point is unchanged and false
        /// is returned. toll is both the allowed ray-to-point distance and the tolerance for
        /// intersections and plane tests.
        /// </summary>
        public static bool FindSnap(ModelLibrary.Collections collections, ViewTypeEnum ViewType, ViewDirectionEnum ViewDirection, ModeOfUseEnum ModeOfUse, Ray ray, Vector3 Near, Vector3 Far, ref Vector3 point)
        {
            // Walks backwards so removing entries does not shift the indices still to be visited;
            // entries older than 15 seconds stop acting as tracking origins.
            for (int i = _listTiming.Count - 1; i >= 0; i--)
            {
                DateTime tm = _listTiming.Keys[i];
                if (DateTime.Now.Subtract(tm).TotalSeconds > 15)
                {
                    _listTiming.Remove(tm);
                }
            }

            GetOsnapSettings(ViewDirection, ModeOfUse, out bool PointIsInTopPlane, out bool PointIsInBottomPlane);
            // The tolerance scales with ModelDesigner.R times the fine line thickness, so every
            // distance test below uses the same value.
            float toll = ModelDesigner.R * ModelDrawer.ThicknessFine();
            // These must be stored before FindSnapElements, because FindSnapNear and FindSnapDir
            // read them instead of taking them as parameters.
            _near = Near;
            _far = Far;

            // When a plane is enforced, the ray keeps its direction but starts at the caller's
            // point. Every depth computed from this ray is then measured from that point rather
            // than from the original ray origin.
            if (PointIsInBottomPlane || PointIsInTopPlane)
            {
                ray.Position = point;
            }

            List<SnapPoint> found = new List<SnapPoint>();  //se trovo un punto di snap su punto finale, mediano o vertice esco subito
            SnapFound = new SnapPoint();
            SnapFound.SetSnap(SnapTypeEnum.None, point);


            // Fills found with candidates of every enabled type; the stages below only filter and
            // rank this list.
            FindSnapElements(ref found, ViewType, ViewDirection, collections, ray, point, PointIsInTopPlane, PointIsInBottomPlane, toll, ModeOfUse);


            if (found.Count() > 0)
            {
                // Priority order: an enabled end point beats a midpoint, which beats a
                // perpendicular point. Within a stage, the candidate with the smallest Distance
                // (depth along the ray) wins.
                if (SnapSetting.EndPoint)
                {
                    var end = found.Where(x => x.SnapType == SnapTypeEnum.EndPoint).OrderBy(x => x.Distance);
                    if (end.Count() > 0)
                    {
                        SnapFound = end.First();
                        point = SnapFound.Point;
                        found = null;
                        return true;
                    }
                }

                if (SnapSetting.MidlePoint)
                {
                    var mediano = found.Where(x => x.SnapType == SnapTypeEnum.MidlePoint).OrderBy(x => x.Distance);
                    if (mediano.Count() > 0)
                    {
                        SnapFound = mediano.First();
                        point = SnapFound.Point;
                        found = null;
                        return true;
                    }
                }

                if (SnapSetting.PerpendicularPoint)
                {
                    var verticale = found.Where(x => x.SnapType == SnapTypeEnum.PerpendicularPoint).OrderBy(x => x.Distance);
                    if (verticale.Count() > 0)
                    {
                        SnapFound = verticale.First();
                        point = SnapFound.Point;
                        found = null;
                        return true;
                    }
                }

                // NearPoint candidates are also produced when only IntersectionPoint is enabled
                // (see the point-list FindSnap), so the list can hold near points that exist only
                // to be intersected.
                if (SnapSetting.NearPoint || SnapSetting.OrthoPointX || SnapSetting.OrthoPointY || SnapSetting.OrthoPointZ || SnapSetting.Alignment || SnapSetting.OrthoAlignment || SnapSetting.IntersectionPoint)
                {
                    //ordino a seconda della distanza di distanza
                    List<SnapPoint> snaps = found.Where(x => x.SnapType == SnapTypeEnum.NearPoint || x.SnapType == SnapTypeEnum.OrthoPoint || x.SnapType == SnapTypeEnum.AlignmentPoint || x.SnapType == SnapTypeEnum.OrthoAlignmentPoint).OrderBy(x => x.Distance).ToList();
                    if (snaps.Count() > 0)
                    {
                        //prendo il punto dell'intersezione più vicino
                        SnapPoint more = snaps.First();

                        //intersezioni punti-punti con altri punti
                        if (SnapSetting.IntersectionPoint && snaps.Count() > 1)
                        {
                            // Only pairs made of the nearest candidate and one other are tested,
                            // in order of depth; the first pair whose intersection passes all
                            // checks wins immediately.
                            for (int i = 1; i <= snaps.Count - 1; i++)
                            {
                                SnapPoint sp2 = snaps[i];
                                // Alignment candidates take part only as the first member, and
                                // only when Alignment is enabled; the second member is never an
                                // alignment or ortho-alignment line.
                                if (SnapSetting.Alignment || more.SnapType != SnapTypeEnum.AlignmentPoint)
                                {
                                    if (sp2.SnapType != SnapTypeEnum.AlignmentPoint)
                                    {
                                        if (SnapSetting.OrthoAlignment || more.SnapType != SnapTypeEnum.OrthoAlignmentPoint)
                                        {
                                            if (sp2.SnapType != SnapTypeEnum.OrthoAlignmentPoint)
                                            {
                                                // The intersection point must also lie in the
                                                // required plane and within toll of the ray. When
                                                // selection is active, it must be no deeper than
                                                // ModelSelector.DistanceObjectSelectable.
                                                if (more.Intersection(sp2, out Vector3 punto, toll))
                                                {
                                                    //eseguo snap solo se è dentro il piano
                                                    if (EseguiFoundSnap(punto, PointIsInTopPlane, PointIsInBottomPlane, toll))
                                                    {
                                                        //calcolo distanze
                                                        CalcolaDistanzeSnap(ray, punto, out float dRorthoRay, out float dRaintRay);

                                                        if (dRorthoRay < toll)
                                                        {
                                                            bool esegui2 = true;

                                                            //se sto selezionando oggetti valuto solo i riferimenti che hanno una distanza inferiore all'elemento più vicino
                                                            if (ModelSelector.DistanceObjectSelectable != null && dRaintRay > ModelSelector.DistanceObjectSelectable)
                                                            {
                                                                esegui2 = false;
                                                            }

                                                            if (esegui2)
                                                            {
                                                                point = punto;

                                                                // The four defining points record both lines of the
                                                                // intersection: Pt1/Pt2 from the nearest candidate,
                                                                // Pt3/Pt4 from the other.
                                                                SnapFound.SetSnap(SnapTypeEnum.IntersectionPoint, point);
                                                                SnapFound.Pt1 = more.Pt1;
                                                                SnapFound.Pt2 = more.Pt2;
                                                                SnapFound.Pt3 = sp2.Pt1;
                                                                SnapFound.Pt4 = sp2.Pt2;

                                                                return true;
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

                        //prendo eventuali punti intersezioni con i riferimenti
                        if (SnapSetting.NearPoint || SnapSetting.OrthoPointX || SnapSetting.OrthoPointY || SnapSetting.OrthoPointZ || SnapSetting.Alignment || SnapSetting.OrthoAlignment)
                        {
                            // Fallback: the nearest remaining candidate, except that near points
                            // are skipped when NearPoint itself is disabled. This excludes near
                            // points that were gathered only to build intersections.
                            SnapPoint pick = snaps.FirstOrDefault(x => SnapSetting.NearPoint || x.SnapType != SnapTypeEnum.NearPoint);
                            if (pick != null)
                            {
                                SnapFound = pick;
                                point = SnapFound.Point;
                                return true;
                            }
                        }
                    }
                }

            }

            // Reached when no candidate was found, or none passed its stage; point keeps the
            // caller's value.
            return false;
        }

        /// <summary>
        /// Collects candidates. Element finders run first, according to the view type; then
        /// reference lines; then tracking lines through recent snaps and through the last node.
        /// Each finder appends to the same list, so its order does not matter for ranking.
        /// </summary>
        private static void FindSnapElements(ref List<SnapPoint> found, ViewTypeEnum ViewType, ViewDirectionEnum ViewDirection, ModelLibrary.Collections collections, Ray ray, Vector3 point, bool PointIsInTopPlane, bool PointIsInBottomPlane, float toll, ModeOfUseEnum ModeOfUse)
        {
            // ==================================
            // GEOMETRY OPERATIONS
            // ==================================
            if (ViewType == ViewTypeEnum.Geometric)
            {
                // Geometric views query the geometry element classes and then the computational
                // element classes; the computational classes receive false as their last argument
                // here.
                GeometryFrameOperations.FindSnap(ref found, ViewDirection, collections, ray, toll, PointIsInTopPlane, PointIsInBottomPlane, ModeOfUse);
                GeometryPanelOperations.FindSnap(ref found, ViewDirection, collections, ray, toll, PointIsInTopPlane, PointIsInBottomPlane, ModeOfUse);
                OpeningOperations.FindSnap(ref found, ViewDirection, collections, ray, toll, PointIsInTopPlane, PointIsInBottomPlane);
                GeometryLineRestraintOperations.FindSnap(ref found, ViewDirection, collections, ray, toll, PointIsInTopPlane, PointIsInBottomPlane);
                ArchOperations.FindSnap(ref found, ViewDirection, collections, ray, toll, PointIsInTopPlane, PointIsInBottomPlane);
                BarrelVaultOperations.FindSnap(ref found, ViewDirection, collections, ray, toll, PointIsInTopPlane, PointIsInBottomPlane);
                CloisterVaultOperations.FindSnap(ref found, ViewDirection, collections, ray, toll, PointIsInTopPlane, PointIsInBottomPlane);
                GeometryPointRestraintOperations.FindSnap(ref found, ViewDirection, collections, ray, toll, PointIsInTopPlane, PointIsInBottomPlane, ModeOfUse);
                GeometrySlabOperations.FindSnap(ref found, ViewDirection, collections, ray, toll, PointIsInTopPlane, PointIsInBottomPlane, ModeOfUse);

                Objects.Quad.FindSnap(ref found, ViewDirection, ViewType, ray, toll, PointIsInTopPlane, PointIsInBottomPlane, false);
                Objects.Fiber.FindSnap(ref found, ViewDirection, ViewType, ray, toll, PointIsInTopPlane, PointIsInBottomPlane, false);

                VertexOperations.FindSnap(ref found, ViewDirection, ViewType, collections, ray, toll, PointIsInTopPlane, PointIsInBottomPlane, false);
                SolidOperations.FindSnap(ref found, ViewDirection, ViewType, collections, ray, toll, PointIsInTopPlane, PointIsInBottomPlane, false);
                TrussOperations.FindSnap(ref found, ViewDirection, ViewType, collections, ray, toll, PointIsInTopPlane, PointIsInBottomPlane, false);
                FrameOperations.FindSnap(ref found, ViewDirection, ViewType, collections, ray, toll, PointIsInTopPlane, PointIsInBottomPlane, false);
                Objects.ComputationalElements.Slab.FindSnap(ref found, ViewDirection, ViewType, collections, ray, toll, PointIsInTopPlane, PointIsInBottomPlane, false);
                LinkOperations.FindSnap(ref found, ViewDirection, ViewType, collections, ray, toll, PointIsInTopPlane, PointIsInBottomPlane, false);
            }
            // ==================================
            // COMPUTATIONAL OPERATIONS
            // ==================================
            else if (ViewType == ViewTypeEnum.Computational)
            {
                // Computational views query only the computational element classes and restraints,
                // passing true as the last argument.
                Objects.Quad.FindSnap(ref found, ViewDirection, ViewType, ray, toll, PointIsInTopPlane, PointIsInBottomPlane, true);
                Objects.Restraint.FindSnap(ref found, ray, toll, PointIsInTopPlane, PointIsInBottomPlane, true);
                Objects.Fiber.FindSnap(ref found, ViewDirection, ViewType, ray, toll, PointIsInTopPlane, PointIsInBottomPlane, true);

                VertexOperations.FindSnap(ref found, ViewDirection, ViewType, collections, ray, toll, PointIsInTopPlane, PointIsInBottomPlane, true);
                SolidOperations.FindSnap(ref found, ViewDirection, ViewType, collections, ray, toll, PointIsInTopPlane, PointIsInBottomPlane, true);
                TrussOperations.FindSnap(ref found, ViewDirection, ViewType, collections, ray, toll, PointIsInTopPlane, PointIsInBottomPlane, true);
                FrameOperations.FindSnap(ref found, ViewDirection, ViewType, collections, ray, toll, PointIsInTopPlane, PointIsInBottomPlane, true);
                Objects.ComputationalElements.Slab.FindSnap(ref found, ViewDirection, ViewType, collections, ray, toll, PointIsInTopPlane, PointIsInBottomPlane, true);
                LinkOperations.FindSnap(ref found, ViewDirection, ViewType, collections, ray, toll, PointIsInTopPlane, PointIsInBottomPlane, true);
            }

            // ==================================
            // OPERATIONS LINE
            // ==================================
            LineReferenceOperationsFindSnap(ref found, ViewDirection, collections, ray, toll, PointIsInTopPlane, PointIsInBottomPlane);

            // ==================================
            // RIFERIMENTI SU TUTTI I LIVELLI
            // ==================================
            for (int i = _listTiming.Count - 1; i >= 0; i--)
            {
                // Each recorded snap gives a tracking origin Pt1 and a direction from Pt1 towards
                // Pt2.
                DateTime tm = _listTiming.Keys[i];
                Vector3 p1 = _listTiming[tm].Pt1;
                Vector3 p2 = _listTiming[tm].Pt2; p2 = p2 - p1; p2.Normalize();

                // Ortho tracking builds unbounded lines along the world axes through the origin; a
                // candidate is kept only if the picking segment passes within toll of such a line.
                if (SnapSetting.OrthoPointX) { FindSnapDir(ref found, ray, p1, Vector3.UnitX, SnapTypeEnum.OrthoPoint, PointIsInTopPlane, PointIsInBottomPlane, toll); }
                if (SnapSetting.OrthoPointY) { FindSnapDir(ref found, ray, p1, Vector3.UnitY, SnapTypeEnum.OrthoPoint, PointIsInTopPlane, PointIsInBottomPlane, toll); }
                if (SnapSetting.OrthoPointZ) { FindSnapDir(ref found, ray, p1, Vector3.UnitZ, SnapTypeEnum.OrthoPoint, PointIsInTopPlane, PointIsInBottomPlane, toll); }
                // Alignment tracking extends the recorded segment's own direction through its
                // first point.
                if (SnapSetting.Alignment) { FindSnapDir(ref found, ray, p1, p2, SnapTypeEnum.AlignmentPoint, PointIsInTopPlane, PointIsInBottomPlane, toll); }
                if (SnapSetting.OrthoAlignment)
                {
                    // Ortho alignment uses the horizontal perpendicular of the segment direction.
                    // For a direction parallel to Z the cross product is zero, so that line is
                    // skipped. Example: direction (1,0,0) gives (1,0,0)×(0,0,1) = (0,-1,0).
                    Vector3 p3 = Vector3.Cross(p2, Vector3.UnitZ);
                    if (p3.Length() > 0)
                        FindSnapDir(ref found, ray, p1, p3, SnapTypeEnum.OrthoAlignmentPoint, PointIsInTopPlane, PointIsInBottomPlane, toll);
                }
            }

            // orto su ultimo nodo
            if (ModelDesigner.Nodes.Count > 0)
            {
                // The most recently added node in the model also serves as an ortho tracking
                // origin, independent of the 15-second list.
                Vector3 p1 = ModelDesigner.Nodes.Collection.Last().Value.GetAs<Objects.Node>().Point;

                if (SnapSetting.OrthoPointX) { FindSnapDir(ref found, ray, p1, Vector3.UnitX, SnapTypeEnum.OrthoPoint, PointIsInTopPlane, PointIsInBottomPlane, toll); }
                if (SnapSetting.OrthoPointY) { FindSnapDir(ref found, ray, p1, Vector3.UnitY, SnapTypeEnum.OrthoPoint, PointIsInTopPlane, PointIsInBottomPlane, toll); }
                if (SnapSetting.OrthoPointZ) { FindSnapDir(ref found, ray, p1, Vector3.UnitZ, SnapTypeEnum.OrthoPoint, PointIsInTopPlane, PointIsInBottomPlane, toll); }
            }
        }

        /// <summary>
        /// trova gli snap dati dei punti
        /// </summary>
        public static bool FindSnap(ref List<SnapPoint> found, Vector3[] vectemp, Ray Ray, float toll, bool PointIsInTopPlane, bool PointIsInBottomPlane, bool CheckEndPoint = true, bool PolygonIsClosed = true)
        {
            // calcolo con punti
            if (SnapSetting.EndPoint || SnapSetting.MidlePoint || SnapSetting.NearPoint || SnapSetting.IntersectionPoint || SnapSetting.OrthoPointX || SnapSetting.OrthoPointY || SnapSetting.OrthoPointZ)
            {
                // Treats vectemp as a polyline or polygon and tests every edge. Ends are tested
                // only at each edge's first point, so every vertex is tested exactly once. Always
                // returns false; results are delivered only through found.
                Vector3 p1, p2;
                p1 = p2 = Vector3.Zero;

                int elements = vectemp.Count();

                // se è una linea devo calcolare anche i punti esterni
                if (elements == 2)
                {
                    // Two points always form an open segment, whatever the caller passed, so both
                    // ends are tested and no closing edge back to the start is added.
                    PolygonIsClosed = false;
                }

                // An open polyline of n points has n-1 edges. A closed one has n edges, the last
                // wrapping from the final vertex back to vectemp[0].
                if (!PolygonIsClosed)
                    elements -= 1;

                for (int i = 0; i < elements; i++)
                {
                    // Example with three points, closed: edges (0,1), (1,2), (2,0). Open: only
                    // (0,1) and (1,2).
                    if (i == vectemp.Count() - 1)
                    {
                        p1 = vectemp[i];
                        p2 = vectemp[0];
                    }
                    else
                    {
                        p1 = vectemp[i];
                        p2 = vectemp[i + 1];
                    }


                    // CheckEndPoint lets a caller skip end-point candidates while still getting
                    // midpoints, perpendicular and near points on the edges.
                    if (CheckEndPoint)
                    {
                        if (SnapSetting.EndPoint)
                        {
                            FindSnapEnd(ref found, Ray, p1, p2, PointIsInTopPlane, PointIsInBottomPlane, toll);
                        }
                    }

                    if (SnapSetting.MidlePoint)
                    {
                        FindSnapMidle(ref found, Ray, p1, p2, PointIsInTopPlane, PointIsInBottomPlane, toll);
                    }

                    // Perpendicular snaps drop from the most recent model node, so they are
                    // attempted only when at least one node exists.
                    if (SnapSetting.PerpendicularPoint && ModelDesigner.Nodes.Count > 0)
                    {
                        FindSnapPerpendicular(ref found, Ray, p1, p2, PointIsInTopPlane, PointIsInBottomPlane, toll);
                    }
                    // Near points are also needed for intersections, which are built from pairs of
                    // candidates in FindSnap.
                    if (SnapSetting.NearPoint || SnapSetting.IntersectionPoint)
                    {
                        FindSnapNear(ref found, Ray, p1, p2, PointIsInTopPlane, PointIsInBottomPlane, toll);
                    }
                }


                if (CheckEndPoint)
                {
                    if (!PolygonIsClosed)
                    {
                        // For an open polyline the loop never tested the last vertex as an edge
                        // start; after the loop p2 holds that vertex, so it becomes p1 here. The
                        // pairing with vectemp[0] only fills the unused second end.
                        p1 = p2;
                        p2 = vectemp[0];

                        if (SnapSetting.EndPoint)
                        {
                            FindSnapEnd(ref found, Ray, p1, p2, PointIsInTopPlane, PointIsInBottomPlane, toll);
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Trovo snap sul punto finale del segmento
        /// </summary>
        private static void FindSnapEnd(ref List<SnapPoint> found, Ray Ray, Vector3 p1, Vector3 p2, bool PointIsInTopPlane, bool PointIsInBottomPlane, float toll)
        {
            // Candidate at p1 only. It must lie in the required plane, lie within toll of the ray
            // line, and not be deeper than the nearest selectable object during selection.
            if (EseguiFoundSnap(p1, PointIsInTopPlane, PointIsInBottomPlane, toll))
            {
                CalcolaDistanzeSnap(Ray, p1, out float dRorthoRay, out float dRaintRay);

                if (dRorthoRay < toll)
                {
                    //se sto selezionando oggetti valuto solo i riferimenti che hanno una distanza inferiore all'elemento più vicino
                    bool esegui = true;
                    // DistanceObjectSelectable is nullable; when null, no depth limit applies.
                    if (ModelSelector.DistanceObjectSelectable != null && dRaintRay > ModelSelector.DistanceObjectSelectable) { esegui = false; }

                    if (esegui)
                    {
                        SnapPoint found2 = new SnapPoint();
                        found2.SetSnap(SnapTypeEnum.EndPoint, p1, p1, p2);
                        found2.Distance = dRaintRay;
                        found.Add(found2);
                        // Keys are timestamps, so a second snap found within the same clock tick
                        // would collide; the ContainsKey check skips recording it rather than
                        // throwing on a duplicate key.
                        if (!_listTiming.ContainsKey(DateTime.Now))
                        {
                            _listTiming.Add(DateTime.Now, found2);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Verifica che il punto stia nel piano di disegno richiesto
        /// </summary>
        private static bool EseguiFoundSnap(Vector3 p, bool PointIsInTopPlane, bool PointIsInBottomPlane, float toll)
        {
            //verifico che il punto di snap sia giusto
            bool esegui = true;
            // The top plane is checked with false and the bottom plane with true. If both flags
            // were set, only the top plane would be checked. With neither set, every point passes.
            if (PointIsInTopPlane)
                esegui = DrawingPlane.PointIsInDrawingPlane(p, false, toll);
            else if (PointIsInBottomPlane)
                esegui = DrawingPlane.PointIsInDrawingPlane(p, true, toll);

            return esegui;
        }

        /// <summary>
        /// Trovo snap sul punto medio del segmento
        /// </summary>
        private static void FindSnapMidle(ref List<SnapPoint> found, Ray Ray, Vector3 p1, Vector3 p2, bool PointIsInTopPlane, bool PointIsInBottomPlane, float toll)
        {
            // Example: p1 (0,0,0) and p2 (4,2,0) give the midpoint (2,1,0), which then goes
            // through the same plane, ray and depth checks as an end point.
            Vector3 point = (p1 + p2) / 2;

            if (EseguiFoundSnap(point, PointIsInTopPlane, PointIsInBottomPlane, toll))
            {
                CalcolaDistanzeSnap(Ray, point, out float dRorthoRay, out float dRaintRay);

                if (dRorthoRay < toll)
                {
                    //se sto selezionando oggetti valuto solo i riferimenti che hanno una distanza inferiore all'elemento più vicino
                    bool esegui = true;
                    if (ModelSelector.DistanceObjectSelectable != null && dRaintRay > ModelSelector.DistanceObjectSelectable) { esegui = false; }

                    if (esegui)
                    {
                        SnapPoint found2 = new SnapPoint();
                        found2.SetSnap(SnapTypeEnum.MidlePoint, point, p1, p2);
                        found2.Distance = dRaintRay;
                        found.Add(found2);
                        if (!_listTiming.ContainsKey(DateTime.Now))
                        {
                            _listTiming.Add(DateTime.Now, found2);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Trovo snap dell'intersezione tra una retta e un punto
        /// </summary>
        private static void FindSnapNear(ref List<SnapPoint> found, Ray Ray, Vector3 p1, Vector3 p2, bool PointIsInTopPlane, bool PointIsInBottomPlane, float toll)
        {
            Vector3 near = default;

            // Both the edge and the near-far picking segment are treated as closed intervals; near
            // is the point where they come within toll of each other.
            if (Operations.FindIntersectionTwoLines(p1, p2, _near, _far, out near, IntervalEnum.Closed, IntervalEnum.Closed, toll))
            {
                Vector3 direction = Vector3.Normalize(p2 - p1);
                // The two cross products give the projection of near onto the edge line: (v×d)×d
                // equals d(v·d) − v, so near plus that is p1 + d(v·d). Example: p1 (0,0,0), p2
                // (10,0,0), near (3,0.2,0) gives (3,0,0).
                Vector3 ortho = Vector3.Cross(near - p1, direction);

                // If near already lies exactly on the edge line, the cross product is zero and no
                // near point is recorded.
                if (ortho.Length() > 0)
                {
                    ortho = Vector3.Cross(ortho, direction);
                    Vector3 point = near + ortho;

                    // The projected point is kept only when Operations.AlignNodes returns a
                    // positive value for it against the edge.
                    if (Operations.AlignNodes(point, p1, p2, toll) > 0)
                    {
                        CalcolaDistanzeSnap(Ray, point, out float dRorthoRay, out _);
                        if (dRorthoRay < toll)
                        {
                            if (EseguiFoundSnap(point, PointIsInTopPlane, PointIsInBottomPlane, toll))
                            {
                                var found2 = new SnapPoint();
                                found2.SetSnap(SnapTypeEnum.NearPoint, point, p1, p2);
                                // Distance is the depth of the projected point along the ray. Near
                                // points are not added to the tracking list.
                                found2.Distance = Vector3.Dot(point - Ray.Position, Ray.Direction);
                                found.Add(found2);
                            }
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Adds the foot of the perpendicular from the most recent model node onto the line p1-p2.
        /// It uses the same double cross product projection as FindSnapNear. No candidate results
        /// when the node lies exactly on that line, because the first cross product is then zero.
        /// Callers must ensure at least one node exists.
        /// </summary>
        private static void FindSnapPerpendicular(ref List<SnapPoint> found, Ray Ray, Vector3 p1, Vector3 p2, bool PointIsInTopPlane, bool PointIsInBottomPlane, float toll)
        {

            //prendo l'ultimo nodo
            Vector3 p = ModelDesigner.Nodes.Collection.Last().Value.GetAs<Objects.Node>().Point;

            Vector3 direction = Vector3.Normalize(p2 - p1);
            Vector3 ortho = Vector3.Cross(p - p1, direction);

            if (ortho.Length() > 0)
            {
                ortho = Vector3.Cross(ortho, direction);
                Vector3 point = p + ortho;

                CalcolaDistanzeSnap(Ray, point, out float dRorthoRay, out _);
                if (dRorthoRay < toll)
                {
                    // Unlike FindSnapNear, the ray distance is tested before the AlignNodes check;
                    // both must pass, along with the plane test.
                    if (Operations.AlignNodes(point, p1, p2, toll) > 0)
                    {
                        if (EseguiFoundSnap(point, PointIsInTopPlane, PointIsInBottomPlane, toll))
                        {
                            var found2 = new SnapPoint();
                            found2.SetSnap(SnapTypeEnum.PerpendicularPoint, point, p1, p2);
                            found2.Distance = Vector3.Dot(point - Ray.Position, Ray.Direction);
                            found.Add(found2);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Trovo snap lungo la direzione dir passante per p1
        /// </summary>
        private static void FindSnapDir(ref List<SnapPoint> found, Ray Ray, Vector3 p1, Vector3 dir, SnapTypeEnum SnapType, bool PointIsInTopPlane, bool PointIsInBottomPlane, float toll)
        {
            Vector3 near = default;
            // Builds a short segment of length 2*toll along dir only to define the tracking line.
            // Its ends do not limit the search, because the first line is intersected with
            // IntervalEnum.None.
            Vector3 p2 = p1 + 2 * toll * dir;


            if (Operations.FindIntersectionTwoLines(p1, p2, _near, _far, out near, IntervalEnum.None, IntervalEnum.Closed, toll))
            {
                Vector3 direction = Vector3.Normalize(p2 - p1);
                Vector3 ortho = Vector3.Cross(near - p1, direction);

                if (ortho.Length() > 0)
                {
                    ortho = Vector3.Cross(ortho, direction);
                    Vector3 point = near + ortho;

                    CalcolaDistanzeSnap(Ray, point, out float dRorthoRay, out _);
                    if (dRorthoRay < toll)
                    {
                        // Any nonzero AlignNodes result is accepted here, unlike the positive-only
                        // test for edges, so points on the tracking line outside p1-p2 are kept.
                        if (Operations.AlignNodes(point, p1, p2, toll) != 0)
                        {
                            if (EseguiFoundSnap(point, PointIsInTopPlane, PointIsInBottomPlane, toll))
                            {
                                var found2 = new SnapPoint();
                                found2.SetSnap(SnapType, point, p1, p2);
                                // Depth is measured at the intersection point near rather than at
                                // the projected point, and Limited is cleared to mark the
                                // candidate as lying on an unbounded line.
                                found2.Distance = Vector3.Dot(near - Ray.Position, Ray.Direction);
                                found2.Limited = false;
                                found.Add(found2);
                            }
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Calcola i valori della distanza tra il punto p e il raggio.
        /// </summary>
        /// <param name="Ray"></param>
        /// <param name="p"></param>
        /// <param name="dRorthoRay">distanza dalla retta del raggio</param>
        /// <param name="dRaintRay">distanza dal punto di intersezione (valori minori o uguali a 0 sono dietro all'osservatore)</param>
        private static void CalcolaDistanzeSnap(Ray Ray, Vector3 p, out float dRorthoRay, out float dRaintRay)
        {
            // Calcolo le distanze
            Vector3 tm = Vector3.Subtract(p, Ray.Position);
            // Example: ray origin (0,0,0), direction (0,0,-1), p (0.3,0.4,-5) gives dRaintRay 5
            // and cross product (-0.4,0.3,0), so dRorthoRay is 0.5. Both are true distances only
            // when the ray direction has unit length.
            dRaintRay = Vector3.Dot(tm, Ray.Direction);        //più è grade la distanza dalla camera meno è importante - Più è vicino alla camera il valore è da considerare. Valori minori o uguali a 0 sono dietro all'osservatore.
            Vector3 c = Vector3.Cross(tm, Ray.Direction);         //intersezione tra i vettori 
            dRorthoRay = c.Length();                            //distanza tra il punto e la retta relativa al raggio
        }



        // ==================================
        // LINE
        // ==================================
        /// <summary>
        /// fa il calcolo dello snap sulle linee di riferimento
        /// </summary>
        private static bool LineReferenceOperationsFindSnap(ref List<SnapPoint> found, ViewDirectionEnum ViewDirection, ModelLibrary.Collections collections, Ray ray, float toll, bool PointIsInTopPlane, bool PointIsInBottomPlane)
        {
            // When reference lines are hidden, none of them produces snaps.
            if (!ModelDrawer.LineReferenceSettings.IsVisible)
                return false;


            foreach (Objects.LineReference g in collections.LineReferences.Collection.Values)
            {
                // The per-line overload returns the point-list FindSnap result, which is false in
                // every case, so this loop always visits every reference line.
                if (LineReferenceOperationsFindSnap(ref found, ViewDirection, g, ray, toll, PointIsInTopPlane, PointIsInBottomPlane))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// fa il calcolo dello snap di una linea di riferimento
        /// </summary>
        private static bool LineReferenceOperationsFindSnap(ref List<SnapPoint> found, ViewDirectionEnum ViewDirection, Objects.LineReference g, Ray ray, float toll, bool PointIsInTopPlane, bool PointIsInBottomPlane)
        {
            // Hidden individual lines are skipped, while visible ones still contribute.
            if (!g.Visible)
                return false;


            // Two points are passed as an open segment, so end points, the midpoint, and
            // perpendicular and near points are tested on the single edge.
            Vector3[] vectemp = new Vector3[] { g.Point1, g.Point2 };


            if (FindSnap(ref found, vectemp, ray, toll, PointIsInTopPlane, PointIsInBottomPlane, true, true))
            {
                return true;
            }

            return false;
        }


    }
}
