/*
 * Windows registry helpers and the update check for the installed application. WriteInstallDir
 * records the install folder under HKEY_LOCAL_MACHINE. The Program Files readers feed
 * ReadDrareVikManagerDir, which builds the path to the manager program that Update starts. The
 * update path runs from Update to CheckUpdate, which downloads a semicolon-separated version list
 * to a temp file via PoolAndDownloadFile and parses it in LoadCsv. LoadCsv compares the chosen
 * version with the installed one and, through CompareDateTime, the installed version's release
 * date with an allowed-update date. Errors are mostly logged and turned into false or null results
 * rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.IO;
using System.Net;

namespace UnityServiceClasses
{
    public static class UnityMainIdeUtility
    {
        #region [SCRITTURA E LETTURA REGISTRI DI WINDOWS]

        /// <summary>
        /// Scrive una stringa all'interno della chiave di registro LOCAL_MACHINE\SOFTWARE\HistraSoftware\Histra denominata InstallDir
        /// </summary>
        /// <returns>True se la chiave di registro specificata è stata impostata al valore specificato.</returns>
        public static bool WriteInstallDir()
        {
            // Needs write access to HKEY_LOCAL_MACHINE\SOFTWARE. Without it, opening or creating a
            // key throws, the user sees a message box, a mail is sent through the logger, and the
            // method returns false.
            bool result = false;
            var name = "Histra";
            try
            {
                String REG_KEY = name;
                // On a 64-bit OS the 64-bit view is opened explicitly, so a 32-bit process works
                // with the same key a 64-bit process sees rather than the redirected one.
                Microsoft.Win32.RegistryView regView = System.Environment.Is64BitOperatingSystem ? Microsoft.Win32.RegistryView.Registry64 : Microsoft.Win32.RegistryView.Registry32;
                using (Microsoft.Win32.RegistryKey localMachineX64View =
                    Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, regView))
                {
                    using (Microsoft.Win32.RegistryKey softwareLocalMachine = localMachineX64View.OpenSubKey("SOFTWARE", true))
                    {
                        // CreateSubKey opens the key when it already exists, so repeated calls
                        // just overwrite InstallDir.
                        using (Microsoft.Win32.RegistryKey kHistraSoftware = softwareLocalMachine.CreateSubKey("HistraSoftware", Microsoft.Win32.RegistryKeyPermissionCheck.ReadWriteSubTree))
                        {
                            using (Microsoft.Win32.RegistryKey kProductName = kHistraSoftware.CreateSubKey(REG_KEY, Microsoft.Win32.RegistryKeyPermissionCheck.ReadWriteSubTree))
                            {
                                // Stores the folder the running application was loaded from.
                                kProductName.SetValue("InstallDir", AppDomain.CurrentDomain.BaseDirectory);
                                kProductName.Close();
                            }

                            kHistraSoftware.Close();
                        }

                        softwareLocalMachine.Close();
                    }
                }

                result = true;
            }
            catch (Exception exc)
            {
                MessageBox.Show("HistraInit>WriteInstallDir():" + exc.Message);
                EventLoggerAndDebug.Logger.SendMail("HistraInit", exc.Message + " UnityMainIdeUtility>WriteInstallDir");
            }

            return result;
        }


        /// <summary>
        /// Legge una stringa nella chiave di registro LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion denominata ProgramFilesDir.
        /// Restituisce la stringa in esso contenuta.
        /// </summary>
        /// <returns>Se la chiave di registro non è stata impostata ritorna Null</returns>
        public static string ReadProgramFilesX64()
        {
            String result = null;
            try
            {
                // Same view choice as WriteInstallDir, so a 32-bit process reads the 64-bit values
                // on a 64-bit OS.
                Microsoft.Win32.RegistryView regView = System.Environment.Is64BitOperatingSystem ? Microsoft.Win32.RegistryView.Registry64 : Microsoft.Win32.RegistryView.Registry32;
                using (Microsoft.Win32.RegistryKey localMachineX64View =
                    Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, regView))
                {
                    // GetValue is given result, still null here, as its default, so a missing
                    // value leaves result null. A missing CurrentVersion key leaves rk null; the
                    // call then throws, and the catch logs it and returns null.
                    using (Microsoft.Win32.RegistryKey rk = localMachineX64View.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion"))
                        if (rk.GetValue("ProgramFilesDir", result) != null)
                            result = rk.GetValue("ProgramFilesDir", result).ToString();
                }
            }
            catch (Exception exc)
            {
                EventLoggerAndDebug.Logger.Log(exc, EventLoggerAndDebug.DebugLevel.Serious);
            }

            return result;
        }

        /// <summary>
        /// Legge una stringa nella chiave di registro LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion denominata ProgramFilesDir (x86).
        /// Restituisce la stringa in esso contenuta.
        /// </summary>
        /// <returns>Se la chiave di registro non è stata impostata ritorna Null</returns>
        public static string ReadProgramFilesX86()
        {
            String result = null;
            try
            {
                Microsoft.Win32.RegistryView regView = System.Environment.Is64BitOperatingSystem ? Microsoft.Win32.RegistryView.Registry64 : Microsoft.Win32.RegistryView.Registry32;
                using (Microsoft.Win32.RegistryKey localMachineX64View =
                    Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, regView))
                {
                    // Same lookup for the "(x86)" Program Files value, with the same null results
                    // when the key or value is missing.
                    using (Microsoft.Win32.RegistryKey rk = localMachineX64View.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion"))
                        if (rk.GetValue("ProgramFilesDir (x86)", result) != null)
                            result = rk.GetValue("ProgramFilesDir (x86)", result).ToString();
                }
            }
            catch (Exception exc)
            {
                EventLoggerAndDebug.Logger.Log(exc, EventLoggerAndDebug.DebugLevel.Serious);
            }

            return result;
        }
        #endregion [SCRITTURA E LETTURA REGISTRI DI WINDOWS]

        #region [SCRITTURA E LETTURA REGISTRI DI "INTERSCAMBIO" TRA HISTRA E IL GESTORE]
        public static string ReadDrareVikManagerDir()
        {
            // A null from ReadProgramFilesX86 concatenates as empty, so the result is never null
            // or empty. It becomes the relative path "\DrareVik\DrareVik Manager\".
            return ReadProgramFilesX86() + "\\DrareVik\\DrareVik Manager\\";
        }
        #endregion [SCRITTURA E LETTURA REGISTRI DI "INTERSCAMBIO" TRA HISTRA E IL GESTORE]

        #region [UPDATE]
        /// <summary>
        /// Convenience overload. An empty allowed-update date makes LoadCsv skip the date check,
        /// and the resulting UpdateNotAllowed is discarded.
        /// </summary>
        public static bool CheckUpdate(out string lastVersion, bool silent, out bool isUpdated)
        {
            System.Nullable<bool> UpdateNotAllowed;
            return CheckUpdate(out lastVersion, silent, out isUpdated, String.Empty, out UpdateNotAllowed);
        }

        public static bool CheckUpdate(out string lastVersion, bool silent, out bool isUpdated,
           string UpdateAllow, out System.Nullable<bool> UpdateNotAllowed)
        {
            // All outputs are set before the try, so every return leaves them defined: no version,
            // not updated, date check not run. This includes the early return for a missing URL.
            bool result = false;
            isUpdated = false;
            lastVersion = "";
            UpdateNotAllowed = null;
            try
            {
                // Without a connection nothing is downloaded, and false is returned with the
                // defaults above.
                if (CheckForInternetConnection())
                {
                    //download del file InfoVersion.csv
                    EventLoggerAndDebug.Logger.Log("CheckUpdate(): Step1", EventLoggerAndDebug.DebugLevel.Useful);
                    // GetTempPath already ends with a separator, so the file lands in a fixed
                    // subfolder of the user's temp directory.
                    string _pathInfoVersion = Path.GetTempPath() + "HistraDownloader" + "\\" + "InfoVersion.csv";
                    if (!Directory.Exists(Path.GetDirectoryName(_pathInfoVersion)))
                        Directory.CreateDirectory(Path.GetDirectoryName(_pathInfoVersion));
                    if (File.Exists(_pathInfoVersion))
                    {
                        EventLoggerAndDebug.Logger.Log("Delete file in UnityMainIdeUtility>CheckUpdate(): " + _pathInfoVersion, EventLoggerAndDebug.DebugLevel.Useful);
                        File.Delete(_pathInfoVersion);
                    }
                    string UrlInfoVersionCSV = UtilityLibrary.Software.GetUrlInfoVersionCSV();
                    // An empty or missing URL ends the check with false before any download.
                    if (String.IsNullOrEmpty(UrlInfoVersionCSV)) return false;
                    EventLoggerAndDebug.Logger.Log("CheckUpdate(): Step2", EventLoggerAndDebug.DebugLevel.Useful);
                    //scarico da internet il file delle versioni
                    PoolAndDownloadFile(UrlInfoVersionCSV, _pathInfoVersion);
                    EventLoggerAndDebug.Logger.Log("CheckUpdate(): Step3", EventLoggerAndDebug.DebugLevel.Useful);
                    // True here when the version chosen from the list is newer than the installed
                    // one.
                    result = LoadCsv(_pathInfoVersion, out lastVersion, UpdateAllow, out UpdateNotAllowed);
                    EventLoggerAndDebug.Logger.Log("CheckUpdate(): Step4", EventLoggerAndDebug.DebugLevel.Useful);

                    // In silent mode the result is only whether a newer version exists, and
                    // isUpdated stays false. Otherwise the user decides. For a newer version,
                    // result becomes the answer to the update prompt. When none is newer,
                    // isUpdated is set and result becomes the answer to the reinstall prompt, so a
                    // Yes still returns true.
                    if (!silent)
                    {
                        if (result)
                        {
                            result = EventLoggerAndDebug.MessageBoxWindow.Show("A new version (" + lastVersion + ") is available. Do you want to update Histra?",
                                UtilityLibrary.Software.NameHiStrA, MessageBoxButton.YesNo,
                                MessageBoxImage.Information) == MessageBoxResult.Yes;
                        }
                        else
                        {
                            isUpdated = true;
                            result = EventLoggerAndDebug.MessageBoxWindow.Show("Histra version (" + lastVersion + ") is updated. Do you want to reinstall Histra?",
                                UtilityLibrary.Software.NameHiStrA, MessageBoxButton.YesNo,
                                MessageBoxImage.Information) == MessageBoxResult.Yes;
                        }
                    }
                    // La gestione della visibilità delle franchigie e del messaggio di avviso Aggiornamento consigliato / obbligatorio viene gestita a monte in MainWindow.CheckUpdate()
                }
                else
                {
                    EventLoggerAndDebug.Logger.Log("CheckUpdate(): Internet connection is not available", EventLoggerAndDebug.DebugLevel.Useful);
                }
            }
            catch (Exception exc)
            {
                // Exceptions are logged, and the result reached so far is returned.
                EventLoggerAndDebug.Logger.Log(exc, "Error in CheckUpdate()", EventLoggerAndDebug.DebugLevel.Important);
            }

            return result;
        }

        /// <summary>
        /// restituisce true se la connesione ad Internet è disponibile
        /// </summary>
        /// <returns></returns>
        public static bool CheckForInternetConnection()
        {
            return UtilityLibrary.Software.CheckForInternetConnection();
        }

        /// <summary>
        /// Scarica il file indicato da url e lo salva in filePath
        /// </summary>
        /// <param name="url"></param>
        /// <param name="filePath"></param>
        private static void PoolAndDownloadFile(string url, string filePath)
        {
            Uri uri = new Uri(url);
            WebClient client = new WebClient();
            byte[] downBytes = client.DownloadData(uri);
            //gestione del caso di scarico dati da Internet fallito [=0]
            int attempts = 0;
            // Only an empty body triggers retries: up to five more requests two seconds apart, so
            // at most six downloads and about ten seconds of waiting. Network errors thrown by
            // DownloadData are not retried and propagate to the caller.
            while (downBytes.Length == 0 && attempts < 5)
            {
                attempts++;
                System.Threading.Thread.Sleep(2000);
                downBytes = client.DownloadData(uri);
            }
            if (downBytes.Length == 0)
                throw new WebException("Empty response downloading " + url);

            // FileMode.Create replaces any existing file of that name.
            FileStream fs = System.IO.File.Open(filePath, FileMode.Create);
            fs.Write(downBytes, 0, downBytes.Length);
            // Clean up the file stream.
            fs.Close();
        }

        /// <summary>
        /// Carica i dati del csv contente l'elenco delle versioni  e ritorna True se ci sono nuovi aggiornamenti
        /// </summary>
        /// <param name="_pathInfoVersion"></param>
        /// <param name="lastVersion"></param>
        /// <returns></returns>
        private static bool LoadCsv(string _pathInfoVersion, out string lastVersion, string UpdateAllow,
            out System.Nullable<bool> UpdateNotAllowed)
        {
            // A six-character allowed date gets the prefix "20", giving the eight characters of
            // the yyyyMMdd format used below. UpdateAllow must not be null, because Length is read
            // before the try.
            if (UpdateAllow.Length == 6) UpdateAllow = "20" + UpdateAllow;
            
            string currentVersion = UtilityLibrary.Software.ReadInstalledVersion();
            string lastVersionReleaseDate = "";
            lastVersion = "";
            UpdateNotAllowed = null;
            bool result = false;
            try
            {
                using (StreamReader textReader = new StreamReader(_pathInfoVersion))
                {
                    string line = null;
                    bool first = true;
                    string[] columns = null;
                    string field = "", version = "";
                    List<string> versions = new List<string>();

                    while ((line = textReader.ReadLine()) != null)
                    {
                        string[] splitted = line.Split(new char[] { ';' });
                        // The first line is the header, and its cells give the column name for
                        // each position in later rows.
                        if (first) //primo giro
                        {
                            columns = new string[splitted.Count()];
                            Array.Copy(splitted, columns, splitted.Count());
                            first = false;
                        }
                        else
                        {
                            //devo fare un lavoro che mi permette di distinguere tutti i pezzi che mi interessano (separati dalle ';')
                            for (int j = 0; j < splitted.Count(); j++)
                            {
                                // Empty cells are skipped, so a row with an empty Version cell
                                // keeps the version read from an earlier row. A row with more
                                // cells than the header makes columns[j] throw; the outer catch
                                // handles it, and the parse ends there.
                                if (splitted[j] != "")
                                {
                                    field = columns[j];
                                    if (field.Equals("Version"))
                                    {
                                        version = splitted[j];
                                    }
                                    else if (field.Equals("Date"))
                                    {
                                        // A date is recorded only for the row whose version equals
                                        // the installed one, so lastVersionReleaseDate ends up as
                                        // the installed version's release date. The Version cell
                                        // must come before Date in the row for the match to use
                                        // that row's version.
                                        if (version.Equals(currentVersion))
                                        {
                                            lastVersionReleaseDate = splitted[j];
                                        }
                                    }
                                    else if (field.Equals("Permission"))
                                    {
                                        try
                                        {
                                            // Permission is read as an integer enum value. All
                                            // always lists the version, the developer and tester
                                            // values list it only when OneOfUs is true, and any
                                            // other value leaves it out. A non-numeric cell is
                                            // logged, and that row's version is not listed.
                                            UtilityLibrary.Tipi.PermissionEnum permissionEnum = (UtilityLibrary.Tipi.PermissionEnum)Convert.ToInt32(splitted[j]);
                                            switch (permissionEnum)
                                            {
                                                case UtilityLibrary.Tipi.PermissionEnum.All:
                                                    versions.Add(version);
                                                    break;
                                                case UtilityLibrary.Tipi.PermissionEnum.OnlyDeveloper:
                                                case UtilityLibrary.Tipi.PermissionEnum.OnlyTester:
                                                    if (UtilityLibrary.Ordering.OneOfUs())
                                                        versions.Add(version);
                                                    break;
                                                default:
                                                    break;
                                            }
                                        }
                                        catch (Exception exc)
                                        {
                                            EventLoggerAndDebug.Logger.Log(exc, "Error 200 in LoadCsv(), Versions.Count()=" + versions.Count.ToString() +
                                                ", splitted[j]=" + splitted[j], EventLoggerAndDebug.DebugLevel.Useful);
                                        }
                                    }
                                }
                            }

                            //if  per stabilire la versione massima proposta dallo script
                            if (versions.Count() > 0)
                            {
                                lastVersion = versions.Last();
                                result = CompareVersion(lastVersion);
                                if (!result) lastVersion = UtilityLibrary.Software.ReadInstalledVersion();
                            }
                        }
                    }
                }

                // The date check runs only outside the Maintenance edition, when the installed
                // version's row had a date and an allowed date was given. Otherwise
                // UpdateNotAllowed stays null.
                if ((UtilityLibrary.Ordering.Version != UtilityLibrary.Tipi.VersionCodeEnum.Maintenance) &&
                    (!String.IsNullOrEmpty(lastVersionReleaseDate)) && (!String.IsNullOrEmpty(UpdateAllow)))
                {
                    string UpdateAllowFormat;
                    // The allowed date's format depends on activation: dd/MM/yyyy when activated,
                    // yyyyMMdd otherwise. Release dates in the list are always dd/MM/yyyy. A date
                    // that does not match throws, and the outer catch leaves UpdateNotAllowed null
                    // while keeping the result.
                    if (UtilityLibrary.Ordering.IsActiveted)
                        UpdateAllowFormat = "dd/MM/yyyy";
                    else
                        UpdateAllowFormat = "yyyyMMdd";
                    DateTime UpdateAllowDateTime = DateTime.ParseExact(UpdateAllow, UpdateAllowFormat,
                        System.Globalization.CultureInfo.InvariantCulture);
                    DateTime lastVersionReleaseDateTime = DateTime.ParseExact(lastVersionReleaseDate, "dd/MM/yyyy",
                        System.Globalization.CultureInfo.InvariantCulture);
                    // True when the installed version was released after the allowed date.
                    UpdateNotAllowed = CompareDateTime(lastVersionReleaseDateTime, UpdateAllowDateTime);
                }
            }
            catch (Exception exc)
            {
                // Parse failures are logged, and the version and result reached before the failure
                // are returned.
                EventLoggerAndDebug.Logger.Log(exc, "Error 100 in LoadCsv()", EventLoggerAndDebug.DebugLevel.Serious);
            }

            return result;            
        }

        /// <summary>
        /// Confronta due date e restituisce true se DateTime1>DateTime2,
        /// e restituisce false se date uguali o se DateTime1 è minore di DateTime2.
        /// </summary>
        /// <param name="DateTime1"></param>
        /// <param name="DateTime2"></param>
        /// <returns></returns>
        public static bool CompareDateTime(DateTime DateTime1, DateTime DateTime2)
        {
            bool result = false;

            try
            {
                // Only DateTime1 is converted to UTC, with a value of unspecified kind treated as
                // local time; DateTime2 is used as is. Example: two equal midnights compared at
                // UTC+2 turn DateTime1 into 22:00 of the previous day, so the result is false. At
                // UTC-5 it becomes 05:00 and the result is true.
                DateTime dt1_ = System.TimeZone.CurrentTimeZone.ToUniversalTime(DateTime1);
                int res = dt1_.CompareTo(DateTime2);
                if (res < 0)
                { result = false; }
                else if (res == 0)
                { result = false; }
                else
                { result = true; }

                return result;
            }
            catch (Exception)
            {
                // Any exception, such as a conversion outside the DateTime range, yields false.
                return false;
            }
        }

        /// <summary>
        /// Confronta la versione indicata con la versione installata
        /// </summary>
        /// <param name="NewPackageVersion"></param>
        /// <returns></returns>
        internal static bool CompareVersion(string NewPackageVersion)
        {
            // Compares the given version with the installed one; LoadCsv treats true as a newer
            // version being available.
            string CurrentVersion = UtilityLibrary.Software.ReadInstalledVersion();

            return UtilityLibrary.Software.CompareVersion(NewPackageVersion, CurrentVersion);
        }

        /// <summary>
        /// Verifica la presenza di aggiornamenti e avvia il programma di aggiornamento
        /// </summary>
        public static bool Update(bool silent, out string lastVersion, out bool isUpdated)
        {
            // Goes on only when CheckUpdate returns true. That means a newer version in silent
            // mode, or a Yes to the update or reinstall prompt otherwise.
            if (CheckUpdate(out lastVersion, silent, out isUpdated))
            {
                string p = ReadDrareVikManagerDir();
                // ReadDrareVikManagerDir never returns an empty string, so this else branch cannot
                // be reached. A missing registry value shows up instead as a failed File.Exists on
                // the relative path.
                if (p != string.Empty)
                {
                    p += "DrareVikManager.exe";
                    // The manager is started only if its executable exists, and true is returned
                    // right after starting it.
                    if (File.Exists(p))
                    {
                        UtilityLibrary.Software.StartProgram(Path.GetFileName(p), Path.GetDirectoryName(p), false, string.Empty);
                        return true;
                    }
                    EventLoggerAndDebug.Logger.Log("Unable to find DrareVikManager.exe in " + Path.GetDirectoryName(p),
                        EventLoggerAndDebug.DebugLevel.Serious);
                    return false;
                }
                else
                {
                    EventLoggerAndDebug.Logger.Log("Unable to find path of DrareVikManager.exe in windows registry",
                        EventLoggerAndDebug.DebugLevel.Serious);
                    return false;
                }
            }
            return false;
        }
        #endregion [UPDATE]
    }
}
