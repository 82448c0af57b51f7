/*
 * Copies the CSV files of a model folder into a session folder, creating it when needed, and
 * reports progress through a static event after each file; a second static event carries text
 * messages. Both events are raised with a null sender, and raising one with no subscribers does
 * nothing.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Shell;

namespace UnityServiceClasses
{
    public static class NewModelOperations
    {
        public static event DBModelManager.dbModelManager.MessageEventHandler MessageEvent;
        public static void MessageEventInvoke(string message)
        {
            DBModelManager.dbModelManager.MessageEventArgs messageEventArgs = new DBModelManager.dbModelManager.MessageEventArgs(message);
            if (MessageEvent != null)
            {
                MessageEvent(null, messageEventArgs);
            }
        }

        public static event DBModelManager.dbModelManager.ValueEventHandler ValueEvent;
        /// <summary>
        /// Invoca l'evento di aggiornamento barra di progresso
        /// </summary>
        /// <param name="value">Valore del progresso corrente</param>
        public static void ValueEventInvoke(double value)
        {
            DBModelManager.dbModelManager.ValueEventArgs principalFormUpdateEventArgs = new DBModelManager.dbModelManager.ValueEventArgs(value);
            if (ValueEvent != null)
            {
                ValueEvent(null, principalFormUpdateEventArgs);
            }
        }

        /// <summary>
        /// Inizializza la cartella di sessione copiando i file csv provenienti da quella di origine
        /// </summary>
        /// <param name="sourceDir">Cartella di modello da cui copiare i dati</param>
        /// <param name="SessionDir">Cartella di sessione corrente</param>
        /// <param name="idModel">Numero del modello</param>
        public static void InitSessionDir(string sourceDir, string SessionDir, int idModel = 1)
        {
            // Only files matching "*.csv" in the top level of sourceDir are copied.
            var csvfiles = System.IO.Directory.GetFiles(sourceDir, "*.csv");
            // Held as a double so the division in the loop yields a fraction rather than an
            // integer.
            double myCount = Convert.ToDouble(csvfiles.Count());
            if (!System.IO.Directory.Exists(SessionDir))
            {
                System.IO.Directory.CreateDirectory(SessionDir);
            }
            for (int i = 0; i < csvfiles.Count(); i++)
            {

                // The destination keeps the source file name, and the copy is asked to overwrite
                // an existing file.
                string dest = System.IO.Path.Combine(SessionDir, System.IO.Path.GetFileName(csvfiles[i]));
                var ok = UtilityLibrary.IO.MVCManager.CopyFile(csvfiles[i], dest, true);
                // Progress is reported after each copy as the index over the total, so for 4 files
                // the values are 0, 0.25, 0.5 and 0.75; with no files nothing is reported.
                ValueEventInvoke(Convert.ToDouble(i) / myCount);
            }
        }

        public static void InitWizardSessionDir(UtilityLibrary.Tipi.WizardEnum wiz, string SessionDir, int idModel = 1)
        {
            // Resolves the default database folder for the given wizard and copies from it.
            InitSessionDir(UtilityLibrary.Software.GetDefaultDBdirectory(wiz), SessionDir, idModel);
        }

        /// <summary>
        /// Forward a progress value and a log text to ValueEvent and MessageEvent.
        /// </summary>
        private static void _db_ProgressEvent(double val) { ValueEventInvoke(val); }

        private static void _db_LogEvent(string val) { MessageEventInvoke(val); }
    }
}
