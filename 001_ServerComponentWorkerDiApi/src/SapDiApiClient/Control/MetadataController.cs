/*
 * Makes sure each database of a subscription has the user-defined table and fields the connector
 * writes to, at most once per database name per process run. VerifyDatabaseMetadata runs under a
 * lock and skips names already recorded. It drives a UserDefinedMetadataController built from the
 * subscription's connection information to add one user table with eleven fields, plus one field
 * on the OCPR table. Failures are logged, printed and emailed per database without stopping the
 * others.
 */
using System;
using System.Collections.Generic;
using Elderix.Logging;
using B1Connector.Interface.Model;
using B1Connector.Shared.Control;
using B1Connector.Shared.Model;

namespace B1Connector.DiApiWorkerClient.Control
{
    internal static class MetadataController
    {
        private static readonly object Lock = new object();
        /// <summary>
        /// Database names whose metadata calls all completed. Keyed by name only, so the same name
        /// under another subscription is skipped.
        /// </summary>
        private static readonly List<string> DbVerifiedMetadataFor = new List<string>();

        internal static void VerifyDatabaseMetadata(Subscription subscription)
        {
            // Serialises whole verification runs so two callers cannot add the same table or
            // fields at once.
            lock (Lock)
            {
                foreach (SapDatabaseModel database in subscription.SapDatabases)
                {
                    if (DbVerifiedMetadataFor.Contains(database.Database)) continue;
                    try
                    {
                        Log.WriteDefaultLogEntry("Checking metadata for: " + database.Database);
                        Console.WriteLine("Checking metadata for: " + database.Database);
                        UserDefinedMetadataController userdefinedMetadataController = new UserDefinedMetadataController(SubscriptionController.GetConnectionInformationFromApiKeyAndDatabase(subscription.ApiKey, database.Database));
                        // The table is added before its fields because every following field call
                        // names it.
                        userdefinedMetadataController.AddTable("BOY_F3_TRACK", "CRM: Tracking", TableType.NoObject);
                        userdefinedMetadataController.AddFieldAlphaRegular("BOY_F3_TRACK", "BOY_USEREMAIL", "User email", 254);
                        userdefinedMetadataController.AddFieldAlphaRegular("BOY_F3_TRACK", "BOY_EMAILGUID", "Email guid", 254);
                        userdefinedMetadataController.AddFieldDate("BOY_F3_TRACK", "BOY_RECIEVED", "Received");
                        userdefinedMetadataController.AddFieldAlphaRegular("BOY_F3_TRACK", "BOY_BPCODE", "BP Code", 15);
                        userdefinedMetadataController.AddFieldNumeric("BOY_F3_TRACK", "BOY_CONTCODE", "Contact code");
                        userdefinedMetadataController.AddFieldAlphaRegular("BOY_F3_TRACK", "BOY_CONTEMAIL", "Contact email", 254);
                        userdefinedMetadataController.AddFieldText("BOY_F3_TRACK", "BOY_SUBJECT", "Subject");
                        userdefinedMetadataController.AddFieldText("BOY_F3_TRACK", "BOY_BODY", "Email body");
                        userdefinedMetadataController.AddFieldAlphaRegular("BOY_F3_TRACK", "BOY_LINKEDOJBT", "Linked type", 254);
                        userdefinedMetadataController.AddFieldAlphaRegular("BOY_F3_TRACK", "BOY_LINKEDKEY", "Linked key", 254);
                        userdefinedMetadataController.AddFieldDate("BOY_F3_TRACK", "BOY_TRACKEDDATE", "Tracked Date");
                        userdefinedMetadataController.AddFieldAlphaRegular("OCPR", "BOY_F3_LINKEDIN", "LinkedIn ID", 254);
                        // Recorded only after every add succeeded, so a database that failed is
                        // tried again in full on the next call.
                        DbVerifiedMetadataFor.Add(database.Database);
                    }
                    catch (Exception exception)
                    {
                        Log.WriteDefaultLogEntry("Could not verify database metadata: " + exception);
                        Console.WriteLine("Could not verify database metadata: " + exception);
                        EmailController.SendExceptionEmail(exception);
                    }
                }
            }
        }
    }
}
