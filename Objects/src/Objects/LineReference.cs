/*
 * Stores a straight reference segment between two points, together with a group key and
 * visibility, selection and grid-origin flags. The endpoints are persisted as Vector3 fields and
 * serialized through Point3d mirror properties. Geometric queries work directly on the two
 * endpoints: coincidence tests either orientation within the node tolerance, Polyline handles
 * drawing and ray picking, and the centre is the midpoint.
 */
using System;
using System.ComponentModel;
using Microsoft.Xna.Framework;
using XNALibrary;
using XNALibrary.Geometry;
using TeltaZo;
using UtilityLibrary;
using UtilityLibrary.Tipi;

namespace Objects
{
    [Serializable]
    [DisplayName("LineReference")]
    public class LineReference : BaseObject
    {
        private int _keyGroup;
        private Vector3 _point1;
        private Vector3 _point2;
        private bool _visible = true;
        private bool _selected;
        private bool _isGeneratedByGridCoordinate;

        /// <summary>
        /// Index 0 selects Point1; any other index selects Point2.
        /// </summary>
        public Vector3 Point(int i)
        {
            return i == 0 ? _point1 : _point2;
        }
        /// <summary>
        /// Index 0 sets Point1; any other index sets Point2.
        /// </summary>
        public void Point(int i, Vector3 p)
        {
            if (i == 0)
                _point1 = p;
            else
                _point2 = p;
        }

        [Browsable(false)]
        [SavedToDb("dbo.LineReference")]
        [Serialize("GroupKey", null, true, int.MaxValue, false, 0, false, false, false)]
        public int GroupKey { get => _keyGroup; set => _keyGroup = value; }

        [Category("Geometry")]
        [DisplayName("Point1")]
        [Description("Coordinate of point1")]
        [ReadOnly(true)]
        [Browsable(true)]
        [SavedToDb("dbo.LineReference")]
        [Name("Point1")]
        public Vector3 Point1 { get => _point1; set => _point1 = value; }

        [Category("Geometry")]
        [DisplayName("Point2")]
        [Description("Coordinate of point2")]
        [ReadOnly(true)]
        [Browsable(true)]
        [SavedToDb("dbo.LineReference")]
        [Name("Point2")]
        public Vector3 Point2 { get => _point2; set => _point2 = value; }

        /// <summary>
        /// Recomputed from the endpoints on each read, and neither saved nor serialized.
        /// </summary>
        [Category("Geometry")]
        [DisplayName("Length")]
        [Description("Length of LineReference")]
        [ReadOnly(true)]
        [Browsable(true)]
        [Dimension(DimensionalFigureEnum.Len)]
        public float Length { get => (_point2 - _point1).Length(); }

        [Browsable(false)]
        [SavedToDb("dbo.LineReference")]
        [Serialize("Visible", null, true, int.MaxValue, false, 0, false, false, false)]
        public bool Visible { get => _visible; set => _visible = value; }

        [Browsable(false)]
        [SavedToDb("dbo.LineReference")]
        [Serialize("IsGeneratedByGridCoordinate", null, true, int.MaxValue, false, 0, false, false, false)]
        public bool IsGeneratedByGridCoordinate {
            get { return _isGeneratedByGridCoordinate; }
            set { _isGeneratedByGridCoordinate = value; }
        }

        /// <summary>
        /// Neither saved nor serialized, so the selection state is not kept when the reference is
        /// stored.
        /// </summary>
        [Browsable(false)]
        public bool Selected { get => _selected; set => _selected = value; }

        /// <summary>
        /// Serialized mirrors of the endpoints, converted between Point3d and Vector3 on each
        /// access.
        /// </summary>
        [Serialize("Point1", null, true, int.MaxValue, false, 0, false, false, false)]
        public TeltaZo.Point3d point1 { get => _point1.ToPlot(); set => _point1 = value.ToXNA(); }
        [Serialize("Point2", null, true, int.MaxValue, false, 0, false, false, false)]
        public TeltaZo.Point3d point2 { get => _point2.ToPlot(); set => _point2 = value.ToXNA(); }
        public LineReference() { }
        public LineReference(Vector3 Point1, Vector3 Point2, int KeyGroup, bool IsGeneratedByGridCoordinate)
        {
            this._point1 = Point1;
            this._point2 = Point2;
            this._keyGroup = KeyGroup;
            this._isGeneratedByGridCoordinate = IsGeneratedByGridCoordinate;
        }
        /// <summary>
        /// Compares the segments first end to end, then with one reversed; each endpoint pair must
        /// be closer than DefaultValues.ToleranceNode. For example, (0,0,0)-(1,0,0) and
        /// (1,0,0)-(0,0,0) fail the first test but pass the second.
        /// </summary>
        public bool IsCoincident(LineReference other)
        {
            bool ret = (Point1 - other.Point1).Length() < DefaultValues.ToleranceNode;
            ret &= (Point2 - other.Point2).Length() < DefaultValues.ToleranceNode;
            if (ret) return ret;
            ret = (Point1 - other.Point2).Length() < DefaultValues.ToleranceNode;
            ret &= (Point2 - other.Point1).Length() < DefaultValues.ToleranceNode;
            return ret;
        }

        /// <summary>
        /// Draws the segment between the stored endpoints with the given colour and thickness
        /// through Polyline.Draw.
        /// </summary>
        public void Draw(ref Microsoft.Xna.Framework.Graphics.GraphicsDevice dev,
            ref XNALibrary.UIDeviceControl.Camera Camera, Color Color, float thickness)
        {
            Polyline.Draw(_point1, _point2, Color, thickness, false);
        }

        /// <summary>
        /// Delegates the hit test to Polyline using the endpoints and thickness; distance is filled
        /// by Polyline.
        /// </summary>
        public bool RayIntersect(ref Ray ray, float thickness, ref float? distance)
        {
            return Polyline.RayIntersect(ref ray, _point1, _point2, thickness, ref distance);
        }

        /// <summary>
        /// Midpoint of the endpoints, e.g. (0,0,0) and (2,4,0) give (1,2,0).
        /// </summary>
        public override Vector3 GetG() { return 0.5f * (_point1 + _point2); }
    }
}
