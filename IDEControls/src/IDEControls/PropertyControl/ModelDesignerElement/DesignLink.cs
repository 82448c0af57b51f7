/*
 * Exposes a link's local-axis angle, link type and six stiffness settings for a property grid, and
 * shows or hides stiffness fields according to the current choices. Each property reads and writes
 * ModelDesigner directly. The LinkType setter and the six StiffnessType setters call
 * RefreshAttributeProperty after storing, and that method recomputes the Browsable flags from
 * ModelDesigner. The Stiffness value setters skip the refresh because no flag depends on a
 * stiffness value. The constructor calls the virtual RefreshAttributeProperty, so the override
 * below already runs during construction.
 */
using System;
using Objects;
using System.ComponentModel;
using ModelManagement;
using Tipi = UtilityLibrary.Tipi;
using DefaultValues = UtilityLibrary.DefaultValues;


namespace IDEControls.PropertyControl.ModelDesignerElement
{
    public class DesignLink : BaseObject
    {
        #region Constructors
        public DesignLink()
        {
            Name = DefaultValues.Invisible;
            RefreshAttributeProperty();
        }
        #endregion
        #region Overriding
        /// <summary>
        /// Recomputes visibility from ModelDesigner on every call. Stiffness1–5 get a true flag
        /// only when their matching StiffnessType is User, and the sixth pair also depends on
        /// LinkType. When isRaisEvent is false the flags are still updated, but the base
        /// RefreshAttributeProperty call is skipped.
        /// </summary>
        public override void RefreshAttributeProperty(bool isRaisEvent = true)
        {
            SetBrowsableAttribute("Stiffness1", ModelDesigner.StiffnessType1 == Tipi.StiffnessLinkTypeEnum.User);
            SetBrowsableAttribute("Stiffness2", ModelDesigner.StiffnessType2 == Tipi.StiffnessLinkTypeEnum.User);
            SetBrowsableAttribute("Stiffness3", ModelDesigner.StiffnessType3 == Tipi.StiffnessLinkTypeEnum.User);
            SetBrowsableAttribute("Stiffness4", ModelDesigner.StiffnessType4 == Tipi.StiffnessLinkTypeEnum.User);

            SetBrowsableAttribute("Stiffness5", ModelDesigner.StiffnessType5 == Tipi.StiffnessLinkTypeEnum.User);
            // Stiffness6 needs both conditions. With LinkType Tip and StiffnessType6 User its flag
            // is true. With LinkType Tip and any other StiffnessType6 it is false. With any
            // LinkType other than Tip it is false whatever StiffnessType6 holds, and in that case
            // the StiffnessType6 selector's own flag is false as well.
            SetBrowsableAttribute
            (
                "Stiffness6",
                ((ModelDesigner.LinkType == Tipi.LinkTypeBradeviaEnum.Tip)) &&
                (ModelDesigner.StiffnessType6 == Tipi.StiffnessLinkTypeEnum.User)
            );
            // Hiding StiffnessType6 does not reset ModelDesigner.StiffnessType6; the stored value
            // stays and counts again if LinkType returns to Tip.
            SetBrowsableAttribute
            (
                "StiffnessType6",
                ((ModelDesigner.LinkType == Tipi.LinkTypeBradeviaEnum.Tip))
            );
            // All flags are set before this point, so the base call, when made, runs after every
            // flag has its new value.
            if (isRaisEvent)
                base.RefreshAttributeProperty();
        }
        #endregion
        #region Properties
        /// <summary>
        /// Uses the same ModelDesigner.FrameLocalAxis member as DesignFrame; the 0–360 interval is
        /// declared by attribute only.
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
        [Category("Material")]
        [DisplayName("LinkType")
            , Description("LinkType")
            , ReadOnly(false), Browsable(true)]
        public Tipi.LinkTypeBradeviaEnum LinkType
        {
            get { return ModelDesigner.LinkType; }
            // The new type is stored before the refresh because RefreshAttributeProperty reads
            // ModelDesigner.LinkType; in the reverse order the flags would be computed from the
            // old type.
            set 
            {
                ModelDesigner.LinkType = value;
                RefreshAttributeProperty();
            }
        }
        /// <summary>
        /// Unlike pairs 3–6, StiffnessType1–2 and Stiffness1–2 carry no ReadOnly or Browsable
        /// attribute; Stiffness1–2 get their visibility from RefreshAttributeProperty.
        /// </summary>
        [Category("Material")]
        [DisplayName("θy1")
           , Description("Rotation θy1")]
        public Tipi.StiffnessLinkTypeEnum StiffnessType1
        {
            get { return ModelDesigner.StiffnessType1; }
            set
            {
                ModelDesigner.StiffnessType1 = value;
                RefreshAttributeProperty();
            }
        }
        [Category("Material")]
        [DisplayName("kθy1")
           , Description("Stiffness1")]
        [Tipi.Dimension(Tipi.DimensionalFigureEnum.RotationalStiffness)]
        public float Stiffness1
        {
            get { return ModelDesigner.Stiffness1; }
            set { ModelDesigner.Stiffness1 = value; }
        }
        [Category("Material")]
        [DisplayName("θz1")
            , Description("Rotation θz1")]
        public Tipi.StiffnessLinkTypeEnum StiffnessType2
        {
            get { return ModelDesigner.StiffnessType2; }
            set
            {
                ModelDesigner.StiffnessType2 = value;
                RefreshAttributeProperty();
            }
        }
        [Category("Material")]
        [DisplayName("kθz1")
            , Description("Stiffness2")]
        [Tipi.Dimension(Tipi.DimensionalFigureEnum.RotationalStiffness)]
        public float Stiffness2
        {
            get { return ModelDesigner.Stiffness2; }
            set { ModelDesigner.Stiffness2 = value; }
        }
        [Category("Material")]
        [DisplayName("θy2")
           , Description("Rotation θy2")]
        public Tipi.StiffnessLinkTypeEnum StiffnessType3
        {
            get { return ModelDesigner.StiffnessType3; }
            set
            {
                ModelDesigner.StiffnessType3 = value;
                RefreshAttributeProperty();
            }
        }
        [Category("Material")]
        [DisplayName("kθy2")
            , Description("Stiffness3")
            , ReadOnly(false), Browsable(true)]
        [Tipi.Dimension(Tipi.DimensionalFigureEnum.RotationalStiffness)]
        public float Stiffness3
        {
            get { return ModelDesigner.Stiffness3; }
            set { ModelDesigner.Stiffness3 = value; }
        }
        [Category("Material")]
        [DisplayName("θz2")
            , Description("Rotation θz2")
            , ReadOnly(false), Browsable(true)]
        public Tipi.StiffnessLinkTypeEnum StiffnessType4
        {
            get { return ModelDesigner.StiffnessType4; }
            set
            {
                ModelDesigner.StiffnessType4 = value;
                RefreshAttributeProperty();
            }
        }
        [Category("Material")]
        [DisplayName("kθz2")
            , Description("Stiffness4")
            , ReadOnly(false), Browsable(true)]
        [Tipi.Dimension(Tipi.DimensionalFigureEnum.RotationalStiffness)]
        public float Stiffness4
        {
            get { return ModelDesigner.Stiffness4; }
            set { ModelDesigner.Stiffness4 = value; }
        }   
        /// <summary>
        /// The Δ pair is the only one whose value uses the translational Stiffness dimension; the
        /// other five use RotationalStiffness.
        /// </summary>
        [Category("Material")]
        [DisplayName("Δ")
            , Description("Eintation Δ")
            , ReadOnly(false), Browsable(true)]
        public Tipi.StiffnessLinkTypeEnum StiffnessType5
        {
            get { return ModelDesigner.StiffnessType5; }
            set
            {
                ModelDesigner.StiffnessType5 = value;
                RefreshAttributeProperty();
            }
        }
        [Category("Material")]
        [DisplayName("kΔ")
            , Description("Stiffness5")
            , ReadOnly(false), Browsable(true)]
        [Tipi.Dimension(Tipi.DimensionalFigureEnum.Stiffness)]
        public float Stiffness5
        {
            get { return ModelDesigner.Stiffness5; }
            set { ModelDesigner.Stiffness5 = value; }
        }      
        /// <summary>
        /// StiffnessType6 is the only selector whose own visibility changes. Setting it while
        /// LinkType is not Tip still stores the value and refreshes, even though the field stays
        /// hidden.
        /// </summary>
        [Category("Material")]
        [DisplayName("θt")
            , Description("Rotation θt")
            , ReadOnly(false), Browsable(true)]
        public Tipi.StiffnessLinkTypeEnum StiffnessType6
        {
            get { return ModelDesigner.StiffnessType6; }
            set
            {
                ModelDesigner.StiffnessType6 = value;
                RefreshAttributeProperty();
            }
        }
        [Category("Material")]
        [DisplayName("kθt")
            , Description("Stiffness6")
            , ReadOnly(false), Browsable(true)]
        [Tipi.Dimension(Tipi.DimensionalFigureEnum.RotationalStiffness)]
        public float Stiffness6
        {
            get { return ModelDesigner.Stiffness6; }
            set { ModelDesigner.Stiffness6 = value; }
        }             
        #endregion
    }
}
