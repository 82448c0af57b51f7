/*
 * Models a slab element defined by a list of node keys and a parallel list of per-edge alfa
 * coefficients. It also holds related slab and link keys, a load template, a section, an offset
 * and an Orditura setting. RefreshAttributeProperty publishes one read-only NodeN entry and one
 * editable AlphaN entry per list item, and it rescales the stored alfa values to sum to one.
 * GetValue and SetValue serve those entries by parsing the digits after the tag. SetOrditura
 * rebuilds alfa from the slab corners and the axis chosen by GetOrdituraDir. GeometrySlabAlfa and
 * GeometrySlabNodeKeys are small key/value rows bound to their own database tables.
 */
using Microsoft.Xna.Framework;
using TeltaZo;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Linq;
using UtilityLibrary;
using UtilityLibrary.Tipi;
using XNALibrary;
using XNALibrary.Geometry;

namespace Objects
{
    [Serializable]
    public class GeometrySlab : Element
    {

        /// <summary>
        /// Prefixes of the dynamic property names built in RefreshAttributeProperty. GetValue,
        /// SetValue and the index helpers strip the prefix and read the remaining digits as a
        /// 1-based index.
        /// </summary>
        private const string alphaTag = "Alpha";
        private const string nodeTag = "Node";

        private int _loadTemplateKey;
        private int _sectionKey;
        private float _offset;
        /// <summary>
        /// Both lists start with four zero entries, but the NodeKeys and Alfa setters can swap in
        /// lists of other lengths. The dynamic entries and SetOrditura follow the current counts.
        /// </summary>
        private List<int> _nodeKeys = new List<int>(Enumerable.Repeat(0, 4));
        private List<float> _alfa = new List<float>(Enumerable.Repeat(0f, 4));
        private bool _autoOffset = true;
        private OrdituraEnum _orditura = OrdituraEnum.DirX;

        /// <summary>
        /// Returned as the live lists by GetSlabKeysList and GetLinkKeysList, so changes made
        /// through those results change this slab.
        /// </summary>
        private List<int> _SlabKeys = new List<int>();
        private List<int> _LinkKeys = new List<int>();

        /// <summary>
        /// Rebuilds the Node and Alpha property entries from the current lists. As a side effect,
        /// it overwrites the stored alfa values with their normalized form.
        /// </summary>
        public override void RefreshAttributeProperty(bool raisesTheEvent = true)
        {
            // Offset is editable only while AutoOffset is off.
            SetReadOnlyAttribute("Offset", AutoOffset);

            ClearDynamicProperty();

            #region Aggiunta degli attributi dinamici
            if (_nodeKeys != null)
            {
                int nNode = _nodeKeys.Count;
                string nameProperty;
                string nameCategory = "Tag identifier of node";
                for (int i = 0; i < nNode; i++)
                {
                    // Names run Node1, Node2, and so on; getNodeKey turns the digits back into
                    // index i.
                    nameProperty = nodeTag + (i + 1).ToString();


                    AddDynamicProperty(nameProperty, typeof(int),
                        new BrowsableAttribute(true), new ReadOnlyAttribute(true),
                        new DisplayNameAttribute(nameProperty), new DescriptionAttribute($"{nameCategory} {i + 1}"),
                        new StyleAttribute(i + 1, ElementTypeEnum.Node), new CategoryAttribute("Geometry"));
                }
            }

            if (_alfa != null)
            {
                int nAlfa = _alfa.Count;
                string nameProperty;
                string tipAlfa = "Set the value of the Alpha coefficient for the edge ";
                // Each value is divided by the sum, e.g. {1, 1, 2, 0} becomes {0.25, 0.25, 0.5,
                // 0}. When the sum is zero every entry becomes zero, so {1, -1, 0, 0} becomes all
                // zeros. A second refresh leaves already-normalized values as they are, apart from
                // rounding.
                float totalAlfa = 0f;
                for (int i = 0; i < nAlfa; i++)
                    totalAlfa += _alfa[i];
                for (int i = 0; i < nAlfa; i++)
                {
                    if (totalAlfa != 0)
                        _alfa[i] /= totalAlfa;
                    else
                        _alfa[i] = totalAlfa;
                }

                // Unlike the Node entries, Alpha entries are editable; edits arrive through
                // SetValue and are rescaled on the next refresh.
                for (int i = 0; i < nAlfa; i++)
                {
                    nameProperty = alphaTag + (i + 1);

                    AddDynamicProperty(nameProperty, typeof(float),
                        new BrowsableAttribute(true), new DisplayNameAttribute(nameProperty), new DescriptionAttribute($"{tipAlfa} {i + 1}"),
                        new DimensionAttribute(DimensionalFigureEnum.Pure), new StyleAttribute(i + 1, ElementTypeEnum.None), new CategoryAttribute("Advanced"));
                }
            }

            #endregion

            // With raisesTheEvent false, only this element's entries are rebuilt and the base
            // refresh is skipped.
            if (raisesTheEvent) base.RefreshAttributeProperty(true);
        }

        /// <summary>
        /// Names are matched by substring, Alpha before Node; any other name returns null.
        /// </summary>
        public override object GetValue(string Name)
        {
            object value = null;
            if (Name.Contains(alphaTag))
            {
                value = getAlpha(Name);
            }
            else if (Name.Contains(nodeTag))
            {
                value = getNodeKey(Name);
            }

            return value;
        }

        /// <summary>
        /// Only Alpha entries are written; Node names and any other name are ignored. The value is
        /// stored as given and is not rescaled until RefreshAttributeProperty runs.
        /// </summary>
        public override void SetValue(string Name, object Value)
        {
            if (Name.Contains(alphaTag))
            {
                setAlpha(Name, Convert.ToSingle(Value));
            }
        }

        /// <summary>
        /// For example, "Alpha3" loses its five-letter prefix, leaving "3", so index 2 is read; an
        /// index past the end of the list returns 0.
        /// </summary>
        private float getAlpha(string methodName)
        {
            int i = Convert.ToInt32(methodName.Remove(0, alphaTag.Length)) - 1;
            if (i < _alfa.Count)
                return _alfa[i];
            else
                return 0.0f;
        }

        /// <summary>
        /// An index past the end of the list is ignored.
        /// </summary>
        private void setAlpha(string methodName, float value)
        {
            int i = Convert.ToInt32(methodName.Remove(0, alphaTag.Length)) - 1;
            if (i < _alfa.Count)
                _alfa[i] = value;
        }

        /// <summary>
        /// Same parsing as getAlpha, with "Node2" reading index 1; an index past the end of the
        /// list returns 0.
        /// </summary>
        private int getNodeKey(string methodName)
        {
            int i = Convert.ToInt32(methodName.Remove(0, nodeTag.Length)) - 1;
            if (i < _nodeKeys.Count)
                return _nodeKeys[i];
            else
                return 0;
        }

        [Browsable(false)]
        [SavedToDb("dbo.GeometrySlabSlabKeys")]
        [IndexDb(true)]
        [SerializeList("SlabKeys", false, false, 0, "SlabKey", false, false)]
        public List<int> SlabKeys { get => _SlabKeys; set => _SlabKeys = value; }

        [Browsable(false)]
        [SavedToDb("dbo.GeometrySlabLinkKeys")]
        [IndexDb(true)]
        [SerializeList("LinkKeys", false, false, 0, "Row", false, false, rowName = "LinkKey")]
        public List<int> LinkKeys { get => _LinkKeys; set => _LinkKeys = value; }

        [SerializeList("NodeKeys", false, false, 0, "Key", false, false)]
        public List<int> NodeKeys { get => _nodeKeys; set => _nodeKeys = value; }
        [SerializeList("Alfa", false, false, 0, "item", false, false)]
        public List<float> Alfa { get => _alfa; set => _alfa = value; }

        /// <summary>
        /// Private serialized mirror of G, converted to the Point3d type on write and back to
        /// Vector3 on read, so G itself carries only the database binding.
        /// </summary>
        [Serialize("G", null, true, int.MaxValue, false, 0, false, false, false)]
        private Point3d g { get => G.ToPlot(); set => G = value.ToXNA(); }

        /// <summary>
        /// Changing the template marks the geometry as modified, as the Offset and SectionKey
        /// setters also do.
        /// </summary>
        [Category("Load")]
        [DisplayName("AreaLoad")]
        [Description("Area load template applied")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Template(PurposeTypeEnum.AreaLoad)]
        [SavedToDb("dbo.GeometrySlab")]
        [Serialize("LoadTemplateKey", null, true, int.MaxValue, false, 0, false, false, false)]
        public int LoadTemplateKey { get => _loadTemplateKey; set { _loadTemplateKey = value; IsGeometryModified = true; } }

        /// <summary>
        /// True for a slab drawn from an extrusion; with the drawing setting DrawOutExtruded off
        /// only these slabs are drawn (ModelDrawer).
        /// </summary>
        [Browsable(false)]
        [Serialize("DrawingFromExtruded")]
        public bool DrawingFromExtruded { get; set; }

        /// <summary>
        /// The setter reruns RefreshAttributeProperty so the Offset entry's read-only state follows
        /// the new value, then marks the geometry as modified.
        /// </summary>
        [Category("Geometry")]
        [DisplayName("AutoOffset")]
        [Description("If checked set offset distance automatically")]
        [ReadOnly(false)]
        [Browsable(false)]
        [SavedToDb("dbo.GeometrySlab")]
        [DefaultVal(true)]
        [Serialize("AutoOffset", null, true, int.MaxValue, false, 0, false, false, false)]
        public bool AutoOffset { get => _autoOffset; set { _autoOffset = value; RefreshAttributeProperty(); IsGeometryModified = true; } }

        [Category("Geometry")]
        [DisplayName("Offset")]
        [Description("Offset distance in local direction 3")]
        [Browsable(false)]
        [Dimension(DimensionalFigureEnum.Len)]
        [SavedToDb("dbo.GeometrySlab")]
        [Serialize("Offset", null, true, int.MaxValue, false, 0, false, false, false)]
        public float Offset { get => _offset; set { _offset = value; IsGeometryModified = true; } }

        [Category("Geometry")]
        [DisplayName("Section")]
        [Description("Slab composite section")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Template(PurposeTypeEnum.SlabCompositeSection)]
        [SavedToDb("dbo.GeometrySlab")]
        [Serialize("SectionKey", null, true, int.MaxValue, false, 0, false, false, false)]
        public int SectionKey { get => _sectionKey; set {_sectionKey = value; IsGeometryModified = true; } }

        [SavedToDb("dbo.GeometrySlab")]
        [Name("G")]
        public Vector3 G { get; set; }
        /// <summary>
        /// The setter neither recomputes Alfa nor marks the geometry as modified; SetOrditura has
        /// to be called with the slab corners to bring the alfa values in line.
        /// </summary>
        [SavedToDb("dbo.GeometrySlab")]
        [Serialize("Orditura", null, true, int.MaxValue, false, 0, false, false, false)]
        public OrdituraEnum Orditura { get => _orditura; set { _orditura = value; } }

        public GeometrySlab()
        {
            TypeElem = ElementTypeEnum.GeometrySlab;
        }

        /// <summary>
        /// Returns a copy of the node keys, unlike GetSlabKeysList and GetLinkKeysList, which
        /// return the live lists.
        /// </summary>
        public override int[] GetNodeKeysList()
        {
            return _nodeKeys.ToArray();
        }

        public override List<int> GetSlabKeysList()
        {
            return _SlabKeys;
        }

        /// <summary>
        /// The slab reports exactly one group, KeyGroupObjects.
        /// </summary>
        public override int[] GetGroupObjectsKeysList()
        {
            return new int[1] { KeyGroupObjects };
        }

        public override List<int> GetLinkKeysList()
        {
            return _LinkKeys;
        }

        /// <summary>
        /// Weights each edge by how far it lies across the Orditura axis, then normalizes the
        /// weights. When GetOrdituraDir returns false (None), Alfa is left untouched.
        /// </summary>
        public void SetOrditura(Vector3[] points)
        {
            if (GetOrdituraDir(out Vector3 dir))
            {

                // points needs at least as many entries as _alfa. Edge i runs from points[i] to
                // points[i+1], and the last edge closes back to points[0].
                for (int i = 0; i < _alfa.Count; i++)
                {
                    int iNext = i + 1 < _alfa.Count ? i + 1 : 0;
                    Vector3 side = points[iNext] - points[i];
                    // The cross-product length is |side|·|dir|·sin(angle), so edges parallel to
                    // dir get zero weight. For corners (0,0,0), (4,0,0), (4,2,0), (0,2,0) with dir
                    // = (1,0,0), the weights are {0, 2, 0, 2}, which normalize to {0, 0.5, 0,
                    // 0.5}.
                    _alfa[i] = Vector3.Cross(side, dir).Length();
                }

                float total = _alfa.Sum();
                for (int i = 0; i < _alfa.Count; i++)
                    _alfa[i] = _alfa[i] / total;
            }
        }
        /// <summary>
        /// Maps DirX to ReferenceSystemE1 and DirY to ReferenceSystemE2 and returns true. None, or
        /// any other value, leaves dir at zero and returns false.
        /// </summary>
        public bool GetOrdituraDir(out Vector3 dir)
        {
            bool isSetted = false;
            dir = Vector3.Zero;
            switch (_orditura)
            {
                case OrdituraEnum.DirX:
                    dir = ReferenceSystemE1;
                    isSetted = true;
                    break;

                case OrdituraEnum.DirY:
                    dir = ReferenceSystemE2;
                    isSetted = true;
                    break;

                case OrdituraEnum.None:
                default:
                    break;
            }

            return isSetted;
        }
    }

    /// <summary>
    /// Holds one float Value under a ParentKey and a Key for the dbo.GeometrySlabAlfa table, with
    /// both keys indexed.
    /// </summary>
    public class GeometrySlabAlfa
    {
        private int _ParentKey;
        private int _Key;
        private float _Value;

        [SavedToDb("dbo.GeometrySlabAlfa")]
        [IndexDb(true)]
        [Serialize("ParentKey", null, true, int.MaxValue, false, 0, false, false, false)]
        public int ParentKey { get => _ParentKey; set => _ParentKey = value; }

        [SavedToDb("dbo.GeometrySlabAlfa")]
        [IndexDb(true)]
        [Serialize("Key", null, true, int.MaxValue, false, 0, false, false, false)]
        public int Key { get => _Key; set => _Key = value; }

        [SavedToDb("dbo.GeometrySlabAlfa")]
        [Serialize("Value", null, true, int.MaxValue, false, 0, false, false, false)]
        public float Value { get => _Value; set => _Value = value; }
    }

    /// <summary>
    /// Same shape as GeometrySlabAlfa, but holding an int Value for the dbo.GeometrySlabNodeKeys
    /// table.
    /// </summary>
    public class GeometrySlabNodeKeys
    {
        private int _ParentKey;
        private int _Key;
        private int _Value;

        [SavedToDb("dbo.GeometrySlabNodeKeys")]
        [IndexDb(true)]
        [Serialize("ParentKey", null, true, int.MaxValue, false, 0, false, false, false)]
        public int ParentKey { get => _ParentKey; set => _ParentKey = value; }

        [SavedToDb("dbo.GeometrySlabNodeKeys")]
        [IndexDb(true)]
        [Serialize("Key", null, true, int.MaxValue, false, 0, false, false, false)]
        public int Key { get => _Key; set => _Key = value; }

        [SavedToDb("dbo.GeometrySlabNodeKeys")]
        [Serialize("Value", null, true, int.MaxValue, false, 0, false, false, false)]
        public int Value { get => _Value; set => _Value = value; }
    }
}
