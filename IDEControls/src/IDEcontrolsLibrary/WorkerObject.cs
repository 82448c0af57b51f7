/*
 * Simple data holder pairing an integer key with a decimal value. Both start at zero.
 */
using System.Windows;
using UtilityLibrary;
using UtilityLibrary.Tipi;
using LanguageManager;
using System.Xml.XPath;
using ModelLibrary;

namespace IDEcontrolsLibrary
{
    public class WorkerObject
    {
        public int Key { get; set; }
        public decimal Valore { get; set; }
        public WorkerObject()
        {
        }
    }
}
