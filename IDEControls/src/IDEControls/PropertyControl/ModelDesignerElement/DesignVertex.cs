/*
 * Presents a three-node element in a property grid: a thickness per node, an X, Y, Z normal per
 * node, and a masonry material key. All values pass through to ModelManagement.ModelDesigner,
 * using the same members as DesignQuad for the shared nodes and the two flags. The SameThickness
 * and SameNormals setters store their flag and then call RefreshAttributeProperty. That method
 * hides the per-node rows the flags make redundant, then passes on to the BaseObject version.
 * Because the flags are shared, toggling one here also changes what DesignQuad shows the next time
 * it refreshes.
 */
namespace IDEControls.PropertyControl.ModelDesignerElement
{
    public class DesignVertex : Objects.BaseObject
    {
        /// <summary>
        /// Sets the inherited Name to DefaultValues.Invisible and refreshes at once, so the rows
        /// match flags that may already have been set through DesignQuad.
        /// </summary>
        public DesignVertex()
        {
            base.Name = UtilityLibrary.DefaultValues.Invisible;
            RefreshAttributeProperty(true);
        }

        /// <summary>
        /// Same pattern as DesignQuad, over three nodes. Thickness2 and Thickness3 are hidden when
        /// SameThickness is true. The nine normal components are hidden when DefaultNormals is
        /// true. Unlike DesignQuad, Thickness1 keeps the label "Thickness1" in both cases.
        /// </summary>
        public override void RefreshAttributeProperty(bool raisesTheEvent = true)
        {
            // Example: with SameThickness true, only Thickness1 stays visible. With it false, all
            // three thickness rows appear.
            SetBrowsableAttribute(nameof(Thickness2),   !ModelManagement.ModelDesigner.SameThickness);
            SetBrowsableAttribute(nameof(Thickness3),   !ModelManagement.ModelDesigner.SameThickness);
            // Each normal row gets the negated DefaultNormals flag, so all nine rows appear or
            // disappear together.
            SetBrowsableAttribute(nameof(Normal1X),     !ModelManagement.ModelDesigner.DefaultNormals);
            SetBrowsableAttribute(nameof(Normal2X),     !ModelManagement.ModelDesigner.DefaultNormals);
            SetBrowsableAttribute(nameof(Normal3X),     !ModelManagement.ModelDesigner.DefaultNormals);
            SetBrowsableAttribute(nameof(Normal1Y),     !ModelManagement.ModelDesigner.DefaultNormals);
            SetBrowsableAttribute(nameof(Normal2Y),     !ModelManagement.ModelDesigner.DefaultNormals);
            SetBrowsableAttribute(nameof(Normal3Y),     !ModelManagement.ModelDesigner.DefaultNormals);
            SetBrowsableAttribute(nameof(Normal1Z),     !ModelManagement.ModelDesigner.DefaultNormals);
            SetBrowsableAttribute(nameof(Normal2Z),     !ModelManagement.ModelDesigner.DefaultNormals);
            SetBrowsableAttribute(nameof(Normal3Z),     !ModelManagement.ModelDesigner.DefaultNormals);
            // Called last, after the attributes are final. With false, the base version is
            // skipped.
            if(raisesTheEvent)  base.RefreshAttributeProperty(true);

        }

        /// <summary>
        /// Reads and writes the same SameThickness flag as DesignQuad.QuadSameThickness.
        /// </summary>
        [System.ComponentModel.Category("Geometry")]
        [System.ComponentModel.DisplayName("SameThickness")]
        [System.ComponentModel.Description("If checked all nodes have the same thickness")]
        [System.ComponentModel.ReadOnly(false)]
        [System.ComponentModel.Browsable(true)]
        public bool SameThickness
        {
            get => ModelManagement.ModelDesigner.SameThickness;
            set
            {
                // The flag must be stored before the refresh, because RefreshAttributeProperty
                // reads the new value from ModelDesigner.
                ModelManagement.ModelDesigner.SameThickness = value;
                RefreshAttributeProperty(true);
            }
        }

        /// <summary>
        /// Labelled SameNormals but backed by DefaultNormals, the same flag DesignQuad exposes as
        /// QuadSameNormals.
        /// </summary>
        [System.ComponentModel.Category("Geometry")]
        [System.ComponentModel.DisplayName("SameNormals")]
        [System.ComponentModel.Description("If checked all nodes have the same normal versor")]
        [System.ComponentModel.ReadOnly(false)]
        [System.ComponentModel.Browsable(true)]
        public bool SameNormals
        {
            get => ModelManagement.ModelDesigner.DefaultNormals;
            set
            {
                // Stores the flag first, then refreshes so the nine normal rows match it.
                ModelManagement.ModelDesigner.DefaultNormals = value;
                RefreshAttributeProperty(true);
            }
        }

        /// <summary>
        /// Always visible. Its Positive rule is declared through ValidationAttribute only; the
        /// setter writes the value as given.
        /// </summary>
        [System.ComponentModel.Category("Geometry")]
        [System.ComponentModel.DisplayName("Thickness1")]
        [System.ComponentModel.Description("Thickness at first node")]
        [UtilityLibrary.Tipi.DimensionAttribute(UtilityLibrary.Tipi.DimensionalFigureEnum.Len)]
        [UtilityLibrary.Tipi.ValidationAttribute(UtilityLibrary.Tipi.ValidationTypeEnum.Positive)]
        [System.ComponentModel.ReadOnly(false)]
        [System.ComponentModel.Browsable(true)]
        public float Thickness1
        {
            get => ModelManagement.ModelDesigner.Thickness1;
            set { ModelManagement.ModelDesigner.Thickness1 = value; }
        }

        /// <summary>
        /// Shown only while SameThickness is false. It is the same ModelDesigner slot as
        /// DesignQuad.Thickness2.
        /// </summary>
        [System.ComponentModel.Category("Geometry")]
        [System.ComponentModel.DisplayName("Thickness2")]
        [System.ComponentModel.Description("Thickness at second node")]
        [UtilityLibrary.Tipi.DimensionAttribute(UtilityLibrary.Tipi.DimensionalFigureEnum.Len)]
        [UtilityLibrary.Tipi.ValidationAttribute(UtilityLibrary.Tipi.ValidationTypeEnum.Positive)]
        [System.ComponentModel.ReadOnly(false)]
        [System.ComponentModel.Browsable(true)]
        public float Thickness2
        {
            get => ModelManagement.ModelDesigner.Thickness2;
            set { ModelManagement.ModelDesigner.Thickness2 = value; }
        }

        /// <summary>
        /// Shown only while SameThickness is false. It is the same slot as DesignQuad.Thickness3.
        /// </summary>
        [System.ComponentModel.Category("Geometry")]
        [System.ComponentModel.DisplayName("Thickness3")]
        [System.ComponentModel.Description("Thickness at third node")]
        [UtilityLibrary.Tipi.DimensionAttribute(UtilityLibrary.Tipi.DimensionalFigureEnum.Len)]
        [UtilityLibrary.Tipi.ValidationAttribute(UtilityLibrary.Tipi.ValidationTypeEnum.Positive)]
        [System.ComponentModel.ReadOnly(false)]
        [System.ComponentModel.Browsable(true)]
        public float Thickness3
        {
            get => ModelManagement.ModelDesigner.Thickness3;
            set { ModelManagement.ModelDesigner.Thickness3 = value; }
        }

        /// <summary>
        /// No ValidationAttribute on the normal components, only a Len dimension. Each row is
        /// hidden while DefaultNormals is true.
        /// </summary>
        [System.ComponentModel.Category("Geometry")]
        [System.ComponentModel.DisplayName("Normal1X")]
        [System.ComponentModel.Description("X-coordinate normal versor at first node")]
        [UtilityLibrary.Tipi.DimensionAttribute(UtilityLibrary.Tipi.DimensionalFigureEnum.Len)]
        [System.ComponentModel.ReadOnly(false)]
        [System.ComponentModel.Browsable(true)]
        public float Normal1X
        {
            get => ModelManagement.ModelDesigner.Normal1X;
            set { ModelManagement.ModelDesigner.Normal1X = value; }
        }

        [System.ComponentModel.Category("Geometry")]
        [System.ComponentModel.DisplayName("Normal1Y")]
        [System.ComponentModel.Description("Y-coordinate normal versor at first node")]
        [UtilityLibrary.Tipi.DimensionAttribute(UtilityLibrary.Tipi.DimensionalFigureEnum.Len)]
        [System.ComponentModel.ReadOnly(false)]
        [System.ComponentModel.Browsable(true)]
        public float Normal1Y
        {
            get => ModelManagement.ModelDesigner.Normal1Y;
            set { ModelManagement.ModelDesigner.Normal1Y = value; }
        }

        [System.ComponentModel.Category("Geometry")]
        [System.ComponentModel.DisplayName("Normal1Z")]
        [System.ComponentModel.Description("Y-coordinate normal versor at first node")]
        [UtilityLibrary.Tipi.DimensionAttribute(UtilityLibrary.Tipi.DimensionalFigureEnum.Len)]
        [System.ComponentModel.ReadOnly(false)]
        [System.ComponentModel.Browsable(true)]
        public float Normal1Z
        {
            get => ModelManagement.ModelDesigner.Normal1Z;
            set { ModelManagement.ModelDesigner.Normal1Z = value; }
        }

        /// <summary>
        /// Second-node normal X. A value written here is the one DesignQuad.Normal2X reads.
        /// </summary>
        [System.ComponentModel.Category("Geometry")]
        [System.ComponentModel.DisplayName("Normal2X")]
        [System.ComponentModel.Description("X-coordinate normal versor at second node")]
        [UtilityLibrary.Tipi.DimensionAttribute(UtilityLibrary.Tipi.DimensionalFigureEnum.Len)]
        [System.ComponentModel.ReadOnly(false)]
        [System.ComponentModel.Browsable(true)]
        public float Normal2X
        {
            get => ModelManagement.ModelDesigner.Normal2X;
            set { ModelManagement.ModelDesigner.Normal2X = value; }
        }

        [System.ComponentModel.Category("Geometry")]
        [System.ComponentModel.DisplayName("Normal2Y")]
        [System.ComponentModel.Description("Y-coordinate normal versor at second node")]
        [UtilityLibrary.Tipi.DimensionAttribute(UtilityLibrary.Tipi.DimensionalFigureEnum.Len)]
        [System.ComponentModel.ReadOnly(false)]
        [System.ComponentModel.Browsable(true)]
        public float Normal2Y
        {
            get => ModelManagement.ModelDesigner.Normal2Y;
            set { ModelManagement.ModelDesigner.Normal2Y = value; }
        }

        [System.ComponentModel.Category("Geometry")]
        [System.ComponentModel.DisplayName("Normal2Z")]
        [System.ComponentModel.Description("Y-coordinate normal versor at second node")]
        [UtilityLibrary.Tipi.DimensionAttribute(UtilityLibrary.Tipi.DimensionalFigureEnum.Len)]
        [System.ComponentModel.ReadOnly(false)]
        [System.ComponentModel.Browsable(true)]
        public float Normal2Z
        {
            get => ModelManagement.ModelDesigner.Normal2Z;
            set { ModelManagement.ModelDesigner.Normal2Z = value; }
        }

        /// <summary>
        /// Third-node normal X, shared with DesignQuad.Normal3X in the same way.
        /// </summary>
        [System.ComponentModel.Category("Geometry")]
        [System.ComponentModel.DisplayName("Normal3X")]
        [System.ComponentModel.Description("X-coordinate normal versor at third node")]
        [UtilityLibrary.Tipi.DimensionAttribute(UtilityLibrary.Tipi.DimensionalFigureEnum.Len)]
        [System.ComponentModel.ReadOnly(false)]
        [System.ComponentModel.Browsable(true)]
        public float Normal3X
        {
            get => ModelManagement.ModelDesigner.Normal3X;
            set { ModelManagement.ModelDesigner.Normal3X = value; }
        }

        [System.ComponentModel.Category("Geometry")]
        [System.ComponentModel.DisplayName("Normal3Y")]
        [System.ComponentModel.Description("Y-coordinate normal versor at third node")]
        [UtilityLibrary.Tipi.DimensionAttribute(UtilityLibrary.Tipi.DimensionalFigureEnum.Len)]
        [System.ComponentModel.ReadOnly(false)]
        [System.ComponentModel.Browsable(true)]
        public float Normal3Y
        {
            get => ModelManagement.ModelDesigner.Normal3Y;
            set { ModelManagement.ModelDesigner.Normal3Y = value; }
        }

        [System.ComponentModel.Category("Geometry")]
        [System.ComponentModel.DisplayName("Normal3Z")]
        [System.ComponentModel.Description("Y-coordinate normal versor at third node")]
        [UtilityLibrary.Tipi.DimensionAttribute(UtilityLibrary.Tipi.DimensionalFigureEnum.Len)]
        [System.ComponentModel.ReadOnly(false)]
        [System.ComponentModel.Browsable(true)]
        public float Normal3Z
        {
            get => ModelManagement.ModelDesigner.Normal3Z;
            set { ModelManagement.ModelDesigner.Normal3Z = value; }
        }
        /// <summary>
        /// Same MasonryMaterialKey slot as the Material properties of DesignQuad and
        /// DesignBarrelVault, so all three show one material choice.
        /// </summary>
        [System.ComponentModel.Category("Material")]
        [System.ComponentModel.DisplayName("Material")]
        [System.ComponentModel.Description("Material")]
        [UtilityLibrary.Tipi.TemplateAttribute(UtilityLibrary.Tipi.PurposeTypeEnum.MasonryMaterial, false)]
        [System.ComponentModel.ReadOnly(false)]
        [System.ComponentModel.Browsable(true)]
        public int Material
        {
            get => ModelManagement.ModelDesigner.MasonryMaterialKey;
            set { ModelManagement.ModelDesigner.MasonryMaterialKey = value; }
        }

    }
}
