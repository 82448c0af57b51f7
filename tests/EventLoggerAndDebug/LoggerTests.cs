using System.IO;
using EventLoggerAndDebug;
using Xunit;

namespace Histra.Tests.EventLoggerAndDebug
{
    public class LoggerTests
    {
        [Fact]
        public void WritesMessageAtLevelToLog()
        {
            string path = Path.Combine(Path.GetTempPath(), "histra_log_" + System.Guid.NewGuid().ToString("N"), "log.txt");
            Logger.CreateInstance(path);
            Logger.WriteLogFile = true;
            Logger.Log("model saved", DebugLevel.WARNING);
            Logger.WriteLogFile = false;
            string text = File.ReadAllText(path);
            Assert.Contains("Histra Log File.", text);
            Assert.Contains(" | Critical Level: WARNING | model saved", text);
        }

        [Fact]
        public void NormalEntrySkippedWithoutWriteLogFileButRaisesEvent()
        {
            string path = Path.Combine(Path.GetTempPath(), "histra_log_" + System.Guid.NewGuid().ToString("N"), "log.txt");
            Logger.CreateInstance(path);
            Logger.WriteLogFile = false;
            string got = null;
            Logger.MessageEventHandler h = (s, e) => got = e.Message;
            Logger.MessageEvent += h;
            Logger.Log("quiet", DebugLevel.NORMAL);
            Logger.MessageEvent -= h;
            Assert.Equal("quiet", got);
            Assert.DoesNotContain("quiet", File.ReadAllText(path));
        }

        [Fact]
        public void CriticalEntryWrittenWithCallStackEvenWithoutWriteLogFile()
        {
            string path = Path.Combine(Path.GetTempPath(), "histra_log_" + System.Guid.NewGuid().ToString("N"), "log.txt");
            Logger.CreateInstance(path);
            Logger.WriteLogFile = false;
            Logger.ShowMessage = false;
            Logger.Log(new System.InvalidOperationException("solver failed"));
            string text = File.ReadAllText(path);
            Assert.Contains("Critical Level: CRITICAL | solver failed", text);
            Assert.Contains("CallStack", text);
            Assert.Contains("LoggerTests.CriticalEntryWrittenWithCallStackEvenWithoutWriteLogFile", text);
        }
    }
}
