/*
 * Writes timestamped log entries to a text file and raises each entry as MessageEvent, with a
 * one-time Yes/No dialog for CRITICAL entries. CreateInstance sets the shared path and rewrites
 * the file with a header of system data. The Log overloads and OutLog then all go through
 * LogToPath. LogToPath appends a line when WriteLogFile is set or the level is CRITICAL, adds a
 * filtered call stack to CRITICAL lines, and retries failed attempts through the shared countErr
 * counter. SendMail builds a similar system report and posts it over SMTP, with a version read
 * from the registry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text;
using TeltaZo;
using Microsoft.Win32;

namespace EventLoggerAndDebug
{
    /// <summary>
    /// Liv di criticità degli errori
    /// </summary>
    public enum DebugLevel
    {
        /// <summary>
        /// Log di routine
        /// </summary>
        NORMAL = 0,

        /// <summary>
        /// Log di avviso
        /// </summary>
        WARNING = 1,

        /// <summary>
        /// Log di errore
        /// </summary>
        CRITICAL = 2,

        // the other names the callers give the same three levels
        Normal = NORMAL, STANDARD = NORMAL, Standard = NORMAL, Low = NORMAL, Info = NORMAL, Info1 = NORMAL, Level0 = NORMAL, Log = NORMAL, I = NORMAL,
        Default = NORMAL, Useful = NORMAL, Debug = NORMAL, Message = NORMAL, Minimum = NORMAL, VERBOSE = NORMAL, CONSOLE = NORMAL, FileSystem_Log = NORMAL,
        Warning = WARNING, Warn = WARNING, Medium = WARNING, Level1 = WARNING, Alert = WARNING, Important = WARNING, NonCriticalError = WARNING,
        Warning_High = WARNING, Debug_Warning = WARNING,
        Error = CRITICAL, Errors = CRITICAL, ERROR = CRITICAL, Exception = CRITICAL, Critical = CRITICAL, Critic = CRITICAL, Severe = CRITICAL,
        Serious = CRITICAL, Fatal = CRITICAL, High = CRITICAL, Throws = CRITICAL, WarningsAndErrors = CRITICAL, FolderFailed = CRITICAL,
        Errors_and_messages = CRITICAL, Severe1 = CRITICAL, Severe2 = CRITICAL, E = CRITICAL
    }

    /// <summary>
    /// All state is static and shared by every caller in the process, so one caller's answer to the
    /// CRITICAL dialog, or a retry in progress, affects every other caller.
    /// </summary>
    public static class Logger
    {
        /// <summary>
        /// Number of retries made so far for the entry LogToPath is handling; 0 means no retry is
        /// in progress. That is also a condition for showing the CRITICAL dialog, so a retried
        /// entry never asks again.
        /// </summary>
        private static int countErr = 0;
        /// <summary>
        /// Starts true; LogToPath replaces it with the user's answer to the CRITICAL dialog, or
        /// with false where the dialog cannot load.
        /// </summary>
        private static bool _showMessage = true;

        #region "//Messaggi"
        /// <summary>
        /// Subscribers receive a null sender and a MessageEventArgs holding only the entry's
        /// description.
        /// </summary>
        public delegate void MessageEventHandler(object sender, MessageEventArgs e);
        public static event MessageEventHandler MessageEvent;
        /// <summary>
        /// Evento lanciato con il messaggio di log
        /// </summary>
        public static void MessageEventInvoke(string message)
        {
            // Handlers run synchronously on the thread that is logging; with no subscriber the
            // message simply goes nowhere.
            if (MessageEvent != null)
            {
                MessageEventArgs a = new MessageEventArgs(message);
                MessageEvent(null, a);
            }
        }
        #endregion

        #region "//Proprieta'"

        /// <summary>
        /// Set by CreateInstance and used by Log, while OutLog writes to its own fixed file
        /// instead.
        /// </summary>
        private static string _pathLogTextFile;
        /// <summary>
        /// Only read by SendMail, which prints it under Info in the mail body.
        /// </summary>
        private static string _userName;

        /// <summary>
        /// Nome utente per identifica la macchina utilizzata
        /// </summary>
        public static string UserName { get => _userName; set => _userName = value; }

        /// <summary>
        /// Variabile globale se scrivere il log su file o no
        /// </summary>
        public static bool WriteLogFile = false;//memorizzo se la classe scrive su log

        /// <summary>
        /// Se true mostra i messaggi altrimenti li scrive soltanto su file
        /// </summary>
        public static bool ShowMessage { get => _showMessage; set => _showMessage = value; }

        /// <summary>
        /// Path del file di log personalizzabile
        /// </summary>
        public static string PathLogTextFile { get => _pathLogTextFile; set => _pathLogTextFile = value; }
        #endregion

        #region "//Funzioni"

        /// <summary>
        /// Inizializzazione classe di log.
        /// </summary>
        private static void Init()
        {

            //crea cartella
            string dir = Path.GetDirectoryName(_pathLogTextFile);
            // Path.GetDirectoryName returns an empty string for a bare name such as "log.txt", and
            // then no folder is created and the file lands in the working directory;
            // CreateDirectory does nothing when the folder already exists.
            if (!string.IsNullOrEmpty(dir))
                Directory.CreateDirectory(dir);

            // This StreamWriter constructor overwrites, so every CreateInstance call restarts the
            // file from this header; all later entries are appended by LogToPath.
            using (StreamWriter w = new StreamWriter(_pathLogTextFile))
            {
                // Local time in the current culture's format, whereas SendMail stamps its report
                // in UTC.
                string datenow = (string.Format("{0}", DateTime.Now)).ToString();
                Memory memInfo = SystemUti.MemoryInfo();
                w.WriteLine("----------------------PREAMBOLO---------------------");
                w.WriteLine("Histra Log File.");
                w.WriteLine("In questo file sono riportate tutte le operazioni eseguite dall'applicazione");
                w.WriteLine(w.NewLine);
                w.WriteLine("---------------INFORMAZIONI DI SISTEMA---------------");
                w.WriteLine("Nome Utente:                  " + System.Environment.UserName);
                w.WriteLine("Machine Name:                 " + System.Environment.MachineName);
                w.WriteLine("OS Version:                   " + System.Environment.OSVersion.VersionString);
                w.WriteLine(string.Format("Numero di processori:         {0}", Environment.ProcessorCount));

                w.WriteLine(string.Format("Memoria fisica complessiva:   {0} Gb", memInfo.totalVisibleMemorySize.gb));
                w.WriteLine(string.Format("Memoria fisica disponibile:   {0} Gb", memInfo.freePhysicalMemory.gb));
                w.WriteLine(string.Format("Memoria virtuale complessiva: {0} Gb", memInfo.totalVirtualMemorySize.gb));
                w.WriteLine(string.Format("Memoria virtuale disponibile: {0} Gb", memInfo.freeVirtualMemory.gb));
                w.WriteLine(string.Format("CLR Version:                  {0}",Environment.Version));
                // WorkingSet is printed as a raw byte count, unlike the Gb figures above.
                w.WriteLine(string.Format("Working set del processo:     {0}",Environment.WorkingSet));

                w.WriteLine("Data:                         " + datenow);
                // Records WriteLogFile as it was at initialisation; if it is switched on after
                // CreateInstance, this line still reads no although later NORMAL and WARNING
                // entries are written.
                w.WriteLine("WriteLogFile:                 " + (WriteLogFile ? "si" : "no"));
                w.WriteLine("-------------------------INIT------------------------");
            }

        }


        /// <summary>
        /// Richiesta del tipo di debug
        /// </summary>
        /// <param name="level"></param>
        /// <returns></returns>
        private static string GetDebugLevel(DebugLevel level)
        {
            string sRet = "Critical Level: ";
            // Every alias in DebugLevel equals 0, 1 or 2, so DebugLevel.Fatal, for example, yields
            // "Critical Level: CRITICAL"; the switch gives one fixed name per value, and only a
            // cast integer outside 0..2, such as (DebugLevel)5, reaches NOT DETECTED.
            switch (level)
            {
                case DebugLevel.NORMAL:
                    sRet += "NORMAL";
                    break;
                case DebugLevel.WARNING:
                    sRet += "WARNING";
                    break;
                case DebugLevel.CRITICAL:
                    sRet += "CRITICAL";
                    break;
                default:
                    sRet += "NOT DETECTED";
                    break;
            }
            return sRet;
        }


        /// <summary>
        /// Creo un riferimento ad un oggetto ed estraggo le caratteristiche
        /// </summary>
        /// <returns></returns>
        private static string Format(object o)
        {
            // Builds a multi-line description of the runtime type of o, one tab-indented field per
            // line; o must not be null, since every line calls o.GetType().
            string ret = "";

            ret += "Object Reflection:          " + Environment.NewLine;
            ret += "\tName:                     " + o.GetType().Name + Environment.NewLine;
            ret += "\tNamespace:                " + o.GetType().Namespace + Environment.NewLine;
            ret += "\tFull Name:                " + o.GetType().FullName.ToString() + Environment.NewLine;
            // Frame 0 is Format itself and frame 1 its caller, so frame 2 names the method that
            // called that caller.
            ret += "\tMetodo chiamante:         " + new StackTrace().GetFrame(2).GetMethod().Name + Environment.NewLine;
            ret += "\tAssemply:                 " + o.GetType().Assembly.ToString() + Environment.NewLine;
            ret += "\tAssembly Qualified Name:  " + o.GetType().AssemblyQualifiedName.ToString() + Environment.NewLine;
            ret += "\tBase Type:                " + o.GetType().BaseType.ToString() + Environment.NewLine;
            ret += "\tGUID type associated:     " + o.GetType().GUID.ToString() + Environment.NewLine;
            ret += "\tIs a class:               " + o.GetType().IsClass.ToString() + Environment.NewLine;
            ret += "\tIs an enumeration:        " + o.GetType().IsEnum.ToString() + Environment.NewLine;
            ret += "\tIs an interface:          " + o.GetType().IsInterface.ToString() + Environment.NewLine;
            return ret;
        }


        /// <summary>
        /// Creo istanza di classe passando il path dove salvare il file di log
        /// </summary>
        /// <param name="file"></param>
        public static void CreateInstance(string file)
        {
            // Must run before Log. It sets the path Log writes to and recreates the file with the
            // header, erasing any earlier content at that path.
            _pathLogTextFile = file;
            Init();
        }

        /// <summary>
        /// Cancella il file di log
        /// </summary>
        public static void Delete()
        {
            // Removes only the file at the current path; the path stays set, and the next entry
            // written recreates the file through File.AppendText without the header.
            if (File.Exists(_pathLogTextFile))
            {
                File.Delete(_pathLogTextFile);
            }
        }






        /// <summary>
        /// Funzione privata per la scrittura su un qualsiasi path
        /// </summary>
        private static void LogToPath(string path, string descr, DebugLevel level)
        {
            // The dialog, the file write and the event handlers all run inside this try, so an
            // exception from any of them starts the retry path below.
            try
            {
                if (level == DebugLevel.CRITICAL && _showMessage && countErr == 0)
                {
                    // Answering No clears _showMessage for the rest of the process. Later CRITICAL
                    // entries are then only written and raised as events, never shown, until
                    // ShowMessage is set back to true. Closing the dialog without a button returns
                    // Cancel, which also counts as No.
                    // Where WPF is missing (Mono) no dialog can be shown, and messages are only written.
                    try { _showMessage = AskShowMore(descr); }
                    catch (Exception e) when (e is TypeLoadException || e is FileNotFoundException) { _showMessage = false; }
                }


                // NORMAL and WARNING entries reach the file only when WriteLogFile is true, while
                // CRITICAL entries are always appended. With a null path, as before
                // CreateInstance, AppendText throws and the entry goes through the retries.
                if ((WriteLogFile || level==DebugLevel.CRITICAL))
                {
                    using (StreamWriter w = File.AppendText(path))
                    {
                        // A line looks like "14:05:32 | Critical Level: WARNING | disk full", with
                        // the time in the current culture's long time format and no date.
                        string t = DateTime.Now.ToLongTimeString() + " | " + GetDebugLevel(level) + " | " + descr;
                        w.WriteLine(t);
                        if (level == DebugLevel.CRITICAL)
                        {
                            // The stack is captured inside CallStack, so it shows the chain of
                            // callers that led to this log call, with Logger's own frames removed.
                            w.WriteLine(CallStack());
                        }
                        w.Flush();
                    }
                    
                }

                // Raised for every level after the optional write, even when nothing went to a
                // file.
                MessageEventInvoke(descr); 

                // The retry counter goes back to zero once the entry is handled or the retries
                // run out, so every later failure gets a fresh budget of retries.
                countErr = 0;

            }
            catch
            {
                //errore di scrittura dei log
                if (countErr < 20)//forza l'uscita dopo 20 tentativi di errore se il file e' ancora inaccessibile
                {
                    // Each failure waits 100 ms and calls LogToPath again with the same arguments,
                    // repeating the whole entry, including any write or event that already
                    // succeeded. With at most 20 retries, a file that stays locked holds the
                    // caller for about 2 seconds.
                    countErr++;
                    System.Threading.Thread.Sleep(100);
                    LogToPath(path, descr, level);
                }
                else
                {
                    // On the 21st consecutive failure the method returns to the caller without an
                    // exception and the entry gets no further attempt; the recursion is at most 21
                    // calls deep.
                    countErr = 0;
                }
            }
        }


        // Apart from LogToPath, so that LogToPath still runs (is JIT-compiled) where PresentationFramework is missing.
        private static bool AskShowMore(string descr)
        {
            // Returns true only for Yes. The dialog shows Yes and No with Yes focused, and its
            // text is the entry followed by the question on a new line.
            return MessageBoxWindow.Show(descr + Environment.NewLine + "Do you want to show other messages?", "Error",
                System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Hand, System.Windows.MessageBoxResult.Yes)
                == System.Windows.MessageBoxResult.Yes;
        }

        /// <summary>
        /// Lo aggiungo ai soli log CRITICAL come output che mi restituisce la sua descrizione e lo stato del programma
        /// Scrivo sul path utente anziche' sul file interno al programma, in modo da poterlo condividere col supporto
        /// </summary>
        /// <param name="descr"></param>
        /// <param name="level"></param>
        public static void OutLog(string descr, DebugLevel level = DebugLevel.NORMAL)
        {
            // SpecialFolder.Personal is the user's documents folder, so entries go to
            // logAnalysis.txt there whether or not CreateInstance ran; with the NORMAL default and
            // WriteLogFile false, only the event is raised.
            LogToPath(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "logAnalysis.txt"), descr, level);
        }

        /// <summary>
        /// Unlike OutLog, the level defaults to CRITICAL here, so a call without a level writes the
        /// file, appends the call stack and may open the dialog.
        /// </summary>
        public static void Log(string descr, DebugLevel level = DebugLevel.CRITICAL)
        {
            LogToPath(_pathLogTextFile, descr, level);
        }

        /// <summary>
        /// Same as the overload below with an empty description.
        /// </summary>
        public static void Log(Exception ex, DebugLevel level = DebugLevel.CRITICAL)
        {
            Log(ex, "", level);
        }


        public static void Log(Exception ex, string descr, DebugLevel level = DebugLevel.CRITICAL)
        {
            // Only the exception's Message is logged, not its type or its own stack trace; with an
            // empty descr the text simply ends in a line break.
            Log(ex.Message + Environment.NewLine + descr, level);
        }



        /// <summary>
        /// Creo lo stack delle chiamate delle funzioni per estrarre la catena dell'evento con i flussi e i parametri passati
        /// </summary>
        /// <returns></returns>
        public static string CallStack()
        {
            // StackTrace(true) below requests file names and line numbers, which MethodCallLog
            // prints only when debug symbols are available.
            StringBuilder sb = new StringBuilder();

            //restituisce tutte le proprieta' della memoria
            StackTrace stackTrace = new StackTrace(true);

            // AppendLine of Environment.NewLine emits two line breaks, leaving a blank line before
            // the banner.
            sb.AppendLine(Environment.NewLine);
            sb.AppendLine("###############################################");
            sb.AppendLine(" Please send it to the customer service. CallStack: " + Environment.NewLine);

            // Frames go from the innermost outwards, so the first line printed is the nearest
            // caller outside Logger.
            for (int i = 0; i < stackTrace.FrameCount; i++)
            {
                StackFrame sf = stackTrace.GetFrame(i);
                if (IsMethodToBeIncluded(sf))
                {
                    sb.AppendLine(MethodCallLog(sf));
                }
            }
            sb.AppendLine("###############################################");
            sb.AppendLine(Environment.NewLine);

            return sb.ToString();
        }



        /// <summary>
        /// Stack delle chiamate delle funzioni
        /// </summary>
        private static bool IsMethodToBeIncluded(StackFrame p_StackMethod)
        {
            // Only frames whose declaring type is exactly Logger are dropped; frames from
            // MessageBoxWindow or any other type are kept.
            if (p_StackMethod.GetMethod().DeclaringType == typeof(Logger))
            {
                return false;
            }
            return true;
        }



        private static string MethodCallLog(StackFrame p_MethodCall)
        {
            StringBuilder sb = new StringBuilder();

            MethodBase mb = p_MethodCall.GetMethod();
            sb.Append(mb.DeclaringType.ToString());
            sb.Append(".");
            sb.Append(p_MethodCall.GetMethod().Name);
            ParameterInfo[] pars = mb.GetParameters();

            sb.Append("(");
            for (int i = 0; i < pars.Length; i++)
            {
                if (i > 0)
                    sb.Append(", ");

                ParameterInfo par = pars[i];
                sb.Append(par.ParameterType.Name);
                sb.Append(" ");
                sb.Append(par.Name);
            }
            sb.Append(")");

            // GetFileName is null without debug symbols, and then the whole location part is left
            // out.
            string fileName = p_MethodCall.GetFileName();
            if (!String.IsNullOrEmpty(fileName))
            {
                sb.Append(" in ");
                sb.Append(fileName);
                sb.Append(": line ");
                sb.Append(p_MethodCall.GetFileLineNumber().ToString());
            }

            return sb.ToString();
        }



        /// <summary>
        /// Sends the report as one mail with UserName and content below a system summary; any
        /// exception raised while building it or starting the send is swallowed, so the caller
        /// never sees a failure.
        /// </summary>
        public static void SendMail(string title, string content)
        {
            try
            {

                System.Net.Mail.SmtpClient smtp = new System.Net.Mail.SmtpClient();
                smtp.Port = 587;//port 25 classic ,587 SSL
                smtp.Host = "smtp.mailhost.example";
                smtp.EnableSsl = true;
                smtp.Timeout = 20000;
                smtp.DeliveryMethod = System.Net.Mail.SmtpDeliveryMethod.Network;
                smtp.UseDefaultCredentials=false;
                smtp.Credentials = new System.Net.NetworkCredential("postmaster@mailhost.example", "<SMTP_PASSWORD>");

                StringBuilder sb = new StringBuilder();
                sb.AppendLine("-------------------PREAMBOLO-------------------");
                // ReadInstalledVersion may itself show an error dialog or write a CRITICAL log
                // entry before the mail is built.
                sb.AppendLine("Histra Ver. " + ReadInstalledVersion() + " Log File.");
                sb.AppendLine("In questo file sono riportate tutte le operazioni più critiche eseguite dall'applicazione");
                sb.AppendLine("------------INFORMAZIONI DI SISTEMA------------");
                sb.AppendLine("Nome Utente:                " + System.Environment.UserName);
                sb.AppendLine("Machine Name:               " + System.Environment.MachineName);
                sb.AppendLine("OS Version:                 " + System.Environment.OSVersion.VersionString);
                sb.AppendLine("Numero di processori:       " + Environment.ProcessorCount.ToString());
                // SystemPageSize is the size of one memory page in bytes.
                sb.AppendLine("Memoria per file di paging: " + Environment.SystemPageSize.ToString());
                sb.AppendLine("CLR Version:                " + Environment.Version.ToString());
                sb.AppendLine("Working set del processo:   " + Environment.WorkingSet.ToString());
                // Time in UTC, unlike the local time in Init's header.
                sb.AppendLine("Date:                       " + DateTime.UtcNow.ToString());
                sb.AppendLine("-------------------INIT------------------------");
                sb.AppendLine("Info:");
                sb.AppendLine(_userName);
                //mail
                sb.AppendLine("Content:");
                sb.AppendLine(content);
                System.Net.Mail.MailMessage message = new System.Net.Mail.MailMessage("postmaster@mailhost.example", "postmaster@mailhost.example", "LogHistra: " + title, sb.ToString());
                message.BodyEncoding = System.Text.Encoding.UTF8;
                message.DeliveryNotificationOptions = System.Net.Mail.DeliveryNotificationOptions.OnFailure;
                // SendAsync returns at once; the outcome is reported through the SmtpClient's
                // SendCompleted event rather than by an exception here, and true is only the user
                // token.
                smtp.SendAsync(message, true);
            }
            catch
            {
            }
        }


        // GetInstalledVersion 
        private static string GetInstalledVersion(string c_name)
        {

            try
            {
                // Scans every subkey of the uninstall key in the default registry view, then under
                // Wow6432Node, and returns the DisplayVersion of the first entry whose DisplayName
                // equals c_name ignoring case.
                string keyName = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";

                RegistryKey key = Registry.LocalMachine.OpenSubKey(keyName);
                if (key != null)
                {
                    foreach (
                        RegistryKey subkey in
                            key.GetSubKeyNames().Select(subKeyName => key.OpenSubKey(subKeyName)))
                    {
                        string displayName = subkey.GetValue("DisplayName") as string;
                        if (displayName != null && displayName.Equals(c_name, StringComparison.OrdinalIgnoreCase))
                            return subkey.GetValue("DisplayVersion") as string;
                    }
                    key.Close();
                }


                keyName = @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall";

                key = Registry.LocalMachine.OpenSubKey(keyName);
                if (key != null)
                {
                    foreach (
                        RegistryKey subkey in
                            key.GetSubKeyNames().Select(subKeyName => key.OpenSubKey(subKeyName)))
                    {
                        string displayName = subkey.GetValue("DisplayName") as string;
                        if (displayName != null && displayName.Equals(c_name, StringComparison.OrdinalIgnoreCase))
                            return subkey.GetValue("DisplayVersion") as string;
                    }
                    key.Close();
                }

            }
            catch (Exception ex)
            {
                // A failure while opening or reading a key shows a modal MessageBoxWindow, then
                // falls through to "0.0.0".
                MessageBoxWindow.Show("Error 200 GetInstalledVersion(): " + ex.Message, "Error");
            }

            // Reached when no entry matches in either key; "0.0.0" is the not-found value
            // ReadInstalledVersion tests for.
            return "0.0.0";
        }

        private static string ReadInstalledVersion()
        {
            // Only when the uninstall search yields "0.0.0" does it fall back to a Version value
            // under SOFTWARE, opened in the registry view matching the OS bitness, so a 32-bit
            // process on a 64-bit system still reads the 64-bit keys.
            string version = GetInstalledVersion("Histra");
            if (!version.Equals("0.0.0")) return version;

            try
            {
                var platform = Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32;
                using (RegistryKey ParentKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, platform))
                {
                    using (RegistryKey myKey = ParentKey.OpenSubKey(@"SOFTWARE"))
                    {
                        RegistryKey hswKeys = myKey.OpenSubKey(@"QuaviRo");
                        using (RegistryKey programKey = hswKeys.OpenSubKey(@"Histra"))
                        {
                            // GetValue returns the passed default when Version is absent, so
                            // version stays "0.0.0".
                            version = programKey.GetValue("Version", version).ToString();
                        }
                        hswKeys.Close();
                        myKey.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                // A missing subkey or any other failure is logged at CRITICAL level, which can
                // open the dialog, and the method still returns "0.0.0".
                Log(ex);
            }
            return version;
        }



        #endregion


        /// <summary>
        /// Classe per gestire il log a video
        /// </summary>
        public class MessageEventArgs : EventArgs
        {
            #region "//Proprieta'"
            /// <summary>
            /// Messaggio di log
            /// </summary>
            public string Message { get; set; }
            #endregion

            /// <summary>
            /// Costruttore della classe
            /// </summary>
            /// <param name="Message">Messaggio</param>
            public MessageEventArgs(string Message)
            {
                // Carries only the description; the level and time of the entry are not passed to
                // subscribers.
                this.Message = Message;
            }
        }

    }
}
