/*
 * Shows the beam-column template key and the frame local axis angle in a property grid. Both
 * properties pass straight through to ModelManagement.ModelDesigner. The constructor hides the
 * object name and then runs the inherited attribute refresh.
 */
using System;
using System.ComponentModel;
using System.Linq;
using UtilityLibrary;

namespace IDEControls.PropertyControl.ModelDesignerElement
{
    public class DesignGeometryFrame : Objects.BaseObject
    {

        public DesignGeometryFrame()
        {
            base.Name = UtilityLibrary.DefaultValues.Invisible;
            // This class has no override of RefreshAttributeProperty, so this call runs the
            // BaseObject version.
            RefreshAttributeProperty(true);
        }

        /// <summary>
        /// An int key into the templates, marked by TemplateAttribute with the BeamColumn purpose.
        /// It is stored in BeamColumnTemplateKey.
        /// </summary>
        [System.ComponentModel.Category("Geometry")]
        [System.ComponentModel.DisplayName("BeamColumn template")]
        [System.ComponentModel.Description("BeamColumn template")]
        [System.ComponentModel.ReadOnly(false)]
        [System.ComponentModel.Browsable(true)]
        [UtilityLibrary.Tipi.TemplateAttribute(UtilityLibrary.Tipi.PurposeTypeEnum.BeamColumn, false)]
        public int BeamColumnTemplate
        {
            get => ModelManagement.ModelDesigner.BeamColumnTemplateKey;
            set { ModelManagement.ModelDesigner.BeamColumnTemplateKey = value; }
        }

        /// <summary>
        /// The 0 to 360 range is only declared through the ValidationAttribute; the setter writes
        /// FrameLocalAxis as given.
        /// </summary>
        [System.ComponentModel.Category("Geometry")]
        [System.ComponentModel.DisplayName("Local axis angle")]
        [System.ComponentModel.Description("Rotate the local y and z axes by the specified angle (in degrees) from its default position")]
        [System.ComponentModel.ReadOnly(false)]
        [System.ComponentModel.Browsable(true)]
        [UtilityLibrary.Tipi.DimensionAttribute(UtilityLibrary.Tipi.DimensionalFigureEnum.Angle)]
        [UtilityLibrary.Tipi.ValidationAttribute(UtilityLibrary.Tipi.ValidationTypeEnum.Interval, MinValue =0, MaxValue =360)]
        public float FrameLocalAxis
        {
            get => ModelManagement.ModelDesigner.FrameLocalAxis;
            set { ModelManagement.ModelDesigner.FrameLocalAxis = value; }

        }
    }
}
