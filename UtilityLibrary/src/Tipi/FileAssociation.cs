/*
 * Registers a file extension with Windows under the HKEY_CLASSES_ROOT registry hive. The extension
 * key names a ProgID, and the ProgID key holds the description, the default icon and the open
 * command. Icon and program paths are first turned into short 8.3 form through the Win32
 * GetShortPathName call.
 */
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32;

namespace UtilityLibrary.Tipi
{
    public static class FileAssociation {
        [DllImport("Kernel32.dll")]
        private static extern uint GetShortPathName(string lpszLongPath, [Out] StringBuilder lpszShortPath, uint cchBuffer);
        
        public static void Associate(string extension, string progID, string description, string icon, string application) {
            // The extension key is written before progID is checked, so it is created even when
            // the ProgID subkeys are then skipped.
            Registry.ClassesRoot.CreateSubKey(extension).SetValue("", progID);
            if (progID != null && progID.Length > 0)
                using (RegistryKey key = Registry.ClassesRoot.CreateSubKey(progID)) {
                    if (description != null)
                        key.SetValue("", description);
                    if (icon != null)
                        key.CreateSubKey("DefaultIcon").SetValue("", ToShortPathName(icon));
                    if (application != null)
                        key.CreateSubKey(@"Shell\Open\Command").SetValue("", ToShortPathName(application) + " \"%1\"");
                }
        }
        
        public static bool IsAssociated(string extension) {
            // This only checks that the extension key exists, not which ProgID it points to.
            return (Registry.ClassesRoot.OpenSubKey(extension, false) != null);
        }

        private static string ToShortPathName(string longName) {
            StringBuilder s = new StringBuilder(1000);
            uint iSize = (uint)s.Capacity;
            // The buffer's capacity of 1000 is passed as its size in characters.
            GetShortPathName(longName, s, iSize);
            return s.ToString();
        }

    }
}
