using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using EventLoggerAndDebug;

namespace UtilityLibrary
{
    /// <summary>
    /// Classe per la gestione del file xml contenente la lista dei file recentemente aperti
    /// </summary>
    public class XmlReaderUtility
    {
        /// <summary>
        /// Full path of the recent-files XML, read and written on every call.
        /// </summary>
        private string _path;

        public static string LastFilesRecentlyOpenFilename { get => _lastFilesRecentlyOpenFilename; set => _lastFilesRecentlyOpenFilename = value; }

        public const string FileNameLastFiles = "LastFiles.xml";

        private static string _lastFilesRecentlyOpenFilename = "LastFiles.xml";

        public XmlReaderUtility(string path)
        {
            _path = path;
        }

        /// <summary>
        /// Legge il testo del nodo indicato da xpath nel file xml della cartella XML
        /// </summary>
        /// <param name="xpath">percorso del nodo da leggere</param>
        /// <param name="nomefilexml">nome del file xml</param>
        public static string ReadXMLvaluetag(string xpath, string nomefilexml)
        {
            XmlDocument docLoc = new XmlDocument();
            string retValue = "";
            try
            {

                // Resolved under the XML folder of the application base directory, not the current
                // directory.
                string filelang = AppDomain.CurrentDomain.BaseDirectory + @"XML\" + nomefilexml;
                docLoc.Load(filelang);

                retValue = docLoc.SelectSingleNode(xpath).InnerText;

            }
            catch (Exception ex)
            {
                EventLoggerAndDebug.Logger.Log(ex.Message + ex.StackTrace, EventLoggerAndDebug.DebugLevel.Error );
                retValue = "";

            }
            finally
            {
                docLoc = null;
            }

            return retValue;
        }

        public List<string> readAllLastFiles()
        {
            return readAllLastFiles("/Root/Files");
        }

        /// <summary>
        /// Entries whose file no longer exists are pruned, and the file is rewritten only when
        /// something was removed.
        /// </summary>
        private List<string> readAllLastFiles(string xpath)
        {
            List<string> lastfiles = new List<string>();
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(_path);
                XmlNode root = doc.DocumentElement.SelectSingleNode(xpath);

                bool cancella = false;

                // ToList takes a snapshot so children can be removed while iterating.
                foreach (XmlNode node in root.ChildNodes.Cast<XmlNode>().ToList())
                {

                    // The path is taken from the last child of each entry.
                    string percorso = node.LastChild.InnerText;
                    if (System.IO.File.Exists(percorso) == true)
                        lastfiles.Add(percorso);
                    else
                    {
                        root.RemoveChild(node);
                        cancella = true;
                    }

                }

                if (cancella == true)
                    doc.Save(_path);

                doc = null;
            }
            catch (Exception ex)
            {
                Logger.Log(ex, DebugLevel.Error);
            }

            return lastfiles;
        }




        /// <summary>
        /// Ritorna la chiave più alta del nodo figlio il cui erede è il percorso "xpath"
        /// </summary>
        /// <param name="xpath"></param>
        /// <returns></returns>
        private int GetAttributeMaxKeyValue(string xpath)
        {
            int maxval = 0;

            XmlDocument doc = new XmlDocument();
            doc.Load(_path);
            XmlNode root = doc.DocumentElement.SelectSingleNode(xpath);


            foreach (XmlNode node in root.ChildNodes)
            {
                maxval = Math.Max(maxval, Convert.ToInt32(node.Attributes["Key"].Value));
            }

            return maxval;
        }

        /// <summary>
        /// Ritorna la chiave più bassa del nodo figlio il cui erede è il percorso "xpath"
        /// </summary>
        /// <param name="xpath"></param>
        /// <returns></returns>
        private int GetAttributeMinKeyValue(string xpath)
        {
            int minval = 0;

            XmlDocument doc = new XmlDocument();
            doc.Load(_path);
            XmlNode root = doc.DocumentElement.SelectSingleNode(xpath);

            if (root.ChildNodes.Count > 0)
            {
                minval = Convert.ToInt32(root.FirstChild.Attributes["Key"].Value);
                foreach (XmlNode node in root.ChildNodes)
                {
                    minval = Math.Min(minval, Convert.ToInt32(node.Attributes["Key"].Value));
                }
            }

            return minval;
        }

        /// <summary>
        /// Inserisce all'interno del file xml il percorso passato come argomento (fileName)
        /// </summary>
        /// <param name="fileName"></param>
        public void AddNewNodeInLastFiles(string fileName)
        {
            try
            {
                string xpath = "/Root/Files";

                XmlDocument doc = new XmlDocument();

                doc.Load( _path);

                XmlElement root = doc.DocumentElement;

                // The new key is one above the highest saved key, so keys grow with recency.
                int num = GetAttributeMaxKeyValue(xpath);
                num++;

                XmlNode nodeFiles = root.SelectSingleNode(xpath);

                // bisogna fare in modo di eliminare il file dalla lista se presente e poi aggiungerlo in coda
                for (int i = 0; i < nodeFiles.ChildNodes.Count; i++)
                {
                    XmlNode node = nodeFiles.ChildNodes[i];
                    if (node.InnerText.Equals(fileName))
                        nodeFiles.RemoveChild(node);

                }

                XmlElement elem = doc.CreateElement("File");
                elem.InnerText = fileName;
                elem.SetAttribute("Key", num.ToString());

                // The newest entry goes at the end; oldest entries are trimmed from the front down
                // to MaxNumOfLastFiles.
                nodeFiles.AppendChild(elem);
                elem = null;
                while (nodeFiles.ChildNodes.Count > DefaultValues.MaxNumOfLastFiles)
                {
                    nodeFiles.RemoveChild(nodeFiles.ChildNodes[0]);
                }

                doc.Save(_path);
            }
            catch (Exception ex)
            {
                Logger.Log(ex , DebugLevel.Error);
            }
        }

        /// <summary>
        /// Elimina il file dalla lista dei files recenti
        /// </summary>
        /// <param name="fileName"></param>
        public void RemoveNodeInLastFiles(string fileName)
        {
            try
            {
                string xpath = "/Root/Files";

                XmlDocument doc = new XmlDocument();

                doc.Load(_path);

                XmlElement root = doc.DocumentElement;

                int num = GetAttributeMaxKeyValue(xpath);
                num++;

                XmlNode nodeFiles = root.SelectSingleNode(xpath);

                // elimina il file dalla lista se presente
                for (int i = 0; i < nodeFiles.ChildNodes.Count; i++)
                {
                    XmlNode node = nodeFiles.ChildNodes[i];
                    if (node.InnerText.Equals(fileName))
                        nodeFiles.RemoveChild(node);
                }

                doc.Save(_path);
            }
            catch (Exception ex)
            {
                Logger.Log(ex, DebugLevel.Error);
            }
        }




    }
}
