/*
 * Describes an opening placed in a parent element, with four node keys, two positions Alfa1 and
 * Alfa2, and a bottom and top level. What the two positions mean depends on the parent type.
 * RefreshAttributeProperty relabels them as lengths along the panel's local X for a GeometryPanel
 * parent, or as azimuth angles for a Drum. It also sets their validation ranges from the values
 * current at that moment. The node keys live in a fixed four-entry array that is serialized one
 * key at a time through nodeKey1 to nodeKey4.
 */
using TeltaZo;
using System;
using System.ComponentModel;
using System.Linq;
using System.Xml.Linq;
using UtilityLibrary;
using UtilityLibrary.Tipi;
using XNALibrary;
using netDxf;

namespace Objects
{
    [Serializable]
    [DisplayName("Opening")]
    public class Opening : Element
    {
        /// <summary>
        /// Sized to four entries by Init; nodeKey1 to nodeKey4 index it directly, so an array set
        /// through NodeKeys needs at least four entries.
        /// </summary>
        private int[] _nodeKeys;
        private int _parentKey;
        private ElementTypeEnum _parentTypeElement;
        private AttributeTypeEnum _attributeType;
        private float _alfa1;
        private float _alfa2;
        private float _zbottom;
        private float _ztop;
        public Opening()
        {
            Init();
        }
        /// <summary>
        /// Also called by the constructor. A later call resets every node key to zero and the
        /// parent type to GeometryPanel.
        /// </summary>
        public void Init()
        {
            _nodeKeys = new int[4];
            TypeElem = ElementTypeEnum.Opening;
            _parentTypeElement = ElementTypeEnum.GeometryPanel;
        }
        public override void RefreshAttributeProperty(bool raisesTheEvent = true)
        {
            // For any parent other than a panel or drum, nothing is changed here, so the
            // attributes stay as declared or as last applied.
            switch (this._parentTypeElement)
            {
                case ElementTypeEnum.GeometryPanel:
                    SetDisplayNameAttribute("Alfa1", "X1");
                    SetDisplayNameAttribute("Alfa2", "X2");
                    SetDescriptionAttribute("Alfa1", "Abscissa X of P1 in local reference system of panel (0 < X1 < X2)");
                    // Alfa2 below is given no finite upper bound, not the panel length named in
                    // this description.
                    SetDescriptionAttribute("Alfa2", "Abscissa X of P2 in local reference system of panel (X1 < X2 < L)");
                    SetDimensionAttribute("Alfa1", DimensionalFigureEnum.Len);
                    SetDimensionAttribute("Alfa2", DimensionalFigureEnum.Len);
                    // The bounds are copied from the current values when this runs; with Alfa2 =
                    // 3, for instance, Alfa1 is checked against 0 and 3. The Alfa setters do not
                    // rerun this method.
                    SetValidateAttribute("Alfa1", ValidationTypeEnum.LargerThanMinVal, 0.0f, _alfa2);
                    SetValidateAttribute("Alfa2", ValidationTypeEnum.LargerThanMinVal, _alfa1, float.MaxValue);
                    break;
                case ElementTypeEnum.Drum:
                    SetDisplayNameAttribute("Alfa1", "Alfa1");
                    SetDisplayNameAttribute("Alfa2", "Alfa2");
                    SetDescriptionAttribute("Alfa1", "Azimut angle of P1 from X-local axis of drum (0 < Alfa1 < Alfa2)");
                    SetDescriptionAttribute("Alfa2", "Azimut angle of P2 from X-local axis of drum (Alfa1 < Alfa2 < 360°)");
                    // For a drum the positions are angles, with Alfa2 bounded by Alfa1 and 360.
                    SetDimensionAttribute("Alfa1", DimensionalFigureEnum.Angle);
                    SetDimensionAttribute("Alfa2", DimensionalFigureEnum.Angle);
                    SetValidateAttribute("Alfa1", ValidationTypeEnum.LargerThanMinVal, 0.0f, _alfa2);
                    SetValidateAttribute("Alfa2", ValidationTypeEnum.LessThanMinVal, _alfa1, 360f);
                    break;
            }
            if (raisesTheEvent) base.RefreshAttributeProperty(true);
        }
        #region Attributes
        /// <summary>
        /// Changing the parent type neither refreshes the Alfa attributes nor marks the geometry as
        /// modified; RefreshAttributeProperty has to run afterwards to relabel them.
        /// </summary>
        [Category("Parent")]
        [DisplayName("ParentTypeElement")]
        [Description("Element where is located this opening")]
        [ReadOnly(true)]
        [Browsable(true)]
        [SavedToDb("dbo.Opening")]
        [Serialize("ParentTypeElement", null, true, int.MaxValue, false, 0, false, false, false)]
        public ElementTypeEnum ParentTypeElement { get => _parentTypeElement; set { _parentTypeElement = value; } }

        [Category("Parent")]
        [DisplayName("ParentKey")]
        [Description("Key of element where is located this opening")]
        [ReadOnly(true)]
        [Browsable(true)]
        [SavedToDb("dbo.Opening")]
        [Serialize("ParentKey", null, true, int.MaxValue, false, 0, false, false, false)]
        public int ParentKey { get => _parentKey; set { _parentKey = value; } }

        /// <summary>
        /// Bound to the database as a whole array but not serialized as one; serialization goes
        /// through nodeKey1 to nodeKey4.
        /// </summary>
        [Browsable(false)]
        [SavedToDb("dbo.Opening")]
        [Name("NodeKeys")]
        public int[] NodeKeys { get => _nodeKeys; set { _nodeKeys = value; } }
        /// <summary>
        /// The declared angle dimension and the Integer 0–360 rule are the starting attributes;
        /// RefreshAttributeProperty replaces them for panel and drum parents.
        /// </summary>
        [Category("Geometry")]
        [DisplayName("Alfa1")]
        [Description("Angle Alfa1")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Dimension(DimensionalFigureEnum.Angle)]
        [Validation(ValidationTypeEnum.Integer, MinValue = 0, MaxValue = 360)]
        [SavedToDb("dbo.Opening")]
        [Serialize("Alfa1", null, true, int.MaxValue, false, 0, false, false, false)]
        public float Alfa1 { get => _alfa1; set { _alfa1 = value; IsGeometryModified = true; } }
        [Category("Geometry")]
        [DisplayName("Alfa2")]
        [Description("Angle Alfa2")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Dimension(DimensionalFigureEnum.Angle)]
        [Validation(ValidationTypeEnum.Integer, MinValue = 0, MaxValue = 360)]
        [SavedToDb("dbo.Opening")]
        [Serialize("Alfa2", null, true, int.MaxValue, false, 0, false, false, false)]
        public float Alfa2 { get => _alfa2; set { _alfa2 = value; IsGeometryModified = true; } }
        /// <summary>
        /// Zbottom and Ztop carry no validation, so nothing here keeps Zbottom below Ztop; both
        /// setters mark the geometry as modified.
        /// </summary>
        [Category("Geometry")]
        [DisplayName("Zbottom")]
        [Description("Zbottom")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.None)]
        [SavedToDb("dbo.Opening")]
        [Serialize("Zbottom", null, true, int.MaxValue, false, 0, false, false, false)]
        public float Zbottom { get => _zbottom; set { _zbottom = value; IsGeometryModified = true; } }
        [Category("Geometry")]
        [DisplayName("Ztop")]
        [Description("Ztop")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.None)]
        [SavedToDb("dbo.Opening")]
        [Serialize("Ztop", null, true, int.MaxValue, false, 0, false, false, false)]
        public float Ztop { get => _ztop; set { _ztop = value; IsGeometryModified = true; } }
        /// <summary>
        /// Hidden from the grid, and its setter does not mark the geometry as modified.
        /// </summary>
        [Category("Geometry")]
        [DisplayName("AttributeType")]
        [Description("Attribute of this opening")]
        [ReadOnly(false)]
        [Browsable(false)]
        [SavedToDb("dbo.Opening")]
        [Serialize("AttributeType", null, true, int.MaxValue, false, 0, false, false, false)]
        public AttributeTypeEnum AttributeType { get => _attributeType; set { _attributeType = value; } }
        #endregion
        #region override functions
        /// <summary>
        /// Returns the stored array itself, so writes into the result change this opening's node
        /// keys.
        /// </summary>
        public override int[] GetNodeKeysList()
        {
            return NodeKeys;
        }
        #endregion

        #region Serializzation Properties

        /// <summary>
        /// Each key is serialized under its own tag and written straight into the array, so the
        /// four-entry array must already exist, as Init ensures.
        /// </summary>
        [TeltaZo.Serialize("NodeKey1", null, true, int.MaxValue, false, 0, false, false, false)]
        public int nodeKey1 { get => _nodeKeys[0]; set => _nodeKeys[0] = value; }
        [TeltaZo.Serialize("NodeKey2", null, true, int.MaxValue, false, 0, false, false, false)]
        public int nodeKey2 { get => _nodeKeys[1]; set => _nodeKeys[1] = value; }
        [TeltaZo.Serialize("NodeKey3", null, true, int.MaxValue, false, 0, false, false, false)]
        public int nodeKey3 { get => _nodeKeys[2]; set => _nodeKeys[2] = value; }
        [TeltaZo.Serialize("NodeKey4", null, true, int.MaxValue, false, 0, false, false, false)]
        public int nodeKey4 { get => _nodeKeys[3]; set => _nodeKeys[3] = value; }

        #endregion
    }
}
