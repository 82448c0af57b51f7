using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Microsoft.Data.Sqlite;
using TeltaZo;

namespace SQLite
{
    /// <summary>
    /// Opens SQLite files through Microsoft.Data.Sqlite, which runs on the system libsqlite3
    /// (SQLitePCLRaw bundle_sqlite3).
    /// </summary>
    public static class Main
    {
        public enum Mode
        {
            /// <summary>
            /// Read and write; a missing file is created empty, so the caller can write its schema
            /// into it.
            /// </summary>
            ReadWrite,
        }

        private static readonly object initLock = new object();
        private static bool initialized = false;

        public static DbConnection Connect(string filename, Mode mode)
        {
            lock (initLock)
            {
                // The native provider is chosen once per process, before the first connection.
                if (!initialized)
                {
                    SQLitePCL.Batteries_V2.Init();
                    initialized = true;
                }
            }
            var builder = new SqliteConnectionStringBuilder
            {
                DataSource = filename,
                Mode = SqliteOpenMode.ReadWriteCreate,
                // Without a pool, disposing the connection releases the file, so it can be deleted
                // or replaced right after Close.
                Pooling = false,
            };
            var connection = new SqliteConnection(builder.ToString());
            connection.Open();
            return connection;
        }
    }

    /// <summary>
    /// Commands and row inserts on an open connection. Rows are objects, whose members marked with
    /// [Serialize] are the columns (under the attribute's name), or dictionaries of column name and
    /// value. Only the columns the table holds are written; values always go as parameters.
    /// </summary>
    public static class SqlUti
    {
        public static int ExecuteCommand(DbConnection connection, string sql)
        {
            lock (connection)
            {
                using (var cmd = connection.CreateCommand())
                {
                    cmd.CommandText = sql;
                    return cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Text ready to stand between single quotes in a SQL statement: each quote is doubled.
        /// </summary>
        public static string ToSql(string s)
        {
            return s == null ? null : s.Replace("'", "''");
        }

        public static void Insert(DbConnection connection, string tableName, object obj)
        {
            using (var bi = BeginInsert(connection, tableName))
            {
                bi.Insert(obj);
            }
        }

        public static void Insert(DbConnection connection, string tableName, Dictionary<string, object> d)
        {
            using (var bi = BeginInsert(connection, tableName))
            {
                bi.Insert(d);
            }
        }

        /// <summary>
        /// Inserter for many rows of one table; it keeps one prepared command per set of columns.
        /// The caller wraps it in a transaction for speed.
        /// </summary>
        public static BulkInsert BeginInsert(DbConnection connection, string tableName)
        {
            return new BulkInsert(connection, tableName);
        }

        internal static string Quote(string identifier)
        {
            return "\"" + identifier.Replace("\"", "\"\"") + "\"";
        }

        private static readonly ConditionalWeakTable<DbConnection, ConcurrentDictionary<string, HashSet<string>>> tableColumns =
            new ConditionalWeakTable<DbConnection, ConcurrentDictionary<string, HashSet<string>>>();

        /// <summary>
        /// Column names of a table (case-insensitive), empty when the table does not exist. Known
        /// tables are remembered per connection.
        /// </summary>
        internal static HashSet<string> GetColumns(DbConnection connection, string tableName)
        {
            var cache = tableColumns.GetOrCreateValue(connection);
            HashSet<string> columns;
            if (cache.TryGetValue(tableName, out columns))
            {
                return columns;
            }
            columns = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            lock (connection)
            {
                using (var cmd = connection.CreateCommand())
                {
                    cmd.CommandText = "SELECT name FROM pragma_table_info(@table)";
                    var p = cmd.CreateParameter();
                    p.ParameterName = "@table";
                    p.Value = tableName;
                    cmd.Parameters.Add(p);
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            columns.Add(reader.GetString(0));
                        }
                    }
                }
            }
            // A missing table is asked again next time, in case it is created later.
            if (columns.Count > 0)
            {
                cache[tableName] = columns;
            }
            return columns;
        }

        /// <summary>
        /// Value as SQLite stores it: enums by name (their [Name] or [Serialize] name when they have
        /// one), ISerializableAsValue objects as their text, NaN as NULL (SQLite has no NaN).
        /// </summary>
        internal static object ToDb(object value)
        {
            if (value == null)
            {
                return DBNull.Value;
            }
            if (value is Enum)
            {
                return ReflectUti.ToName((Enum)value, true);
            }
            if (value is ISerializableAsValue sv)
            {
                return (object)sv.SerializableValue ?? DBNull.Value;
            }
            if (value is double d && double.IsNaN(d))
            {
                return DBNull.Value;
            }
            if (value is float f && float.IsNaN(f))
            {
                return DBNull.Value;
            }
            return value;
        }

        /// <summary>
        /// Value read from SQLite converted to the type of the member it goes to. NULL gives NaN for
        /// floating point members and null for the others.
        /// </summary>
        internal static object FromDb(object value, Type type)
        {
            Type target = Nullable.GetUnderlyingType(type) ?? type;
            if (value == null || value is DBNull)
            {
                if (target == typeof(double) && target == type)
                {
                    return double.NaN;
                }
                if (target == typeof(float) && target == type)
                {
                    return float.NaN;
                }
                return null;
            }
            if (target.IsInstanceOfType(value))
            {
                return value;
            }
            if (target.IsEnum)
            {
                if (value is string s)
                {
                    long n;
                    if (long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out n))
                    {
                        return Enum.ToObject(target, n);
                    }
                    foreach (Enum e in Enum.GetValues(target))
                    {
                        if (string.Equals(ReflectUti.ToName(e, true), s, StringComparison.OrdinalIgnoreCase))
                        {
                            return e;
                        }
                    }
                    return Enum.Parse(target, s, true);
                }
                return Enum.ToObject(target, Convert.ToInt64(value, CultureInfo.InvariantCulture));
            }
            if (typeof(ISerializableAsValue).IsAssignableFrom(target))
            {
                var o = (ISerializableAsValue)ReflectUti.Create(target);
                o.SerializableValue = Convert.ToString(value, CultureInfo.InvariantCulture);
                return o;
            }
            if (target == typeof(string))
            {
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            if (target == typeof(bool) && value is string b)
            {
                return b == "1" || string.Equals(b, "true", StringComparison.OrdinalIgnoreCase);
            }
            return Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// A field or property saved as a column: the name of its [Serialize] attribute (or its own
    /// name when the attribute gives none).
    /// </summary>
    internal sealed class DbMember
    {
        internal string name;
        internal Type type;
        internal Func<object, object> get;
        internal Action<object, object> set;

        private static readonly ConcurrentDictionary<Type, DbMember[]> members = new ConcurrentDictionary<Type, DbMember[]>();

        /// <summary>
        /// Members of the type and its bases, public or not, most derived first. Those marked
        /// ignore or not to serialize are left out.
        /// </summary>
        internal static DbMember[] Of(Type type)
        {
            return members.GetOrAdd(type, t =>
            {
                var result = new List<DbMember>();
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                for (Type c = t; c != null && c != typeof(object); c = c.BaseType)
                {
                    foreach (var m in c.GetMembers(flags))
                    {
                        var p = m as PropertyInfo;
                        var f = m as FieldInfo;
                        if ((p == null && f == null) || (p != null && p.GetIndexParameters().Length > 0))
                        {
                            continue;
                        }
                        var attr = m.GetCustomAttribute<SerializeAttribute>(true);
                        if (attr == null || attr.ignore || !attr.isToSerialize)
                        {
                            continue;
                        }
                        var dm = new DbMember { name = attr.name ?? m.Name };
                        if (p != null)
                        {
                            dm.type = p.PropertyType;
                            if (p.GetGetMethod(true) != null)
                            {
                                dm.get = o => p.GetValue(o, null);
                            }
                            if (p.GetSetMethod(true) != null)
                            {
                                dm.set = (o, v) => p.SetValue(o, v, null);
                            }
                        }
                        else
                        {
                            dm.type = f.FieldType;
                            dm.get = o => f.GetValue(o);
                            if (!f.IsInitOnly)
                            {
                                dm.set = (o, v) => f.SetValue(o, v);
                            }
                        }
                        result.Add(dm);
                    }
                }
                return result.ToArray();
            });
        }
    }

    /// <summary>
    /// Inserts rows into one table. A property that stands under a name already met (an alias in a
    /// derived class) is written once, from the most derived member.
    /// </summary>
    public sealed class BulkInsert : IDisposable
    {
        private readonly DbConnection connection;
        private readonly string tableName;
        private readonly HashSet<string> columns;
        private readonly Dictionary<string, DbCommand> commands = new Dictionary<string, DbCommand>();

        internal BulkInsert(DbConnection connection, string tableName)
        {
            this.connection = connection;
            this.tableName = tableName;
            columns = SqlUti.GetColumns(connection, tableName);
        }

        public void Insert(Dictionary<string, object> d)
        {
            Insert(d.Select(kv => new KeyValuePair<string, object>(kv.Key, kv.Value)));
        }

        public void Insert(object obj)
        {
            var d = obj as Dictionary<string, object>;
            if (d != null)
            {
                Insert(d);
                return;
            }
            var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            var values = new List<KeyValuePair<string, object>>();
            foreach (var m in DbMember.Of(obj.GetType()))
            {
                if (m.get != null && seen.Add(m.name))
                {
                    values.Add(new KeyValuePair<string, object>(m.name, m.get(obj)));
                }
            }
            Insert(values);
        }

        private void Insert(IEnumerable<KeyValuePair<string, object>> values)
        {
            // Columns the table does not hold are skipped; when the table is missing every value
            // is kept, so SQLite reports the missing table.
            var row = values.Where(kv => columns.Count == 0 || columns.Contains(kv.Key)).ToList();
            string key = string.Join("\u0001", row.Select(kv => kv.Key));
            lock (connection)
            {
                DbCommand cmd;
                if (!commands.TryGetValue(key, out cmd))
                {
                    cmd = connection.CreateCommand();
                    cmd.CommandText = row.Count == 0
                        ? "INSERT INTO " + SqlUti.Quote(tableName) + " DEFAULT VALUES"
                        : "INSERT INTO " + SqlUti.Quote(tableName) + " (" + string.Join(",", row.Select(kv => SqlUti.Quote(kv.Key))) + ") VALUES (" +
                          string.Join(",", row.Select((kv, i) => "@p" + i)) + ")";
                    for (int i = 0; i < row.Count; i++)
                    {
                        var p = cmd.CreateParameter();
                        p.ParameterName = "@p" + i;
                        cmd.Parameters.Add(p);
                    }
                    commands[key] = cmd;
                }
                for (int i = 0; i < row.Count; i++)
                {
                    cmd.Parameters[i].Value = SqlUti.ToDb(row[i].Value);
                }
                cmd.ExecuteNonQuery();
            }
        }

        public void Dispose()
        {
            lock (connection)
            {
                foreach (var cmd in commands.Values)
                {
                    cmd.Dispose();
                }
            }
            commands.Clear();
        }
    }

    /// <summary>
    /// Rows returned by a query, read one at a time while enumerating; disposing it closes the
    /// reader.
    /// </summary>
    public sealed class RecordInterface : IEnumerable<Record>, IDisposable
    {
        private readonly string sql;
        private readonly DbConnection connection;
        private DbCommand command;
        private DbDataReader reader;

        public RecordInterface(string sql, DbConnection connection)
        {
            this.sql = sql;
            this.connection = connection;
        }

        public IEnumerator<Record> GetEnumerator()
        {
            lock (connection)
            {
                Close();
                command = connection.CreateCommand();
                command.CommandText = sql;
                reader = command.ExecuteReader();
            }
            var record = new Record(reader);
            while (reader.Read())
            {
                yield return record;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private void Close()
        {
            reader?.Dispose();
            reader = null;
            command?.Dispose();
            command = null;
        }

        public void Dispose()
        {
            lock (connection)
            {
                Close();
            }
        }
    }

    /// <summary>
    /// The current row of a RecordInterface.
    /// </summary>
    public sealed class Record
    {
        private readonly DbDataReader reader;

        internal Record(DbDataReader reader)
        {
            this.reader = reader;
        }

        /// <summary>
        /// New T filled from the row: each column goes to the members saved under its name;
        /// columns without a member are skipped.
        /// </summary>
        public T GetRecord<T>()
        {
            object o = ReflectUti.Create(typeof(T));
            var members = DbMember.Of(typeof(T));
            for (int i = 0; i < reader.FieldCount; i++)
            {
                string column = reader.GetName(i);
                object value = reader.GetValue(i);
                foreach (var m in members)
                {
                    if (m.set == null || !string.Equals(m.name, column, StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }
                    var v = SqlUti.FromDb(value, m.type);
                    if (v != null || !m.type.IsValueType || Nullable.GetUnderlyingType(m.type) != null)
                    {
                        m.set(o, v);
                    }
                }
            }
            return (T)o;
        }
    }
}
