/*
 * Checks the log listeners: the file listener's level filtering and line format, the rotation of
 * an oversized log when a listener is created, the MinLogLevel policy overriding the level given,
 * and an entry written to the Windows event log. Each instance gets its own temporary folder and
 * its own policy key name under HKLM\Software\Policies\HP. Dispose removes both.
 */
using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using Xunit;

namespace com.hp.siam.Tests
{
    public class LoggingTests : IDisposable
    {
        private string m_sFolder = Path.Combine(Path.GetTempPath(), "siam-log-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// A unique name keeps each test's policy values and event source apart from every other
        /// run.
        /// </summary>
        private string m_sPolicy = "siam-test-" + Guid.NewGuid().ToString("N");

        public LoggingTests()
        {
            Directory.CreateDirectory(m_sFolder);
        }

        public void Dispose()
        {
            Directory.Delete(m_sFolder, true);
            // Passing false means no exception is thrown when the test never created the key.
            Registry.LocalMachine.DeleteSubKeyTree(@"Software\Policies\HP\" + m_sPolicy, false);
        }

        private void SetPolicy(string sName, object oValue, RegistryValueKind kind)
        {
            Registry.LocalMachine.CreateSubKey(@"Software\Policies\HP\" + m_sPolicy).SetValue(sName, oValue, kind);
        }

        [Fact]
        public void FileListenerWritesLinesAtItsLevelAndAbove()
        {
            string sFile = Path.Combine(m_sFolder, "test.log");
            hpLog log = new hpLog();
            log.Listeners.Add(new LogListenerFile(Level.Warning, m_sPolicy, "MinLogLevel", sFile));

            log.Warning("disk {0} is {1}", "C:", "full");
            log.Information("dropped");

            string[] lines = File.ReadAllLines(sFile);
            Assert.Single(lines);
            // A line holds the date and time to milliseconds, an eight-digit uppercase hex field,
            // the level padded to eleven characters, the caller as Class::Method{signature} and
            // the formatted text. The Information line was dropped because it is below Warning.
            Assert.Matches(@"^\d{4}/\d\d/\d\d \d\d:\d\d:\d\d\.\d{3}\|[0-9A-F]{8}\|Warning    \|.*LoggingTests::FileListenerWritesLinesAtItsLevelAndAbove\{void\(\)\}\|disk C: is full$", lines[0]);
        }

        [Fact]
        public void FileOverMaxLogSizeIsRotatedAtStart()
        {
            string sFile = Path.Combine(m_sFolder, "big.log");
            File.WriteAllText(sFile, new string('x', 2048));
            // The 2048-byte file exceeds the limit set by the value 1, so creating a listener must
            // rotate it.
            SetPolicy("MaxLogSize", 1, RegistryValueKind.DWord);

            new LogListenerFile(Level.Information, m_sPolicy, "MinLogLevel", sFile);

            Assert.False(File.Exists(sFile));
            // Rotation renames the file with a four-digit counter and keeps all 2048 bytes.
            Assert.Equal(2048, new FileInfo(Path.Combine(m_sFolder, "big_0001.log")).Length);
        }

        [Fact]
        public void MinLogLevelPolicyChangesTheLevel()
        {
            // The lower-case "error" string is still read as Level.Error, overriding the
            // Information level that both listeners are given.
            SetPolicy("MinLogLevel", "error", RegistryValueKind.String);

            Assert.Equal(Level.Error, new LogListenerFile(Level.Information, m_sPolicy, "MinLogLevel", Path.Combine(m_sFolder, "l.log")).level);
            // The same unique name is passed as the policy key and as the event source that the
            // next test searches for.
            Assert.Equal(Level.Error, new LogListenerEvent(Level.Information, m_sPolicy, m_sPolicy, "MinLogLevel").level);
        }

        [Fact]
        public void EventListenerWritesAnEntry()
        {
            LogListenerEvent listener = new LogListenerEvent(Level.Information, m_sPolicy, m_sPolicy, "MinLogLevel");

            listener.WriteLine(Level.Warning, DateTime.Now, 0x2A, "caller", "event text");

            EventLogEntry found = null;
            // LogNameFromSourceName finds the log that the source is registered to; the loop keeps
            // the last entry from that source.
            foreach (EventLogEntry entry in new EventLog(EventLog.LogNameFromSourceName(m_sPolicy, ".")).Entries)
            {
                if (entry.Source == m_sPolicy)
                {
                    found = entry;
                }
            }
            Assert.NotNull(found);
            Assert.Equal(EventLogEntryType.Warning, found.EntryType);
            // The message ends with the same fields as a file line, and 0x2A shows as 0000002A.
            Assert.EndsWith("|0000002A|Warning    |caller|event text", found.Message);
        }
    }
}
