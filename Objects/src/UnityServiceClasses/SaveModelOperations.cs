/*
 * Saves a model to the user's file in one of three formats, chosen by the last character of the
 * file name. Progress and status are relayed through two static events. Binary and XML files are
 * written directly. Any other ending goes through a SQLite database written in the session
 * directory, which is then zipped into the user's file. Messages and values from the database
 * manager and the zipper are forwarded through MessageEventInvoke and ValueEventInvoke, so
 * subscribers to MessageEvent and ValueEvent see one stream whatever the source. Each successful
 * save also leaves a backup copy next to the saved file.
 */
using System;
using System.Linq;

namespace UnityServiceClasses
{
    public static class SaveModelOperations
    {
        #region [EVENTS]
        /// <summary>
        /// Raises MessageEvent with a null sender; with no subscribers the message is dropped.
        /// </summary>
        public static void MessageEventInvoke(string message)
        {
            DBModelManager.dbModelManager.MessageEventArgs args = new DBModelManager.dbModelManager.MessageEventArgs(message);

            if (MessageEvent != null)
                MessageEvent(null, args);
        }
        public static event DBModelManager.dbModelManager.MessageEventHandler MessageEvent;

        /// <summary>
        /// Same pattern for numeric progress values on ValueEvent.
        /// </summary>
        public static void ValueEventInvoke(double value)
        {
            DBModelManager.dbModelManager.ValueEventArgs args = new DBModelManager.dbModelManager.ValueEventArgs(value);

            if (ValueEvent != null)
                ValueEvent(null, args);
        }
        public static event DBModelManager.dbModelManager.ValueEventHandler ValueEvent;
        /// <summary>
        /// Database messages are forwarded with a "Saving model: " prefix, while zipper messages
        /// below are forwarded as they are.
        /// </summary>
        private static void DB_MessageEvent(object sender, DBModelManager.dbModelManager.MessageEventArgs e)
        {
            MessageEventInvoke("Saving model: " + e.Message);
        }
        private static void DB_ValueEvent(object sender, DBModelManager.dbModelManager.ValueEventArgs e)
        {
            ValueEventInvoke(e.value);
        }
        #endregion [EVENTS]

        #region [FILE IO]
        /// <summary>
        /// Salvataggio in modalità Binaria (.hsb)/Xml(.hsx)
        /// oppure nei progetti SQLite compressi (.hsr)
        /// </summary>
        /// <param name="_modello"></param>
        /// <param name="_SessionDirPathAbsolute">Percorso della directory temporanea di lavoro del modello</param>
        /// <param name="_UserFilePathAndName"></param>
        public static void SaveModel(ModelLibrary.Model _modello, string _SessionDirPathAbsolute, string _UserFilePathAndName)
        {
            try
            {
                // Only the last character decides the format. A name ending in b is binary, one
                // ending in x is XML, and anything else takes the SQLite-plus-zip path. An empty
                // or null path throws here and ends in the catch below.
                switch (_UserFilePathAndName.Last())
                {
                    case 'b':
                        ValueEventInvoke(-1);
                        TeltaZo.SerializeBinaryWriter.WriteToFile(_UserFilePathAndName,
                             "HiStrA", _modello, false, false);
                        // Backup copy with the same base name and the .hrbk extension beside the
                        // saved file, overwriting any earlier backup.
                        string HistraBinarykFileName = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(_UserFilePathAndName), System.IO.Path.GetFileNameWithoutExtension(_UserFilePathAndName) + ".hrbk");
                        System.IO.File.Copy(_UserFilePathAndName, HistraBinarykFileName, true);
                        break;
                    case 'x':
                        ValueEventInvoke(-1);
                        TeltaZo.SerializeXmlWriter.WriteToFile(_UserFilePathAndName,
                             "HiStrA", _modello, false, false);
                        // Same backup scheme, with the .hrxk extension.
                        string HistraXmlkFileName = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(_UserFilePathAndName), System.IO.Path.GetFileNameWithoutExtension(_UserFilePathAndName) + ".hrxk");
                        System.IO.File.Copy(_UserFilePathAndName, HistraXmlkFileName, true);
                        break;
                    default:
                        // The text writer thread is stopped while the database manager is created
                        // and its events are subscribed, then started again for the database save.
                        UtilityLibrary.IO.TextWriterManager.StopThreadWriter();
                        DBModelManager.dbModelManager DB = new DBModelManager.dbModelManager();
                        DB.ValueEvent += new DBModelManager.dbModelManager.ValueEventHandler(DB_ValueEvent);
                        DB.MessageEvent += new DBModelManager.dbModelManager.MessageEventHandler(DB_MessageEvent);
                        UtilityLibrary.IO.TextWriterManager.StartThreadWriter();
                        // (1) Salva il modello nel file SQLite che risiede nella directory temporanea
                        DB.OpenConnection();
                        // Writes the collections, lock state and other model parts into the SQLite
                        // file inside the session directory. The connection must already be open
                        // at this point.
                        DB.SaveModel(_modello.Collections,
                            _modello.IsLocked,
                            _modello.GDL,
                            _modello.Wizard,
                            _modello.Collections.ModelProperty,
                            _SessionDirPathAbsolute);
                        // Salva il file di informazioni della versione di INSTALLAZIONE con la quale è salvato il file
                        using (System.IO.StreamWriter outputFile = new System.IO.StreamWriter(System.IO.Path.Combine(_SessionDirPathAbsolute, "info.txt")))
                        {
                            // scrive la versione di installazione
                            outputFile.WriteLine(UtilityLibrary.Software.ReadInstalledVersion());
                        }
                        // (2) Salva il file 
                        ValueEventInvoke(-1);
                        MessageEventInvoke("Saving .hsr file");
                        // Stops the text writer thread before zipping; it is not restarted in this
                        // method.
                        UtilityLibrary.IO.TextWriterManager.StopThreadWriter(); 
                        MessageEventInvoke("Saving Histra file in " + _UserFilePathAndName);
                        ZipLibrary.Zipper zip0 = new ZipLibrary.Zipper();
                        zip0.LogEvent += new ZipLibrary.Zipper.LogEventHandler(zip_LogEvent);
                        zip0.ProgressEvent += new ZipLibrary.Zipper.ProgressEventHandler(zip_ProgressEvent);
                        // Zips the session directory into the user's file. Zip progress and log
                        // lines reach subscribers through zip_ProgressEvent and zip_LogEvent.
                        zip0.CreateZip(_SessionDirPathAbsolute, _UserFilePathAndName);
                        string HistraZipFileName = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(_UserFilePathAndName), System.IO.Path.GetFileNameWithoutExtension(_UserFilePathAndName) + ".hbk");
                        System.IO.File.Copy(_UserFilePathAndName, HistraZipFileName, true);
                        // The connection is closed only after zipping and the backup copy.
                        // Unsubscribing with new delegate instances works because delegates for
                        // the same static method compare equal.
                        DB.CloseConnection();
                        DB.ValueEvent -= new DBModelManager.dbModelManager.ValueEventHandler(DB_ValueEvent);
                        DB.MessageEvent -= new DBModelManager.dbModelManager.MessageEventHandler(DB_MessageEvent);
                        DB = null;
                        break;
                }
            }
            catch (Exception exc)
            {
                // Failures are logged and also reported to message subscribers with the file name;
                // nothing is rethrown.
                EventLoggerAndDebug.Logger.Log(exc, EventLoggerAndDebug.DebugLevel.Serious);
                MessageEventInvoke("Unable to save " + _UserFilePathAndName + ": " + exc.Message);
            }
        }

        /// <summary>
        /// Zip progress and log callbacks are passed to the public events unchanged.
        /// </summary>
        static void zip_ProgressEvent(double val)
        {
            ValueEventInvoke(val);
        }

        static void zip_LogEvent(string val)
        {
            MessageEventInvoke(val);
        }
        #endregion [FILE IO]
    }
}
