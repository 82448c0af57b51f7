/*
 * Exposes a line restraint's settings from the model designer as a property-grid sheet: a height,
 * a horizontal alignment and six stiffness values. The class keeps no state of its own. Every
 * getter reads, and every setter writes, straight through to ModelManagement.ModelDesigner, so
 * each instance and DesignSurfaceRestraint edit the same shared values. The constructor sets the
 * name and refreshes the attribute properties before any property is read.
 */
using System.ComponentModel;
using System.Drawing.Design;
using UtilityLibrary.Tipi;
using Objects;

namespace IDEControls.PropertyControl.ModelDesignerElement
{
    public class DesignGeometryLineRestraint : BaseObject
    {
        /// <summary>
        /// Name is set before RefreshAttributeProperty, so the refresh runs with the final name.
        /// This class has no override, so the BaseObject version runs with its own default
        /// argument.
        /// </summary>
        public DesignGeometryLineRestraint()
        {
            Name = UtilityLibrary.DefaultValues.Invisible;
            RefreshAttributeProperty();
        }
        /// <summary>
        /// DesignSurfaceRestraint reads and writes the same RestraintH, so a change made on either
        /// sheet shows on the other. The float is stored as given, and the Positive tag puts zero
        /// outside the declared range.
        /// </summary>
        [Category("Geometry")]
        [DisplayName("H")]
        [Description("Heigth of beam")]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.Positive)]
        [ReadOnly(false)]
        [Browsable(true)]
        public float H
        {
            get { return ModelManagement.ModelDesigner.RestraintH; }
            set { ModelManagement.ModelDesigner.RestraintH = value; }
        }
        /// <summary>
        /// HorizzontalAlignment appears only on this sheet. The surface restraint sheet has no
        /// alignment row, so this value can't be changed from there.
        /// </summary>
        [Category("Geometry")]
        [DisplayName("Alignment")]
        [Description("Alignment of beam")]
        [ReadOnly(false)]
        [Browsable(true)]
        public HorizzontalAlignmentEnum Alignment
        {
            get { return ModelManagement.ModelDesigner.HorizzontalAlignment; }
            set { ModelManagement.ModelDesigner.HorizzontalAlignment = value; }
        }

        /// <summary>
        /// K1 to K6 map by position onto RestraintK, from K1 at index 0 up to K6 at index 5.
        /// RestraintK must therefore hold at least six entries, or the accessors throw an
        /// out-of-range exception. K1 to K3 are tagged as flexural stiffness and K4 to K6 as
        /// rotational stiffness.
        /// </summary>
        [Category("Material")]
        [DisplayName("K1")]
        [Description("Translational stiffness aint local direction 1 of the restraint")]
        [Dimension(DimensionalFigureEnum.FlexuralStiffness)]
        [Validation(ValidationTypeEnum.PositiveOrZero)]
        [ReadOnly(false)]
        [Browsable(true)]
        public double K1
        {
            get { return ModelManagement.ModelDesigner.RestraintK[0]; }
            set { ModelManagement.ModelDesigner.RestraintK[0] = value; }
        }
        [Category("Material")]
        [DisplayName("K2")]
        [Description("Translational stiffness aint local direction 2 of the restraint")]
        [Dimension(DimensionalFigureEnum.FlexuralStiffness)]
        [Validation(ValidationTypeEnum.PositiveOrZero)]
        [ReadOnly(false)]
        [Browsable(true)]
        public double K2
        {
            get { return ModelManagement.ModelDesigner.RestraintK[1]; }
            set { ModelManagement.ModelDesigner.RestraintK[1] = value; }
        }
        [Category("Material")]
        [DisplayName("K3")]
        [Description("Translational stiffness aint local direction 3 of the restraint")]
        [Dimension(DimensionalFigureEnum.FlexuralStiffness)]
        [Validation(ValidationTypeEnum.PositiveOrZero)]
        [ReadOnly(false)]
        [Browsable(true)]
        public double K3
        {
            get { return ModelManagement.ModelDesigner.RestraintK[2]; }
            set { ModelManagement.ModelDesigner.RestraintK[2] = value; }
        }
        /// <summary>
        /// The setter stores the double unchanged into the shared array. Under the PositiveOrZero
        /// tag, zero falls inside the declared range for every stiffness, while the Positive tag on
        /// H excludes it.
        /// </summary>
        [Category("Material")]
        [DisplayName("K4")]
        [Description("Rotational stiffness aint local direction 1 of the restraint")]
        [Dimension(DimensionalFigureEnum.RotationalStiffness)]
        [Validation(ValidationTypeEnum.PositiveOrZero)]
        [ReadOnly(false)]
        [Browsable(true)]
        public double K4
        {
            get { return ModelManagement.ModelDesigner.RestraintK[3]; }
            set { ModelManagement.ModelDesigner.RestraintK[3] = value; }
        }
        [Category("Material")]
        [DisplayName("K5")]
        [Description("Rotational stiffness aint local direction 2 of the restraint")]
        [Dimension(DimensionalFigureEnum.RotationalStiffness)]
        [Validation(ValidationTypeEnum.PositiveOrZero)]
        [ReadOnly(false)]
        [Browsable(true)]
        public double K5
        {
            get { return ModelManagement.ModelDesigner.RestraintK[4]; }
            set { ModelManagement.ModelDesigner.RestraintK[4] = value; }
        }
        [Category("Material")]
        [DisplayName("K6")]
        [Description("Rotational stiffness aint local direction 3 of the restraint")]
        [Dimension(DimensionalFigureEnum.RotationalStiffness)]
        [Validation(ValidationTypeEnum.PositiveOrZero)]
        [ReadOnly(false)]
        [Browsable(true)]
        public double K6
        {
            get { return ModelManagement.ModelDesigner.RestraintK[5]; }
            set { ModelManagement.ModelDesigner.RestraintK[5] = value; }
        }
    }
}
