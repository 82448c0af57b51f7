/*
 * Static helpers for reference lines. They decide whether a line is visible, pick the nearest line
 * hit by a pick ray, copy the selected lines with an offset, prune coincident lines, and build
 * lines from grid coordinates. Picking runs in two stages. CatchNearRayIntersected first filters
 * each line through IsVisible, which in non-3D views also requires both endpoints on the drawing
 * plane via IsCurrentLevel. Lines that pass then go to IsRayIntersect, where a bounding-sphere
 * test gates the exact test on the line itself. All state lives in the collections passed in or in
 * the model selection, and the class itself holds none.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonObject;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Windows.Forms;
using XNALibrary;
using System.Threading.Tasks;
using Objects;

namespace CommonObjectManagement
{
    public static class LineReferenceOperations
    {
        /// <summary>
        /// Reads the camera's current view direction and applies the direction-based overload.
        /// </summary>
        public static bool IsVisible(XNALibrary.UIDeviceControl.Camera _camera, LineReference l)
        {
            return IsVisible(_camera.ViewDirection, l);
        }

        /// <summary>
        /// True only if line is visible in ViewDirection
        /// </summary>
        /// <param name="ViewDirection"></param>
        /// <param name="l"></param>
        /// <returns></returns>
        public static bool IsVisible(UtilityLibrary.Tipi.ViewDirectionEnum ViewDirection, LineReference l)
        {
            // A hidden line is never visible. A visible line passes in any 3D view; in the other
            // views it passes only when both endpoints lie on the active drawing plane.
            return l.Visible && 
                (
                    UtilityLibrary.Tipi.ViewDirectionManager.Is3Dview(ViewDirection)  //sono in ViewDirectionEnum.View3D
                    ||
                    IsCurrentLevel(l)
                );
        }

        /// <summary>
        /// Il livello è CurrentLevel che permette la selezione degli oggetti.
        /// I piani esterni non sono selezionabili (rispetto alla Vista xy in cui è CurrentLevel della finestra)
        /// </summary>
        /// <param name="l"></param>
        /// <returns></returns>
        public static bool IsCurrentLevel(LineReference l)
        {
            bool DrawingPlaneIsActive = true;

            // Both endpoints are checked with the plane treated as active. If either one falls
            // outside, the method returns false, so a line that only crosses the plane is not on
            // the current level.
            if (!XNALibrary.UIDeviceControl.DrawingPlane.PointIsInDrawingPlane(l.Point1, DrawingPlaneIsActive, -1.0f ) || !XNALibrary.UIDeviceControl.DrawingPlane.PointIsInDrawingPlane(l.Point2, DrawingPlaneIsActive, -1.0f )) return false;

            return true;
        }

        /// <summary>
        /// Returns true if finds at least any line intersected by ray.
        /// LineReferenceFound contains one of the lines intersected by ray.
        /// </summary>
        /// <param name="LineReferences"></param>
        /// <param name="thickness"></param>
        /// <param name="_camera"></param>
        /// <param name="Ray"></param>
        /// <param name="LineReferenceFound"></param>
        /// <param name="Distance"></param>
        /// <returns></returns>
        public static bool CatchNearRayIntersected(CommonObjectCollection.LineReferenceCollection LineReferences, float thickness, XNALibrary.UIDeviceControl.Camera _camera, Ray Ray,
            out LineReference LineReferenceFound, out float? Distance)
        {
            // Normalizes the direction of this local copy of the ray, so every test below works
            // with a unit-length direction.
            Ray.Direction.Normalize();
            //
            bool found = false;

            // Outputs are cleared first, so a miss returns null for both.
            LineReferenceFound = null;
            Distance = null;
            //
            float? MinDistance = null, DistanceCurrent = null;
            // Holds the key of the nearest hit so far; after the loop the line is fetched again
            // from the collection by this key.
            int myKey=0;
            
            int processorcount = Environment.ProcessorCount;
            int ProcessCount = 1;

            // With MaxDegreeOfParallelism set to 1, the body runs for one item at a time, so the
            // shared found, MinDistance, DistanceCurrent and myKey variables are updated without
            // overlap.
            Parallel.ForEach(LineReferences.Collection.Values.Select(e => e),
                new ParallelOptions() { MaxDegreeOfParallelism = ProcessCount },
                (_obj, loopState) =>
            {
                if (IsVisible(_camera, _obj))
                {
                    if (IsRayIntersect(ref _obj, ref Ray, thickness, out DistanceCurrent))
                    {
                        found = true;
                        // Keeps the hit with the smallest distance along the ray, and on equal
                        // distances the first one met stays. Example: hits at 7.5 and then 3.2
                        // leave MinDistance at 3.2, with that second line's key.
                        if (!MinDistance.HasValue || DistanceCurrent < MinDistance)
                        {
                            MinDistance = DistanceCurrent;
                            myKey = _obj.Key;
                        }
                    }
                }
            });
            if (found)
            {
                // Returns the instance stored under the winning key, together with the distance of
                // that hit.
                LineReferenceFound = LineReferences.Get(myKey);
                Distance = MinDistance;
            }
            return found;            
        }

        /// <summary>
        /// Adds a clone of every line in the direct selection to the given collections, shifting
        /// both endpoints by dx. Each copy is unselected, unnamed and takes a fresh key from the
        /// target collection. Example: endpoints (0,0,0) and (2,0,0) with dx (0,5,0) give a copy
        /// from (0,5,0) to (2,5,0).
        /// </summary>
        internal static bool DoCopy(ModelLibrary.Collections collections, Vector3 dx)
        {
            bool escape=false;
            foreach (LineReference item in ModelManagement.ModelSelector.CollectionsDirectSelected.LineReferences.Collection.Values)
            {
                LineReference l = item.Clone() as LineReference;
                l.Selected = false;
                l.Name = null;
                l.Key = collections.LineReferences.newKey;
                // Indexes 0 and 1 address the two endpoints through the Point getter and setter.
                for (int j = 0; j < 2; j++)
                {
                    Vector3 p = l.Point(j);
                    p = p + dx;
                    l.Point(j, p);
                }
                collections.LineReferences.Collection.Add(l.Key, l);
                if (escape) break;
            }
            return escape;
        }

        /// <summary>
        /// Returns true if ray intersects the line.
        /// </summary>
        /// <param name="LineReference"></param>
        /// <param name="ray"></param>
        /// <param name="thickness"></param>
        /// <param name="Distance"></param>
        /// <returns></returns>
        public static bool IsRayIntersect(ref LineReference LineReference, ref Ray ray, float thickness, out Nullable<float> Distance)
        {
            bool result = false;

            Distance = null;

            //calcolo la sfera intorno alla linea
            float length = (LineReference.Point1 - LineReference.Point2).Length();
            // Cheap rejection first. The sphere centred on the midpoint with a radius of half the
            // length encloses the whole segment, so a ray that misses it skips the exact test.
            // Example: endpoints (0,0,0) and (4,0,0) give centre (2,0,0) and radius 2.
            Vector3 middlepoint = Vector3.Multiply(LineReference.Point1 + LineReference.Point2,0.5f);
            float radius = length / 2.0f;
            BoundingSphere sphere = new BoundingSphere(middlepoint, radius);
            // Determines whether there is an intersection between a Ray and a BoundingSphere.
            Nullable<float> resRayIntersectSphere = sphere.Intersects(ray);
            if (resRayIntersectSphere.HasValue)
            {
                // Only rays that reach the sphere go to the line's own RayIntersect, which decides
                // the result and sets Distance. Otherwise the result stays false and Distance
                // stays null.
                result = LineReference.RayIntersect(ref ray, thickness, ref Distance);
            }

            return result;
        }

        //elimina le linee generate dalle GridCoordinate
        public static void ClearLineReferenceInGroupLineReference(CommonObjectCollection.LayerCollection GroupCollection,
            CommonObjectCollection.LineReferenceCollection LineReferenceCollection)
        {
            foreach (LineReference _li in LineReferenceCollection.Collection.Values.ToList()) //ho copiato in un nuovo array, così posso iterare sui suoi dati
            {
                // Only lines flagged IsGeneratedByGridCoordinate are removed, by key; all others
                // stay.
                if (_li.IsGeneratedByGridCoordinate)
                    LineReferenceCollection.RemoveByKey(_li.Key);
            }
        }

        /// <summary>
        /// Elimina le linee coincidenti con altre linee della collezione
        /// </summary>
        public static void TryRemoveDuplicate(CommonObjectCollection.LineReferenceCollection LineReferences)
        {
            // Keys are gathered first and removed after the scan, so the collection is not changed
            // while it is being enumerated.
            List<int> liToEliminate = new List<int>();
            foreach (var lr in LineReferences.Collection.Values)
            {
                // A line is marked when some other line that is not already marked coincides with
                // it. Because marked lines no longer count, the last line of each coincident group
                // in enumeration order survives. For A, B and C all coincident: A is marked, then
                // B is marked, and C finds only marked partners and stays. Each check scans the
                // whole collection, so the cost grows with the square of the line count.
                if ((from x in LineReferences.Collection.Values.AsParallel().AsOrdered()
                     where x.Key != lr.Key
                         && !liToEliminate.Contains(x.Key)
                         && x.IsCoincident(lr)
                     select x).Count() > 0)
                    if (!liToEliminate.Contains(lr.Key)) liToEliminate.Add(lr.Key);
            }
            foreach (int k in liToEliminate)
            {
                LineReferences.RemoveByKey(k);
            }
        }

        //se vedete uguaglianze in questa funzione, nn fateci caso, è il metodo più veloce
        public static void TryAddLineReferenceFromGridCoordinate(CommonObjectCollection.LayerCollection GroupCollection,
            CommonObjectCollection.LineReferenceCollection LineReferenceCollection,
            CommonObjectCollection.GridCoordinateCollection GridCoordinateCollection)
        {
            try
            {
                // Every new line uses the key of the layer named LineReference, falling back to 1
                // when no such layer exists.
                int? groupNr = GroupCollection.getLayerKey("LineReference");
                int groupnr = 1;
                if (groupNr.HasValue) groupnr = groupNr.Value;

                //separa le coordinate delle griglie per direzione
                List<DatiGrid> XGridLine = new List<DatiGrid>();
                // Grid coordinates are split into three lists by direction. Each entry keeps its
                // coordinate and visibility, in the collection's enumeration order.
                foreach (var itemGridCollection in GridCoordinateCollection.Collection.Values)
                {
                    if (itemGridCollection.Direction == UtilityLibrary.Tipi.DirectionEnum.X)
                    {
                        DatiGrid gridLine = new DatiGrid(itemGridCollection.Coordinate, itemGridCollection.Visible);
                        XGridLine.Add(gridLine); gridLine = null;
                    }
                }
                List<DatiGrid> YGridLine = new List<DatiGrid>();
                foreach (var itemGridCollection in GridCoordinateCollection.Collection.Values)
                {
                    if (itemGridCollection.Direction == UtilityLibrary.Tipi.DirectionEnum.Y)
                    {
                        DatiGrid gridLine = new DatiGrid(itemGridCollection.Coordinate, itemGridCollection.Visible);
                        YGridLine.Add(gridLine); gridLine = null;
                    }
                }
                List<DatiGrid> ZGridLine = new List<DatiGrid>();
                foreach (var itemGridCollection in GridCoordinateCollection.Collection.Values)
                {
                    if (itemGridCollection.Direction == UtilityLibrary.Tipi.DirectionEnum.Z)
                    {
                        DatiGrid gridLine = new DatiGrid(itemGridCollection.Coordinate, itemGridCollection.Visible);
                        ZGridLine.Add(gridLine); gridLine = null;
                    }
                }

                // Lines are built only when every direction has at least two coordinates;
                // otherwise nothing is added.
                if (XGridLine.Count > 1 & YGridLine.Count > 1 & ZGridLine.Count > 1)
                {
                    Vector3 endVector;
                    endVector = new Vector3();

                    // X-direction lines: one for each (Z, Y) pair whose Z coordinate is visible,
                    // running from the first to the last X coordinate in list order.
                    for (int i = 0; i < ZGridLine.Count(); i++)
                    {
                        DatiGrid CoordinataZ = ZGridLine[i];
                        for (int j = 0; j < YGridLine.Count(); j++)
                        {
                            DatiGrid CoordinataY = YGridLine[j];
                            //calcola le linee in direzione X
                            if (CoordinataZ.IsVisible)
                            {
                                Vector3 startVector = new Vector3(XGridLine.First().Coordinate, CoordinataY.Coordinate, CoordinataZ.Coordinate);
                                endVector = new Vector3(XGridLine.Last().Coordinate, CoordinataY.Coordinate, CoordinataZ.Coordinate);
                                LineReference newLineReference = new LineReference(startVector, endVector, groupnr, true);
                                newLineReference.GroupKey = groupnr;
                                LineReferenceCollection.Insert(newLineReference);
                            }
                        }
                    }

                    // Y-direction lines: one for each (Z, X) pair with a visible Z, spanning the
                    // first to the last Y coordinate in list order.
                    for (int i = 0; i < ZGridLine.Count(); i++)
                    {
                        DatiGrid CoordinataZ = ZGridLine[i];
                        for (int j = 0; j < XGridLine.Count(); j++)
                        {
                            DatiGrid CoordinataX = XGridLine[j];
                            //calcola le linee in direzione Y
                            //_y = -1 non è valido perchè le griglie possono avere valori negativi che devono essre gestiti dall'utente
                            if (CoordinataZ.IsVisible)
                            {
                                Vector3 startVector = new Vector3(CoordinataX.Coordinate, YGridLine.First().Coordinate, CoordinataZ.Coordinate);
                                endVector = new Vector3(CoordinataX.Coordinate, YGridLine.Last().Coordinate, CoordinataZ.Coordinate);
                                LineReference newLineReference = new LineReference(startVector, endVector, groupnr, true);
                                newLineReference.GroupKey = groupnr;
                                LineReferenceCollection.Insert(newLineReference);
                            }
                        }
                    }
                    // Z-direction lines: one for each (X, Y) pair where either coordinate is
                    // visible, spanning the first to the last Z coordinate. With three X, two Y
                    // and two Z coordinates, all visible, the three passes add 4 + 6 + 6 = 16
                    // lines.
                    for (int i = 0; i < XGridLine.Count(); i++)
                    {
                        DatiGrid CoordinataX = XGridLine[i];
                        for (int j = 0; j < YGridLine.Count(); j++)
                        {
                            DatiGrid CoordinataY = YGridLine[j];
                            //calcola le linee in direzione Z
                            //_z = -1 non è valido perchè le griglie possono avere valori negativi che devono essre gestiti dall'utente
                            if (CoordinataX.IsVisible || CoordinataY.IsVisible)
                            {
                                Vector3 startVector = new Vector3(CoordinataX.Coordinate, CoordinataY.Coordinate, ZGridLine.First().Coordinate);
                                endVector = new Vector3(CoordinataX.Coordinate, CoordinataY.Coordinate, ZGridLine.Last().Coordinate);
                                LineReference newLineReference2 = new LineReference(startVector, endVector, groupnr, true);
                                newLineReference2.GroupKey = groupnr;
                                LineReferenceCollection.Insert(newLineReference2);
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                // Any failure is logged and swallowed, and lines inserted before it stay in the
                // collection.
                EventLoggerAndDebug.Logger.Log(exc, EventLoggerAndDebug.DebugLevel.Serious);
            }
        } //end TryAddLineReferenceFromGridCoordinate

    }
}
