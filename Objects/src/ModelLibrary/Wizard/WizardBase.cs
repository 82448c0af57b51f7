using System;

namespace ModelLibrary.Wizard
{
    /// <summary>
    /// Classe base per la gestione dei wizard
    /// </summary>
    [Serializable]
    public abstract class WizardBase
    {
        /// <summary>
        /// Metodo che inizializza i valori di default dei wizard
        /// </summary>
        public abstract void Init();
    }
}
