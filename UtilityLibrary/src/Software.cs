/*
 * Holds the product names, installer, icon and registry constants and the selected solver, plus
 * helpers built around them. These cover comparing dotted version strings, probing internet access
 * by fetching a test page's title, looking up the software record from a remote service, starting
 * external programs, reading the entry assembly's version and choosing a database folder. Solver
 * is shared static state that IsHistraSolver and GetDefaultDBdirectory both read.
 * GetUrlInfoVersionCSV chains the pieces: a connectivity check first, then a blocking wait on the
 * async HTTP lookup.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;

using WindowsRun;
using System.Reflection;
using System.Net;
using System.Web.Script.Serialization;
using System.Web;
using EventLoggerAndDebug;
using System.Net.Http;
using System.Security.Policy;

namespace UtilityLibrary
{
    public static class Software
    {
        public const Tipi.SoftwareVersionEnum SoftwareVersion = Tipi.SoftwareVersionEnum.LorvemexAV;

        /// <summary>
        /// Stays InternalUmfpack until a caller assigns Solver.
        /// </summary>
        private static Tipi.SolverEnum _solver = Tipi.SolverEnum.InternalUmfpack;

        public const string NameHiStrAInstalled = "HISTRA Arches and Vaults";

        /// <summary>
        /// Unlike the const above, these display names are mutable static fields;
        /// ReadInstalledNameAndVersion prefixes the version with NameHiStrA_Small.
        /// </summary>
        public static string NameHiStrA_Small = "HISTRA Arches and Vaults";
        public static string NameHiStrA = "HISTRA Arches and Vaults - Historical Structures Analysis";

        public static Tipi.SolverEnum Solver { get => _solver; set => _solver = value; }

        /// <summary>
        /// Every solver other than Bradevia counts as a Histra solver, so a new enum value is
        /// treated as Histra unless it is excluded here.
        /// </summary>
        public static bool IsHistraSolver()
        {
            return Solver != Tipi.SolverEnum.Bradevia;
        }

        public static string GetImage()
        {
            return "splash-histra-arches-vaults.png";
        }

       

        public const string filenameHistraInstaller = "HistraInstaller.msi";
        public const string RegistryKeyHistraNode = "Histra";

        public const string icon = "histra_av.ico";
        public const string logo = "HISTRA_ARCHES-orizz-neg-colore.png";

         public const string RegistryKeyHistraFolder = "HistraSoftware";
         /// <summary>
         /// Combines RegistryKeyHistraFolder and RegistryKeyHistraNode under SOFTWARE.
         /// </summary>
         public const string RegistryKeyHistra = @"SOFTWARE\HistraSoftware\Histra";
         public const string RegistryKeyManager = @"SOFTWARE\DrareVik\DrareVikManager";


        /// <summary>
        /// Compares Major, then Minor, then Build, moving to the next part only on equality. ret
        /// becomes true when MyVersion is at least other, and the method returns its negation, so
        /// true means MyVersion is older. Both strings need three numeric parts when the first two
        /// parts match; otherwise Split or Convert.ToInt32 throws.
        /// </summary>
        public static bool CompareVersion(string other, string MyVersion)
        {
            bool ret = false;
            string[] parts = MyVersion.ToString().Split('.');
            string[] parts_other = other.Split('.');
            int valueComparer = Convert.ToInt32(parts_other[0]);
            int myvalue = Convert.ToInt32(parts[0]);
            if (myvalue > valueComparer)
            {
                ret = true;
            }
            else if (myvalue == valueComparer)
            {
                valueComparer = Convert.ToInt32(parts_other[1]);
                myvalue = Convert.ToInt32(parts[1]);

                if (myvalue > valueComparer)
                {
                    ret = true;
                }
                else if (myvalue == valueComparer)
                {
                    valueComparer = Convert.ToInt32(parts_other[2]);
                    myvalue = Convert.ToInt32(parts[2]);
                    // At the last part equality counts too, so identical versions such as 2.1.0
                    // against 2.1.0 give ret true and a false result.
                    if (myvalue >= valueComparer)
                    {
                        ret = true;
                    }
                }
                else
                {
                    ret = false;
                }
            }

            // Example: MyVersion 2.0.5 against other 2.1.0 has equal majors and a lower minor, so
            // ret stays false and the method returns true.
            return !ret;
        }

        /// <summary>
        /// Requires both an available network interface and a page title of exactly TEST INFO
        /// within 2000 ms; any failure of the fetch yields a different title and so false.
        /// </summary>
        public static bool CheckForInternetConnection()
        {
            if (System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable())
                if (GetWebPageTitle("http://updates.example/HISTRA/test.html", 2000) == "TEST INFO")
                    return true;

            return false;
        }

        /// <summary>
        /// Reads the body as UTF-8 line by line until a line contains &lt;title&gt;. If no such
        /// line exists, the last line read is returned. Any exception, including a timeout, is
        /// swallowed and the value reached so far is returned.
        /// </summary>
        public static string GetWebPageTitle(string url, int timeout)
        {
            WebResponse response = null;
            string title = string.Empty;
            try
            {
                WebRequest request = WebRequest.Create(url);
                request.Timeout = timeout;
                response = request.GetResponse();
                System.IO.Stream stream = response.GetResponseStream();
                System.Text.Encoding encode = System.Text.Encoding.GetEncoding("utf-8");
                System.IO.StreamReader reader = new System.IO.StreamReader(stream, encode);
                while (!reader.EndOfStream)
                {
                    title = reader.ReadLine();
                    if (title.Contains("<title>"))
                    {
                        // For the line <title>TEST INFO</title>, splitting on both brackets gives
                        // an empty string, title, TEST INFO, ..., so index 2 is the title text.
                        title = title.Split('<', '>')[2];
                        break;
                    }
                }
            }
            catch (Exception)
            {

            }
            finally
            {
                // Closing in finally releases the connection whether or not reading succeeded.
                if (response != null) response.Close();
            }
            return title;
        }


        /// <summary>
        /// Ottiene l'url con le informazioni di versione della versione corrente del software rilasciata in DigitalOcean
        /// </summary>
        /// <returns></returns>
        public static string GetUrlInfoVersionCSV()
        {
            // Returns an empty string when offline, when the lookup fails, or when no software
            // record came back.
            if (CheckForInternetConnection())
            {
                LmsSoftware software;
                // Task.Result wraps exceptions thrown by the async lookup in an
                // AggregateException, which is why only that type is caught.
                try
                {
                    software = GetSoftware();
                }
                catch (AggregateException)
                {
                    return "";
                }
                return software != null ? software.UrlInfoVersionCSV : "";
            }
            else
                return "";
        }

        /// <summary>
        /// Runs the async lookup on a thread-pool task and blocks on Result, so callers wait
        /// synchronously for the whole HTTP round trip.
        /// </summary>
        private static LmsSoftware GetSoftware()
        {
            // The lookup uses the constant installed name, not the changeable display names.
            string softwareName = NameHiStrAInstalled;
            return Task.Run(() => getSoftware(softwareName)).Result;

        }

        /// <summary>
        /// Sends a GET to the URL that Utility.getSoftwareIdByNameUrl builds from the name. The
        /// JSON body is deserialized into LmsSoftware only on a success status; otherwise the
        /// result is null.
        /// </summary>
        private static async Task<LmsSoftware> getSoftware(string softwareName)
        {
            LmsSoftware software = null;
            using (HttpClient client = new HttpClient())
            {



                using (HttpResponseMessage response = await client.GetAsync(Utility.getSoftwareIdByNameUrl(softwareName)))
                {
                    using (HttpContent content = response.Content)
                    {
                        // A non-success status leaves software null, which GetUrlInfoVersionCSV
                        // turns into an empty string.
                        if (response.IsSuccessStatusCode == true)
                        {
                            string json = await content.ReadAsStringAsync();
                            JavaScriptSerializer serializer = new JavaScriptSerializer();
                            software = serializer.Deserialize<LmsSoftware>(json);
                        }
                    }
                }
            }
            return software;
        }

        /// <summary>
        /// Avvia un programma (es.: .exe) e ne legge l'exit code se richiesto.
        /// </summary>
        /// <param name="fileName">Nome del programma da avviare (può includere il percorso completo o solo il nome del file).</param>
        /// <param name="WorkingDirectory">Directory di lavoro dove il programa cercherà eventuali file o altri programmi.</param>
        /// <param name="WaitForExit">Se true, l'applicazione attende la terminazione del processo e ne registra l'exit code se diverso da zero.</param>
        /// <param name="args">Eventuali argomenti del programma da avviare.</param>
        public static void StartProgram(string fileName, string WorkingDirectory, bool WaitForExit = true, string args = "" )
        {
            // exitCode stays 0 unless the process was awaited, so a program started without
            // waiting is never logged as error 100.
            int exitCode = 0;
            try
            {
                string path;
                if (!String.IsNullOrEmpty(WorkingDirectory))
                    path = Path.Combine(WorkingDirectory, fileName);
                else
                    path = fileName;

                // Existence is checked on the combined path, while the process itself gets
                // fileName and the separate WorkingDirectory. When the file is not found nothing
                // is started and nothing is logged.
                if (File.Exists(path))
                {
                    using (Process myprocess = new Process())
                    {
                        myprocess.StartInfo.FileName = fileName;
                        if (!String.IsNullOrEmpty(WorkingDirectory))
                            myprocess.StartInfo.WorkingDirectory = WorkingDirectory;

                        myprocess.StartInfo.Arguments = args; // Passa gli argomenti al processo
                        myprocess.Start();
                        if (WaitForExit)
                        {
                            myprocess.WaitForExit();
                            exitCode = myprocess.ExitCode;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged as error 200 and not rethrown, so callers cannot tell a
                // failed start from success.
                Logger.Log(ex, "Error 200 in StartProgram: " + fileName + ", WorkingDirectory = " + WorkingDirectory + ", Arguments = " + args + ", exitCode = " + exitCode.ToString(), DebugLevel.Error);
            }

            // A nonzero exit code of an awaited process is logged as error 100, separately from
            // exceptions.
            if (exitCode != 0)
            {
                Logger.Log("Error 100 in StartProgram: " + fileName + ", WorkingDirectory = " + WorkingDirectory + ", Arguments = " + args + ", exitCode = " + exitCode.ToString(), DebugLevel.Error);
            }
        }

        /// <summary>
        /// legge il nome del programma completo
        /// </summary>
        /// <returns></returns>
        public static string[] ReadInstalledNameAndVersion()
        {
            string[] nomever = new string[2];

            Version v = Assembly.GetEntryAssembly().GetName().Version;
            nomever[0] = NameHiStrA_Small + string.Format(" | Ver.{0}.{1}.{2}", v.Major, v.Minor, v.Build);
            nomever[1] = string.Format("{0}.{1}.{2}", v.Major, v.Minor, v.Build);

            return nomever;
        }

        /// <summary>
        /// legge la versione del software installato
        /// </summary>
        /// <returns></returns>
        public static string ReadInstalledVersion()
        {
            // GetEntryAssembly returns null when there is no managed entry assembly, for example
            // when the library is loaded from unmanaged code; a fixed version string is returned
            // then.
            if (Assembly.GetEntryAssembly() == null)
            {
                return "2021.1.22";
            }
            else
            {
                Version v = Assembly.GetEntryAssembly().GetName().Version;
                return String.Format("{0}.{1}.{2}", v.Major, v.Minor, v.Build);
            }
        }


        /// <summary>
        /// Returns a folder under the application base directory: Bradevia always uses DBBradevia;
        /// otherwise RailBridge and RailBridge2 share DBRailBridge, RoadBridge uses DBRoadBridge,
        /// and every other wizard uses DBAV.
        /// </summary>
        public static string GetDefaultDBdirectory(Tipi.WizardEnum wiz)
        {
            string DBdir = "";
            // Solver is checked before the wizard, so under Bradevia the wiz argument has no
            // effect.
            if (Solver == Tipi.SolverEnum.Bradevia)
                DBdir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DBBradevia");
            else
            {
                switch (wiz)
                {
                    case Tipi.WizardEnum.RailBridge:
                    case Tipi.WizardEnum.RailBridge2:
                        DBdir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DBRailBridge");
                        break;
                    case Tipi.WizardEnum.RoadBridge:
                        DBdir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DBRoadBridge");
                        break;
                    default:
                        DBdir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DBAV");
                        break;
                }
            }
            return DBdir;
        }



    }
}
