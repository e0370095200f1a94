/*
 * Maps DI-API error codes to likely causes, each with an explanation, a fix and a likelihood
 * rating, and keeps per-database notes of which causes a user has already checked. GetErrorDetails
 * rebuilds the whole catalogue on every call, adds a few causes that depend on HANA or SQL Server,
 * then returns the entry for the code or a generic one. The other three public methods save, load
 * and delete small semicolon-separated files in the temp folder. Those file names come from two
 * private helpers, so saving, loading and the wildcard delete agree on one naming scheme. The
 * three file methods swallow any exception.
 */
using SBO.DiApiErrorHelper.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SBO.DiApiErrorHelper.Control
{
    /// <summary>
    /// Holds no fields, so any instance works and calls may come in any order; the temp files are
    /// the only thing that carries over between calls.
    /// </summary>
    public class DiApiErrorController
    {
        /// <summary>
        /// Matches errorCode to ErrorCode exactly as a string, so "-10" matches but "10" or " -10"
        /// gets the generic entry. errorDescription is copied onto the result either way. isHana
        /// only decides which extra causes go to three codes (HANA) or two codes (otherwise).
        /// </summary>
        public DiApiErrorDetails GetErrorDetails(string errorCode, string errorDescription, bool isHana)
        {
            // Each cause is created fresh on every call, and one instance is shared by every code
            // that lists it; the last argument is a fixed GUID string identifying the cause.
            PossibleSolutions wrongDbType = new PossibleSolutions("Wrong database type used", "When defining the Server connection you are also defining the Database Type (Example MSSQL2014, MSSQL2106 or HANA). If you choose the wrong type or you have after setup upgrades SQL server you will get this error.", "Re-run the server component and check that the Database Type matches the real database.", LikelyhoodOfThisBeingTheReason.Likely, "863944cb-1d07-4aa2-a87c-34f164544001");
            PossibleSolutions missingMssqlNativeClient = new PossibleSolutions("Missing MSSQL Native Client", "In order to connect to MSSQL Server DI-API need some Windows Drivers called SQL Server Native Client. If these are not installed you can get this error.", "Please install the SQL Server Native Client that matches the SQL server type you are using.", LikelyhoodOfThisBeingTheReason.Likely, "863944cb-1d07-4aa2-a87c-34f164544002");
            PossibleSolutions sqlServerPortClosed = new PossibleSolutions("SQL Server port not open", "In order to connect to MSSQL Server DI-API need to have access to it in the Firewall.", "Please on the SQL server open Firewall Inbound Port 1433 (Default SQL Server Port) [Elderix cannot help with firewall related issues beyond this text].", LikelyhoodOfThisBeingTheReason.Unlikely, "863944cb-1d07-4aa2-a87c-34f164544003");
            PossibleSolutions tooOldSoftware = new PossibleSolutions("Too old software", "If you run a version of the software that was released prior to the SAP Version that began supporting you Database type you can get this error.", "Ask your SAP Partner what version support your Database Version.", LikelyhoodOfThisBeingTheReason.Unlikely, "863944cb-1d07-4aa2-a87c-34f164544004");
            PossibleSolutions databaseCasingIncorrect = new PossibleSolutions("Incorrect Database Casing", "SAP Database names are case-sensitive so if your database is called 'SboDemoUS' you change the name of it to example 'SboDEMOus' (different casing) you can get this error from the DI-API.", "Re-run the server component so it can know the new database name.", LikelyhoodOfThisBeingTheReason.VeryUnlikely, "863944cb-1d07-4aa2-a87c-34f164544005");
            PossibleSolutions ipVsServername = new PossibleSolutions("IP Address vs Servername mix", "As server name, you have entered an IP Address but in the SAP System Landscape Directory (SLD) it is entered with a given name (or vice versa).", "Log into the SLD and note down the method used (IP or given name). Then re-run the server-component and enter the server name in exactly the same manner as SLD.", LikelyhoodOfThisBeingTheReason.VeryLikely, "863944cb-1d07-4aa2-a87c-34f164544006");
            PossibleSolutions samePasswordExpired = new PossibleSolutions("SAP Password expired", "The password of the SAP user you try to log in with has expired (or is marked to change the password on next login)", "Please log into to the B1 Client using the password so you can change the password. Then enter the new password in the server-component", LikelyhoodOfThisBeingTheReason.Likely, "863944cb-1d07-4aa2-a87c-34f164544006");
            PossibleSolutions sameUserLocked = new PossibleSolutions("SAP User Locked", "The SAP user you try to log in with is locked (Done on purpose or too many wrong Password attempts)", "Please log into to the B1 Client and under Administration > Setup > General > Users find the user and mark them as not locked. Then try again in the server-component", LikelyhoodOfThisBeingTheReason.Likely, "863944cb-1d07-4aa2-a87c-34f164544007");
            PossibleSolutions noSapLicense = new PossibleSolutions("No SAP License", "The SAP user you try to log in with is not assigned an SAP License", "Please log into to the B1 Client and under Administration > License > License Administration assign a license to the user", LikelyhoodOfThisBeingTheReason.Likely, "863944cb-1d07-4aa2-a87c-34f164544008");
            PossibleSolutions serverNameIncorrect = new PossibleSolutions("Wrong Servername", "Server name of where the SAP Server Tools are installed is incorrect (most often cause of this is rename of the server).", "Re-run the server component so it can know the new Server name.", LikelyhoodOfThisBeingTheReason.Unlikely, "863944cb-1d07-4aa2-a87c-34f164544009");
            PossibleSolutions firewallPortsNotOpened = new PossibleSolutions("Firewall Ports not opened (SLD)", "In order for the DI-API to communicate it requires certain inbound Firewall ports to be open.", "In the firewall that host the 'SAP Server Tools' open inbound firewall ports 30000, 30010 and 40000 [Elderix cannot help with firewall related issues beyond this text].", LikelyhoodOfThisBeingTheReason.Likely, "863944cb-1d07-4aa2-a87c-34f164544010");
            PossibleSolutions wrongUserPass = new PossibleSolutions("Wrong username/password", "You entered a wrong SAP username and/or Password (or the user do not exist anymore).", "Re-run server-component and double-check that user exists and username/password is entered in the right casing (if in doubt try and log into the SAP B1 Client with the same credentials).", LikelyhoodOfThisBeingTheReason.VeryLikely, "863944cb-1d07-4aa2-a87c-34f164544011");
            PossibleSolutions sldMisconfigured = new PossibleSolutions("Misconfigured b1-local-machine.xml file", "You DI-API installation have a misconfiguration in it's 'b1-local-machine.xml' file on the machine that runs the Server-component.", "Log into the System Landscape Directory (SLD) and once logged in, notice the URL (Example: https://myServer:40000/ControlCenter/). Now go to folder 'C:\\Program Files (x86)\\SAP\\SAP Business One DI API\\Conf' and edit 'b1-local-machine.xml' to have the same server and port as the previous noticed URL (Example: https://myServer:40000) [NB: SLD in some setups use port 40000 instead of 30010].", LikelyhoodOfThisBeingTheReason.VeryLikely, "863944cb-1d07-4aa2-a87c-34f164544012");
            PossibleSolutions serverPortNotDefined = new PossibleSolutions("Server port not defined", "HANA Only: When you enter the server name for a HANA System you need to include the port (normally 30015).", "Re-enter the server name with the port in the server component.", LikelyhoodOfThisBeingTheReason.Unlikely, "863944cb-1d07-4aa2-a87c-34f164544013");
            PossibleSolutions serverNameCasingIsWrong = new PossibleSolutions("Server name casing wrong", "When you enter the server name for a system the server name is case-sensitive.", "Double-check that you have the right server name casing (should be the same casing as in the SLD).", LikelyhoodOfThisBeingTheReason.FiftyFifty, "863944cb-1d07-4aa2-a87c-34f164544014");
            PossibleSolutions sapBusinessOneServerToolsService = new PossibleSolutions("Windows Service \"SAP Business One Server Tools Service\" is not running", "This service runs the SLD, and if not running you can't connect to the SLD", "Check Windows Services that the service is running on the machine running the server-component", LikelyhoodOfThisBeingTheReason.Unlikely, "863944cb-1d07-4aa2-a87c-34f164544015");
            PossibleSolutions tomcatMisconfigured = new PossibleSolutions("Wrong configuration of Tomcat Server", "This is due to a mis-configuration of the Apache Tomcat Server. ", "Please see SAP note: https://launchpad.support.sap.com/#/notes/2526992 on how to fix it", LikelyhoodOfThisBeingTheReason.FiftyFifty, "863944cb-1d07-4aa2-a87c-34f164544016");
            PossibleSolutions hanaMissing = new PossibleSolutions("HANA driver missing", "In order to connect to a HANA system you need to install the HANA ODBC drivers", "Install the HANA ODBC drivers the same way you would for the B1 Client", LikelyhoodOfThisBeingTheReason.FiftyFifty, "863944cb-1d07-4aa2-a87c-34f164544017");

            // Codes -10, -132 and -4008 start from the same six causes, and the HANA branch below
            // grows all three the same way. Codes 100000048 and 100000055 are stored without a
            // minus sign, so a caller must pass them that way to match.
            DiApiErrorDetails minus10 = new DiApiErrorDetails("-10", "https://support.elderix-it.example/hc/en-us/articles/360021619554", new[] { databaseCasingIncorrect, ipVsServername, serverNameIncorrect, wrongUserPass, sapBusinessOneServerToolsService, tomcatMisconfigured });
            DiApiErrorDetails minus111 = new DiApiErrorDetails("-111", "https://support.elderix-it.example/hc/en-us/articles/360021808593", new[] { wrongDbType, tooOldSoftware });
            DiApiErrorDetails minus119 = new DiApiErrorDetails("-119", "https://support.elderix-it.example/hc/en-us/articles/360021808513", new[] { wrongDbType, tooOldSoftware, hanaMissing });
            DiApiErrorDetails minus129 = new DiApiErrorDetails("-129", "https://support.elderix-it.example/hc/en-us/articles/360021810153", new[] { firewallPortsNotOpened });
            DiApiErrorDetails minus132 = new DiApiErrorDetails("-132", "https://support.elderix-it.example/hc/en-us/articles/360021618114", new[] { databaseCasingIncorrect, ipVsServername, serverNameIncorrect, wrongUserPass, sapBusinessOneServerToolsService, tomcatMisconfigured });
            DiApiErrorDetails minus226 = new DiApiErrorDetails("-226", "https://support.elderix-it.example/hc/en-us/articles/360021809133", new[] { sldMisconfigured });
            DiApiErrorDetails minus315 = new DiApiErrorDetails("-315", "https://support.elderix-it.example/hc/en-us/articles/360021619554", new[] { serverNameCasingIsWrong });
            DiApiErrorDetails minus4001 = new DiApiErrorDetails("-4001", "https://support.elderix-it.example/hc/en-us/articles/360021619554", new[] { ipVsServername, serverNameIncorrect, databaseCasingIncorrect });
            DiApiErrorDetails minus4008 = new DiApiErrorDetails("-4008", "https://support.elderix-it.example/hc/en-us/articles/360021809273", new[] { databaseCasingIncorrect, ipVsServername, serverNameIncorrect, wrongUserPass, sapBusinessOneServerToolsService, tomcatMisconfigured });
            DiApiErrorDetails minus4009 = new DiApiErrorDetails("-4009", "https://support.elderix-it.example/hc/en-us/articles/360021809093", new[] { firewallPortsNotOpened, sldMisconfigured });
            DiApiErrorDetails minus8024 = new DiApiErrorDetails("-8024", "https://support.elderix-it.example/hc/en-us/articles/360021618794", new[] { sameUserLocked });
            DiApiErrorDetails minus8025 = new DiApiErrorDetails("-8025", "https://support.elderix-it.example/hc/en-us/articles/360021618774", new[] { samePasswordExpired });
            DiApiErrorDetails minus8037 = new DiApiErrorDetails("-8037", "https://support.elderix-it.example/hc/en-us/articles/360027154394", new[] { tomcatMisconfigured });
            DiApiErrorDetails minus100000048 = new DiApiErrorDetails("100000048", "https://support.elderix-it.example/hc/en-us/articles/360021808193", new[] { noSapLicense });
            DiApiErrorDetails minus100000055 = new DiApiErrorDetails("100000055", "https://support.elderix-it.example/hc/en-us/articles/360021618934", new[] { sameUserLocked });

            // Adding to Solutions here affects only this call, because every object was built
            // above. Example: isHana true with "-10" gives the six listed causes plus
            // serverNameCasingIsWrong and serverPortNotDefined, eight in total. isHana false with
            // "-111" gives wrongDbType and tooOldSoftware plus the native-client and SQL-port
            // causes, four in total.
            if (isHana)
            {
                minus10.Solutions.Add(serverNameCasingIsWrong);
                minus10.Solutions.Add(serverPortNotDefined);

                minus132.Solutions.Add(serverNameCasingIsWrong);
                minus132.Solutions.Add(serverPortNotDefined);

                minus4008.Solutions.Add(serverNameCasingIsWrong);
                minus4008.Solutions.Add(serverPortNotDefined);
            }
            else
            {
                minus111.Solutions.Add(missingMssqlNativeClient);
                minus111.Solutions.Add(sqlServerPortClosed);

                minus119.Solutions.Add(missingMssqlNativeClient);
                minus119.Solutions.Add(sqlServerPortClosed);
            }
            // Searches the fifteen entries in order; FirstOrDefault returns null when no ErrorCode
            // matches, which the next block handles. The codes in this list are unique, so the
            // first match is the only match.
            DiApiErrorDetails diApiError = new List<DiApiErrorDetails>
            {
                minus10,
                minus111,
                minus119,
                minus129,
                minus132,
                minus226,
                minus315,
                minus4001,
                minus4008,
                minus4009,
                minus8024,
                minus8025,
                minus8037,
                minus100000048,
                minus100000055
            }.FirstOrDefault(x => x.ErrorCode == errorCode);

            // An unlisted code, including an empty string, ends here. The fallback keeps the
            // caller's code and offers one FiftyFifty cause whose fix text quotes that code; for
            // example "-999" produces a hint to search notes for '-999'.
            if (diApiError == null)
            {
                diApiError = new DiApiErrorDetails(errorCode, "https://support.elderix-it.example/hc/en-us/sections/360003976373", new[]{ new PossibleSolutions("Unknown", "Unknown Error from the SAP DI-API", "Visit the More Info link + Search SAP notes for the error code '" + errorCode + "'", LikelyhoodOfThisBeingTheReason.FiftyFifty, "ed64465d-39c6-4ffb-9b7a-5819162f3609") });
            }

            // Set after the lookup so both a matched entry and the fallback carry the caller's
            // text; the catalogue above sets no descriptions.
            diApiError.ErrorDescription = errorDescription;

            return diApiError;
        }

        /// <summary>
        /// Overwrites the file for this source, error code and database with the reasons joined by
        /// ';', so ["a","b"] becomes "a;b" and an empty list writes an empty file. Any failure is
        /// swallowed, including a path that cannot be written or a null list that makes string.Join
        /// throw, so the caller gets no sign that nothing was saved.
        /// </summary>
        public void SaveCheckedAndTriedReasons(string source, string errorCode, string databaseName, List<string> testedReasons)
        {
            try
            {
                File.WriteAllText(GetCheckAndTriedPath(source, errorCode, databaseName), string.Join(";", testedReasons));
            }
            catch
            {
                // Ignore
            }
        }

        /// <summary>
        /// Removes the files for every error code of this source and database by putting a wildcard
        /// where the code goes. The catch is outside the loop, so the first file that cannot be
        /// deleted stops the remaining deletes.
        /// </summary>
        public void DeleteCheckedAndTriedReasons(string source, string databaseName)
        {
            try
            {
                foreach (string tried in GetAllCheckAndTriedPathsForDatabase(source, databaseName))
                {
                    File.Delete(tried);
                }
            }
            catch
            {
                // Ignore
            }
        }

        /// <summary>
        /// A missing file, a read failure or any other exception all give an empty list, so callers
        /// never get null. RemoveEmptyEntries makes an empty file yield an empty list and drops
        /// blanks left by stray separators; for example "a;;b;" gives ["a","b"].
        /// </summary>
        public List<string> LoadCheckedAndTriedReasonGuids(string source, string errorCode, string databaseName)
        {
            try
            {
                string path = GetCheckAndTriedPath(source, errorCode, databaseName);
                if (!File.Exists(path))
                {
                    return new List<string>();
                }
                return File.ReadAllText(path).Split(new []{";"}, StringSplitOptions.RemoveEmptyEntries).ToList();
            }
            catch
            {
                return new List<string>();
            }
        }

        /// <summary>
        /// Builds the same name as GetCheckAndTriedPath but with '*' in place of the error code,
        /// then lists the matching files in the temp folder.
        /// </summary>
        private static List<string> GetAllCheckAndTriedPathsForDatabase(string source, string databaseName)
        {
            string fileName = source + "_*_" + databaseName + ".checkReasons";
            // On Windows '*' is itself an invalid file-name character, so it is skipped here to
            // keep it as the search wildcard. Every other invalid character becomes "_BOY_", just
            // as when the file was saved, so the pattern lines up with the stored names.
            foreach (char c in Path.GetInvalidFileNameChars())
            {
                if (c != '*')
                {
                    fileName = fileName.Replace(c.ToString(), "_BOY_");
                }
            }
            // Directory.GetFiles treats '*' as zero or more characters, so
            // "Srv_*_SBODemoUS.checkReasons" matches "Srv_-4008_SBODemoUS.checkReasons" and the
            // file for every other code of that source and database.
            return Directory.GetFiles(Path.GetTempPath(), fileName).ToList();
        }

        /// <summary>
        /// Joins source, code and database with underscores, then replaces each invalid file-name
        /// character with "_BOY_" so the result stays a single file name inside the temp folder.
        /// Example on Windows: source "Srv", code "-4008" and database "SBO:Demo" give
        /// "Srv_-4008_SBO_BOY_Demo.checkReasons".
        /// </summary>
        private static string GetCheckAndTriedPath(string source, string errorCode, string databaseName)
        {
            string fileName = source + "_" + errorCode + "_" + databaseName + ".checkReasons";
            foreach (char c in Path.GetInvalidFileNameChars())
            {
                fileName = fileName.Replace(c.ToString(), "_BOY_");
            }
            return Path.Combine(Path.GetTempPath(), fileName);
        }
    }
}
