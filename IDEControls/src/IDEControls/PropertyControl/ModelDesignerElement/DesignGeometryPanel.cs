namespace IDEControls.PropertyControl.ModelDesignerElement
{
    using System.ComponentModel;
    using ModelManagement;
    using Objects;
    using UtilityLibrary;
    using UtilityLibrary.Tipi;

    /// <summary>
    /// Represents a design geometry panel with properties for thickness, alignment, and material.
    /// </summary>
    public class DesignGeometryPanel : BaseObject
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DesignGeometryPanel"/> class.
        /// </summary>
        public DesignGeometryPanel()
        {
            // The name is set before attributes are refreshed, so the refresh sees the final name
            // rather than the default.
            this.Name = DefaultValues.Invisible;
            this.RefreshAttributeProperty(true);
        }

        /// <summary>
        /// Gets or sets the thickness of the GeometryPanel.
        /// </summary>
        [Category("Geometry")]
        [DisplayName("Thickness")]
        [Description("Thickness of the GeometryPanel")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.Positive)]
        public float ThicknessBottom
        {
            // No backing field: the value lives in the shared ModelDesigner state, so every
            // instance reads and writes the same thickness, and edits take effect there
            // immediately.
            get => ModelDesigner.GeomPanelThickness;
            set => ModelDesigner.GeomPanelThickness = value;
        }

        /// <summary>
        /// Gets or sets the alignment of the GeometryPanel.
        /// </summary>
        [Category("Geometry")]
        [DisplayName("Alignment")]
        [Description("Alignment of the GeometryPanel")]
        [ReadOnly(false)]
        [Browsable(true)]
        public HorizzontalAlignmentEnum Alignment
        {
            // Reads and writes the shared ModelDesigner alignment; several panel instances never
            // hold separate values.
            get => ModelDesigner.HorizzontalAlignment;
            set => ModelDesigner.HorizzontalAlignment = value;
        }

        /// <summary>
        /// Gets or sets the material of the GeometryPanel.
        /// </summary>
        [Category("Material")]
        [DisplayName("Material")]
        [Description("Material of the GeometryPanel")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Template(PurposeTypeEnum.MasonryMaterial, false)]
        public int Material
        {
            // The material is stored as an integer key in ModelDesigner.MasonryMaterialKey, not as
            // a material object.
            get => ModelDesigner.MasonryMaterialKey;
            set => ModelDesigner.MasonryMaterialKey = value;
        }
    }
}
