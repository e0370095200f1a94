/*
 * Fills the DI API log folder of a temporary user profile with 501 files and points USERPROFILE at
 * that profile. It then checks that ArchiveSapDiApiLogs moves every file into an Archive
 * subfolder. The variable is restored and the log folder deleted in finally.
 */
using System;
using System.IO;
using System.Threading;
using SBO.DiApiLogArchiveController.Control;
using Xunit;

namespace Backend.Tests.Libraries
{
    // The DI API log folder is archived once it holds too many files.
    public class SapLogArchiveTests
    {
        [Fact]
        public void MoreThan500LogFilesAreMovedToTheArchive()
        {
            var profile = Path.Combine(Path.GetTempPath(), "profile-" + Guid.NewGuid());
            // The controller names the folder %USERPROFILE%\AppData\Local\SAP\SAP Business One\Log\DIAPI.
            var logFolder = profile + @"\AppData\Local\SAP\SAP Business One\Log\DIAPI";
            Directory.CreateDirectory(logFolder);
            for (var i = 0; i < 501; i++)
            {
                File.WriteAllText(Path.Combine(logFolder, "log" + i + ".txt"), "x");
            }
            var previous = Environment.GetEnvironmentVariable("USERPROFILE");
            Environment.SetEnvironmentVariable("USERPROFILE", profile);
            try
            {
                new SapLogArchiveController().ArchiveSapDiApiLogs();
                var archive = Path.Combine(logFolder, "Archive");
                // The loop lets the move finish after the call returns, polling every 100 ms for
                // up to about ten seconds until Archive exists and the log folder holds no files.
                for (var wait = 0; wait < 100 && (!Directory.Exists(archive) || Directory.GetFiles(logFolder).Length > 0); wait++)
                {
                    Thread.Sleep(100);
                }

                Assert.Empty(Directory.GetFiles(logFolder));
                Assert.Equal(502, Directory.GetFiles(archive).Length); // with _WHY_ARCHIVE.txt
            }
            finally
            {
                Environment.SetEnvironmentVariable("USERPROFILE", previous);
                Directory.Delete(logFolder, true);
            }
        }
    }
}
