/*
 * Stores analysis results in an SQLite file. Each insert is written straight away, or, while an
 * exclusive lock is held, rows are buffered per table and full blocks go to a background worker
 * that writes each block in one transaction. Lock switches Insert into buffered mode. Flush moves
 * buffers into a bounded queue shared with the worker under oLock, and FlushAndWait or Close then
 * poll until the worker has drained it. Open creates the schema for a new file and starts the
 * worker, while Close drains the queue, stops the worker and disposes the connection. Reads build
 * SELECT statements and yield typed records lazily.
 */
using ModelLibrary;
using TeltaZo;
using SQLite;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace DBManagement.SQLiteDb
{
    class Database : DatabaseBase
    {
        DbConnection _connection = null;
        public override DatabaseType type { get { return DatabaseType.SQLite; } }
        string _filename;
        public override string filename
        {
            get
            {
                return _filename;
            }
        }

        /// <summary>
        /// True for an open connection even before the file is visible, otherwise only when the
        /// file is on disk.
        /// </summary>
        public override bool exists
        {
            get
            {
                return _connection!=null || System.IO.File.Exists(filename);
            }
        }

        /// <summary>
        /// Rows buffered per table while a lock is held; each list becomes a queued block and is
        /// then replaced or removed, never refilled.
        /// </summary>
        private Dictionary<DatabaseBase.Tables, List<object>> _toInsert = new Dictionary<DatabaseBase.Tables, List<object>>();

        /// <summary>
        /// Blocks waiting for the background worker, which dequeues them only under oLock.
        /// </summary>
        private Queue<QueueData> queue = new Queue<QueueData>();
        bool hasLock = false;
        /// <summary>
        /// Number of queued blocks at which Flush makes its caller wait; set in the constructor.
        /// </summary>
        private int queueSize = 0;
        /// <summary>
        /// Rows a table buffer collects before Insert hands it to the queue.
        /// </summary>
        private int writeBlock = 100000;
        private object oLock = new object();

        /// <summary>
        /// Sizes the buffers to free physical memory: under 2 GB gives 20 blocks of 20000 rows,
        /// under 6 GB gives 50 of 50000, otherwise 100 of 100000, so the queue holds at most e.g.
        /// 20 × 20000 rows from Insert.
        /// </summary>
        public Database(string filename)
        {
            _filename = filename;
            var mem = TeltaZo.SystemUti.MemoryInfo();
            if (mem.freePhysicalMemory.gb < 2f)
            {
                queueSize = 20;
                writeBlock = 20000;
            }
            else if (mem.freePhysicalMemory.gb < 6f)
            {
                queueSize = 50;
                writeBlock = 50000;
            }
            else
            {
                queueSize = 100;
                writeBlock = 100000;
            }
        }

        /// <summary>
        /// Opens lazily when the file exists; while closed with no file on disk it returns null.
        /// </summary>
        DbConnection connection
        {
            get
            {
                if (_connection == null && System.IO.File.Exists(filename))
                {
                    Open();
                }
                return _connection;
            }
        }

        public override void Dispose()
        {
            Close();
        }

        /// <summary>
        /// Empties buffers and queue before Close, so Close's FlushAndWait finds nothing to write,
        /// then deletes the file.
        /// </summary>
        public override void Clear()
        {
            _toInsert.Clear();
            lock (oLock)
            {
                queue.Clear();
            }
            Close();
            if (System.IO.File.Exists(filename))
            {
                System.IO.File.Delete(filename);
            }
        }

        public override void Clear(int analysisKey, int combination)
        {
            // Pending rows are written first, so none for this combination can be inserted after
            // the delete.
            FlushAndWait();

            // Info is kept; every other table loses the rows of this analysis and combination, and
            // a table whose delete fails is skipped silently.
            foreach (DatabaseBase.Tables table in ReflectUti.EnumBrowse<DatabaseBase.Tables>().Except(new DatabaseBase.Tables[] { DatabaseBase.Tables.Info }))
            {
                try
                {
                    SqlUti.ExecuteCommand(connection, string.Format("DELETE FROM {0} WHERE AnalysisKey={1} AND Combination={2}", ReflectUti.ToName(table, true), analysisKey, combination));
                }
                catch
                {
                }
            }
        }

        public override void Open()
        {
            if (_connection != null)
            {
                return;
            }
            // Blocks left from an earlier connection stay queued: the worker started below writes
            // them (waiting for them here, with no worker, never ended).
            TerminateSaver();
            // Checked before connecting, so a file that did not exist gets the schema script.
            bool exists = System.IO.File.Exists(filename);
            _connection = SQLite.Main.Connect(filename, SQLite.Main.Mode.ReadWrite);
            if (!exists)
            {
                SqlUti.ExecuteCommand(_connection, ModelLibrary.Properties.Resources.Create);
            }
            // The worker runs for the connection's lifetime and is stopped by TerminateSaver in
            // Close.
            bw = new System.ComponentModel.BackgroundWorker();
            bw.WorkerSupportsCancellation = true;
            bw.DoWork += Bw_DoWork;
            bw.RunWorkerAsync();
        }

        /// <summary>
        /// Queues all buffers, then polls every second until the queue is empty and no block is
        /// mid-write; parallelSaving covers a block already dequeued.
        /// </summary>
        public override void FlushAndWait()
        {
            Flush();
            while (true)
            {
                lock (oLock)
                {
                    if (!parallelSaving && queue.Count == 0)
                    {
                        break;
                    }
                }
                DoEvents();
                Thread.Sleep(1000);
            }
        }

        public override void Close()
        {
            if (_connection == null)
            {
                return;
            }
            // Draining must come before stopping the worker, since a cancelled worker leaves
            // queued blocks unwritten and the connection is disposed next.
            FlushAndWait();
            TerminateSaver();
            _connection.Dispose();
            _connection = null;
        }

        /// <summary>
        /// True once Windows Forms found no message queue to pump (no display, as under Mono
        /// without X); waits then only sleep.
        /// </summary>
        static bool noMessageQueue = false;

        /// <summary>
        /// Keeps the caller's message loop running while it waits for the worker.
        /// </summary>
        static void DoEvents()
        {
            if (noMessageQueue)
            {
                return;
            }
            try
            {
                Application.DoEvents();
            }
            catch (TypeInitializationException)
            {
                noMessageQueue = true;
            }
        }

        /// <summary>
        /// Requests cancellation, which the worker sees between blocks, and waits until it is no
        /// longer busy or has set elapsed at the end of its loop.
        /// </summary>
        void TerminateSaver()
        {
            if (bw == null)
            {
                return;
            }
            bw.CancelAsync();
            while (bw != null && bw.IsBusy && !elapsed)
            {
                DoEvents();
                System.Threading.Thread.Sleep(100);
            }
            bw?.Dispose();
            bw = null;
        }

        public override void Flush()
        {
            if (_toInsert.Count == 0)
            {
                return;
            }

            // Keys are copied because Flush(table, ...) replaces dictionary entries during the
            // loop.
            foreach (var table in _toInsert.Keys.ToList())
            {
                Flush(table, true, false);
            }
            _toInsert.Clear();
        }

        /// <summary>
        /// Hands one table's buffer to the queue. Unforced calls wait until it holds writeBlock
        /// rows, and a full queue blocks the caller, pumping messages, until the worker frees a
        /// slot. The list itself is queued, so the buffer gets a new list or, with remove, loses
        /// its entry for Insert to recreate.
        /// </summary>
        void Flush(Tables table, bool force, bool remove)
        {
            if (!_toInsert.ContainsKey(table))
            {
                return;
            }
            var l = _toInsert[table];
            if (l.Count == 0)
            {
                if (remove)
                {
                    _toInsert.Remove(table);
                }
                return;
            }
            if (!force && l.Count < writeBlock)
            {
                return;
            }

            while (queue.Count >= queueSize)
            {
                DoEvents();
                Thread.Sleep(500);
            }
            lock (oLock)
            {
                queue.Enqueue(new QueueData { table = table, objects = l });
            }

            if (remove)
            {
                _toInsert.Remove(table);
            }
            else
            {
                _toInsert[table] = new List<object>();
            }
        }

        public override DatabaseBase.ExclusiveLock Lock()
        {
            // Turns on buffered inserts until Unlock.
            hasLock = true;
            return new ExclusiveLock
            {
                database = this,
                data = null
            };
        }

        protected override void Unlock(DatabaseBase.ExclusiveLock _lock)
        {
            hasLock = false;
            // Queues whatever is still buffered without waiting for the writes.
            Flush();
        }

        /// <summary>
        /// Without a lock each object is written immediately. With one it is buffered, and when the
        /// table's buffer reaches writeBlock, e.g. the 20000th row with the smallest setting, the
        /// whole block is queued.
        /// </summary>
        public override void Insert<T>(Tables table, T obj)
        {
            if (!hasLock)
            {
                SqlUti.Insert(connection, ReflectUti.ToName(table, true), obj);
                return;
            }
            if (!_toInsert.ContainsKey(table))
            {
                _toInsert[table] = new List<object>();
            }
            _toInsert[table].Add(obj);
            Flush(table, false, true);
        }

        /// <summary>
        /// Same path for column-name/value dictionaries; the worker tells both kinds apart when
        /// writing.
        /// </summary>
        public override void Insert(Tables table, Dictionary<String, object> d)
        {
            if (!hasLock)
            {
                SqlUti.Insert(connection, ReflectUti.ToName(table, true), d);
                return;
            }
            if (!_toInsert.ContainsKey(table))
            {
                _toInsert[table] = new List<object>();
            }
            _toInsert[table].Add(d);
            Flush(table, false, true);
        }

        /// <summary>
        /// Deferred: the query runs on first enumeration and the reader is disposed when
        /// enumeration ends or is abandoned. Where and order are inserted as raw SQL, and an empty
        /// order drops ORDER BY.
        /// </summary>
        IEnumerable<T> EnumRecords<T>(string tableName, string where, string order="Id")
        {
            using (var ri = new RecordInterface("SELECT * FROM " + tableName + " " + (StringUti.IsNull(where) ? string.Empty : " WHERE " + where) + (StringUti.IsNull(order) ? string.Empty : " ORDER BY " + order), connection))
            {
                foreach (var rr in ri)
                {
                    yield return rr.GetRecord<T>();
                }
            }
        }


        /// <summary>
        /// Joins filter entries with AND. A null value gives IS NULL, a bare object instance gives
        /// IS NOT NULL, strings are passed through SqlUti.ToSql and quoted, and other values are
        /// quoted as formatted. For example {Step: 3, Name: null} gives Step='3' AND Name IS NULL.
        /// A null or empty filter returns every row.
        /// </summary>
        public override IEnumerable<T> GetByFilter<T>(Tables table, Dictionary<string, object> filter)
        {
            if (filter == null || filter.Count == 0)
            {
                return EnumRecords<T>(ReflectUti.ToName(table, true), null);
            }
            var sb = new System.Text.StringBuilder();
            foreach (var val in filter)
            {
                if (sb.Length > 0)
                {
                    sb.Append(" AND ");
                }
                sb.Append(val.Key);
                var v = val.Value;
                if (v == null)
                {
                    sb.Append(" IS NULL");
                }
                else if (v.GetType() == typeof(object))
                {
                    sb.Append(" IS NOT NULL");
                }
                else if (v is string)
                {
                    sb.Append("='" + SqlUti.ToSql(v.ToString()) + "'");
                }
                else
                {
                    sb.Append(string.Format("='{0}'", v));
                }
            }
            return EnumRecords<T>(ReflectUti.ToName(table, true), sb.ToString());
        }
        public override IEnumerable<T> GetByAnalysisKey<T>(Tables table, int analysisKey)
        {
            return EnumRecords<T>(ReflectUti.ToName(table, true), string.Format("AnalysisKey={0}", analysisKey));
        }
        public override IEnumerable<T> GetByCombination<T>(Tables table, int analysisKey, int combination)
        {
            return EnumRecords<T>(ReflectUti.ToName(table, true), string.Format("AnalysisKey={0} AND Combination={1}", analysisKey, combination));
        }
        /// <summary>
        /// The key argument is matched against ParentKey.
        /// </summary>
        public override IEnumerable<T> GetByCombinationKey<T>(Tables table, int analysisKey, int combination, int key)
        {
            return EnumRecords<T>(ReflectUti.ToName(table, true), string.Format("AnalysisKey={0} AND Combination={1} AND ParentKey={2}", analysisKey, combination, key));
        }
        public override IEnumerable<T> GetByCombinationParent<T>(Tables table, int analysisKey, int combination, int parentKey)
        {
            return EnumRecords<T>(ReflectUti.ToName(table, true), string.Format("AnalysisKey={0} AND Combination={1} AND ParentKey={2}", analysisKey, combination, parentKey));
        }
        public override IEnumerable<T> GetByStep<T>(Tables table, int analysisKey, int combination, int step)
        {
            return EnumRecords<T>(ReflectUti.ToName(table, true), string.Format("AnalysisKey={0} AND Combination={1} AND Step={2}", analysisKey, combination, step));
        }
        public override IEnumerable<T> GetByStepParent<T>(Tables table, int analysisKey, int combination, int step, int parentKey)
        {
            return EnumRecords<T>(ReflectUti.ToName(table, true), string.Format("AnalysisKey={0} AND Combination={1} AND Step={2} AND ParentKey={3}", analysisKey, combination, step, parentKey));
        }
        public override IEnumerable<T> GetByParent<T>(Tables table, int analysisKey, int combination, int parentKey)
        {
            return EnumRecords<T>(ReflectUti.ToName(table, true), string.Format("AnalysisKey={0} AND Combination={1} AND ParentKey={2}", analysisKey, combination, parentKey));
        }

        /// <summary>
        /// One block for the worker: the target table and its list of rows, which the worker clears
        /// after writing.
        /// </summary>
        class QueueData
        {
            internal Tables table;
            internal List<object> objects;
        }
        private BackgroundWorker bw;
        /// <summary>
        /// Set by the worker as it leaves its loop, letting TerminateSaver stop waiting.
        /// </summary>
        bool elapsed = false;
        /// <summary>
        /// True while the worker holds a dequeued block; set and reset under oLock.
        /// </summary>
        bool parallelSaving = false;

        /// <summary>
        /// Writes one block at a time until cancellation, so a block already begun is finished
        /// before the worker stops.
        /// </summary>
        private void Bw_DoWork(object sender, DoWorkEventArgs e)
        {
            elapsed = false;
            while (!bw.CancellationPending)
            {
                QueueData writeTo = null;
                lock (oLock)
                {
                    if (queue.Count > 0)
                    {
                        writeTo = queue.Dequeue();
                        // Set in the same lock as the dequeue, so FlushAndWait never sees an empty
                        // queue while this block is unwritten.
                        parallelSaving = true;
                    }
                }
                if (writeTo == null)
                {
                    // Sleeps outside the lock, so Flush and FlushAndWait can take it meanwhile.
                    Thread.Sleep(100);
                    continue;
                }
                try
                {
                    // Each block is one transaction with a single insert helper for the table.
                    SqlUti.ExecuteCommand(connection, "begin");
                    using (var bi = SqlUti.BeginInsert(connection, ReflectUti.ToName(writeTo.table, true)))
                    {
                        foreach (var o in writeTo.objects)
                        {
                            // Dictionary rows and typed objects go through different insert
                            // overloads.
                            var d = o as Dictionary<string, object>;
                            if (d != null)
                            {
                                bi.Insert(d);
                            }
                            else
                            {
                                bi.Insert(o);
                            }
                        }
                    }
                    // Rows are dropped and a collection of the list's generation requested before
                    // the commit, freeing block memory early.
                    writeTo.objects.Clear();
                    var gen = GC.GetGeneration(writeTo.objects);
                    writeTo.objects = null;
                    GC.Collect(gen);

                    SqlUti.ExecuteCommand(connection, "end");
                }
                finally
                {
                    // Reset even when the write throws, so the flag never outlives the block.
                    lock (oLock)
                    {
                        parallelSaving = false;
                    }
                }
            }
            elapsed = true;
        }
    }
}
