/*
 * Declares the callback signatures for progress updates, which carry a double, and log messages,
 * which carry a string.
 */
using Objects.ElementStates;
using UtilityLibrary.Tipi;
using EventLoggerAndDebug;

namespace ModelManagement.ComputationalElementsOperations
{
    public delegate void ProgressEventHandler(double sender);
    public delegate void LogEventHandler(string sender);
}
