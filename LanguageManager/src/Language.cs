/*
 * Translates WPF windows and user controls, and serves localized strings read from per-form XML
 * files in the XML folder under the application base directory. The shared DictionaryReader
 * supplies only that directory and the current language. InitWindow reads a file named after the
 * control's namespace and type and writes its texts directly into named child controls.
 * InitDizionario and ReadChars instead fill the static nested cache dictn, which GetFromDictionary
 * and GetMsg load on demand. Exceptions are swallowed, so a missing or malformed file leaves the
 * UI unchanged or produces a "(Err1)String not found" text, and text already cached under a file
 * name keeps the language it was loaded with until that file is loaded again.
 */
namespace LanguageManager
{
    using System;
    using System.Windows.Controls;
    using System.Collections.Generic;
    using System.IO;
    using System.Xml;
    using System.Windows;

    /// <summary>
    /// DictionaryReader, wrapper to use Dictionary Xml files exploit sigleton pattern.
    /// </summary>
    public static class Language
    {
        /// <summary>
        /// Shared reader instance. Only its PathSessionDir and Language are used in this class.
        /// </summary>
        private static DictionaryReader dict = DictionaryReader.GetInstance();
        /// <summary>
        /// Cache levels are: file name without .xml, then a section element such as Messages, then
        /// the control element name, then the property element name, which maps to its inner text.
        /// Each load replaces the whole cache, so it holds one file at a time.
        /// </summary>
        private static SortedList<string, SortedList<string, SortedList<string, SortedList<string, string>>>> dictn = null;


        /// <summary>
        /// Apply Language from dictionary 
        /// </summary>
        /// <param name="uc">can be a Usercontrol or a window </param>
        public static void InitWindow(ContentControl uc)
        {
            // For a control of type MyApp.Views.MainWindow, this gives the base directory followed
            // by XML\MyApp.Views$MainWindow.xml. The folder and file name are appended straight to
            // PathSessionDir.
            string PathDictioanryXml = dict.PathSessionDir + "XML\\" + uc.GetType().Namespace + "$" + uc.GetType().Name + ".xml";

            try
            {
                // With no file for this control type, the method returns without changing anything
                // and without an error.
                if (File.Exists(PathDictioanryXml))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(PathDictioanryXml);
                    // Only the Dictionary element whose Language attribute equals the current
                    // language is applied. If there is no such element, nothing is changed.
                    XmlNode node = doc.SelectSingleNode("/Root/Dictionary[@Language='" + dict.Language + "']");

                    if (node != null && node.ChildNodes.Count > 0)
                    {
                        foreach (XmlNode childNode in node.ChildNodes)
                        {
                            if (childNode != null && childNode.ChildNodes.Count > 0)
                            {
                                foreach (XmlNode xmlNode in childNode.ChildNodes)
                                {
                                    // Only grandchildren named Controls are applied. Other
                                    // sections, such as the Messages section read by GetMsg, are
                                    // skipped here.
                                    if (xmlNode.Name == "Controls" && xmlNode.ChildNodes.Count > 0)
                                    {
                                        foreach (XmlNode uiElement in xmlNode.ChildNodes)
                                        {
                                            // WindowTitle is applied only when the target is a
                                            // Window. For a user control, the element falls
                                            // through to the name lookup like any other control.
                                            if (uiElement.Name == "WindowTitle" && uc is Window)
                                            {
                                                (uc as Window).Title = uiElement.InnerText;
                                                continue;
                                            }
                                            // FindName resolves names in the control's namescope.
                                            // XML elements with no matching control are ignored.
                                            object control = uc.FindName(uiElement.Name);
                                            if (control != null)
                                            {
                                                // The casts are tested in a fixed order: combo box,
                                                // tab control, data grid, then list view. The first
                                                // that matches handles the element and continue
                                                // skips the generic property loop. A ListView whose
                                                // view is not a GridView falls through to that loop.
                                                var combo = control as ComboBox;
                                                var listview = control as ListView;
                                                var tabControl = control as TabControl;
                                                var dataGrid = control as DataGrid;
                                                if (combo != null)
                                                {
                                                    // The XML child at position i maps to item i, and
                                                    // every child node counts toward i. Existing items
                                                    // get new Content and missing ones are appended. For
                                                    // 2 items and 3 ComboBoxItem elements, the first two
                                                    // are relabeled and a third is added. Existing items
                                                    // must be ComboBoxItem objects, because a null from
                                                    // the cast throws and the outer catch then stops the
                                                    // whole pass.
                                                    for (int i = 0; i < uiElement.ChildNodes.Count; i++)
                                                    {
                                                        XmlNode comboUiElement = uiElement.ChildNodes[i];
                                                        if (comboUiElement.Name == "ComboBoxItem")
                                                        {
                                                            if (combo.Items.Count > i)
                                                            {
                                                                (combo.Items[i] as ComboBoxItem).Content = comboUiElement.InnerText;
                                                                continue;
                                                            }
                                                            combo.Items.Add(new ComboBoxItem() { Content = comboUiElement.InnerText });
                                                        }
                                                    }
                                                    continue;
                                                }
                                                if (tabControl != null)
                                                {
                                                    // Same positional rule as for combo boxes, but with
                                                    // TabItem elements setting Header. Existing items
                                                    // must be TabItem objects for the same reason.
                                                    for (int i = 0; i < uiElement.ChildNodes.Count; i++)
                                                    {
                                                        XmlNode tabUiElement = uiElement.ChildNodes[i];
                                                        if (tabUiElement.Name == "TabItem")
                                                        {
                                                            if (tabControl.Items.Count > i)
                                                            {
                                                                (tabControl.Items[i] as TabItem).Header = tabUiElement.InnerText;
                                                                continue;
                                                            }
                                                            tabControl.Items.Add(new TabItem() { Header = tabUiElement.InnerText });
                                                        }
                                                    }
                                                    continue;
                                                }
                                                if (dataGrid != null)
                                                {
                                                    // Only existing columns are relabeled, by position.
                                                    // DataGridColumn elements beyond the grid's column
                                                    // count are ignored and no columns are created.
                                                    for (int i = 0; i < uiElement.ChildNodes.Count; i++)
                                                    {
                                                        XmlNode dataGridUiElement = uiElement.ChildNodes[i];
                                                        if (dataGridUiElement.Name == "DataGridColumn" && dataGrid.Columns.Count > i)
                                                        {
                                                            dataGrid.Columns[i].Header = dataGridUiElement.InnerText;
                                                        }
                                                    }
                                                    continue;
                                                }
                                                if (listview != null && listview.View is GridView)
                                                {
                                                    GridViewColumnCollection columns = (listview.View as GridView).Columns;
                                                    // The loop follows the grid's columns, not the XML
                                                    // children. When the XML has fewer children,
                                                    // ChildNodes[i] is null and those columns keep their
                                                    // header. GridViewColumn elements beyond the column
                                                    // count are not read.
                                                    for (int i = 0; i < columns.Count; i++)
                                                    {
                                                        XmlNode gridViewElement = uiElement.ChildNodes[i];
                                                        if (gridViewElement != null && gridViewElement.Name == "GridViewColumn")
                                                        {
                                                            if (columns.Count > i)
                                                            {
                                                                columns[i].Header = gridViewElement.InnerText;
                                                                continue;
                                                            }
                                                            columns.Add(new GridViewColumn() { Header = gridViewElement.InnerText});
                                                            continue;
                                                        }
                                                    }
                                                    continue;
                                                }
                                                // Each child element name selects a property:
                                                // Content, Header, Text or ToolTip. Names that do
                                                // not apply to the control's type are ignored. For a
                                                // Button with <Content>Save</Content><ToolTip>Save
                                                // file</ToolTip>, the result is Content "Save" and
                                                // ToolTip "Save file". The type checks do not
                                                // exclude each other, so the same ToolTip may be set
                                                // more than once.
                                                foreach (XmlNode item in uiElement.ChildNodes)
                                                {
                                                    var label = control as Label;
                                                    if (label != null)
                                                    {
                                                        if (item.Name == "Content") label.Content = item.InnerText;
                                                        if (item.Name == "ToolTip") label.ToolTip = item.InnerText;
                                                    }
                                                    var button = control as Button;
                                                    if (button != null)
                                                    {
                                                        if (item.Name == "Content") button.Content = item.InnerText;
                                                        if (item.Name == "ToolTip") button.ToolTip = item.InnerText;
                                                    }
                                                    var radioButton = control as RadioButton;
                                                    if (radioButton != null)
                                                    {
                                                        if (item.Name == "Content") radioButton.Content = item.InnerText;
                                                        if (item.Name == "ToolTip") radioButton.ToolTip = item.InnerText;
                                                    }
                                                    var textBlock = control as TextBlock;
                                                    if (textBlock != null)
                                                    {
                                                        if (item.Name == "Text") textBlock.Text = item.InnerText;
                                                        if (item.Name == "ToolTip") textBlock.ToolTip = item.InnerText;
                                                    }
                                                    var tabItem = control as TabItem;
                                                    if (tabItem != null)
                                                    {
                                                        if (item.Name == "Header") tabItem.Header = item.InnerText;
                                                        if (item.Name == "ToolTip") tabItem.ToolTip = item.InnerText;
                                                    }
                                                    var checkBox = control as CheckBox;
                                                    if (checkBox != null)
                                                    {
                                                        if (item.Name == "Content") checkBox.Content = item.InnerText;
                                                        if (item.Name == "ToolTip") checkBox.ToolTip = item.InnerText;
                                                    }
                                                    var groupBox = control as GroupBox;
                                                    if (groupBox != null)
                                                    {
                                                        if (item.Name == "Header") groupBox.Header = item.InnerText;
                                                        if (item.Name == "ToolTip") groupBox.ToolTip = item.InnerText;
                                                    }
                                                    var image = control as Image;
                                                    if (image != null && item.Name == "ToolTip") image.ToolTip = item.InnerText;
                                                    var menuItem = control as MenuItem;
                                                    if (menuItem != null && item.Name == "Header") menuItem.Header = item.InnerText;
                                                    // Every WPF control is a FrameworkElement, so this
                                                    // gives ToolTip support to named types not listed
                                                    // above, such as text boxes.
                                                    var sender = control as FrameworkElement;
                                                    if (sender != null && item.Name == "ToolTip") sender.ToolTip = item.InnerText;
                                                    var expander = control as Expander;
                                                    if (expander != null)
                                                    {
                                                        if (item.Name == "Header") expander.Header = item.InnerText;
                                                        if (item.Name == "ToolTip") expander.ToolTip = item.InnerText;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }

                            }
                        }
                    }

                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Load Dictionary Dictionary<string, Dictionary<string, Dictionary<string, Dictionary<string, string>>>>
        /// like --> Root/
        ///              Dictionary (FormName)/
        ///                  Messages/ 
        ///                          /ControlName/Property = "..."></param>
        /// </summary>
        /// <param name="FormName">file name without .xml</param>
        public static void InitDizionario(string FormName)
        {
            // Any failure is swallowed. If the file is missing, the cache is left new and empty
            // rather than null, and later lookups report the string as not found.
            try
            {
                dictn = null;
                dictn = new SortedList<string, SortedList<string, SortedList<string, SortedList<string, string>>>>();
                // FormName is joined under the XML folder and .xml is appended. So
                // "MyApp.Views$MainWindow" names the same file that InitWindow reads for that
                // type.
                string PathDictioanryXml = Path.Combine(dict.PathSessionDir, "XML", FormName) + ".xml";
                XmlDocument doc = new XmlDocument();
                doc.Load(PathDictioanryXml);
                // The cache key is the file name without .xml. It matches the Name that
                // GetFromDictionary checks, so a later lookup with the same name finds the cache
                // filled.
                string name = Path.GetFileNameWithoutExtension(PathDictioanryXml);
                XmlNode node = doc.SelectSingleNode("/Root/Dictionary[@Language='" + dict.Language + "']");
                if (node != null && node.ChildNodes.Count > 0)
                {
                    // Every direct child of the Dictionary element builds a section map. Only the
                    // first one with children is kept, because later ones fail the
                    // ContainsKey(name) check below.
                    foreach (XmlNode childNode in node.ChildNodes)
                    {
                        if (childNode != null && childNode.ChildNodes.Count > 0)
                        {
                            SortedList<string, SortedList<string, SortedList<string, string>>> moduleNodes = new SortedList<string, SortedList<string, SortedList<string, string>>>();
                            foreach (XmlNode xmlNode in childNode.ChildNodes)
                            {
                                // When section, control or property names repeat, the first
                                // occurrence wins and later duplicates are skipped at each level.
                                if (xmlNode != null && xmlNode.ChildNodes.Count > 0 && !moduleNodes.ContainsKey(xmlNode.Name))
                                {
                                    SortedList<string, SortedList<string, string>> moduleControls = new SortedList<string, SortedList<string, string>>();
                                    foreach (XmlNode uiElement in xmlNode.ChildNodes)
                                    {
                                        if (uiElement != null && uiElement.ChildNodes.Count > 0 && !moduleControls.ContainsKey(uiElement.Name))
                                        {
                                            SortedList<string, string> controlProperties = new SortedList<string, string>();
                                            foreach (XmlNode item in uiElement.ChildNodes)
                                            {
                                                // Text is stored as written. The two-character
                                                // sequence \n is turned into a line break only when
                                                // a value is read.
                                                string _value = item.InnerText;
                                                if (!controlProperties.ContainsKey(item.Name)) controlProperties.Add(item.Name, _value);
                                            }
                                            if (!moduleControls.ContainsKey(uiElement.Name)) moduleControls.Add(uiElement.Name, controlProperties);
                                        }
                                    }
                                    if (!moduleControls.ContainsKey(xmlNode.Name))
                                        moduleNodes.Add(xmlNode.Name, moduleControls);
                                }
                            }
                            if (!dictn.ContainsKey(name))
                                dictn.Add(name, moduleNodes);
                        }
                    }
                }
            }
            catch (Exception) { }
        }



        /// <summary>
        /// Adds up, across the files in the XML folder whose path contains "$", the length of every
        /// property text in the current language. A missing XML folder makes Directory.GetFiles
        /// throw, and that is not caught here.
        /// </summary>
        public static int ReadAllChars()
        {
            int chars = 0;
            string[] files = Directory.GetFiles(Path.Combine(dict.PathSessionDir,"XML"));
            foreach (string file in files)
            {
                if (file.Contains("$"))
                    chars += ReadChars(file);
            }
            return chars;
        }

        /// <summary>
        /// Parses one file exactly like InitDizionario and adds the length of each stored property
        /// value. For the values "Save" and "Open file" the total is 4 + 9 = 13, and skipped
        /// duplicates are not counted. It also replaces dictn, so after ReadAllChars the cache
        /// holds only the last file read.
        /// </summary>
        private static int ReadChars(string FileName)
        {
            int chars_num = 0;
            try
            {
                dictn = null;
                dictn = new SortedList<string, SortedList<string, SortedList<string, SortedList<string, string>>>>();
                string[] files = new string[] { FileName };
                // The array holds only the one file passed in, so this loop runs exactly once.
                for (int file_num = 0; file_num <= files.Length - 1; file_num++)
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(files[file_num]);
                    string name = Path.GetFileNameWithoutExtension(files[file_num]);
                    XmlNode node = doc.SelectSingleNode("/Root/Dictionary[@Language='" + dict.Language + "']");
                    if (node != null && node.ChildNodes.Count > 0)
                    {
                        foreach (XmlNode childNode in node.ChildNodes)
                        {
                            if (childNode != null && childNode.ChildNodes.Count > 0)
                            {
                                SortedList<string, SortedList<string, SortedList<string, string>>> moduleNodes = new SortedList<string, SortedList<string, SortedList<string, string>>>();
                                foreach (XmlNode xmlNode in childNode.ChildNodes)
                                {
                                    if (xmlNode != null && xmlNode.ChildNodes.Count > 0 && !moduleNodes.ContainsKey(xmlNode.Name))
                                    {
                                        SortedList<string, SortedList<string, string>> moduleControls = new SortedList<string, SortedList<string, string>>();
                                        foreach (XmlNode uiElement in xmlNode.ChildNodes)
                                        {
                                            if (uiElement != null && uiElement.ChildNodes.Count > 0 && !moduleControls.ContainsKey(uiElement.Name))
                                            {
                                                SortedList<string, string> controlProperties = new SortedList<string, string>();
                                                foreach (XmlNode item in uiElement.ChildNodes)
                                                {
                                                    string _value = item.InnerText;
                                                    if (!controlProperties.ContainsKey(item.Name))
                                                    {
                                                        controlProperties.Add(item.Name, _value);
                                                        chars_num += _value.Length;
                                                    }
                                                }
                                                if (!moduleControls.ContainsKey(uiElement.Name)) moduleControls.Add(uiElement.Name, controlProperties);
                                            }
                                        }
                                        if (!moduleControls.ContainsKey(xmlNode.Name))
                                            moduleNodes.Add(xmlNode.Name, moduleControls);
                                    }
                                }
                                if (!dictn.ContainsKey(name))
                                    dictn.Add(name, moduleNodes);
                            }
                        }
                    }
                }
            }
            catch (Exception) { }
            // On an error the exception is swallowed and the count gathered so far is returned.
            return chars_num;
        }

        /// <summary>
        /// Dictionary structure: Dictionary<string, Dictionary<string, Dictionary<string, Dictionary<string, string>>>>
        ///         like --> Root/
        ///                     Dictionary (FormName)/
        ///                          Messages/ 
        ///                                    /ControlName/Property = "..."></param>
        /// </summary>
        public static string GetFromDictionary(string Name, string NameControl, string ControlProperty = "Text", string nodeModulo = "Messages", bool retNull = false)
        {
            // Finds a cached string, or a fallback text, without throwing. Setting retNull returns
            // null instead of the text, so callers can tell that the string is missing.
            try
            {
                // Loads on demand when the cache is empty or holds a different file. Because a
                // load replaces the whole cache, alternating between two names reloads the file
                // each time.
                if (dictn == null || !dictn.ContainsKey(Name)) InitDizionario(Name);
                string readValue = "";
                // Each level is checked, so a missing section, control or property leads to the
                // fallback rather than an exception.
                if (dictn.ContainsKey(Name) && dictn[Name].ContainsKey(nodeModulo) && dictn[Name][nodeModulo].ContainsKey(NameControl) && dictn[Name][nodeModulo][NameControl].ContainsKey(ControlProperty))
                {
                    readValue = dictn[Name][nodeModulo][NameControl][ControlProperty];
                }
                else
                {
                    if (retNull) return null;
                    // The fallback text names the file, control and property but not the section,
                    // for example "(Err1)String not found:MyForm, lblTitle, Text".
                    return "(Err1)String not found:" + Name + ", " + NameControl + ", " + ControlProperty;
                }
                // Turns the literal two characters \n in the XML text into the platform line
                // break, so "Line1\nLine2" is shown on two lines.
                readValue = readValue.Replace("\\n", Environment.NewLine);
                return readValue;
            }
            catch (Exception)
            {
                if (retNull) return null;
                return "(Err1)String not found:" + Name + ", " + NameControl + ", " + ControlProperty;
            }
        }

        /// <summary>
        ///  Return a Message from dictionary
        /// </summary>
        /// <param name="Name">name of dictionary</param>
        /// <param name="NameControl">name of "key" in dictionary </param>
        /// <param name="ControlProperty">Key property</param>
        /// <param name="nodeModulo">nodeModulo default Messages</param>
        public static string GetMsg(string Name, string NameControl, string ControlProperty = "Text", string nodeModulo = "Messages")
        {
            try
            {
                if (dictn == null || !dictn.ContainsKey(Name)) InitDizionario(Name);
                // No level is checked here. A missing level throws KeyNotFoundException, which the
                // catch turns into the same fallback text, and unlike GetFromDictionary there is
                // no null option.
                return dictn[Name][nodeModulo][NameControl][ControlProperty].Replace("\\n", Environment.NewLine);
            }
            catch (Exception) { return "(Err1)String not found:" + Name + ", " + NameControl + ", " + ControlProperty; }
        }

        /// <summary>
        /// Change Language
        /// </summary>
        /// <param name="language">Name of language</param>
        public static void SetLanguage(string language)
        {
            // Affects only later reads: InitWindow calls and cache loads. A file already cached
            // under the same name is not reloaded, because GetFromDictionary reloads only when the
            // name is absent.
            dict.Language = language;
        }

        /// <summary>
        ///  Return Current Language
        /// </summary>
        public static string GetLanguage()
        {
            // Returns the reader's language, which starts from the CurrentLanguage setting until
            // SetLanguage changes it.
            if (dict != null) return dict.Language;
            return "it";
        }

    }
}
