/*
 * Exposes a frame's section template and local-axis angle for editing in a property grid, with no
 * fields of its own. Both properties pass reads and writes straight through to ModelDesigner, and
 * the constructor sets Name to DefaultValues.Invisible before calling RefreshAttributeProperty.
 */
using System;
using Objects;
using System.ComponentModel;
using ModelManagement;
using Tipi = UtilityLibrary.Tipi;
using DefaultValues = UtilityLibrary.DefaultValues;

namespace IDEControls.PropertyControl.ModelDesignerElement
{
    public class DesignFrame : BaseObject
    {
        #region Constructors
        public DesignFrame()
        {
            Name = DefaultValues.Invisible;
            RefreshAttributeProperty();
        }
        #endregion
        #region Properties
        [Category("Geometry")]
        [DisplayName("Section")]
        [Description("FrameSection")]
        [ReadOnly(false), Browsable(true)]
        [Tipi.Template(Tipi.PurposeTypeEnum.RectangularSection)]
        public int SectionTemplate
        {
            get { return ModelDesigner.SectionTemplateKey; }
            set { ModelDesigner.SectionTemplateKey = value; }
        }
        /// <summary>
        /// The 0–360 interval is declared only as an attribute; the setter stores any float it is
        /// given. DesignLink's FrameLocalAxis reads and writes the same ModelDesigner member.
        /// </summary>
        [Category("Geometry")]
        [DisplayName("Local axis angle")
            , Description("Rotating angle of local axis")
            , ReadOnly(false), Browsable(true)]
        [Tipi.Dimension(Tipi.DimensionalFigureEnum.Angle)]
        [Tipi.Validation(Tipi.ValidationTypeEnum.Interval, MinValue = 0, MaxValue = 360)]
        public float FrameLocalAxis
        {
            get { return ModelDesigner.FrameLocalAxis; }
            set { ModelDesigner.FrameLocalAxis = value; }
        }
        #endregion
    }
}
