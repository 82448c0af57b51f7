/*
 * Keeps a shared list of threads, and Wait blocks the caller until every listed thread has ended,
 * removing each finished thread from the list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Security.Permissions;
using System.Threading;
using System.Windows;
using UtilityLibrary.Vector3F;

namespace UtilityLibrary
{
    public static class WindowWaitTaskOperations
    {
        public static List<Thread> Threads = new List<Thread>();

        public static void Wait()
        {
            for (int i = 0; i < Threads.Count; i++)
            {
                Thread thread = Threads[i];
                if (thread.IsAlive)
                    thread.Join();
                if (!thread.IsAlive)
                {
                    Threads.Remove(thread);
                    // Stepping back keeps the index on the element that moved into the removed
                    // slot, so no thread is skipped.
                    i--;
                }
            }
        }

    }




}
