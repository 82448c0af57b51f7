/*
 * Tracks a bottom and a top grid coordinate for each axis X, Y and Z, which together bound the
 * slice of the model shown in a view. It pushes the chosen pair to DrawingPlane as two points on
 * that axis plus the axis unit normal. Init adds a default box when the grid collection is empty,
 * then places each pair on the lowest grid and the next one above it. SetLowerLevel and
 * SetUpperLevel step a pair one grid down or up, and SetCurrentLevel re-applies the stored pair.
 * The lookups filter the collection's grids by direction and sort them by Coordinate, and several
 * fall back to a stored plane when no grid qualifies. The six static fields are shared state, so
 * Init must run before any stepping or lookup reads them.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Object = Objects.Object;
using UtilityLibrary.Tipi;
using XNALibrary.UIDeviceControl;

namespace ModelManagement
{
    public static class ModelGridOperations
    {
        #region Variables ===========================================
        /// <summary>
        /// Bottom and top grid per axis. They stay null until Init or a property setter assigns
        /// them. GetCurrentGridCoordinate hands out these exact references, which lets
        /// SetUpperLevel compare them by identity with collection entries.
        /// </summary>
        private static Object.GridCoordinate _gridCoordinateBottomPlaneX;
        private static Object.GridCoordinate _gridCoordinateBottomPlaneY;
        private static Object.GridCoordinate _gridCoordinateBottomPlaneZ;
        private static Object.GridCoordinate _gridCoordinateTopPlaneX;
        private static Object.GridCoordinate _gridCoordinateTopPlaneY;
        private static Object.GridCoordinate _gridCoordinateTopPlaneZ;
        #endregion

        #region Properties ==========================================
        /// <summary>
        /// The setters only store the reference; DrawingPlane is not updated until one of the
        /// Set...Level methods runs.
        /// </summary>
        public static Object.GridCoordinate GridCoordinateBottomPlaneX
        {
            get { return _gridCoordinateBottomPlaneX; }
            set { _gridCoordinateBottomPlaneX = value; }
        }
        public static Object.GridCoordinate GridCoordinateBottomPlaneY
        {
            get { return _gridCoordinateBottomPlaneY; }
            set { _gridCoordinateBottomPlaneY = value; }
        }
        public static Object.GridCoordinate GridCoordinateBottomPlaneZ
        {
            get { return _gridCoordinateBottomPlaneZ; }
            set { _gridCoordinateBottomPlaneZ = value; }
        }
        public static Object.GridCoordinate GridCoordinateTopPlaneX
        {
            get { return _gridCoordinateTopPlaneX; }
            set { _gridCoordinateTopPlaneX = value; }
        }
        public static Object.GridCoordinate GridCoordinateTopPlaneY
        {
            get { return _gridCoordinateTopPlaneY; }
            set { _gridCoordinateTopPlaneY = value; }
        }
        public static Object.GridCoordinate GridCoordinateTopPlaneZ
        {
            get { return _gridCoordinateTopPlaneZ; }
            set { _gridCoordinateTopPlaneZ = value; }
        }
        #endregion

        #region Methods =============================================
        public static void Init(ModelLibrary.Collections Collections)
        {
            #region Create a default if empty box
            // The defaults form a box: X and Y grids at 0 and 400, and seismic Z grids at 0 and
            // 300, all visible. Nothing is inserted when any grid exists, even if some axis has
            // none.
            if (Collections.GridCoordinates.Count == 0)
            {
                Object.GridCoordinate currObj = new Object.GridCoordinate
                {
                    Coordinate = 0,
                    Direction = DirectionEnum.X,
                    IsSeismic = false,
                    Visible = true
                };
                Collections.GridCoordinates.Insert(currObj);
                currObj = new Object.GridCoordinate
                {
                    Coordinate = 400,
                    Direction = DirectionEnum.X,
                    IsSeismic = false,
                    Visible = true
                };
                Collections.GridCoordinates.Insert(currObj);
                currObj = new Object.GridCoordinate
                {
                    Coordinate = 0,
                    Direction = DirectionEnum.Y,
                    IsSeismic = false,
                    Visible = true
                };
                Collections.GridCoordinates.Insert(currObj);
                currObj = new Object.GridCoordinate
                {
                    Coordinate = 400,
                    Direction = DirectionEnum.Y,
                    IsSeismic = false,
                    Visible = true
                };
                Collections.GridCoordinates.Insert(currObj);
                currObj = new Object.GridCoordinate
                {
                    Coordinate = 0,
                    Direction = DirectionEnum.Z,
                    IsSeismic = true,
                    Visible = true
                };
                Collections.GridCoordinates.Insert(currObj);
                currObj = new Object.GridCoordinate
                {
                    Coordinate = 300,
                    Direction = DirectionEnum.Z,
                    IsSeismic = true,
                    Visible = true
                };
                Collections.GridCoordinates.Insert(currObj);
            }
            #endregion
            // Each bottom must be assigned before its top, because GetGridCoordinateUpper reads
            // the bottom field as its starting grid. With IsInit true the top becomes the first
            // grid strictly above the bottom: Z grids 0 and 300 give bottom 0 and top 300, and a
            // single grid gives a top equal to the bottom.
            _gridCoordinateBottomPlaneZ = ModelGridOperations.GetGridCoordinateLowest(Collections, DirectionEnum.Z);
            _gridCoordinateTopPlaneZ = ModelGridOperations.GetGridCoordinateUpper(Collections, DirectionEnum.Z, true, true);
            _gridCoordinateBottomPlaneY = ModelGridOperations.GetGridCoordinateLowest(Collections, DirectionEnum.Y);
            _gridCoordinateTopPlaneY = ModelGridOperations.GetGridCoordinateUpper(Collections, DirectionEnum.Y, true, true);
            _gridCoordinateBottomPlaneX = ModelGridOperations.GetGridCoordinateLowest(Collections, DirectionEnum.X);
            _gridCoordinateTopPlaneX = ModelGridOperations.GetGridCoordinateUpper(Collections, DirectionEnum.X, true, true);
        }

        /// <summary>
        /// Re-applies the stored pair without reading the collection. XZ and Section_WallX use the
        /// Y pair, YZ and Section_WallY use the X pair, and every other view uses the Z pair.
        /// </summary>
        public static void SetCurrentLevel(ViewDirectionEnum ViewDirection)
        {
            switch (ViewDirection)
            {
                case ViewDirectionEnum.XZ:
                case ViewDirectionEnum.Section_WallX:
                    SetDrawingPlane(_gridCoordinateBottomPlaneY, _gridCoordinateTopPlaneY);
                    break;
                case ViewDirectionEnum.YZ:
                case ViewDirectionEnum.Section_WallY:
                    SetDrawingPlane(_gridCoordinateBottomPlaneX, _gridCoordinateTopPlaneX);
                    break;
                default:
                    SetDrawingPlane(_gridCoordinateBottomPlaneZ, _gridCoordinateTopPlaneZ);
                    break;
            }
        }

        /// <summary>
        /// Moves each plane of the axis independently to the nearest grid strictly below it, or
        /// leaves it where it is when none lies below. Only XZ and YZ select Y and X; every other
        /// view, including both section views, steps the Z pair. Example: Z grids 0, 300, 600 with
        /// bottom 300 and top 600 become 0 and 300, and one more call leaves the bottom at 0 and
        /// moves the top to 0.
        /// </summary>
        public static void SetLowerLevel(ModelLibrary.Collections Collections, ViewDirectionEnum ViewDirection)
        {
            switch (ViewDirection)
            {
                case ViewDirectionEnum.XZ:
                    _gridCoordinateBottomPlaneY = ModelGridOperations.GetGridCoordinateLower(Collections, DirectionEnum.Y, true);
                    // The top lookup reads the top field, which the previous line did not change,
                    // so the two calls do not interfere.
                    _gridCoordinateTopPlaneY = ModelGridOperations.GetGridCoordinateLower(Collections, DirectionEnum.Y, false);
                    SetDrawingPlane(_gridCoordinateBottomPlaneY, _gridCoordinateTopPlaneY);
                    break;
                case ViewDirectionEnum.YZ:
                    _gridCoordinateBottomPlaneX = ModelGridOperations.GetGridCoordinateLower(Collections, DirectionEnum.X, true);
                    _gridCoordinateTopPlaneX = ModelGridOperations.GetGridCoordinateLower(Collections, DirectionEnum.X, false);
                    SetDrawingPlane(_gridCoordinateBottomPlaneX, _gridCoordinateTopPlaneX);
                    break;
                default:
                    _gridCoordinateBottomPlaneZ = ModelGridOperations.GetGridCoordinateLower(Collections, DirectionEnum.Z, true);
                    _gridCoordinateTopPlaneZ = ModelGridOperations.GetGridCoordinateLower(Collections, DirectionEnum.Z, false);
                    SetDrawingPlane(_gridCoordinateBottomPlaneZ, _gridCoordinateTopPlaneZ);
                    break;
            }
        }

        /// <summary>
        /// The bottom moves to the next grid above only if at least two grids lie above it, so a
        /// grid remains for the top. The top moves to the next grid above itself, or stays if there
        /// is none. Example: grids 0, 300, 600 with 0/300 become 300/600, and another call leaves
        /// 300/600.
        /// </summary>
        public static void SetUpperLevel(ModelLibrary.Collections Collections, ViewDirectionEnum ViewDirection)
        {
            switch (ViewDirection)
            {
                case ViewDirectionEnum.XZ:
                    _gridCoordinateBottomPlaneY = ModelGridOperations.GetGridCoordinateUpper(Collections, DirectionEnum.Y, true);
                    _gridCoordinateTopPlaneY = ModelGridOperations.GetGridCoordinateUpper(Collections, DirectionEnum.Y, false);
                    SetDrawingPlane(_gridCoordinateBottomPlaneY, _gridCoordinateTopPlaneY);
                    break;
                case ViewDirectionEnum.YZ:
                    _gridCoordinateBottomPlaneX = ModelGridOperations.GetGridCoordinateUpper(Collections, DirectionEnum.X, true);
                    _gridCoordinateTopPlaneX = ModelGridOperations.GetGridCoordinateUpper(Collections, DirectionEnum.X, false);
                    SetDrawingPlane(_gridCoordinateBottomPlaneX, _gridCoordinateTopPlaneX);
                    break;
                default:
                    var myBottom = GetGridCoordinateLowest(Collections, DirectionEnum.Z);
                    // The casts to object force a reference comparison, bypassing any == overload
                    // on GridCoordinate. The top equals the lowest grid after SetLowerLevel has
                    // pushed both planes down to it, e.g. bottom 0 and top 0. In that case only
                    // the top rises (to 300), so the pair opens up again instead of both planes
                    // moving together.
                    if ((object)_gridCoordinateTopPlaneZ == (object)myBottom)
                    {
                        _gridCoordinateTopPlaneZ = ModelGridOperations.GetGridCoordinateUpper(Collections, DirectionEnum.Z, false);
                    }
                    else
                    {
                        _gridCoordinateBottomPlaneZ = ModelGridOperations.GetGridCoordinateUpper(Collections, DirectionEnum.Z, true);
                        _gridCoordinateTopPlaneZ = ModelGridOperations.GetGridCoordinateUpper(Collections, DirectionEnum.Z, false);
                    }
                    SetDrawingPlane(_gridCoordinateBottomPlaneZ, _gridCoordinateTopPlaneZ);
                    break;
            }
        }

        /// <summary>
        /// A null top collapses onto the bottom, while a null bottom throws when its Direction is
        /// read. The bottom's Direction picks the axis, and both points lie on it: Y bottom 0 and
        /// top 400 give (0,0,0) and (0,400,0) with normal UnitY. A direction other than X, Y or Z
        /// leaves DrawingPlane untouched.
        /// </summary>
        private static void SetDrawingPlane(Object.GridCoordinate BottomGridObj, Object.GridCoordinate TopGridObj)
        {
            if (TopGridObj == null)
            {
                TopGridObj = BottomGridObj;
            }
            switch (BottomGridObj.Direction)
            {
                case DirectionEnum.X:
                    Vector3 myBottomPointX = new Vector3(BottomGridObj.Coordinate, 0, 0);
                    Vector3 myTopPointX = new Vector3(TopGridObj.Coordinate, 0, 0);
                    Vector3 myDrawingNormalX = Vector3.UnitX;
                    DrawingPlane.Set(myBottomPointX, myTopPointX, myDrawingNormalX);
                    break;
                case DirectionEnum.Y:
                    Vector3 myBottomPointY = new Vector3(0, BottomGridObj.Coordinate, 0);
                    Vector3 myTopPointY = new Vector3(0, TopGridObj.Coordinate, 0);
                    Vector3 myDrawingNormalY = Vector3.UnitY;
                    DrawingPlane.Set(myBottomPointY, myTopPointY, myDrawingNormalY);
                    break;
                case DirectionEnum.Z:
                    Vector3 myBottomPointZ = new Vector3(0, 0, BottomGridObj.Coordinate);
                    Vector3 myTopPointZ = new Vector3(0, 0, TopGridObj.Coordinate);
                    Vector3 myDrawingNormalZ = Vector3.UnitZ;
                    DrawingPlane.Set(myBottomPointZ, myTopPointZ, myDrawingNormalZ);
                    break;
            }
        }

        /// <summary>
        /// Returns the nearest grid of the direction strictly below the stored bottom or top plane.
        /// Because the sequence is sorted ascending, the last element kept by TakeWhile is that
        /// neighbour. With grids 0, 300, 600 and a stored plane at 300 the result is 0; at 0
        /// nothing qualifies and the stored plane is returned.
        /// </summary>
        public static Object.GridCoordinate GetGridCoordinateLower(ModelLibrary.Collections Collections, DirectionEnum Direction, bool IsBottomPlane)
        {
            var myGrid = GetCurrentGridCoordinate(Direction, IsBottomPlane);
            Object.GridCoordinate myResult;
            var myLow = Collections.GridCoordinates.Collection.Values.
                Where(x => x.Direction == Direction).OrderBy(x => x.Coordinate).TakeWhile(x => x.Coordinate < myGrid.Coordinate);
            if (myLow.Count() > 0) { myResult = myLow.Last(); }
            else { myResult = myGrid; }
            return myResult;
        }

        /// <summary>
        /// Works like GetGridCoordinateLower but against a free coordinate and inclusively. With
        /// grids 0, 300, 600, both 350 and 300 give 300, while -10 finds nothing and falls back to
        /// the stored bottom plane of the direction.
        /// </summary>
        public static Object.GridCoordinate GetGridCoordinateEqualOrLowerThan(ModelLibrary.Collections Collections, DirectionEnum Direction, float Coordinate)
        {
            Object.GridCoordinate myResult;
            var myGrid = GetCurrentGridCoordinate(Direction, true);
            var myLow = Collections.GridCoordinates.Collection.Values.
                Where(x => x.Direction == Direction).OrderBy(x => x.Coordinate).TakeWhile(x => x.Coordinate <= Coordinate);
            if (myLow.Count() > 0) { myResult = myLow.Last(); }
            else { myResult = myGrid; }
            return myResult;
        }

        /// <summary>
        /// SkipWhile on the sorted sequence keeps the grids strictly above the stored plane, and
        /// the first of them is the nearest. myIndex sets the minimum count: zero for a top plane
        /// or during Init, and one for a bottom plane otherwise. So a bottom rises only while a
        /// second grid above remains for the top.
        /// </summary>
        private static Object.GridCoordinate GetGridCoordinateUpper(ModelLibrary.Collections Collections, DirectionEnum Direction, bool IsBottomPlane, bool IsInit = false)
        {
            var myGrid = GetCurrentGridCoordinate(Direction, IsBottomPlane);
            Object.GridCoordinate myResult;
            var myUpper = Collections.GridCoordinates.Collection.Values.
                Where(x => x.Direction == Direction).OrderBy(x => x.Coordinate).SkipWhile(x => x.Coordinate <= myGrid.Coordinate);
            int myIndex = 0; if (!IsInit & IsBottomPlane) { myIndex = 1; }
            if (myUpper.Count() > myIndex) { myResult = myUpper.First(); }
            else { myResult = myGrid; }
            return myResult;
        }

        /// <summary>
        /// Returns the nearest grid strictly above Coordinate. With grids 0, 300, 600, 300 gives
        /// 600, while 600 finds none and falls back to the stored top plane.
        /// </summary>
        public static Object.GridCoordinate GetGridCoordinateUpperThan(ModelLibrary.Collections Collections, DirectionEnum Direction, float Coordinate)
        {
            Object.GridCoordinate myResult;
            var myGrid = GetCurrentGridCoordinate(Direction, false);
            var myUpper = Collections.GridCoordinates.Collection.Values.
                Where(x => x.Direction == Direction).OrderBy(x => x.Coordinate).SkipWhile(x => x.Coordinate <= Coordinate);
            if (myUpper.Count() > 0) { myResult = myUpper.First(); }
            else { myResult = myGrid; }
            return myResult;
        }

        /// <summary>
        /// Runs the same search starting from a given grid, and returns that grid itself when
        /// nothing lies above it.
        /// </summary>
        private static Object.GridCoordinate GetGridCoordinateUpperThanAnOther(ModelLibrary.Collections Collections, DirectionEnum Direction, Object.GridCoordinate myGrid)
        {
            Object.GridCoordinate myResult;
            var myUpper = Collections.GridCoordinates.Collection.Values.
                Where(x => x.Direction == Direction).OrderBy(x => x.Coordinate).SkipWhile(x => x.Coordinate <= myGrid.Coordinate);
            if (myUpper.Count() > 0) { myResult = myUpper.First(); }
            else { myResult = myGrid; }
            return myResult;
        }

        /// <summary>
        /// First() throws on an empty sequence, and the catch-all turns that, or any other failure,
        /// into a new grid of the direction at coordinate 0. That grid is not added to the
        /// collection, so it never matches a collection entry by reference.
        /// </summary>
        private static Object.GridCoordinate GetGridCoordinateLowest(ModelLibrary.Collections Collections, DirectionEnum Direction)
        {
            Object.GridCoordinate myResult = null;
            try
            {
                myResult = Collections.GridCoordinates.Collection.Values.
                    Where(x => x.Direction == Direction).OrderBy(x => x.Coordinate).First();
            }
            catch
            {
                myResult = new Object.GridCoordinate { Coordinate = 0, Direction = Direction };
            }
            return myResult;
        }

        /// <summary>
        /// Mirrors GetGridCoordinateLowest using Last(), and its fallback grid sits at coordinate
        /// 300.
        /// </summary>
        private static Object.GridCoordinate GetGridCoordinateHighest(ModelLibrary.Collections Collections, DirectionEnum Direction)
        {
            Object.GridCoordinate myResult = null;
            try
            {
                myResult = Collections.GridCoordinates.Collection.Values.
                    Where(x => x.Direction == Direction).OrderBy(x => x.Coordinate).Last();
            }
            catch
            {
                myResult = new Object.GridCoordinate { Coordinate = 300, Direction = Direction };
            }
            return myResult;
        }

        /// <summary>
        /// Maps a view to the axis its planes step along: XY and any unlisted view use Z, XZ uses
        /// Y, and YZ uses X. Here both section views map to Z, unlike in SetCurrentLevel.
        /// </summary>
        public static Object.GridCoordinate GetCurrentGridCoordinate(ViewDirectionEnum ViewDirection, bool IsBottomPlane)
        {
            var myDirection = DirectionEnum.Z;
            switch (ViewDirection)
            {
                case ViewDirectionEnum.XY:
                    myDirection = DirectionEnum.Z;
                    break;
                case ViewDirectionEnum.XZ:
                    myDirection = DirectionEnum.Y;
                    break;
                case ViewDirectionEnum.YZ:
                    myDirection = DirectionEnum.X;
                    break;
                default:
                    myDirection = DirectionEnum.Z;
                    break;
            }
            return GetCurrentGridCoordinate(myDirection, IsBottomPlane);
        }

        /// <summary>
        /// Returns the stored field itself, which is null before Init. The freshly created object
        /// is returned only for a direction outside X, Y and Z.
        /// </summary>
        public static Object.GridCoordinate GetCurrentGridCoordinate(DirectionEnum Direction, bool IsBottomPlane)
        {
            var myResult = new Object.GridCoordinate();
            if (IsBottomPlane)
            {
                switch (Direction)
                {
                    case DirectionEnum.X:
                        myResult = _gridCoordinateBottomPlaneX;
                        break;
                    case DirectionEnum.Y:
                        myResult = _gridCoordinateBottomPlaneY;
                        break;
                    case DirectionEnum.Z:
                        myResult = _gridCoordinateBottomPlaneZ;
                        break;
                }
            }
            else
            {
                switch (Direction)
                {
                    case DirectionEnum.X:
                        myResult = _gridCoordinateTopPlaneX;
                        break;
                    case DirectionEnum.Y:
                        myResult = _gridCoordinateTopPlaneY;
                        break;
                    case DirectionEnum.Z:
                        myResult = _gridCoordinateTopPlaneZ;
                        break;
                }
            }
            return myResult;
        }
        #endregion
    }
}
