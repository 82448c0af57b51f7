/*
 * Holds model-wide settings: a lock flag, an integer GDL value and the wizard kind. Each is
 * serialized under its own name and saved to "dbo.ModelProperty", and the wizard starts as Empty.
 */
namespace Objects.Object
{
    using System;
    using TeltaZo;
    using UtilityLibrary.Matematics;
    using UtilityLibrary.Tipi;

    [Serializable]
    public class ModelInfo
    {
        // Fields
        private bool _isLocked;
        private int _GDL;
        /// <summary>
        /// New models start with the generic model (Empty), as Model does.
        /// </summary>
        private WizardEnum _wizard = WizardEnum.Empty;

        // Properties
        [Serialize("IsLocked"), SavedToDb("dbo.ModelProperty")]
        public bool IsLocked
        {
            get
            {
                return this._isLocked;
            }
            set
            {
                this._isLocked = value;
            }
        }

        /// <summary>
        /// The value is stored and returned unchanged. No range or sign check applies here, so zero
        /// or negative values pass through.
        /// </summary>
        [Serialize("GDL"), SavedToDb("dbo.ModelProperty")]
        public int GDL
        {
            get
            {
                return this._GDL;
            }
            set
            {
                this._GDL = value;
            }
        }

        [Serialize("Wizard"), SavedToDb("dbo.ModelProperty")]
        public WizardEnum Wizard
        {
            get
            {
                return this._wizard;
            }
            set
            {
                this._wizard = value;
            }
        }
    }
}
