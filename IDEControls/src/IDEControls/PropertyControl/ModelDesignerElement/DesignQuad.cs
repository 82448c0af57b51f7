/*
 * Presents a four-node quad element in a property grid: a thickness at each node, a normal vector
 * per node given as X, Y and Z, and a masonry material key. Every value lives in
 * ModelManagement.ModelDesigner, not in the object. Two boolean flags, SameThickness and
 * DefaultNormals, control which rows the grid offers. Their setters store the flag and then call
 * RefreshAttributeProperty. That method renames or hides rows to match both flags and then passes
 * on to the BaseObject version. DesignVertex reads and writes the same two flags, so a change made
 * through either class applies to both.
 */
using System.ComponentModel;
using UtilityLibrary;

namespace IDEControls.PropertyControl.ModelDesignerElement
{
    public class DesignQuad: Objects.BaseObject
    {
        /// <summary>
        /// Sets the inherited Name to DefaultValues.Invisible. The refresh then makes the rows
        /// match the flags ModelDesigner already holds, which may have been set earlier, for
        /// example through DesignVertex.
        /// </summary>
        public DesignQuad()
        {
            base.Name = UtilityLibrary.DefaultValues.Invisible;
            RefreshAttributeProperty(true);
            
        }

        /// <summary>
        /// Reads both flags each time and rewrites the DisplayName and Browsable attributes of the
        /// per-node rows. It is safe to call repeatedly, because each call sets every affected row
        /// from the current flags. With raisesTheEvent false, only the attributes change and the
        /// base version is not called.
        /// </summary>
        public override void RefreshAttributeProperty(bool raisesTheEvent = true)
        {
            // Worked case: with SameThickness true, Thickness1 is shown as "Thickness" and stands
            // for all four nodes. With it false, the row is labelled "Thickness1" again and sits
            // beside the other three.
            if (ModelManagement.ModelDesigner.SameThickness)
                SetDisplayNameAttribute(nameof(Thickness1), "Thickness");
            else
                SetDisplayNameAttribute(nameof(Thickness1), "Thickness1");

            // The Browsable value is the negated flag, so Thickness2 to Thickness4 are shown only
            // when the nodes have separate thicknesses. Hiding a row does not clear the value
            // stored in ModelDesigner.
            SetBrowsableAttribute(nameof(Thickness2), !ModelManagement.ModelDesigner.SameThickness);
            SetBrowsableAttribute(nameof(Thickness3), !ModelManagement.ModelDesigner.SameThickness);
            SetBrowsableAttribute(nameof(Thickness4), !ModelManagement.ModelDesigner.SameThickness);
            // All twelve normal components, four nodes by X, Y and Z, follow DefaultNormals
            // together. When it is true, none of them is offered for editing.
            SetBrowsableAttribute(nameof(Normal1X), !ModelManagement.ModelDesigner.DefaultNormals);
            SetBrowsableAttribute(nameof(Normal2X), !ModelManagement.ModelDesigner.DefaultNormals);
            SetBrowsableAttribute(nameof(Normal3X), !ModelManagement.ModelDesigner.DefaultNormals);
            SetBrowsableAttribute(nameof(Normal4X), !ModelManagement.ModelDesigner.DefaultNormals);
            SetBrowsableAttribute(nameof(Normal1Y), !ModelManagement.ModelDesigner.DefaultNormals);
            SetBrowsableAttribute(nameof(Normal2Y), !ModelManagement.ModelDesigner.DefaultNormals);
            SetBrowsableAttribute(nameof(Normal3Y), !ModelManagement.ModelDesigner.DefaultNormals);
            SetBrowsableAttribute(nameof(Normal4Y), !ModelManagement.ModelDesigner.DefaultNormals);
            SetBrowsableAttribute(nameof(Normal1Z), !ModelManagement.ModelDesigner.DefaultNormals);
            SetBrowsableAttribute(nameof(Normal2Z), !ModelManagement.ModelDesigner.DefaultNormals);
            SetBrowsableAttribute(nameof(Normal3Z), !ModelManagement.ModelDesigner.DefaultNormals);
            SetBrowsableAttribute(nameof(Normal4Z), !ModelManagement.ModelDesigner.DefaultNormals);
            // Runs only after all attributes are set, so the base version sees the final state.
            if (raisesTheEvent) base.RefreshAttributeProperty(true);



        }

        /// <summary>
        /// Shown as "SameThickness" but named QuadSameThickness here. It is backed by the same
        /// SameThickness flag as DesignVertex.SameThickness.
        /// </summary>
        [System.ComponentModel.Category("Geometry")]
        [System.ComponentModel.DisplayName("SameThickness")]
        [System.ComponentModel.Description("If checked all nodes have the same thickness")]
        [System.ComponentModel.ReadOnly(false)]
        [System.ComponentModel.Browsable(true)]
        public bool QuadSameThickness
        {
            get => ModelManagement.ModelDesigner.SameThickness;
            set
            {
                // The flag is stored first because RefreshAttributeProperty reads it from
                // ModelDesigner. Refreshing before the assignment would lay out the rows for the
                // old value.
                ModelManagement.ModelDesigner.SameThickness = value;
                RefreshAttributeProperty(true);
            }
        }

        /// <summary>
        /// Backed by DefaultNormals. When true, the twelve per-node normal components are hidden
        /// from the grid.
        /// </summary>
        [System.ComponentModel.Category("Geometry")]
        [System.ComponentModel.DisplayName("DefaultNormals")]
        [System.ComponentModel.Description("If checked all nodes have the same normal versor in orthogonal direction to midle plain of quad")]
        [System.ComponentModel.ReadOnly(false)]
        [System.ComponentModel.Browsable(true)]
        public bool QuadSameNormals
        {
            get => ModelManagement.ModelDesigner.DefaultNormals;
            set
            {
                // Same order as QuadSameThickness: store the flag, then refresh so the normal rows
                // match it.
                ModelManagement.ModelDesigner.DefaultNormals = value;
                RefreshAttributeProperty(true);
            }
        }

        /// <summary>
        /// When SameThickness is true, this is the only thickness row, and its label is changed to
        /// "Thickness" by RefreshAttributeProperty. The Positive rule is metadata only; the setter
        /// writes the value unchanged.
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
        /// Visible only while SameThickness is false. It shares the Thickness2 slot in
        /// ModelDesigner with DesignVertex.Thickness2.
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
        /// Visible only while SameThickness is false. It shares the Thickness3 slot with
        /// DesignVertex.Thickness3.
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
        /// This fourth node thickness has no counterpart in DesignVertex. It is hidden whenever
        /// SameThickness is true.
        /// </summary>
        [System.ComponentModel.Category("Geometry")]
        [System.ComponentModel.DisplayName("Thickness4")]
        [System.ComponentModel.Description("Thickness at fourth node")]
        [UtilityLibrary.Tipi.DimensionAttribute(UtilityLibrary.Tipi.DimensionalFigureEnum.Len)]
        [UtilityLibrary.Tipi.ValidationAttribute(UtilityLibrary.Tipi.ValidationTypeEnum.Positive)]
        [System.ComponentModel.ReadOnly(false)]
        [System.ComponentModel.Browsable(true)]
        public float Thickness4
        {
            get => ModelManagement.ModelDesigner.Thickness4;
            set { ModelManagement.ModelDesigner.Thickness4 = value; }
        }

        /// <summary>
        /// The normal components carry a Len dimension but no ValidationAttribute, so no rule is
        /// declared for their sign or size. Each row is hidden while DefaultNormals is true.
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
        /// Second-node normal X. It shares ModelDesigner.Normal2X with DesignVertex.Normal2X.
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
        /// Third-node normal X. It shares ModelDesigner.Normal3X with DesignVertex.Normal3X.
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
        /// The fourth-node normal components are used only by this class. They follow the same
        /// DefaultNormals visibility as the other nodes.
        /// </summary>
        [System.ComponentModel.Category("Geometry")]
        [System.ComponentModel.DisplayName("Normal4X")]
        [System.ComponentModel.Description("X-coordinate normal versor at fourth node")]
        [UtilityLibrary.Tipi.DimensionAttribute(UtilityLibrary.Tipi.DimensionalFigureEnum.Len)]
        [System.ComponentModel.ReadOnly(false)]
        [System.ComponentModel.Browsable(true)]
        public float Normal4X
        {
            get => ModelManagement.ModelDesigner.Normal4X;
            set { ModelManagement.ModelDesigner.Normal4X = value; }
        }

        [System.ComponentModel.Category("Geometry")]
        [System.ComponentModel.DisplayName("Normal4Y")]
        [System.ComponentModel.Description("Y-coordinate normal versor at fourth node")]
        [UtilityLibrary.Tipi.DimensionAttribute(UtilityLibrary.Tipi.DimensionalFigureEnum.Len)]
        [System.ComponentModel.ReadOnly(false)]
        [System.ComponentModel.Browsable(true)]
        public float Normal4Y
        {
            get => ModelManagement.ModelDesigner.Normal4Y;
            set { ModelManagement.ModelDesigner.Normal4Y = value; }
        }

        [System.ComponentModel.Category("Geometry")]
        [System.ComponentModel.DisplayName("Normal4Z")]
        [System.ComponentModel.Description("Y-coordinate normal versor at fourth node")]
        [UtilityLibrary.Tipi.DimensionAttribute(UtilityLibrary.Tipi.DimensionalFigureEnum.Len)]
        [System.ComponentModel.ReadOnly(false)]
        [System.ComponentModel.Browsable(true)]
        public float Normal4Z
        {
            get => ModelManagement.ModelDesigner.Normal4Z;
            set { ModelManagement.ModelDesigner.Normal4Z = value; }
        }



        /// <summary>
        /// Stored in MasonryMaterialKey, the same slot used by the Material properties of
        /// DesignBarrelVault and DesignVertex.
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
