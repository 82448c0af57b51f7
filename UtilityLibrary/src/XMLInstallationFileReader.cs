/*
 * Loads Installation.xml from the XML folder under the application base directory and fills one of
 * three Tipi objects with general information, architecture settings or parameters. Each reader
 * reloads the file on every call and copies element text into matching properties, converting
 * numbers with Convert. Properties whose element is not matched keep whatever the new object
 * holds. A missing file, malformed XML or unparsable numbers surface as exceptions to the caller,
 * since nothing here catches them.
 */
using System;
using System.Linq;
using System.Xml.Linq;

namespace UtilityLibrary
{
    /// <summary>
    /// Classe per la lettura del file xml di installazione
    /// </summary>
    public static class XMLInstallationFileReader
    {
        private static string _installationFilename = "Installation.xml";
        /// <summary>
        /// Shared by all three readers and overwritten at the start of each call, so it holds the
        /// path of the most recent load.
        /// </summary>
        private static string _pathCompletoDatiXML;

        public static string InstallationFilename
        {
            get { return _installationFilename; }
        }

        /// <summary>
        /// Legge i dati generali informativi dal file Installation.xml
        /// </summary>
        /// <returns></returns>
        public static Tipi.GeneralInformations ReadGeneralInfo(string parentfilter, string childfilter)
        {
            // The path built here is the one loaded below, resolved against the base directory.
            _pathCompletoDatiXML = AppDomain.CurrentDomain.BaseDirectory + "XML\\" + _installationFilename;
            Tipi.GeneralInformations generalInformations = new Tipi.GeneralInformations();

            // Only anno is initialised; giorno and mese are always assigned inside the loop before
            // they are used.
            int giorno, mese, anno = 0;

            XElement xDoc = XElement.Load(_pathCompletoDatiXML);

            // The query first selects elements named childfilter under root children named
            // parentfilter, then keeps those whose name equals OperatingSystem. Each loop in a
            // reader can therefore match only when childfilter is that loop's tag name. For
            // example, calling with childfilter Username fills UserName alone. When the tag occurs
            // several times, the last occurrence wins.
            foreach (var element in from Tempdir in xDoc.Elements(parentfilter).Elements(childfilter)
                                    where Tempdir.Name.ToString().Equals("OperatingSystem")
                                    select Tempdir)
            {
                generalInformations.SistemaOperativo = element.Value.ToString();
            }

            foreach (var element in from Tempdir in xDoc.Elements(parentfilter).Elements(childfilter)
                                    where Tempdir.Name.ToString().Equals("InstallDatetime")
                                    select Tempdir)
            {
                // The text is split on slashes as day, month and year in that order. Fewer than
                // three parts, non-numeric parts or an impossible calendar date throw.
                giorno = Convert.ToInt16(element.Value.ToString().Split('/')[0]);
                mese = Convert.ToInt16(element.Value.ToString().Split('/')[1]);
                anno = Convert.ToInt16(element.Value.ToString().Split('/')[2]);
                generalInformations.InstallationDateTime = new DateTime(anno, mese, giorno);
            }


            foreach (var element in from Tempdir in xDoc.Elements(parentfilter).Elements(childfilter)
                                    where Tempdir.Name.ToString().Equals("LastExecutionTimestamp")
                                    select Tempdir)
            {
                generalInformations.LastExecutionTimestamp = Convert.ToInt64(element.Value);
            }


            foreach (var element in from Tempdir in xDoc.Elements(parentfilter).Elements(childfilter)
                                    where Tempdir.Name.ToString().Equals("Username")
                                    select Tempdir)
            {
                generalInformations.UserName = element.Value.ToString();
            }

            return generalInformations;
        }

        public static Tipi.Architecture ReadArchitecture(string parentfilter, string childfilter)
        {
            _pathCompletoDatiXML = AppDomain.CurrentDomain.BaseDirectory + "XML\\" + _installationFilename;
            // As in ReadGeneralInfo, only the loop whose tag name equals childfilter can set a
            // property.
            Tipi.Architecture architecture = new Tipi.Architecture();

            XElement xDoc = XElement.Load(_pathCompletoDatiXML);

            foreach (var element in from Tempdir in xDoc.Elements(parentfilter).Elements(childfilter)
                                    where Tempdir.Name.ToString().Equals("CPUs")
                                    select Tempdir)
            {
                architecture.CpuNumber = Convert.ToInt16(element.Value.ToString());
            }

            foreach (var element in from Tempdir in xDoc.Elements(parentfilter).Elements(childfilter)
                                    where Tempdir.Name.ToString().Equals("DebugMode")
                                    select Tempdir)
            {
                // Only the exact value 1 enables debug mode; any other number gives false, and
                // non-numeric text throws.
                architecture.DebugMode = Convert.ToInt16(element.Value.ToString()) == 1 ? true : false;

            }

            foreach (var element in from Tempdir in xDoc.Elements(parentfilter).Elements(childfilter)
                                    where Tempdir.Name.ToString().Equals("TraceFile")
                                    select Tempdir)
            {
                architecture.TraceFile = element.Value;
            }
            foreach (var element in from Tempdir in xDoc.Elements(parentfilter).Elements(childfilter)
                                    where Tempdir.Name.ToString().Equals("DebugFile")
                                    select Tempdir)
            {
                architecture.DebugFile = element.Value;
            }

            foreach (var element in from Tempdir in xDoc.Elements(parentfilter).Elements(childfilter)
                                    where Tempdir.Name.ToString().Equals("MaxDegradeParallel")
                                    select Tempdir)
            {
                architecture.MaxDegradeParallel = Convert.ToInt16(element.Value);
            }

            return architecture;

        }

        public static Tipi.Parameters ReadParameters(string parentfilter, string childfilter)
        {
            // Like the two readers above, this one loads the full path under the base directory.
            _pathCompletoDatiXML = AppDomain.CurrentDomain.BaseDirectory + @"\XML\" + _installationFilename;
            Tipi.Parameters parameters = new Tipi.Parameters();

            XElement xDoc = XElement.Load(_pathCompletoDatiXML);

            foreach (var element in from Tempdir in xDoc.Elements(parentfilter).Elements(childfilter)
                                    where Tempdir.Name.ToString().Equals("Language")
                                    select Tempdir)
            {
                parameters.Lingua = element.Value.ToString();
            }

            foreach (var element in from Tempdir in xDoc.Elements(parentfilter).Elements(childfilter)
                                    where Tempdir.Name.ToString().Equals("Dixlanguagefile")
                                    select Tempdir)
            {
                parameters.DixLanguageFile = element.Value;
            }

            foreach (var element in from Tempdir in xDoc.Elements(parentfilter).Elements(childfilter)
                                    where Tempdir.Name.ToString().Equals("VersionLicensed")
                                    select Tempdir)
            {
                // The cast accepts any Int16 value, including one that matches no named member of
                // Tipi.VersionLicensed.
                parameters.Version = (Tipi.VersionLicensed)Convert.ToInt16(element.Value.ToString());
            }

            return parameters;
        }
    }
}
