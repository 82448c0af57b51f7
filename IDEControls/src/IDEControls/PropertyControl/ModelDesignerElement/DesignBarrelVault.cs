/*
 * Exposes the geometry and material settings of a barrel vault to a property grid. There is no
 * storage in this class: each property reads and writes a matching member of
 * ModelManagement.ModelDesigner, so any instance shows the values held there. The
 * System.ComponentModel attributes set how the grid labels and groups each row. The Tipi
 * attributes add unit and rule metadata for the code that reads them. The setters copy values
 * across unchanged.
 */
using System;
using System.ComponentModel;
using UtilityLibrary;

namespace IDEControls.PropertyControl.ModelDesignerElement
{
    public class DesignBarrelVault : Objects.BaseObject
    {

        /// <summary>
        /// Sets the inherited Name to DefaultValues.Invisible. Unlike the other designer elements
        /// in this folder, it never calls RefreshAttributeProperty, so no property is hidden or
        /// renamed when the object is built.
        /// </summary>
        public DesignBarrelVault()
        {
            base.Name = UtilityLibrary.DefaultValues.Invisible;
        }


        /// <summary>
        /// Backed by VaultThicknessBase. The setter stores any float, including 0 or a negative
        /// number, so the Positive rule lives only in the ValidationAttribute metadata.
        /// </summary>
        [System.ComponentModel.Category("Geometry")]
        [System.ComponentModel.DisplayName("Base Thickness")]
        [System.ComponentModel.Description("Thickness at section base of Barrel Vault")]
        [System.ComponentModel.ReadOnly(false)]
        [System.ComponentModel.Browsable(true)]
        [UtilityLibrary.Tipi.DimensionAttribute(UtilityLibrary.Tipi.DimensionalFigureEnum.Len)]
        [UtilityLibrary.Tipi.ValidationAttribute(UtilityLibrary.Tipi.ValidationTypeEnum.Positive)]
        public float ThicknessVaultBase
        {
            get => ModelManagement.ModelDesigner.VaultThicknessBase;
            set { ModelManagement.ModelDesigner.VaultThicknessBase = value; }
            
        }

        /// <summary>
        /// Mirrors ThicknessVaultBase, with the same Len dimension and Positive rule, but is stored
        /// in VaultThicknessKey.
        /// </summary>
        [System.ComponentModel.Category("Geometry")]
        [System.ComponentModel.DisplayName("Key Thickness")]
        [System.ComponentModel.Description("Thickness at section key of Barrel Vault")]
        [System.ComponentModel.ReadOnly(false)]
        [System.ComponentModel.Browsable(true)]
        [UtilityLibrary.Tipi.DimensionAttribute(UtilityLibrary.Tipi.DimensionalFigureEnum.Len)]
        [UtilityLibrary.Tipi.ValidationAttribute(UtilityLibrary.Tipi.ValidationTypeEnum.Positive)]
        public float ThicknessVaultKey
        {
            get => ModelManagement.ModelDesigner.VaultThicknessKey;
            set { ModelManagement.ModelDesigner.VaultThicknessKey = value; }

        }

        /// <summary>
        /// The Interval attribute declares 0 to 90 degrees. A value such as 120 still goes straight
        /// into VaultBaseAngle1, because the setter does no clamping.
        /// </summary>
        [System.ComponentModel.Category("Geometry")]
        [System.ComponentModel.DisplayName("Angle1")]
        [System.ComponentModel.Description("Angle1 at base section")]
        [System.ComponentModel.ReadOnly(false)]
        [System.ComponentModel.Browsable(true)]
        [UtilityLibrary.Tipi.DimensionAttribute(UtilityLibrary.Tipi.DimensionalFigureEnum.Angle)]
        [UtilityLibrary.Tipi.ValidationAttribute(UtilityLibrary.Tipi.ValidationTypeEnum.Interval, MinValue = 0, MaxValue = 90)]
        public float BaseAngle1Vault
        {
            get => ModelManagement.ModelDesigner.VaultBaseAngle1;
            set { ModelManagement.ModelDesigner.VaultBaseAngle1 = value; }

        }

        /// <summary>
        /// Same 0 to 90 declared range as BaseAngle1Vault, stored separately in VaultBaseAngle2.
        /// </summary>
        [System.ComponentModel.Category("Geometry")]
        [System.ComponentModel.DisplayName("Angle2")]
        [System.ComponentModel.Description("Angle2 at base section")]
        [System.ComponentModel.ReadOnly(false)]
        [System.ComponentModel.Browsable(true)]
        [UtilityLibrary.Tipi.DimensionAttribute(UtilityLibrary.Tipi.DimensionalFigureEnum.Angle)]
        [UtilityLibrary.Tipi.ValidationAttribute(UtilityLibrary.Tipi.ValidationTypeEnum.Interval, MinValue =0, MaxValue =90)]
        public float BaseAngle2Vault
        {
            get => ModelManagement.ModelDesigner.VaultBaseAngle2;
            set { ModelManagement.ModelDesigner.VaultBaseAngle2 = value; }

        }


        /// <summary>
        /// Holds an int key, not a material object. MasonryMaterialKey is also exposed as Material
        /// by DesignQuad and DesignVertex, so a choice made here shows up there too.
        /// </summary>
        [System.ComponentModel.Category("Material")]
        [System.ComponentModel.DisplayName("Material")]
        [System.ComponentModel.Description("Material")]
        [System.ComponentModel.ReadOnly(false)]
        [System.ComponentModel.Browsable(true)]
        [UtilityLibrary.Tipi.TemplateAttribute(UtilityLibrary.Tipi.PurposeTypeEnum.MasonryMaterial, false)]
        public int Material
        {
            get => ModelManagement.ModelDesigner.MasonryMaterialKey;
            set { ModelManagement.ModelDesigner.MasonryMaterialKey = value; }

        }




    }
}
