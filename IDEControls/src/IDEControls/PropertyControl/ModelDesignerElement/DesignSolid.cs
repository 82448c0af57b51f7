/*
 * Exposes settings from the model designer for three kinds of element, a solid, an arch and a
 * truss, as property-grid sheets. None of the classes stores values; each property reads and
 * writes a member of ModelManagement.ModelDesigner. Some of those members are shared: the solid
 * and arch sheets both edit MasonryMaterialKey, and the arch and truss sheets both edit TrussArea.
 * The truss material goes to SteelMaterialKey instead. Each constructor sets the name and then
 * calls its own RefreshAttributeProperty override, which forwards to BaseObject only when its flag
 * is true.
 */
using System.ComponentModel;
using System.Drawing.Design;
using UtilityLibrary.Tipi;
using Objects;

namespace IDEControls.PropertyControl.ModelDesignerElement
{
    public class DesignSolid : BaseObject
    {
        /// <summary>
        /// The call passes no argument, so the override's default of true applies and the base
        /// refresh runs.
        /// </summary>
        public DesignSolid()
        {
            Name = UtilityLibrary.DefaultValues.Invisible;
            RefreshAttributeProperty();
        }
        
        /// <summary>
        /// With raisesTheEvent false the method does nothing at all, so there is no refresh without
        /// an event. With true, it calls the base method without an argument, so the base's own
        /// default is used rather than the flag passed in here.
        /// </summary>
        public override void RefreshAttributeProperty(bool raisesTheEvent = true)
        {
            if(raisesTheEvent)
            {
                base.RefreshAttributeProperty();
            }
        }
        /// <summary>
        /// The int is a key, not a material object, and the Template attribute ties it to the
        /// masonry material purpose. DesignArch edits the same key, so both sheets always show the
        /// same choice.
        /// </summary>
        [Category("Material")]
        [DisplayName("Material")]
        [Description("Material")]
        [Template(PurposeTypeEnum.MasonryMaterial, false)]
        [ReadOnly(false)]
        [Browsable(true)]
        public int Material
        {
            get { return ModelManagement.ModelDesigner.MasonryMaterialKey; }
            set { ModelManagement.ModelDesigner.MasonryMaterialKey = value; }
        }
    }

    /// <summary>
    /// Holds a truss area, thicknesses for nodes two to four, and normal components X, Y and Z for
    /// nodes one to four. This sheet has no thickness row for the first node.
    /// </summary>
    public class DesignArch : BaseObject
    {
        public DesignArch()
        {
            Name = UtilityLibrary.DefaultValues.Invisible;
            RefreshAttributeProperty();
        }

        /// <summary>
        /// Same gate as in DesignSolid: passing false skips the refresh entirely instead of
        /// refreshing quietly.
        /// </summary>
        public override void RefreshAttributeProperty(bool raisesTheEvent = true)
        {
            if (raisesTheEvent)
            {
                base.RefreshAttributeProperty();
            }
        }

        /// <summary>
        /// The grid label is Area while the property is TrussArea. It writes the same
        /// ModelDesigner.TrussArea as DesignTruss.TrussArea, so editing either sheet changes both.
        /// </summary>
        [Category("Geometry")]
        [DisplayName("Area")]
        [Description("Area of Truss Cross Section")]
        [Dimension(DimensionalFigureEnum.Len2)]
        [Validation(ValidationTypeEnum.Positive)]
        [ReadOnly(false)]
        [Browsable(true)]
        public float TrussArea
        {
            get { return ModelManagement.ModelDesigner.TrussArea; }
            set { ModelManagement.ModelDesigner.TrussArea = value; }
        }

        /// <summary>
        /// Thickness2, Thickness3 and Thickness4 each map one to one onto a ModelDesigner member of
        /// the same name. Each carries a Positive validation tag, so zero is outside its declared
        /// range.
        /// </summary>
        [Category("Geometry")]
        [DisplayName("Thickness2")]
        [Description("Thickness at second node")]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.Positive)]
        [ReadOnly(false)]
        [Browsable(true)]
        public float Thickness2
        {
            get { return ModelManagement.ModelDesigner.Thickness2; }
            set { ModelManagement.ModelDesigner.Thickness2 = value; }
        }

        [Category("Geometry")]
        [DisplayName("Thickness3")]
        [Description("Thickness at third node")]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.Positive)]
        [ReadOnly(false)]
        [Browsable(true)]
        public float Thickness3
        {
            get { return ModelManagement.ModelDesigner.Thickness3; }
            set { ModelManagement.ModelDesigner.Thickness3 = value; }
        }

        [Category("Geometry")]
        [DisplayName("Thickness4")]
        [Description("Thickness at fourth node")]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.Positive)]
        [ReadOnly(false)]
        [Browsable(true)]
        public float Thickness4
        {
            get { return ModelManagement.ModelDesigner.Thickness4; }
            set { ModelManagement.ModelDesigner.Thickness4 = value; }
        }

        /// <summary>
        /// None of the twelve normal components carries a Validation attribute, unlike the
        /// thicknesses, so no range is declared for them. Each setter stores its float unchanged,
        /// and nothing here rescales an X, Y, Z triple to unit length.
        /// </summary>
        [Category("Geometry")]
        [DisplayName("Normal1X")]
        [Description("X-coordinate normal versor at first node")]
        [Dimension(DimensionalFigureEnum.Len)]
        [ReadOnly(false)]
        [Browsable(true)]
        public float Normal1X
        {
            get { return ModelManagement.ModelDesigner.Normal1X; }
            set { ModelManagement.ModelDesigner.Normal1X = value; }
        }

        [Category("Geometry")]
        [DisplayName("Normal1Y")]
        [Description("Y-coordinate normal versor at first node")]
        [Dimension(DimensionalFigureEnum.Len)]
        [ReadOnly(false)]
        [Browsable(true)]
        public float Normal1Y
        {
            get { return ModelManagement.ModelDesigner.Normal1Y; }
            set { ModelManagement.ModelDesigner.Normal1Y = value; }
        }

        [Category("Geometry")]
        [DisplayName("Normal1Z")]
        [Description("Y-coordinate normal versor at first node")]
        [Dimension(DimensionalFigureEnum.Len)]
        [ReadOnly(false)]
        [Browsable(true)]
        public float Normal1Z
        {
            get { return ModelManagement.ModelDesigner.Normal1Z; }
            set { ModelManagement.ModelDesigner.Normal1Z = value; }
        }

        /// <summary>
        /// Components are grouped by node: Normal2X, Normal2Y and Normal2Z together give the vector
        /// at the second node. Changing one component leaves the other two as they were.
        /// </summary>
        [Category("Geometry")]
        [DisplayName("Normal2X")]
        [Description("X-coordinate normal versor at second node")]
        [Dimension(DimensionalFigureEnum.Len)]
        [ReadOnly(false)]
        [Browsable(true)]
        public float Normal2X
        {
            get { return ModelManagement.ModelDesigner.Normal2X; }
            set { ModelManagement.ModelDesigner.Normal2X = value; }
        }

        [Category("Geometry")]
        [DisplayName("Normal2Y")]
        [Description("Y-coordinate normal versor at second node")]
        [Dimension(DimensionalFigureEnum.Len)]
        [ReadOnly(false)]
        [Browsable(true)]
        public float Normal2Y
        {
            get { return ModelManagement.ModelDesigner.Normal2Y; }
            set { ModelManagement.ModelDesigner.Normal2Y = value; }
        }

        [Category("Geometry")]
        [DisplayName("Normal2Z")]
        [Description("Y-coordinate normal versor at second node")]
        [Dimension(DimensionalFigureEnum.Len)]
        [ReadOnly(false)]
        [Browsable(true)]
        public float Normal2Z
        {
            get { return ModelManagement.ModelDesigner.Normal2Z; }
            set { ModelManagement.ModelDesigner.Normal2Z = value; }
        }

        [Category("Geometry")]
        [DisplayName("Normal3X")]
        [Description("X-coordinate normal versor at third node")]
        [Dimension(DimensionalFigureEnum.Len)]
        [ReadOnly(false)]
        [Browsable(true)]
        public float Normal3X
        {
            get { return ModelManagement.ModelDesigner.Normal3X; }
            set { ModelManagement.ModelDesigner.Normal3X = value; }
        }

        [Category("Geometry")]
        [DisplayName("Normal3Y")]
        [Description("Y-coordinate normal versor at third node")]
        [Dimension(DimensionalFigureEnum.Len)]
        [ReadOnly(false)]
        [Browsable(true)]
        public float Normal3Y
        {
            get { return ModelManagement.ModelDesigner.Normal3Y; }
            set { ModelManagement.ModelDesigner.Normal3Y = value; }
        }

        [Category("Geometry")]
        [DisplayName("Normal3Z")]
        [Description("Y-coordinate normal versor at third node")]
        [Dimension(DimensionalFigureEnum.Len)]
        [ReadOnly(false)]
        [Browsable(true)]
        public float Normal3Z
        {
            get { return ModelManagement.ModelDesigner.Normal3Z; }
            set { ModelManagement.ModelDesigner.Normal3Z = value; }
        }

        [Category("Geometry")]
        [DisplayName("Normal4X")]
        [Description("X-coordinate normal versor at fourth node")]
        [Dimension(DimensionalFigureEnum.Len)]
        [ReadOnly(false)]
        [Browsable(true)]
        public float Normal4X
        {
            get { return ModelManagement.ModelDesigner.Normal4X; }
            set { ModelManagement.ModelDesigner.Normal4X = value; }
        }

        [Category("Geometry")]
        [DisplayName("Normal4Y")]
        [Description("Y-coordinate normal versor at fourth node")]
        [Dimension(DimensionalFigureEnum.Len)]
        [ReadOnly(false)]
        [Browsable(true)]
        public float Normal4Y
        {
            get { return ModelManagement.ModelDesigner.Normal4Y; }
            set { ModelManagement.ModelDesigner.Normal4Y = value; }
        }

        [Category("Geometry")]
        [DisplayName("Normal4Z")]
        [Description("Y-coordinate normal versor at fourth node")]
        [Dimension(DimensionalFigureEnum.Len)]
        [ReadOnly(false)]
        [Browsable(true)]
        public float Normal4Z
        {
            get { return ModelManagement.ModelDesigner.Normal4Z; }
            set { ModelManagement.ModelDesigner.Normal4Z = value; }
        }

        /// <summary>
        /// This uses the same key and the same Template purpose as DesignSolid.Material, so
        /// choosing a material on either sheet changes it for both.
        /// </summary>
        [Category("Material")]
        [DisplayName("Material")]
        [Description("Material")]
        [Template(PurposeTypeEnum.MasonryMaterial, false)]
        [ReadOnly(false)]
        [Browsable(true)]
        public int Material
        {
            get { return ModelManagement.ModelDesigner.MasonryMaterialKey; }
            set { ModelManagement.ModelDesigner.MasonryMaterialKey = value; }
        }
    }

    /// <summary>
    /// Sheet for a truss element: a compression flag, the truss area it shares with DesignArch, and
    /// a steel material key.
    /// </summary>
    public class DesignTruss : BaseObject
    {
        /// <summary>
        /// Name is assigned before the refresh so the refresh sees it. The call without an argument
        /// takes the override's default of true.
        /// </summary>
        public DesignTruss()
        {
            Name = UtilityLibrary.DefaultValues.Invisible;
            RefreshAttributeProperty();
        }

        /// <summary>
        /// All three overrides in this file have this same body. Only a true flag reaches
        /// BaseObject.
        /// </summary>
        public override void RefreshAttributeProperty(bool raisesTheEvent = true)
        {
            if (raisesTheEvent)
            {
                base.RefreshAttributeProperty();
            }
        }

        /// <summary>
        /// Shown in the grid as ResistsCompression. The bool goes straight to
        /// ModelDesigner.TrussResistsCompression, and no other property on this sheet reads it.
        /// </summary>
        [Category("Geometry")]
        [DisplayName("ResistsCompression")]
        [Description("If checked truss resists to compression")]
        [ReadOnly(false)]
        [Browsable(true)]
        public bool TrussResistsCompression
        {
            get { return ModelManagement.ModelDesigner.TrussResistsCompression; }
            set { ModelManagement.ModelDesigner.TrussResistsCompression = value; }
        }

        [Category("Geometry")]
        [DisplayName("Area")]
        [Description("Area of transversal section")]
        [Dimension(DimensionalFigureEnum.Len2)]
        [ReadOnly(false)]
        [Browsable(true)]
        public float TrussArea
        {
            // This property has no validation attribute, while DesignArch shows the same
            // TrussArea setting, also as an area, with a Positive validation. Which sheet edits
            // the value decides which check applies.
            get { return ModelManagement.ModelDesigner.TrussArea; }
            set { ModelManagement.ModelDesigner.TrussArea = value; }
        }

        /// <summary>
        /// Unlike the solid and arch sheets, this uses the SteelMaterial purpose and
        /// SteelMaterialKey. The truss material is therefore stored apart from the masonry key, and
        /// changing one leaves the other as it was.
        /// </summary>
        [Category("Material")]
        [DisplayName("Material")]
        [Description("Material")]
        [Template(PurposeTypeEnum.SteelMaterial, false)]
        [ReadOnly(false)]
        [Browsable(true)]
        public int Material
        {
            get { return ModelManagement.ModelDesigner.SteelMaterialKey; }
            set { ModelManagement.ModelDesigner.SteelMaterialKey = value; }
        }
    }
}
