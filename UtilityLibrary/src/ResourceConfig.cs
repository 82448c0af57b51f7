/*
 * Exposes four strings, each read once from the Resources.xml file in the XML folder under one of
 * the /Resources/Icons nodes, and served by read-only properties; a failed read leaves the value
 * empty, because ReadXMLvaluetag logs the error and returns an empty string.
 */
using System;

namespace UtilityLibrary
{
    public static class ResourceConfig
    {
        private static String ico1 = XmlReaderUtility.ReadXMLvaluetag("/Resources/Icons/ico1", filexml);
        private static String ico2 = XmlReaderUtility.ReadXMLvaluetag("/Resources/Icons/ico2", filexml);
        private static String tx1 = XmlReaderUtility.ReadXMLvaluetag("/Resources/Icons/tx1", filexml);
        private static String tx2 = XmlReaderUtility.ReadXMLvaluetag("/Resources/Icons/tx2", filexml);
        /// <summary>
        /// filexml is a const, so it has its value before the field initializers above run; it can
        /// be declared after them.
        /// </summary>
        private const string filexml = "Resources.xml";

        public static string Ico1 
        {
            get
            {
                return ico1;
            }
        }

        public static string Ico2
        {
            get
            {
                return ico2;
            }
        }

        public static string Tx1
        {
            get
            {
                return tx1;
            }
        }

        public static string Tx2
        {
            get
            {
                return tx2;
            }
        }

    }



}
