/*
 * Packs files into uncompressed zip archives and extracts them, reporting progress as fractions
 * from 0 to 1 and status text through two events. The session-directory overloads of CreateZip
 * pick the files and pass them to the array overload, which deletes any old archive and saves a
 * new one. The six-argument overload splits matching CSV files across several archives when the
 * directory's total size exceeds maxSizeZipFile. OpenZip extracts entries but skips any that would
 * land outside the target directory.
 */
using Ionic.Zip;
using System;
using System.Linq;



using System.IO;
using Ionic.Zlib;
using UtilityLibrary.IO;

namespace ZipLibrary
{
    public class Zipper
    {
        /// <summary>
        /// Size limit in bytes (10^9). It is used only to work out how many archives the splitting
        /// overload writes.
        /// </summary>
        long maxSizeZipFile = 1000 * 1000 * 1000;

        #region log and progress
        public delegate void LogEventHandler(string val);
        public event LogEventHandler LogEvent;

        private void SendLog(string txt)
        {
            if (LogEvent != null)
            {
                LogEvent(txt);
            }
        }

        public delegate void ProgressEventHandler(double val);
        public event ProgressEventHandler ProgressEvent;

        private void SendProgress(double val)
        {
            if (ProgressEvent != null)
            {
                ProgressEvent(val);
            }
        }
        #endregion

        public void CreateZip(String _pathZipFile, String[] _files)
        {
            if (File.Exists(_pathZipFile))
            {
                File.Delete(_pathZipFile);
            }

            //add files
            using (var zip = new ZipFile(_pathZipFile))
            {
                zip.AddProgress += zip_AddProgress;
                // Files are stored without compression. Zip64 lets an archive go beyond classic
                // zip size limits only when it has to.
                zip.CompressionLevel = CompressionLevel.None;
                zip.UseZip64WhenSaving = Zip64Option.AsNecessary;
                zip.Comment = "This zip was created at " + System.DateTime.Now.ToString("G");
                // Passing false adds each file at the archive root, without its directory path.
                zip.AddFiles(_files, false, "");
                zip.Save();
            }
        }
       
        /// <summary>
        /// Last progress value sent. It is kept across every archive this instance writes.
        /// </summary>
        double oldValue = 0;
        void zip_AddProgress(object sender, AddProgressEventArgs e)
        {
            double perc = Convert.ToDouble(e.BytesTransferred) / Convert.ToDouble(e.TotalBytesToTransfer);
            // Rounding to one decimal means progress is raised only when the tenth changes. For
            // example, 0.43 and 0.38 both become 0.4, so only the first of them is reported.
            perc = Math.Round(perc, 1);
            if (perc != oldValue)
            {
                SendProgress(perc);
            }
            oldValue = perc;
        }

        public void OpenZip(String ExistingZipFile, String TargetDirectory)
        {
            try
            {
                // An empty target means the current directory. The trailing separator stops a
                // sibling folder such as "out2" from passing the prefix check meant for "out".
                string targetRoot = Path.GetFullPath(string.IsNullOrEmpty(TargetDirectory) ? "." : TargetDirectory);
                if (!targetRoot.EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    targetRoot += Path.DirectorySeparatorChar;
                }

                using (ZipFile zip = ZipFile.Read(ExistingZipFile))
                {
                    double maxCount = Convert.ToDouble(zip.Count);

                    double count = 0;

                    foreach (ZipEntry e in zip)
                    {
                        count++;
                        SendProgress(count / maxCount);
                        // The entry name is resolved against the root, so ".." segments are
                        // applied before the containment test.
                        string entryPath = Path.GetFullPath(Path.Combine(targetRoot, e.FileName));
                        if (!entryPath.StartsWith(targetRoot, StringComparison.OrdinalIgnoreCase))
                        {
                            SendLog("Skip file " + e.FileName + " outside Session Dir");
                            continue;
                        }
                        SendLog("Copy file " + e.FileName + " in Session Dir");
                        // Extraction goes to TargetDirectory as given, and existing files are
                        // replaced without asking.
                        e.Extract(TargetDirectory, ExtractExistingFileAction.OverwriteSilently);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure ends the whole extraction. It is reported only through the log, and
                // the caller gets no exception.
                SendLog("Open zip failed: " + ex.Message);
            }
           
        }

        public void CreateZip(String _SessionDirPathAbsolute, String _UserFilePathAndName)
        {
            

            // Only top-level files are collected, and any path containing "@" is left out.
            File.Delete(_UserFilePathAndName);

            string[] files = Directory.GetFiles(_SessionDirPathAbsolute, "*.*").Where(x => !x.Contains("@")).ToArray();
           
            CreateZip(_UserFilePathAndName, files);
        }

        private long GetDirectorySize(String p)
        {
            String[] a = Directory.GetFiles(p, "*.*");

            long totalSize = 0;
            foreach (String name in a)
            {
                FileInfo info = new FileInfo(name);
                totalSize += info.Length;
            }

            return totalSize;
        }

        private long GetFilesSize(string[] files)
        {
            long totalSize = 0;
            foreach (String name in files)
            {
                FileInfo info = new FileInfo(name);
                totalSize += info.Length;
            }

            return totalSize;
        }

        public void CreateZip(string _SessionDirPathAbsolute, string _UserFilePathAndName, string ResultsDirectory,string analysisName,int analysisKey, int Combination)
        {
            // The size counts every file in the directory, not only CSVs. For example, 2.5e9 bytes
            // gives 2 + 1 = 3 archives.
            int NumFilesByCompleteCsv = Convert.ToInt32(GetDirectorySize(_SessionDirPathAbsolute) / maxSizeZipFile) + 1;

            string[] files = Directory.GetFiles(_SessionDirPathAbsolute, "*.csv");

            if (NumFilesByCompleteCsv == 1)
            {
                // Only files whose path contains "@key@combination" are packed. The single archive
                // uses name index 0, and split parts use 1, 2 and so on.
                string[] file = files.Where(x => x.Contains("@" + analysisKey + "@" + Combination)).ToArray() ;
                string fileResultCsv = ResultsDirectory + @"\" + MVCManager.GetFileCsvResultName( analysisName,  Combination, true, 0) ;
                CreateZip(fileResultCsv, file);
            }
            else
            {
                string[] file = files.Where(x => x.Contains("@" + analysisKey + "@" + Combination)).Cast<string>().ToArray();
                int l = file.Count();

                // Each chunk holds an equal share, and the last one also takes the remainder. For
                // example, 10 files over 3 archives gives 3, 3 and 4 files. With 2 files over 3
                // archives, the first two archives are empty.
                int countChunk = l / NumFilesByCompleteCsv;

                string[] data = SubArray(file, 0, countChunk);
                for (int i = 0; i < NumFilesByCompleteCsv; i++)
                {
                    var index = countChunk * i;
                    var length = countChunk;

                    if (i == NumFilesByCompleteCsv - 1)
                    {
                        length = file.Count() - index;
                    }

                    data = SubArray(file, index, length);
                    string fileResultCsv = ResultsDirectory + @"\" + MVCManager.GetFileCsvResultName(analysisName, Combination, true, (i + 1));
                    CreateZip(fileResultCsv, data);
                }
            }
        }

        /// <summary>
        /// Copies length items starting at index into a new array. Array.Copy throws if that range
        /// runs past the end of data.
        /// </summary>
        public string[] SubArray(string[] data, int index, int length)
        {
            string[] result = new string[length];
            Array.Copy(data, index, result, 0, length);
            return result;
        }
    }
}
