/*
 * Moves log files into an "Archive" subfolder whenever a log folder holds more than 500 files, all
 * on a background task. ArchiveSapDiApiLogs runs the per-machine scan first, then the per-user
 * folder. Each pass has its own try block, so a failure in one does not stop the other. Both
 * passes hand folders to the same count-and-move routine.
 */
using System;
using System.Threading.Tasks;

namespace SBO.DiApiLogArchiveController.Control {
    public class SapLogArchiveController {
        private const string FileLocation = @"C:\ProgramData\SAP\SAP Business One\Log\SAP Business One";
        /// <summary>
        /// The %USERPROFILE% token is expanded at run time in Archive91Files, so this path depends
        /// on the account the process runs under.
        /// </summary>
        private const string FileLocation91 = @"%USERPROFILE%\AppData\Local\SAP\SAP Business One\Log\DIAPI";

        public void ArchiveSapDiApiLogs() {
            // The returned Task is not kept, so callers cannot await it or see its errors.
            Task.Factory.StartNew(() => {
                try {
                    Archive92Files();
                }
                catch (Exception) {
                    // ignored
                }
                try {
                    Archive91Files();
                }
                catch (Exception) {
                    // ignored
                }
            });
        }

        private void Archive92Files() {
            if (!System.IO.Directory.Exists(FileLocation)) {
                // Log folder does not exist.
                return;
            }
            var directories = System.IO.Directory.GetDirectories(FileLocation);
            foreach (var dir in directories)
            {
                try {
                    // Both searches recurse through the subfolder; an access error anywhere skips
                    // the whole subfolder through the catch below.
                    var diApiDirectories = System.IO.Directory.GetDirectories(dir, "DIAPI", System.IO.SearchOption.AllDirectories);
                    var boneDirectories = System.IO.Directory.GetDirectories(dir, "BusinessOne", System.IO.SearchOption.AllDirectories);
                    foreach (var d in diApiDirectories) {
                        ArchiveFilesIfWeHaveToMany(d);
                    }
                    foreach (var d in boneDirectories)
                    {
                        ArchiveFilesIfWeHaveToMany(d);
                    }
                }
                catch (Exception) {
                    //ignore
                }
            }
        }

        private void Archive91Files() {
            var fullDiApiPath = Environment.ExpandEnvironmentVariables(FileLocation91);
            if (System.IO.Directory.Exists(fullDiApiPath)) {
                ArchiveFilesIfWeHaveToMany(fullDiApiPath);
            }
        }

        private void ArchiveFilesIfWeHaveToMany(string folderPath) {
            var files = System.IO.Directory.GetFiles(folderPath, "*");
            // The threshold is strict: 500 files are left alone, while 501 move all 501. Only
            // files directly in the folder are counted, so files already in Archive do not count.
            if (files.Length > 500) {
                // We have to many files
                var archivePath = System.IO.Path.Combine(folderPath, "Archive");
                // The note file is written only when the archive folder is first created.
                if (!System.IO.Directory.Exists(archivePath)) {
                    System.IO.Directory.CreateDirectory(archivePath);
                    System.IO.File.WriteAllText(System.IO.Path.Combine(archivePath, "_WHY_ARCHIVE.txt"), "This archive folder was created by a Elderix add-on/server component to decrease the connection time of the DI-API. See: https://launchpad.support.sap.com/#/notes/2113913");
                }

                foreach (var file in files) {
                    try {
                        var destLocation = System.IO.Path.Combine(archivePath, System.IO.Path.GetFileName(file));
                        // Move throws if Archive already holds a file of that name or the file is
                        // locked; that file then stays where it is.
                        System.IO.File.Move(file, destLocation);
                    } catch (Exception) {
                        //ignore...
                    }
                }
            }
        }

    }
}
