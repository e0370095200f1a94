/*
 * Exercises the server's event log over an XML file in a new temp folder for each test. xUnit
 * makes a new instance per test, and Dispose deletes that folder together with any archives beside
 * the file. NewLog opens a log on that file. The tests write entries with types, event ids and a
 * user, and read them back with and without a LogFilter. They also archive the file by hand and
 * let AutoArchiveMaxLimit archive it on its own.
 */
using System;
using System.IO;
using System.Linq;
using Elderix.Logging;
using Xunit;

namespace Backend.Tests.Libraries
{
    // The event log the server writes (Elderix.Logging).
    public class EventLogTests : IDisposable
    {
        /// <summary>
        /// The Guid in the folder name keeps repeated or parallel runs from sharing files.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "eventlog-" + Guid.NewGuid());

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        private Log NewLog()
        {
            return new Log("EventLog : Tests", Path.Combine(_folder, "Eventlog.xml"), "Tests");
        }

        [Fact]
        public void EntriesAreWrittenReadBackAndFiltered()
        {
            var log = NewLog();
            log.WriteEntry("started");
            log.WriteEntry("failed", LogEntryType.Error, 7);
            log.User = "manager";
            log.WriteEntry("by a user", LogEntryType.Warning);

            var all = log.GetEntries();
            Assert.Equal(4, all.Count); // with "Log-file created"
            Assert.Equal("failed", Enumerable.Range(0, all.Count).Select(i => all[i]).Single(e => e.Type == LogEntryType.Error).Message);

            // With information and warning entries turned off, only the error written with event
            // id 7 remains.
            var errorsOnly = log.GetEntries(new LogFilter { IncludeEventTypeInformation = false, IncludeEventTypeWarning = false });
            Assert.Equal(1, errorsOnly.Count);
            Assert.Equal(7, errorsOnly[0].EventId);

            // Setting IncludeNoValueUserEntries to false drops the two entries written before User
            // was set, leaving one.
            var byUser = log.GetEntries(new LogFilter { User = "manager", IncludeNoValueUserEntries = false });
            Assert.Equal("by a user", byUser[0].Message);
            Assert.Equal(1, byUser.Count);
        }

        [Fact]
        public void ArchiveMovesTheFileBesideItAndStartsANewLog()
        {
            var log = NewLog();
            log.WriteEntry("old entry");

            var archived = log.Archive();

            Assert.Equal(_folder, Path.GetDirectoryName(archived));
            Assert.Contains("old entry", File.ReadAllText(archived));
            var entries = log.GetEntries();
            Assert.Contains("archived to " + archived, entries[0].Message);
        }

        [Fact]
        public void TheLogArchivesItselfPastItsLimit()
        {
            var log = NewLog();
            log.AutoArchiveMaxLimit = 4;
            for (var i = 0; i < 4; i++)
            {
                log.WriteEntry("entry " + i);
            }

            // After four entries with the limit at four, exactly one archive matching
            // Eventlog.*.xml is in the folder.
            Assert.Single(Directory.GetFiles(_folder, "Eventlog.*.xml"));
            // Lowering the limit to three is rejected with LogException.
            Assert.Throws<LogException>(() => log.AutoArchiveMaxLimit = 3);
        }
    }
}
