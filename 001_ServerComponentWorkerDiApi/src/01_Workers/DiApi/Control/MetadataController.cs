/*
 * Makes sure each SAP database of a subscription has the user-defined tables and fields listed
 * here, adding them through UserDefinedMetadataController with that database's connection
 * information. A database name is recorded only after all its additions succeed, so later calls
 * skip it. A database that fails is logged, emailed and tried again on the next call.
 */
namespace ServerComponent.Worker.DiApi.Control
{
    using System;
    using System.Collections.Generic;

    using Common.Logging;

    using Microsoft.Practices.ServiceLocation;

    using ServerComponent.Shared.Control;
    using ServerComponent.Shared.Model;
    using ServerComponent.Worker.DiApi.Model;

    internal static class MetadataController
    {
        /// <summary>
        /// Serialises whole verification runs, so two callers cannot check the same database at
        /// once or change the list concurrently.
        /// </summary>
        private static readonly object Lock = new object();

        /// <summary>
        /// Keyed by database name alone, without the subscription, so two subscriptions naming the
        /// same database are checked only once. It lives in memory, so it is empty again after each
        /// restart.
        /// </summary>
        internal static readonly List<string> DbVerifiedMetadataFor = new List<string>();

        internal static void VerifyDatabaseMetadata(Subscription subscription)
        {
            lock (Lock)
            {
                foreach (var database in subscription.SapDatabases)
                {
                    if (!DbVerifiedMetadataFor.Contains(database.Database))
                    {
                        try
                        {
                            ServiceLocator.Current.GetInstance<ILogController>().LogMessage("Checking metadata for: " + database.Database);
                            Console.WriteLine("Checking metadata for: " + database.Database);

                            var connectionInformation = SubscriptionController.GetConnectionInformationFromApiKeyAndDatabase(subscription.ApiKey, database.Database);
                            // A new controller is built per database from connection information
                            // looked up by API key and database name.
                            var metadataController = new UserDefinedMetadataController(connectionInformation);

                            // Each table is added before the fields that name it.
                            metadataController.AddTable("BOY_F3_TRACK", "CRM: Tracking", TableType.NoObject);
                            metadataController.AddFieldAlphaRegular("BOY_F3_TRACK", "BOY_USEREMAIL", "User email", 254);
                            metadataController.AddFieldAlphaRegular("BOY_F3_TRACK", "BOY_EMAILGUID", "Email guid", 254);
                            metadataController.AddFieldDate("BOY_F3_TRACK", "BOY_RECIEVED", "Received");
                            metadataController.AddFieldAlphaRegular("BOY_F3_TRACK", "BOY_BPCODE", "BP Code", 15);
                            metadataController.AddFieldNumeric("BOY_F3_TRACK", "BOY_CONTCODE", "Contact code");
                            metadataController.AddFieldAlphaRegular("BOY_F3_TRACK", "BOY_CONTEMAIL", "Contact email", 254);
                            metadataController.AddFieldText("BOY_F3_TRACK", "BOY_SUBJECT", "Subject");
                            metadataController.AddFieldText("BOY_F3_TRACK", "BOY_BODY", "Email body");
                            metadataController.AddFieldAlphaRegular("BOY_F3_TRACK", "BOY_LINKEDOJBT", "Linked type", 254);
                            metadataController.AddFieldAlphaRegular("BOY_F3_TRACK", "BOY_LINKEDKEY", "Linked key", 254);
                            metadataController.AddFieldDate("BOY_F3_TRACK", "BOY_TRACKEDDATE", "Tracked Date");
                            metadataController.AddFieldNumeric("BOY_F3_TRACK", "BOY_ACTIVITY", "Linked Activity");

                            metadataController.AddTable("BOY_F3_USERMAP", "CRM: User Mapping", TableType.NoObject);
                            metadataController.AddFieldAlphaRegular("BOY_F3_USERMAP", "BOY_LOGINCODE", "Login user from client", 254);
                            metadataController.AddFieldNumeric("BOY_F3_USERMAP", "BOY_SAPUSER", "SAP User Internal Key");
                            metadataController.AddFieldNumeric("BOY_F3_USERMAP", "BOY_SAPEMP", "SAP Employee Id");
                            metadataController.AddFieldNumeric("BOY_F3_USERMAP", "BOY_SAPSLP", "SAP Sales employee Id");

                            // These two fields go onto OCLG, a table this method does not add.
                            metadataController.AddFieldDate("OCLG", "BOY_LASTUPDATE", "Last Updated");
                            metadataController.AddFieldAlphaRegular("OCLG", "BOY_OUTLOOKID", "Outlook Id", 254);

                            // Reached only when every addition above returned without throwing.
                            DbVerifiedMetadataFor.Add(database.Database);
                        }
                        catch (Exception exception)
                        {
                            ServiceLocator.Current.GetInstance<ILogController>().LogMessage("Could not verify database metadata: " + exception);
                            Console.WriteLine("Could not verify database metadata: " + exception);
                            EmailController.SendExceptionEmail(exception);
                        }
                    }
                }
            }
        }
    }
}
