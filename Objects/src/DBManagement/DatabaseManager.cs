/*
 * Holds one shared database instance for the process, created lazily by the database getter from
 * the filename and type last given to Init.
 */
namespace DBManagement
{
    using TeltaZo;
    using UtilityLibrary.IO;
    public static class DatabaseManager
    {
        private static DatabaseBase _database = null;

        private static string filename = null;

        private static DatabaseType databaseType;
        
        public static void Init(string FileName)
        {
            // Passes the stored databaseType, so this overload keeps whatever type an earlier Init
            // set, or the enum's default before any call.
            Init(MVCManager.GetDBresults(FileName), databaseType);
        }
                
        public static void Init(string filename,DatabaseType databaseType=DatabaseType.SQLite)
        {
            DatabaseManager.filename = filename;
            DatabaseManager.databaseType = databaseType;
            if (_database != null)
            {
                // Init disposes a mismatched instance but never creates a new one; the next
                // database access builds it.
                if ((filename != _database.filename) || (_database.type != databaseType))
                {
                    _database.Dispose();
                    _database = null;
                }
            }
        }
        public static void Close()
        {
            if (_database != null)
            {
                _database.Close();
                _database = null;
            }
            // Clearing filename makes the next database access run Init again from the model's
            // user file path.
            filename = null;
        }        
        public static DatabaseBase database
        {
            get
            {
                if (_database == null)
                {
                    if(StringUti.IsNull(filename))
                    {
                        Init(ModelLibrary.Model.GetIstance().UserFilePathAndName);
                    }
                    // Only SQLite is constructed here; for any other type _database stays null and
                    // the getter returns null.
                    if (databaseType == DatabaseType.SQLite)
                    {
                        _database = new SQLiteDb.Database(filename);
                    }
                }
                return _database;
            }
        }
    }
}
