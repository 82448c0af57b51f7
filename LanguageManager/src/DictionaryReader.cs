/*
 * Provides lookups into an XML dictionary file through one shared reader object. SetDictionary
 * stores the file path and loads the file into an in-memory document. Most read methods then build
 * an XPath from the current Language, Module and NodeIterator values plus a key name, and return
 * the matching node's text. readInnerText and the GetCanIUse methods instead reopen the file from
 * the stored path on every call. Most failures are caught rather than thrown: those methods return
 * an empty string, list, null or zero and keep the exception text in LastException and
 * LastMessageError, which most methods clear again on success. SetDictionary must therefore run
 * before any lookup, and the three selector properties must name the path segments wanted.
 */
using System;
using System.Xml;
using System.IO;
using System.Collections;

namespace LanguageManager
{

    /// <summary>
    /// Callers get the object through GetInstance, which returns the cached instance after the
    /// first call. The path, loaded document, selectors and last error are therefore shared by
    /// everyone who uses it.
    /// </summary>
    public class DictionaryReader
    {
        /// <summary>
        /// Path passed to SetDictionary. The stream-based readers open the file from here on each
        /// call, so it is null and unusable until SetDictionary has run.
        /// </summary>
        private String _url;

        /// <summary>
        /// Short message of the last caught exception, or empty after a successful call that resets
        /// it.
        /// </summary>
        private String _lastMessageError;

        /// <summary>
        /// Full text of the last caught exception, stack trace included. It is reset together with
        /// _lastMessageError.
        /// </summary>
        private String _lastException;

        /// <summary>
        /// Path segment placed between the module element and the key or voce elements in the XPath
        /// built by the reader methods.
        /// </summary>
        private String _NodeIterator = "";

        /// <summary>
        /// Compared with the lingua attribute of Dictionary elements in every built XPath. Its
        /// starting value comes from the CurrentLanguage setting.
        /// </summary>
        private String _Language = "";

        /// <summary>
        /// Element name placed directly under the selected Dictionary element in every built XPath.
        /// </summary>
        private String _Module = "";

        /// <summary>
        /// Document loaded by SetDictionary and queried by the XPath readers. While it is null,
        /// those readers throw inside their try blocks and return their empty result.
        /// </summary>
        private XmlDocument _xmlDoc = null;

        private static DictionaryReader _instance = null;

        public String Module
        {
            get { return _Module; }
            set { _Module = value; }
        }

        /// <summary>
        /// The base directory is where Language looks for its XML folder. The language starts from
        /// the application setting, whose default value is "en".
        /// </summary>
        private DictionaryReader()
        {
            PathSessionDir = AppDomain.CurrentDomain.BaseDirectory;
            _Language = LanguageManager.Properties.Settings.Default.CurrentLanguage;
        }

        /// <summary>
        /// Loads a fresh copy of the file at _url on each call, apart from _xmlDoc, so it sees the
        /// file as it is now on disk. If the XPath matches nothing, SelectSingleNode returns null
        /// and the InnerText access throws, which ends in the catch block with an empty result.
        /// </summary>
        public String readInnerText(String xpath)
        {
            XmlDocument doc = new XmlDocument();
            String rslt = "";
            try
            {
                doc.Load(_url);
                rslt = doc.SelectSingleNode(xpath).InnerText;
                this._lastException = "";
                this._lastMessageError = "";
            }
            catch (Exception e)
            {
                this._lastException = e.ToString();
                this._lastMessageError = e.Message.ToString();
                rslt = "";
            }
            finally
            {
                doc = null;
            }
            return rslt;
        }


        /// <summary>
        /// Set dictionary file from path
        /// </summary>
        public void SetDictionary(String path)
        {
            // The path is stored before loading, so the file-based readers use it even if the load
            // fails. On failure _xmlDoc stays a new empty document, and the XPath readers then
            // find nothing and return empty.
            _url = path;
            _xmlDoc = new XmlDocument();
            try
            {
                _xmlDoc.Load(_url);
                this._lastException = "";
                this._lastMessageError = "";
            }
            catch (Exception e)
            {
                this._lastException = e.ToString();
                this._lastMessageError = e.Message.ToString();
            }
        }

        /// <summary>
        /// Creates the instance lazily on the first call. Later calls return the same object, so
        /// settings made through one caller are seen by all.
        /// </summary>
        public static DictionaryReader GetInstance()
        {
            if (_instance == null)
            {
                _instance = new DictionaryReader();
            }
            return _instance;
        }

        /// <summary>
        /// Streams through every key element in the file and never stops early. Because only a
        /// "true" value is ever assigned, the result is true if any key with this name has canIUse
        /// "true". For example, keys named Save with canIUse "false" and then "true" give true.
        /// Nothing is caught here, so a missing or unreadable file throws to the caller and
        /// LastException is not updated.
        /// </summary>
        public Boolean GetCanIUseValueFromFirstKey(String name)
        {
            Boolean canIUse = false;
            using (XmlReader reader = XmlReader.Create(_url))
            while (reader.ReadToFollowing("key"))
            {
                reader.MoveToAttribute("name");
                if (reader.Value.Equals(name))
                {
                    reader.MoveToAttribute("canIUse");
                    if (reader.Value.Equals("true"))
                    {
                        canIUse = reader.Value.Equals("true") ? true : false;
                    }
                }
            }
            return canIUse;
        }

        /// <summary>
        /// The subkey search runs only inside a key named upName, not through the rest of the
        /// document. The first subkey named subname decides the result at once, so a later subkey
        /// with the same name is never seen.
        /// </summary>
        public Boolean GetCanIUseValueFromSubKey(String upName, String subname)
        {
            Boolean canIUse = false;
            using (XmlReader reader = XmlReader.Create(_url))
            while (reader.ReadToFollowing("key"))
            {
                reader.MoveToAttribute("name");
                if (reader.Value.Equals(upName))
                {
                    // Returns the reader from the name attribute to the key element itself,
                    // because ReadSubtree can only start on an element node.
                    reader.MoveToElement();
                    // The subtree reader sees only this key. When it is disposed, the outer reader
                    // is left at the key's end tag, so the outer loop carries on with the next
                    // key, which may again be named upName.
                    using (XmlReader key = reader.ReadSubtree())
                    while (key.ReadToFollowing("subkey"))
                    {
                        key.MoveToAttribute("name");
                        if (key.Value.Equals(subname))
                        {
                            key.MoveToAttribute("canIUse");
                            if (key.Value.Equals("true"))
                            {
                                canIUse = true;
                                return canIUse;
                            }
                            else
                            {
                                return false;
                            }
                        }
                    }
                }
            }
            // Reached only when no subkey named subname turned up under any key named upName.
            return canIUse;
        }

        /// <summary>
        /// The subkey named subname must have canIUse "true" before subname2 is looked for, and
        /// subname2 is searched only among the elements nested inside it. If subname is not "true", the scan
        /// moves on to the next subkey named subname inside the same key named upName.
        /// </summary>
        public Boolean GetCanIUseValueFromSubKey(String upName, String subname, String subname2)
        {
            Boolean canIUse = false;
            using (XmlReader reader = XmlReader.Create(_url))
            while (reader.ReadToFollowing("key"))
            {
                reader.MoveToAttribute("name");
                if (reader.Value.Equals(upName))
                {
                    reader.MoveToElement();
                    using (XmlReader key = reader.ReadSubtree())
                    while (key.ReadToFollowing("subkey"))
                    {
                        key.MoveToAttribute("name");
                        if (key.Value.Equals(subname))
                        {
                            key.MoveToAttribute("canIUse");
                            if (key.Value.Equals("true"))
                            {
                                // Moves back from the canIUse attribute to the subkey element so
                                // that ReadSubtree can start there.
                                key.MoveToElement();
                                using (XmlReader sub = key.ReadSubtree())
                                {
                                    // Steps the new reader onto the subkey element itself. Without
                                    // this, ReadToFollowing would start from the initial state and
                                    // match this same subkey first instead of only its nested
                                    // ones.
                                    sub.Read();
                                    while (sub.ReadToFollowing("subkey"))
                                    {
                                        sub.MoveToAttribute("name");
                                        if (sub.Value.Equals(subname2))
                                        {
                                            sub.MoveToAttribute("canIUse");
                                            if (sub.Value.Equals("true"))
                                            {
                                                canIUse = true;
                                                return canIUse;
                                            }
                                            else
                                            {
                                                return false;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return canIUse;
        }

        /// <summary>
        /// Keeps only the text that comes before the first child element. For example, a key with
        /// InnerXml " Save &lt;subkey name=\"x\"&gt;...&lt;/subkey&gt;" gives "Save". Because
        /// InnerXml is markup, characters such as &amp; come back in escaped form, unlike with
        /// InnerText.
        /// </summary>
        public String readKeyValueIfHaveASubValue(String key)
        {
            String ris = "";
            try
            {
                // For Language "en", Module "Main", NodeIterator "Menu" and key "Open", the
                // expression is //Dictionary[@lingua='en']/Main/Menu/key[@name='Open']. The first
                // match in document order is used.
                ris = _xmlDoc.SelectSingleNode("//Dictionary[@lingua='" + _Language + "']/" + _Module + "/" + _NodeIterator + "/key[@name='" + key + "']").InnerXml.Split('<')[0].ToString().Trim();
                this._lastException = "";
                this._lastMessageError = "";
            }
            catch (Exception e)
            {
                this._lastException = e.ToString();
                this._lastMessageError = e.Message.ToString();
                ris = "";
            }
            return ris;
        }

        /// <summary>
        /// InnerText joins the key's own text with the text of all its descendants. For a key that
        /// has subkeys, use readKeyValueIfHaveASubValue to get the key's own text alone.
        /// </summary>
        public String readKeyValue(String key)
        {
            String ris = "";
            try
            {
                ris = _xmlDoc.SelectSingleNode("//Dictionary[@lingua='" + _Language + "']/" + _Module + "/" + _NodeIterator + "/key[@name='" + key + "']").InnerText;
                this._lastException = "";
                this._lastMessageError = "";
            }
            catch (Exception e)
            {
                this._lastException = e.ToString();
                this._lastMessageError = e.Message.ToString();
                ris = "";
            }
            return ris;
        }



        /// <summary>
        /// Same path as readKeyValue with one more step to the subkey element of the given name.
        /// The whole InnerText of that subkey is returned.
        /// </summary>
        public String readSubKeyValue(String key, String subkey)
        {
            String ris = "";
            try
            {
                ris = _xmlDoc.SelectSingleNode("//Dictionary[@lingua='" + _Language + "']/" + _Module + "/" + _NodeIterator + "/key[@name='" + key + "']/subkey[@name='" + subkey + "']").InnerText;
                this._lastException = "";
                this._lastMessageError = "";
            }
            catch (Exception e)
            {
                this._lastException = e.ToString();
                this._lastMessageError = e.Message.ToString();
                ris = "";
            }
            return ris;
        }

        /// <summary>
        /// With params, a call that gives no extra names passes an empty array, so the first branch
        /// runs only when null is passed explicitly. The other branch returns the subkey's leading
        /// text followed by the texts of its element children. For a subkey with text "Colors" and
        /// children named r "Red" and g "Green", passing "g" gives [Colors, Green], and passing no
        /// names gives [Colors, Red, Green]. A missing key or subkey throws before anything is
        /// added, so the list comes back empty.
        /// </summary>
        public ArrayList readSubKeyValue(String key, String subkey1, params String[] subkey2)
        {
            String ris = "";
            ArrayList values = new ArrayList();
            try
            {
                if (subkey2 == null)
                {
                    ris = _xmlDoc.SelectSingleNode("//Dictionary[@lingua='" + _Language + "']/" + _Module + "/" + _NodeIterator + "/key[@name='" + key + "']/subkey[@name='" + subkey1 + "']").InnerXml.Trim().Split('<')[0].ToString().Trim();
                    values.Add(ris);
                }
                else
                {
                    ris = _xmlDoc.SelectSingleNode("//Dictionary[@lingua='" + _Language + "']/" + _Module + "/" + _NodeIterator + "/key[@name='" + key + "']/subkey[@name='" + subkey1 + "']").InnerXml.Trim().Split('<')[0].ToString().Trim();
                    values.Add(ris.Trim());
                    XmlNodeList list = _xmlDoc.SelectSingleNode("//Dictionary[@lingua='" + _Language + "']/" + _Module + "/" + _NodeIterator + "/key[@name='" + key + "']/subkey[@name='" + subkey1 + "']").ChildNodes;
                    // Only element children are added, because leading text is already the first
                    // item; when names are given, only children with those names are added.
                    for (int i = 0; i < list.Count; i++)
                    {
                        XmlNode child = list.Item(i);
                        if (child.NodeType == XmlNodeType.Element && (subkey2.Length == 0 || Array.IndexOf(subkey2, ((XmlElement)child).GetAttribute("name")) >= 0))
                        {
                            values.Add(child.InnerText.ToString().Trim());
                        }
                    }
                }
                this._lastException = "";
                this._lastMessageError = "";
            }
            catch (Exception e)
            {
                this._lastException = e.ToString();
                this._lastMessageError = e.Message.ToString();
                ris = "";
            }
            return values;
        }

        /// <summary>
        /// Returns the text before the first child markup of the item at that index. An
        /// out-of-range index makes Item return null, and the resulting exception is not caught
        /// here.
        /// </summary>
        public String ParseXmlNodeList(XmlNodeList list, int index)
        {
            return list.Item(index).InnerXml.Split('<')[0].Trim();
        }

        public String Prova(String key, String subkey1, String subkey2)
        {
            return "";

        }

        /// <summary>
        /// Takes any XPath, like readInnerText, but evaluates it against the document loaded by
        /// SetDictionary rather than rereading the file.
        /// </summary>
        public String readInnerTextLoaded(String xpath)
        {
            String rslt = "";
            try
            {
                rslt = this._xmlDoc.SelectSingleNode(xpath).InnerText;
                this._lastException = "";
                this._lastMessageError = "";
            }
            catch (Exception e)
            {
                this._lastException = e.ToString();
                this._lastMessageError = e.Message.ToString();
                rslt = "";
            }
            return rslt;
        }

        /// <summary>
        /// Takes the node name as a parameter in place of NodeIterator and returns that element's
        /// child nodes, or null on failure. A successful call does not clear the last error fields.
        /// </summary>
        public XmlNodeList Nodes(String Node)
        {
            XmlNodeList list = null;
            try
            {
                list = this._xmlDoc.SelectSingleNode("//Dictionary[@lingua='" + _Language + "']/" + _Module + "/" + Node).ChildNodes;
            }
            catch (Exception e)
            {
                this._lastException = e.ToString();
                this._lastMessageError = e.Message.ToString();
                list = null;
            }
            return list;
        }

        /// <summary>
        /// Same lookup as readKeyValue, but the node segment is passed in, so NodeIterator can stay
        /// as it is.
        /// </summary>
        public String readKeyValue(String Node, String key)
        {
            String ris = "";
            try
            {
                ris = _xmlDoc.SelectSingleNode("//Dictionary[@lingua='" + _Language + "']/" + _Module + "/" + Node + "/key[@name='" + key + "']").InnerText;
                this._lastException = "";
                this._lastMessageError = "";
            }
            catch (Exception e)
            {
                this._lastException = e.ToString();
                this._lastMessageError = e.Message.ToString();
                ris = "";
            }
            return ris;
        }

        /// <summary>
        /// Picks the voce element with the given id and returns the text of its child at the
        /// zero-based position attributo. For &lt;voce
        /// id="new"&gt;&lt;a&gt;New&lt;/a&gt;&lt;b&gt;Create&lt;/b&gt;&lt;/voce&gt; with attributo
        /// 1, the result is "Create". An out-of-range position yields a null node, the access
        /// throws, and the empty initial value is returned.
        /// </summary>
        public String readToolBarVoice(String id, Int32 attributo)
        {
            String ris = "";
            try
            {
                ris = _xmlDoc.SelectSingleNode("//Dictionary[@lingua='" + _Language + "']/" + _Module + "/" + _NodeIterator + "/voce[@id='" + id + "']").ChildNodes[attributo].InnerText.ToString();
                this._lastException = "";
                this._lastMessageError = "";
            }
            catch (Exception e)
            {
                this._lastException = e.ToString();
                this._lastMessageError = e.Message.ToString();
            }
            return ris;
        }

        /// <summary>
        /// Counts every child node of the NodeIterator element, including text and comment nodes,
        /// not only elements. Failure returns 0 and success leaves the last error fields as they
        /// were.
        /// </summary>
        public Int32 GetNumberOfChildren()
        {
            Int32 n = 0;
            try
            {
                n = _xmlDoc.SelectSingleNode("//Dictionary[@lingua='" + _Language + "']/" + _Module + "/" + _NodeIterator).ChildNodes.Count;
            }
            catch (Exception e)
            {
                this._lastException = e.ToString();
                this._lastMessageError = e.Message.ToString();
            }
            return n;
        }

        public String LastException
        {
            get { return _lastException; }
        }

        public String LastMessageError
        {
            get { return _lastMessageError; }
        }

        /// <summary>
        /// Set once by the constructor to the application base directory. Language builds all
        /// dictionary file paths from it.
        /// </summary>
        public String PathSessionDir { get; internal set; }

        public String Language
        {
            get
            {
                return _Language;
            }
            set
            {
                _Language = value;
            }
        }

        /// <summary>
        /// Changing this value redirects every reader that builds its XPath from NodeIterator, for
        /// all users of the shared instance.
        /// </summary>
        public String NodeIterator
        {
            get
            {
                return _NodeIterator;
            }
            set
            {
                _NodeIterator = value;
            }
        }
    }

}
