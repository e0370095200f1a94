/*
 * Chooses which bundled SAPbobsCOM interop assembly to place beside the executable, based on a
 * detected DI version number. Below 900046 the process logs an error, shows a message box and
 * exits. Below 910000 the 9.0 copy is used, and anything higher takes the 9.1 copy. A version of
 * zero is ignored. The copy overwrites any existing file in the startup folder, and failures
 * during the copy are logged rather than thrown, so the caller continues.
 */
using System;
using System.IO;
using Common.Logging;
using Microsoft.Practices.ServiceLocation;
using SBO.DataAccess;
using ServerComponent.Shared.Control;
using ServerComponent.Shared.Model;

namespace ServerComponent.Worker.Control
{
    public static class DiController
    {
        public static void SetInteropFilesBasedOnDiVersion(int version)
        {
            // Zero counts as no detected version: nothing is logged and no file is copied.
            if (version == 0) return;

            ServiceLocator.Current
                .GetInstance<ILogController>()
                .LogMessage("DI Version auto-detected to be: " + version);

            if (version < 900046)
            {
                ServiceLocator.Current
                    .GetInstance<ILogController>()
                    .LogMessage("SBO versions prior to 9.x are not supported!", LogEntryType.Error);

                System.Windows.Forms.MessageBox.Show("SBO versions prior to 9.x are not supported!");
                // MessageBox.Show blocks until dismissed, then the process ends with exit code 0
                // without copying any interop file.
                Environment.Exit(0);
            }

            else if (version < 910000) //9.0
            {
                ServiceLocator.Current
                    .GetInstance<ILogController>()
                    .LogMessage("Using 9.0 Interop files");

                // Example: version 900050 is at least 900046 and below 910000, so the
                // InteropFiles\9.0 copy is used.
                MoveInteropFile("9.0");
            }

            else //9.1
            {
                ServiceLocator.Current
                    .GetInstance<ILogController>()
                    .LogMessage("Using 9.1 Interop files");

                // Any version of 910000 or above, such as 1000100, lands here.
                MoveInteropFile("9.1");
            }
        }

        /// <summary>
        /// relativePath names a subfolder of InteropFiles under the startup path; the DLL found
        /// there replaces Interop.SAPbobsCOM.dll in the startup folder itself.
        /// </summary>
        private static void MoveInteropFile(String relativePath)
        {
            try
            {
                var interopFileToMove = System.Windows.Forms.Application.StartupPath + "\\InteropFiles\\" + relativePath + "\\Interop.SAPbobsCOM.dll";

                if (!File.Exists(interopFileToMove))
                {
                    // This is a plain Exception rather than an IOException, so the second catch
                    // logs it with the full exception text.
                    throw new Exception("Could not find Interop file to move: " + interopFileToMove);
                }

                var destPath = System.Windows.Forms.Application.StartupPath + "\\Interop.SAPbobsCOM.dll";
                // Overwrite is true, so a DLL left by an earlier run is replaced.
                File.Copy(interopFileToMove, destPath, true);
            }
            catch (IOException)
            {
                // An IOException, such as when the destination DLL is locked, is logged as a
                // message only and not rethrown.
                ServiceLocator.Current
                    .GetInstance<ILogController>()
                    .LogMessage($"Error while replacing interop file. Access denied to file '{System.Windows.Forms.Application.StartupPath + "\\Interop.SAPbobsCOM.dll"}'. Most likely all this means is the file is already present from a previous installation.");
            }
            catch (Exception ex)
            {
                ServiceLocator.Current
                    .GetInstance<ILogController>()
                    .LogMessage("Error while replacing interop file: " + ex);
            }
        }
    }
}
