using System;
using System.IO;

namespace ModelManagement
{
    /// <summary>
    /// Runs a job's dialog call (a lambda around MessageBoxWindow.Show) apart from the job's own
    /// method, so that the job still runs (is JIT-compiled) where PresentationFramework is missing
    /// (Mono). There no dialog can be shown: a message is skipped, and a question gets the answer
    /// the caller names.
    /// </summary>
    internal static class JobDialogs
    {
        internal static void Show(Action show)
        {
            try { show(); }
            catch (Exception e) when (e is TypeLoadException || e is FileNotFoundException) { }
        }

        internal static bool Ask(Func<bool> ask, bool withoutDialog)
        {
            try { return ask(); }
            catch (Exception e) when (e is TypeLoadException || e is FileNotFoundException) { return withoutDialog; }
        }
    }
}
