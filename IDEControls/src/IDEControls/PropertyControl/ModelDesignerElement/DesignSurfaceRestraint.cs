/*
 * Exposes a surface restraint's settings from the model designer as a property-grid sheet: a
 * height and six stiffness values. Every property forwards to the RestraintH and RestraintK
 * members of ModelManagement.ModelDesigner, the same ones DesignGeometryLineRestraint edits. The
 * two sheets therefore share one set of restraint values, and this one has no alignment row.
 */
using System.ComponentModel;
using System.Drawing.Design;
using UtilityLibrary.Tipi;
using Objects;

namespace IDEControls.PropertyControl.ModelDesignerElement
{
    public class DesignSurfaceRestraint : BaseObject
    {
        /// <summary>
        /// The class has no RefreshAttributeProperty override, so the constructor's call runs the
        /// BaseObject version. Name is set before that call.
        /// </summary>
        public DesignSurfaceRestraint()
        {
            Name = UtilityLibrary.DefaultValues.Invisible;
            RefreshAttributeProperty();
        }
        /// <summary>
        /// Tagged Positive, so a zero height lies outside the declared range. The float is stored
        /// as given into the shared RestraintH.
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
        /// K1 goes to RestraintK[0], and each following K sits one index higher, up to K6 at index
        /// 5. For example, setting K3 to 1000 stores 1000 in RestraintK[2], which
        /// DesignGeometryLineRestraint.K3 then returns.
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
        /// K4 to K6 use the rotational stiffness dimension and K1 to K3 the flexural one. All six
        /// are tagged PositiveOrZero, so zero lies within their declared range.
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
        /// <summary>
        /// RestraintK[5] is the highest index read here. The shared array therefore needs at least
        /// six entries for K6 to work; with fewer, the accessor throws.
        /// </summary>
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
