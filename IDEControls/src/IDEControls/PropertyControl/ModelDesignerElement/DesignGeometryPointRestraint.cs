/*
 * Exposes point-restraint settings for a property grid: a height H, a horizontal alignment and six
 * stiffnesses K1–K6. Every property is a pass-through to ModelDesigner, with K1–K6 mapped onto
 * RestraintK positions 0–5, so the class holds no state and an edit is written to ModelDesigner
 * immediately. Dimension and Validation attributes describe units and allowed ranges, but no
 * setter checks its value.
 */
using Objects;
using System.ComponentModel;
using ModelManagement;
using Tipi = UtilityLibrary.Tipi;
using DefaultValues = UtilityLibrary.DefaultValues;

namespace IDEControls.PropertyControl.ModelDesignerElement
{
    public class DesignGeometryPointRestraint : BaseObject
    {
        #region Constructors
        public DesignGeometryPointRestraint()
        {
            Name = DefaultValues.Invisible;
            RefreshAttributeProperty();
        }
        #endregion
        #region Properties
        /// <summary>
        /// H is a float while the stiffnesses are double. The Positive rule exists only as an
        /// attribute, so the setter passes zero or negative input to ModelDesigner as given.
        /// </summary>
        [Category("Geometry")]
        [DisplayName("H")]
        [Description("Heigth of beam")]
        [ReadOnly(false), Browsable(true)]
        [Tipi.Dimension(Tipi.DimensionalFigureEnum.Len)]
        [Tipi.Validation(Tipi.ValidationTypeEnum.Positive)]
        public float H
        {
            get { return ModelDesigner.RestraintH; }
            set { ModelDesigner.RestraintH = value; }
        }
        /// <summary>
        /// Being an enum, Alignment carries no Dimension or Validation attribute; it reads and
        /// writes ModelDesigner.HorizzontalAlignment.
        /// </summary>
        [Category("Geometry")]
        [DisplayName("Alignment")]
        [Description("Alignment of beam")]
        [ReadOnly(false), Browsable(true)]
        public Tipi.HorizzontalAlignmentEnum Alignment
        {
            get { return ModelDesigner.HorizzontalAlignment; }
            set { ModelDesigner.HorizzontalAlignment = value; }
        }
        /// <summary>
        /// K1–K3 use RestraintK indices 0–2 with the translational Stiffness dimension, and K4–K6
        /// use indices 3–5 with RotationalStiffness. Reading or writing any of them needs
        /// RestraintK to hold at least six entries, and each setter overwrites only its own slot.
        /// </summary>
        [Category("Material")]
        [DisplayName("K1")]
        [Description("Translational stiffness aint local direction 1 of the restraint")]
        [ReadOnly(false), Browsable(true)]
        [Tipi.Dimension(Tipi.DimensionalFigureEnum.Stiffness)]
        [Tipi.Validation(Tipi.ValidationTypeEnum.PositiveOrZero)]
        public double K1
        {
            get { return ModelDesigner.RestraintK[0]; }
            set { ModelDesigner.RestraintK[0] = value; }
        }
        [Category("Material")]
        [DisplayName("K2")]
        [Description("Translational stiffness aint local direction 2 of the restraint")]
        [ReadOnly(false), Browsable(true)]
        [Tipi.Dimension(Tipi.DimensionalFigureEnum.Stiffness)]
        [Tipi.Validation(Tipi.ValidationTypeEnum.PositiveOrZero)]
        public double K2
        {
            get { return ModelDesigner.RestraintK[1]; }
            set { ModelDesigner.RestraintK[1] = value; }
        }
        [Category("Material")]
        [DisplayName("K3")]
        [Description("Translational stiffness aint local direction 3 of the restraint")]
        [ReadOnly(false), Browsable(true)]
        [Tipi.Dimension(Tipi.DimensionalFigureEnum.Stiffness)]
        [Tipi.Validation(Tipi.ValidationTypeEnum.PositiveOrZero)]
        public double K3
        {
            get { return ModelDesigner.RestraintK[2]; }
            set { ModelDesigner.RestraintK[2] = value; }
        }
        /// <summary>
        /// From K4 on the dimension switches to RotationalStiffness, so the unit shown differs from
        /// K1–K3 even though all six values share the one RestraintK store.
        /// </summary>
        [Category("Material")]
        [DisplayName("K4")]
        [Description("Rotational stiffness aint local direction 1 of the restraint")]
        [ReadOnly(false), Browsable(true)]
        [Tipi.Dimension(Tipi.DimensionalFigureEnum.RotationalStiffness)]
        [Tipi.Validation(Tipi.ValidationTypeEnum.PositiveOrZero)]
        public double K4
        {
            get { return ModelDesigner.RestraintK[3]; }
            set { ModelDesigner.RestraintK[3] = value; }
        }
        [Category("Material")]
        [DisplayName("K5")]
        [Description("Rotational stiffness aint local direction 2 of the restraint")]
        [ReadOnly(false), Browsable(true)]
        [Tipi.Dimension(Tipi.DimensionalFigureEnum.RotationalStiffness)]
        [Tipi.Validation(Tipi.ValidationTypeEnum.PositiveOrZero)]
        public double K5
        {
            get { return ModelDesigner.RestraintK[4]; }
            set { ModelDesigner.RestraintK[4] = value; }
        }
        [Category("Material")]
        [DisplayName("K6")]
        [Description("Rotational stiffness aint local direction 3 of the restraint")]
        [ReadOnly(false), Browsable(true)]
        [Tipi.Dimension(Tipi.DimensionalFigureEnum.RotationalStiffness)]
        [Tipi.Validation(Tipi.ValidationTypeEnum.PositiveOrZero)]
        public double K6
        {
            get { return ModelDesigner.RestraintK[5]; }
            set { ModelDesigner.RestraintK[5] = value; }
        }
        #endregion
    }
}
