using System;
using System.Collections.Generic;
using Objects.Loads;
using Objects.Template;
using System.Windows.Controls;

namespace CommonIDEControls.Load
{
    /// <summary>
    /// Evento che notifica l'aggiornamento della lista dei template
    /// </summary>
    public class NotifyUpdateComboLoadTemplateEventArgs : EventArgs
    {
        /// <summary>
        /// Lista dei template da aggiornare
        /// </summary>
        public SortedList<int, TemplateBase> Templates { get; set; }

        /// <summary>
        /// Key of the template to select after the list is updated.
        /// </summary>
        public int KeyTemplateSelected { get; set; }
    }

    /// <summary>
    /// Evento che notifica l'aggiornamento della lista delle load condition
    /// </summary>
    public class NotifyUpdateComboLoadConditionEventArgs : EventArgs
    {
        /// <summary>
        /// Lista di load condition
        /// </summary>
        public SortedList<int, LoadCondition> LoadConditions { get; set; }

        /// <summary>
        /// Chiave della load condition selezionata
        /// </summary>
        public int KeyLoadConditionSelected { get; set; }
    }

    /// <summary>
    /// Evento che notifica l'aggiornamento dei coefficienti di combinazione
    /// </summary>
    public class NotifyUpdateComboUseDestinationEventArgs : EventArgs
    {
        /// <summary>
        /// Lista dei coefficienti di combinazione
        /// </summary>
        public SortedList<int, CombinationCoefficient> CombinationCoefficients { get; set; }
    }
}
