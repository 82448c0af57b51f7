/*
 * Represents a load applied along a segment given by two end points, built on LoadElement. The
 * key, parent, element, type and template overrides only forward to the base members so they can
 * carry the attributes for the dbo.LineLoadElement table and the TeltaZo serializer. Both end
 * points live in one two-element Vector3 array. The private point1 and point2 wrappers hand each
 * end to the serializer as a TeltaZo.Point3d, and the info methods format both ends as text.
 */
using EventLoggerAndDebug;
using Microsoft.Xna.Framework;
using UtilityLibrary;
using UtilityLibrary.Tipi;

namespace Objects.Loads
{
    [TeltaZo.Serialize("HiStrA.Objects.LineLoadElement", null, true)]
    public class LineLoadElement : LoadElement
    {
        [UtilityLibrary.Tipi.IndexDb(true)]
        [UtilityLibrary.Tipi.SavedToDb("dbo.LineLoadElement")]
        [TeltaZo.Serialize("Key", null, true)]
        public override int Key { get => base.Key; set => base.Key = value; }

        [UtilityLibrary.Tipi.SavedToDb("dbo.LineLoadElement")]
        [TeltaZo.Serialize("ParentKey", null, true)]
        public override int ParentKey { get => base.ParentKey; set => base.ParentKey = value; }

        [UtilityLibrary.Tipi.SavedToDb("dbo.LineLoadElement")]
        [TeltaZo.Serialize("ElementKey", null, true)]
        public override int ElementKey { get => base.ElementKey; set => base.ElementKey = value; }

        [UtilityLibrary.Tipi.SavedToDb("dbo.LineLoadElement")]
        [TeltaZo.Serialize("ElementType", null, true)]
        public override ElementTypeEnum ElementType { get => base.ElementType; set => base.ElementType = value; }

        [UtilityLibrary.Tipi.SavedToDb("dbo.LineLoadElement")]
        [TeltaZo.Serialize("IdLoadTemplate", null, true)]
        public override int IdLoadTemplate { get => base.IdLoadTemplate; set => base.IdLoadTemplate = value; }


		/// <summary>
		/// Starts with two zero vectors. Every reader here indexes 0 and 1, so an array put in
		/// through Points needs at least two elements.
		/// </summary>
		private Vector3[] _points = new Vector3[2];

		[UtilityLibrary.Tipi.SavedToDb("dbo.LineLoadElement")]	
        [TeltaZo.Name("Points")]
        public Vector3[] Points
        {
            get { return _points; }
            set { _points = value; }
        }
        public override string GetInfoCarico(string nameTemplate)
        {
            // Example: nameTemplate "Q1" gives "Q1: ", then the first point's Vector3 text, then
            // "; ", then the second point's text.
            return nameTemplate + ": " + this._points[0].ToString() + "; " + this._points[1].ToString();
        }
        public override string GetInfoCaricoDescrizione(string nameTemplate)
        {
            return nameTemplate + ": " + this._points[0].ToString() + "; " + this._points[1].ToString();
        }
        public override string GetTipoCarico()
        {
            return "LineLoad";
        }
        public override string GetTipoCaricoDescrizione()
        {
            return "Line load applied";
        }

        [TeltaZo.Serialize("Point1", null, true)]
        private TeltaZo.Point3d point1
        {
            get { return Points[0].ToPlot(); }
            // Vector3 is a struct, so assigning to the element writes straight into the array held
            // by Points.
            set { Points[0] = value.ToXNA(); }
        }

        [TeltaZo.Serialize("Point2", null, true)]
        private TeltaZo.Point3d point2
        {
            get { return Points[1].ToPlot(); }
            set { Points[1] = value.ToXNA(); }
        }
    }
}
