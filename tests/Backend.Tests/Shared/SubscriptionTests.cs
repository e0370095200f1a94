/*
 * Checks the subscription file and the data layer built from it. The tests save a subscription and
 * read it back, reach the company through a HANA data layer, and check the errors for an unknown
 * API key, an unknown database and a failed login. Each test wraps its work in TestSubscriptions,
 * so it starts with no subscription file and the earlier file is restored afterwards.
 */
using ServerComponent.Shared.Control;
using ServerComponent.Shared.Model;
using Xunit;

namespace Backend.Tests.Shared
{
    [Collection("Subscription file")]
    public class SubscriptionTests
    {
        [Fact]
        public void ASavedSubscriptionIsReadBackFromItsFile()
        {
            using (new TestSubscriptions())
            {
                // TestSubscriptions has removed the file, so none exists before the save.
                Assert.False(SubscriptionController.DoesSubscriptionCollectionFileExist());

                SubscriptionController.AddOrUpdateSubscriptionAndSave(TestSubscriptions.ApiKey, TestSubscriptions.HanaSubscription());
                // Clearing the cache makes the reads below come from the saved file.
                SubscriptionController.ClearCache();

                Assert.True(SubscriptionController.DoesSubscriptionCollectionFileExist());
                var read = SubscriptionController.GetSubscriptionFromApiKey(TestSubscriptions.ApiKey);
                Assert.Equal(FactoryType.Hana, read.FactoryType);
                Assert.Equal("OEC Computers US", read.SapDatabases[0].Company);
                // The database is named in lower case while the subscription holds SBODEMOUS, so
                // this lookup has to ignore case.
                var connection = SubscriptionController.GetConnectionInformationFromApiKeyAndDatabase(TestSubscriptions.ApiKey, "sbodemous");
                Assert.Equal("manager", connection.Username);
                Assert.Equal("sbo", connection.SaUsername);
                // 9 is the database type passed in HanaSubscription, read back unchanged.
                Assert.Equal(9, connection.DatabaseType);
            }
        }

        [Fact]
        public void TheDataLayerOfAHanaSubscriptionReadsTheCompany()
        {
            using (new TestSubscriptions())
            {
                SubscriptionController.AddOrUpdateSubscriptionAndSave(TestSubscriptions.ApiKey, TestSubscriptions.HanaSubscription());

                var dataLayer = DatabaseFactoryController.GetDataLayer(TestSubscriptions.ApiKey);

                Assert.True(dataLayer.Provider.IsHanaConnection);
                // The company name from OADM must match the company saved with the subscription's
                // database.
                Assert.Equal("OEC Computers US", dataLayer.GetValueAsString("SELECT CompnyName FROM [SBODEMOUS].dbo.OADM"));
                Assert.True(DatabaseFactoryController.GetFactory(FactoryType.Hana).ConnectionController
                    .CanConnectToDatabase(SubscriptionController.GetDatabaseInformationFromApiKey(TestSubscriptions.ApiKey), out _));
            }
        }

        [Fact]
        public void AnUnknownApiKeyOrDatabaseGivesTheServerError()
        {
            using (new TestSubscriptions())
            {
                SubscriptionController.AddOrUpdateSubscriptionAndSave(TestSubscriptions.ApiKey, TestSubscriptions.HanaSubscription());

                // The exception's Description names the unknown key.
                var unknownKey = Assert.Throws<ServerException>(() => DatabaseFactoryController.GetDataLayer("NO-SUCH-KEY"));
                Assert.Contains("NO-SUCH-KEY", unknownKey.Description);
                // An API key that exists but lacks the database throws with the database name in
                // the exception's Database.
                var unknownDatabase = Assert.Throws<ServerException>(() => SubscriptionController.GetConnectionInformationFromApiKeyAndDatabase(TestSubscriptions.ApiKey, "SBODEMODE"));
                Assert.Equal("SBODEMODE", unknownDatabase.Database);
                // Wrong credentials make CanConnectToDatabase return false and put the reason in
                // its out parameter instead of throwing.
                Assert.False(DatabaseFactoryController.GetFactory(FactoryType.Hana).ConnectionController
                    .CanConnectToDatabase(new DatabaseInformation("sbo", "wrong", "localhost:5432", false, FactoryType.Hana), out var error));
                Assert.NotNull(error);
            }
        }
    }
}
