using System;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text.RegularExpressions;
using System.Windows;

using EventLoggerAndDebug;

namespace UtilityLibrary.IO
{
    /// <summary>
    /// Static helpers for the session folder in the temp directory and for naming, creating,
    /// copying and deleting result files and folders. Most methods catch every exception and report
    /// it through a bool return, a log entry or a message box instead of throwing.
    /// </summary>
    public static class MVCManager
    {
        /// <summary>
        /// Relative default used until Init runs. Every path built from it then points under the
        /// current working directory rather than the temp folder.
        /// </summary>
        static private string _activeDir = @".\Sessions";
        public static string BaseDir = AppDomain.CurrentDomain.BaseDirectory;

        public static void Init(DefaultValues.ProjectType projectType)
        {
            try
            {
                // GetTempPath ends with a directory separator, so plain concatenation yields
                // "<temp>\Histra" without a doubled slash. The projectType argument does not
                // change the result.
                _activeDir = Path.GetTempPath() + "Histra";
            }
            catch (Exception)
            {
                Logger.Log("Error in MVCManager>Init: ", DebugLevel.Exception);
            }
        }


        public static void InitSessionDir(out string _SessionDirPathRelative, out string _SessionDirPathAbsolute)
        {

            // Init runs on every call, so _activeDir is reset to the temp-based folder before the
            // session name is appended.
            Init(DefaultValues.ProjectType.Histra);

            // The session folder is named after the current second. Two sessions started within
            // the same second get the same folder.
            _SessionDirPathRelative = GetTimestamp();

            // Creare la directory del progetto corrente attraverso la directory della sessione e il nome del progetto
            MVCManager.CreateSessionDirectory(_SessionDirPathRelative);

            // Ricavare il percorso completo della directory del progetto
            _SessionDirPathAbsolute = MVCManager.GetCompletePath(_SessionDirPathRelative);

        }


        /// <summary>
        /// Returns the current timestamp that identifies a personal project.
        /// </summary>
        /// <returns></returns>
        public static string GetTimestamp()
        {
            // The "s" format gives a sortable local time such as 2020-03-05T14:07:09. Stripping
            // the colons gives 2020-03-05T140709, which is valid as a folder name on Windows.
            return Regex.Replace(string.Format("{0:s}", DateTime.Now).ToString(), "[:]", "");
        }

        /// <summary>
        /// Returns the complete path (from the session directory to the project directory)
        /// </summary>
        /// <param name="dirname"></param>
        /// <returns></returns>
        public static string GetCompletePath(string dirname)
        {
            // Joined as CreateSessionDirectory joins it (Path.Combine), so it is the folder made
            // there on any system.
            return Path.Combine(_activeDir, dirname);
        }

        /// <summary>
        /// Returns true only when the folder was newly requested. It returns false when a file with
        /// that path exists or when creation throws, and the error is logged, not rethrown.
        /// </summary>
        public static bool CreateSessionDirectory(string dirName)
        {
            bool OperationSuccesfull = false;
            try
            {
                string path = System.IO.Path.Combine(_activeDir, dirName);

                // Only a file of the same name blocks creation. An existing directory passes this
                // check, and CreateDirectory then succeeds without error.
                if (!File.Exists(path))
                {
                    Directory.CreateDirectory(path);
                    OperationSuccesfull = true;
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex, DebugLevel.Exception);
                Logger.Log("Error in MVCManager>CreateSubDirectory: " + ex.Message, DebugLevel.Exception);
            }
            return OperationSuccesfull;
        }

        /// <summary>
        /// Function that check accessebility of a directory
        /// </summary>
        /// <param name="directoryPath"></param>
        /// <returns></returns>
        public static bool HaveRightToWrite(string directoryPath)
        {
            bool isWriteAccess = false;
            try
            {
                // Reads the directory ACL including inherited rules and resolves identities to
                // security identifiers. This throws when the path does not exist or the ACL cannot be
                // read.
                var axsRules = System.IO.Directory.GetAccessControl(directoryPath).GetAccessRules(true, true, typeof(SecurityIdentifier));
                WindowsIdentity currentUser = WindowsIdentity.GetCurrent();
                bool isWriteDenied = false;
                foreach (System.Security.AccessControl.FileSystemAccessRule rule in axsRules)
                {
                    // Only rules granting or denying write data to the current user or one of its
                    // groups are considered. A matching Deny rule takes precedence over any Allow.
                    SecurityIdentifier sid = rule.IdentityReference as SecurityIdentifier;
                    if (sid == null || (!sid.Equals(currentUser.User) && (currentUser.Groups == null || !currentUser.Groups.Contains(sid))))
                    {
                        continue;
                    }
                    if ((rule.FileSystemRights & FileSystemRights.WriteData) != FileSystemRights.WriteData)
                    {
                        continue;
                    }
                    if (rule.AccessControlType == AccessControlType.Deny)
                    {
                        isWriteDenied = true;
                    }
                    else if (rule.AccessControlType == AccessControlType.Allow)
                    {
                        isWriteAccess = true;
                    }
                }
                if (isWriteDenied)
                {
                    isWriteAccess = false;
                }
            }
            catch (UnauthorizedAccessException)
            {
                isWriteAccess = false;
            }
            catch (Exception)
            {
                isWriteAccess = false;
            }
            return isWriteAccess;
        }

        /// <summary>
        /// Restituisce il nome del file dei risultati dell'analisi
        /// </summary>
        /// <param name="AnalysisName"></param>
        /// <param name="Combination"></param>
        /// <param name="IsFormatHrr"></param>
        /// <returns></returns>
        public static string GetFileCsvResultName(string AnalysisName, int Combination, bool IsFormatHrr, int idFile = 0)
        {
            string FileName = AnalysisName.Replace(' ', '_') + "@" + Combination.ToString();

            // An idFile of zero or below leaves the id out of the name entirely.
            if (idFile > 0)
            {
                FileName += "@" + idFile.ToString();
            };

            if (IsFormatHrr)
            {
                return FileName + ".hrr";
            }
            else
            {
                return FileName + ".hrs";
            }
        }

        /// <summary>
        /// Restituisce il percorso della directory di salvataggio dei file dello scenario, dato il file utente
        /// </summary>
        /// <param name="userFilePathAndName"></param>
        /// <returns></returns>
        /// <remarks></remarks>
        public static string CreateResultsDirectory(string UserFilePathAndName)
        {
            string directory = GetDBresults(UserFilePathAndName);
            CreateDirectory(directory);
            return directory;
        }

        /// <summary>
        /// Restituisce il percorso della cartella di tipo Results del DB dell'utente. 
        /// </summary>
        /// <param name="UserFilePathAndName"></param>
        /// <returns></returns>
        /// <remarks></remarks>
        public static string GetDBresults(string UserFilePathAndName)
        {
            // A null or empty input returns "" instead of a path, so callers must handle the empty
            // result.
            if (String.IsNullOrEmpty(UserFilePathAndName)) { return ""; }
            // The folder sits next to the user file and takes its name without the extension plus
            // ".Results". For example C:\p\a.ufs gives C:\p\a.Results.
            return Path.Combine(Path.GetDirectoryName(UserFilePathAndName), Path.GetFileNameWithoutExtension(UserFilePathAndName) + ".Results");
        }

        /// <summary>
        /// Return the CSV path to save all the result of the analysis
        /// </summary>
        /// <param name="UserFilePathAndName"></param>
        /// <returns></returns>
        /// <remarks></remarks>
        public static string GetResultsDirectoryCSV(string UserFilePathAndName)
        {
            if (String.IsNullOrEmpty(UserFilePathAndName)) { return ""; }
            // DefaultValues.ResultDirectory is inserted between the parent folder and the file
            // name without a separator. Any backslash must therefore come from that value.
            return Path.GetDirectoryName(UserFilePathAndName) + DefaultValues.ResultDirectory + Path.GetFileNameWithoutExtension(UserFilePathAndName).Replace(" ", @"_");
        }

        /// <summary>
        /// Create a directory
        /// </summary>
        /// <param name="newPath"></param>
        /// <returns>True if no exception is raised</returns>
        /// <remarks></remarks>
        /// <summary>The error box stands in its own method, so that the callers load where WPF cannot (Mono).</summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static void ShowError(string message)
        {
            MessageBoxWindow.Show(message, Software.NameHiStrA, MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
        }

        public static bool CreateDirectory(string newPath)
        {
            bool responce = false;
            try
            {
                // An existing directory does not block creation, since CreateDirectory on it
                // succeeds. Errors are shown to the user in a message box instead of the log, so
                // this must run on a thread that can show WPF windows.
                if (!File.Exists(newPath))
                {
                    Directory.CreateDirectory(newPath);
                    responce = true;
                }
            }
            catch (Exception ex)
            {
                ShowError("Error in MVCManager>CreateDirectory: " + ex.Message);
            }

            return responce;

        }

        /// <summary>
        /// Copia il file da "sourcefile" a "destFile"
        /// </summary>
        /// <param name="sourcefile"></param>
        /// <param name="destFile"></param>
        /// <param name="overwrite"></param>
        /// <returns></returns>
        /// <remarks></remarks>
        public static bool CopyFile(string sourcefile, string destFile, bool overwrite = true)
        {
            bool responce = true;
            try
            {
                // When the destination exists and overwriting is off, the method returns true
                // without copying. The existing file counts as success.
                if (File.Exists(destFile) && !overwrite) { return responce; }
                File.Copy(sourcefile, destFile, overwrite);
                // Rimuove l'eventuale attributo ReadOnly
                FileInfo info = new FileInfo(destFile);
                if (info.IsReadOnly)
                {
                    info.IsReadOnly = false;
                }
            }
            catch (Exception ex)
            {
                ShowError("Error in MVCManager>CopyFile: sourcefile=" + sourcefile + ", destFile=" + destFile + ex.Message);
                responce = false;
            }
            return responce;
        }

        /// <summary>
        /// Delete a directory, returnign true on success, false otherwise
        /// </summary>
        /// <param name="PathOfDirectoryToDelete">Path of the directory to delete</param>
        /// <returns></returns>
        /// <remarks></remarks>
        public static bool DeleteDirectory(string PathOfDirectoryToDelete)
        {
            bool responce = false;
            try
            {
                if (Directory.Exists(PathOfDirectoryToDelete))
                {
                    // Deletes recursively, including all files and subfolders. A missing directory
                    // returns false without raising an error.
                    Directory.Delete(PathOfDirectoryToDelete, true);
                    responce = true;
                }
            }
            catch (Exception ex)
            {
                Logger.Log("Error in MVCManager>DeleteDirectory: " + PathOfDirectoryToDelete + @", ", DebugLevel.Exception);
            }

            return responce;
        }

        /// <summary>
        /// Delete the subdirectories inside the directory passed as parameters
        /// </summary>
        /// <param name="SessionDir"></param>
        /// <returns>True on success, False otherwise</returns>
        /// <remarks></remarks>
        public static bool DeleteSubDirectories(string SessionDir)
        {
            // Risale alla directory superiore
            SessionDir = SessionDir + "\\..\\";
            string[] DirName = null;
            bool responce = true;
            // This call is outside the try block, so a missing or unreadable parent directory
            // throws to the caller.
            DirName = Directory.GetDirectories(SessionDir);
            try
            {
                int index = 0;
                for (index = 0; index < DirName.Length; index++)
                {
                    // DeleteDirectory catches its own errors. A single failure clears the result,
                    // but the loop still goes on to the remaining folders.
                    responce &= DeleteDirectory(DirName[index]);
                }
            }
            catch (Exception ex)
            {
                responce = false;
                Logger.Log(ex, DebugLevel.Exception);
                Logger.Log("Error in MVCManager>DeleteSessionDirectories: " + ex.Message, DebugLevel.Exception);
                // The folders that remain after the failure are listed in the log to help diagnose
                // the error.
                DirName = Directory.GetDirectories(SessionDir);
                for (int i = 0; i < DirName.Length; i++)
                {
                    Logger.Log("Directory: " + DirName[i], DebugLevel.Exception);
                }
            }

            return responce;
        }

        /// <summary>
        /// Delete the result directory of the analysis
        /// 
        /// </summary>
        /// <param name="UserFilePathAndName"> One_Line diag_name.ufs</param>
        /// <returns></returns>
        /// <remarks></remarks>
        public static bool DeleteResultAnalysisInUserDirectory(string UserFilePathAndName)
        {
            bool responce = true;
            try
            {
                string dirResult = GetDBresults(UserFilePathAndName);
                if (Directory.Exists(dirResult))
                {
                    // The whole ".Results" folder is removed recursively. A missing folder still
                    // returns true.
                    Directory.Delete(dirResult, true);
                }
            }
            catch (Exception) { responce = false; }
            return responce;
        }
    }
}
