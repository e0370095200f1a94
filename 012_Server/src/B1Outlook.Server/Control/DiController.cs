/*
 * Picks the SAPbobsCOM interop assembly that matches a detected DI version and copies it over the
 * one in the application's startup folder. Failures are logged and never thrown to the caller.
 */
using System;
using System.IO;

using Elderix.Logging;

namespace B1Outlook.Server.Control
{
    public static class DiController
    {
        /// <summary>
        /// A version of 0 does nothing. Below 900046 the 8.82 folder is used, below 910000 the 9.0
        /// folder, and otherwise 9.1; for example, 905000 selects 9.0 and 910000 selects 9.1.
        /// </summary>
        public static void SetInteropFilesBasedOnDiVersion(System.Int32 version)
        {
            if (version == 0)
            {
                return;
            }

            Log.WriteDefaultLogEntry("DI Version auto-detected to be: " + version);

            if (version < 900046)
            {
                Log.WriteDefaultLogEntry("Using 8.82 Interop files");
                MoveIntertopFile("8.82");
            }
            else if (version < 910000)
            {
                Log.WriteDefaultLogEntry("Using 9.0 Intertop files");
                MoveIntertopFile("9.0");
            }
            else
            {
                Log.WriteDefaultLogEntry("Using 9.1 Intertop files");
                MoveIntertopFile("9.1");
            }
        }

        /// <summary>
        /// Copies InteropFiles\&lt;relativePath&gt;\Interop.SAPbobsCOM.dll under the startup folder
        /// to the startup folder itself, overwriting the existing file. A missing source and any
        /// copy error both end up in the catch, which only logs them.
        /// </summary>
        private static void MoveIntertopFile(string relativePath)
        {
            try
            {
                string sourcePath = System.Windows.Forms.Application.StartupPath
                                        + "\\InteropFiles\\" + relativePath + "\\Interop.SAPbobsCOM.dll";

                if (!File.Exists(sourcePath))
                {
                    throw new Exception("Could not find Interop file to move: " + sourcePath);
                }

                string dest = System.Windows.Forms.Application.StartupPath
                                        + "\\Interop.SAPbobsCOM.dll";

                File.Copy(sourcePath, dest, true);
            }
            catch (Exception ex)
            {
                Log.WriteDefaultLogEntry("Error while replacing interop file: " + ex);
            }
        }
    }
}
