/*
 * Exposes the fiber material key for editing in a property grid. The class stores nothing itself:
 * Material's getter and setter pass straight through to ModelDesigner.FiberMaterialKey, and the
 * constructor sets Name to DefaultValues.Invisible before calling RefreshAttributeProperty.
 */
using Objects;
using System.ComponentModel;
using ModelManagement;
using Tipi = UtilityLibrary.Tipi;
using DefaultValues = UtilityLibrary.DefaultValues;

namespace IDEControls.PropertyControl.ModelDesignerElement
{
    public class DesignFiber : BaseObject
    {
        #region Constructors
        public DesignFiber()
        { 
            Name = DefaultValues.Invisible;
            RefreshAttributeProperty();
        }
        #endregion
        #region Properties
        [Category("Material")]
        [DisplayName("Material")]
        [Description("Material")]
        [ReadOnly(false), Browsable(true)]
        [Tipi.Template(Tipi.PurposeTypeEnum.FiberMaterial)]
        public int Material
        {
            get { return ModelDesigner.FiberMaterialKey; }
            set { ModelDesigner.FiberMaterialKey = value; }
        }
        #endregion
    }
}
