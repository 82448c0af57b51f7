/*
 * Finds an icon in an XML file whose root children named Icona each hold id, nome, path, width and
 * height elements. It then builds a System.Drawing.Icon from the file at path, sized to width by
 * height. Each call reloads the whole file, the first matching entry wins, and null means no entry
 * matched.
 */
namespace ResourcesManager
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using System.Windows;
    using System.Windows.Media;
    using System.Xml.Linq;
    using UtilityLibrary;

    public static class IconLoader
    {
        private static string _pathIconDirectory = "";
        private static string _rootIconFile = "Icons/";

        public static Icon GetIconaById(Int64 id, string xmlfile) {
            Icon ico = null;

            // An Icona entry that lacks one of the child elements that are read throws a
            // NullReferenceException, because Element returns null.
            IEnumerable<XElement> iconlist = from el in XElement.Load(xmlfile).Elements() where el.Name.ToString().Equals("Icona") select el;
            foreach(XElement el in iconlist) {
                if(Convert.ToInt64(el.Element("id").Value)==id) {
                    // Convert.ToInt16 throws OverflowException for sizes above 32767, and
                    // Convert.ToInt64 throws FormatException for a non-numeric id.
                    ico = new Icon(el.Element("path").Value, new System.Drawing.Size(Convert.ToInt16(el.Element("width").Value), Convert.ToInt16(el.Element("height").Value)));
                    return ico;
                }
            }  
            return ico;
        }

        public static Icon GetIconaByName(string nome, string xmlfile) {
            Icon ico = null;

            IEnumerable<XElement> iconlist = from el in XElement.Load(xmlfile).Elements() where el.Name.ToString().Equals("Icona") select el;
            foreach (XElement el in iconlist) {
                if (el.Element("nome").Value.Equals(nome)) {
                    ico = new Icon(el.Element("path").Value, new System.Drawing.Size(Convert.ToInt16(el.Element("width").Value), Convert.ToInt16(el.Element("height").Value)));
                    return ico;
                }
            }
            return ico;
        }
    }
}
