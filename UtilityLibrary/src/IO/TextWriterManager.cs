/*
 * Queues DataTable write jobs and writes them to files on one background STA thread, as
 * semicolon-separated lines. Add builds the target path, starts the thread when none is running,
 * and enqueues the item. Start drains the queue, sleeps SleepTime ms, and repeats until _run is
 * cleared, then empties the queue one last time. StopThreadWriter clears _run, waits for that
 * final drain, and resets _stopRequested, so a later Add starts a fresh thread. The queue, Append
 * and SleepTime are static and shared by every caller.
 */
using EventLoggerAndDebug;

using System;
using System.Collections.Concurrent;
using System.Data;
using System.IO;
using System.Threading;

namespace UtilityLibrary.IO
{
    /// <summary>
    /// Pairs a table with the full file path it is written to. The DataTable is a reference type
    /// and is stored as such, so changes made to it before the writer thread dequeues the item show
    /// up in the file.
    /// </summary>
    public class TextWriterItem
    {
        private DataTable _table;
        private string _path;

        public DataTable Table { get { return _table; } set { _table = value; } }

        public string Path { get { return _path; } set { _path = value; } }

        public TextWriterItem(DataTable Table, string Path)
        {
            _table = Table;
            _path = Path;
        }
    }

    public static class TextWriterManager
    {
        private static Thread _thread;
        private static ConcurrentQueue<TextWriterItem> _queue;


        /// <summary>
        /// Number of open-and-write attempts per item. At the default 500 ms pause between
        /// attempts, one item can keep the thread busy for about 100 × 500 ms = 50 s before it is
        /// dropped.
        /// </summary>
        private static int _tentativiMax = 100;
        /// <summary>
        /// Used both as the idle pause between queue passes and as the pause between retries in
        /// Writer.
        /// </summary>
        private static int _sleepTime = 500;

        /// <summary>
        /// True only while StopThreadWriter runs, so Add cannot start a second thread while the old
        /// one is still draining.
        /// </summary>
        private static bool _stopRequested = false;

        private static bool _run = false;
        /// <summary>
        /// Read by Writer each time it opens a file: when false, every item truncates its file and
        /// writes the header again.
        /// </summary>
        public static bool Append { get => _Append; set => _Append = value; }

        private static bool _Append = true;

        public static int SleepTime { get => _sleepTime; set => _sleepTime = value; }

        public static ConcurrentQueue<TextWriterItem> List { get => _queue; set => _queue = value; }

        /// <summary>
        /// FileName is joined under the directory passed in _path, so "C:\tmp" and "a.csv" give
        /// "C:\tmp\a.csv".
        /// </summary>
        public static void Add(DataTable table, string FileName, string _path)
        {
            _path = Path.Combine(_path, FileName);

            TextWriterItem item = new TextWriterItem(table, _path);

            // Starts the thread on first use, or again after StopThreadWriter has finished. The
            // queue must exist before Enqueue, which StartThreadWriter ensures.
            if (_queue == null || (!_run && !_stopRequested))
            {
                StartThreadWriter();
            }

            _queue.Enqueue(item);
        }

        public static void StartThreadWriter()
        {
            // Inizializza la coda

            if (_queue == null)
            {
                _queue = new ConcurrentQueue<TextWriterItem>();
            }

            if (!_run && !_stopRequested)
            {
                _run = true;
                _thread = new Thread(Start); ;
                _thread.SetApartmentState(ApartmentState.STA); // needs to be STA or throws exception
                _thread.Start();
            }
        }

        /// <summary>
        /// Thread body. Items are written one at a time in enqueue order.
        /// </summary>
        private static void Start()
        {
            while (_run == true)
            {
                TextWriterItem item;
                while (_queue.TryDequeue(out item))
                {
                    Writer(item);
                }

                // se il thread è vuoto allora esce dal ciclo
                // esce dal ciclo di lavorazione delle stampe e va in sleep per un tempo stabilito.
                Thread.Sleep(UtilityLibrary.IO.TextWriterManager.SleepTime);
            }

            // Prima di uscire svuota la lista Queue
            while (_queue.TryDequeue(out TextWriterItem item))
            {
                // Writes items enqueued after the last pass but before the stop, so nothing left
                // in the queue is skipped.
                Writer(item);
            }

            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        public static void StopThreadWriter()
        {
            // _stopRequested is set before _run is cleared, so an Add in between cannot restart
            // the thread. Join then blocks until the final drain in Start has finished.
            _stopRequested = true;
            _run = false;

            if (_thread != null)
            { _thread.Join(); }

            _stopRequested = false;

            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        /// <summary>
        /// Tables with no rows are skipped, and no file is created for them.
        /// </summary>
        private static void Writer(TextWriterItem item)
        {
            // scrivo su file solo se non hanno elementi o quando le matrici sono diverse da zero.
            if (item.Table.Rows.Count > 0)
            {
                Logger.Log("Saving table " + item.Table.TableName + " in temp file " + item.Path, DebugLevel.Debug);

                string dirPath = Path.GetDirectoryName(item.Path);
                if (!Directory.Exists(dirPath)) { Directory.CreateDirectory(dirPath); }

                // Checked once, before any attempt. It decides whether the column header is
                // written.
                bool exist = File.Exists(item.Path);
                int iTentativi = 0;
                bool reserved = true;
                while (reserved && iTentativi < _tentativiMax)
                {
                    reserved = false;
                    iTentativi += 1;
                    try
                    {
                        using (StreamWriter file = new StreamWriter(item.Path, Append))
                        {
                            // The second argument to StreamWriter indicates whether you want to append to the file, or truncate it first.

                            int iCol = 0;
                            // Index of the last column. That column ends the line with WriteLine,
                            // and the others get a ";" after them, so columns A, B and C give
                            // "A;B;C".
                            int max = item.Table.Columns.Count - 1;

                            if (!exist || (!Append))
                            {
                                foreach (DataColumn column in item.Table.Columns)
                                {
                                    if (iCol == max) { file.WriteLine(column.ColumnName); }
                                    else { file.Write(column.ColumnName + ";"); }
                                    iCol += 1;
                                }
                                file.Flush();
                            }

                            // Write a row to the file  
                            foreach (DataRow row in item.Table.Rows)
                            {
                                iCol = 0;
                                iCol = 0;
                                while (iCol < item.Table.Columns.Count)
                                {
                                    // A DBNull cell is not null, so it prints as an empty field
                                    // between separators.
                                    if (row.ItemArray[iCol] != null)
                                    {
                                        string val = row.ItemArray[iCol].ToString();
                                        if (iCol == max) { file.WriteLine(val); }
                                        else { file.Write(val + ";"); }
                                    }
                                    iCol += 1;
                                }
                                file.Flush();
                            }
                            file.Close();
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception, such as the file being held by another process, marks the
                        // attempt as failed. The loop then waits _sleepTime and tries again, until
                        // _tentativiMax attempts have been made.
                        reserved = true;
                        Logger.Log(ex, "Warning 100 in TextWriterManager>Writer(): tentativo n." + iTentativi.ToString(), DebugLevel.Warning);
                        Thread.Sleep(_sleepTime);
                    }
                }
            }
        }
    }
}
