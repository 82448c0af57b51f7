using UtilityLibrary.Tipi;
using UtilityLibrary;
using System.Windows.Forms;

namespace DBManagement
{
    /// <summary>
    /// tipo di database
    /// </summary>
    public enum DatabaseType
    {
        /// <summary>
        /// SQLite
        /// </summary>
        SQLite,
    }
}
