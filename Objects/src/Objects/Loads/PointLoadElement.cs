/*
 * Point load on a single element, with its position kept in an XNA Vector3. Each inherited
 * identity property is overridden only to attach attributes that tie it to the PointLoadElement
 * table and to serialization, and the values still live in the base class. The point is persisted
 * under the name "Point" through the Point property and serialized through a private converting
 * property. It overrides the type and info strings but not GetPoints, so its spreadsheet rows
 * always show "-" for both points.
 */
using Microsoft.Xna.Framework;
using UtilityLibrary;
using UtilityLibrary.Tipi;
using ExcelLibrary.Excel;
using TeltaZo;

namespace Objects.Loads
{
    /// <summary>
    /// Point load on a single element; the point is serialized through a TeltaZo.Point3d copy of
    /// the XNA vector.
    /// </summary>
    [Serialize("HiStrA.Objects.PointLoadElement")]
    public class PointLoadElement : LoadElement
    {
        private Vector3 _point;

        /// <summary>
        /// Key is the only one of these overrides marked as an index.
        /// </summary>
        [IndexDb(true)]
        [SavedToDb(DbTable.PointLoadElement)]
        [Serialize]
        public override int Key
        {
            get { return base.Key; }
            set { base.Key = value; }
        }
        [SavedToDb(DbTable.PointLoadElement)]
        [Serialize]
        public override int ParentKey
        {
            get { return base.ParentKey; }
            set { base.ParentKey = value; }
        }
        [SavedToDb(DbTable.PointLoadElement)]
        [Serialize]
        public override int ElementKey
        {
            get { return base.ElementKey; }
            set { base.ElementKey = value; }
        }
        [SavedToDb(DbTable.PointLoadElement)]
        [Serialize]
        public override ElementTypeEnum ElementType
        {
            get { return base.ElementType; }
            set { base.ElementType = value; }
        }
        [SavedToDb(DbTable.PointLoadElement)]
        [Serialize]
        public override int IdLoadTemplate
        {
            get { return base.IdLoadTemplate; }
            set { base.IdLoadTemplate = value; }
        }
        /// <summary>
        /// This property carries the database attributes but no Serialize attribute. Serialization
        /// of the point goes through point1, which uses the same name.
        /// </summary>
        [SavedToDb(DbTable.PointLoadElement)]
        [Name("Point")]
        public Vector3 Point
        {
            get { return _point; }
            set { _point = value; }
        }

        /// <summary>
        /// The getter converts the vector with ToPlot and the setter converts back with ToXNA. Both
        /// read and write the same _point field as Point.
        /// </summary>
        [Serialize("Point")]
        private TeltaZo.Point3d point1
        {
            get { return _point.ToPlot();}
            set { _point = value.ToXNA(); }
        }

        /// <summary>
        /// Alpha has no persistence attributes, and no member of this class reads it.
        /// </summary>
        public float Alpha { get; set; }

        public override string GetInfoCarico(string nameTemplate)
        {
            return nameTemplate+": "+_point.ToString();
        }

        public override string GetInfoCaricoDescrizione(string nameTemplate)
        {
            return nameTemplate + ": " + _point.ToString();
        }

        /// <summary>
        /// This label fills the TypeLoad column in spreadsheet export.
        /// </summary>
        public override string GetTipoCarico()
        {
            return "PointLoad";
        }

        public override string GetTipoCaricoDescrizione()
        {
            return "Point load applied";
        }
    }
}
