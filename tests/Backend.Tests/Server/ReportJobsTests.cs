/*
 * Checks how the server answers report, dashboard and settings requests. Each request is
 * serialized into a packet and handed to ServerDataController the way ServerRequests does, and the
 * answer is read back from JSON. xUnit makes a fresh class instance per test, so the field
 * initializer and constructor save the machine's subscription file and write the test subscription
 * before every test. Dispose puts the old file back afterwards. The Subscription file collection
 * keeps these tests from running in parallel with the others that rewrite that same file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Backend.Tests.Shared;
using Common.Model;
using Connector.Web.Shared.Control;
using Connector.Web.Shared.Model;
using Newtonsoft.Json;
using ServerComponent.Shared.Control;
using ServerComponent.Worker;
using Xunit;

namespace Backend.Tests.Server
{
    // Reports and settings: UDF values from a related table, dashboards, custom SQL reports, MailChimp settings, test data.
    [Collection("Subscription file")]
    public class ReportJobsTests : IDisposable
    {
        /// <summary>
        /// Created by the field initializer, which runs before the constructor body, so the old
        /// file is saved and removed before the test subscription is written.
        /// </summary>
        private readonly TestSubscriptions _subscriptions = new TestSubscriptions();

        public ReportJobsTests()
        {
            // Every request below names the database SBODEMOUS under TestSubscriptions.ApiKey, so
            // both must be in the saved subscription before a test sends anything.
            SubscriptionController.AddOrUpdateSubscriptionAndSave(TestSubscriptions.ApiKey, TestSubscriptions.HanaSubscription());
        }

        public void Dispose()
        {
            _subscriptions.Dispose();
        }

        // A dashboard request answers once per feature, for the user the cloud signed in to the database.
        private static List<ResponseWrapper> SendFeatures(string username, params FeatureAsEnum[] features)
        {
            // Unlike ServerRequests.Send, which keeps only the first reply, this collects every
            // reply. The list is returned as soon as HandleDataReceived returns, without waiting,
            // so only replies sent before then are counted.
            ServerRequests.EnsureServiceLocator();
            // Each enum value becomes one general feature named after the value. The filter turns
            // on every kind of to-do item, and the to-do settings are dated today.
            var request = new FeatureRequest("SBODEMOUS", features.Select(feature => new Feature(FeatureType.GeneralFeature, feature.ToString(), feature)).ToList(),
                new FeatureRequestFilter { Activities = true, SalesOpportunities = true, ArQuotations = true, ApQuotations = true, ApOrders = true, ServiceCalls = true },
                new FeatureRequestTodoItemSettings(DateTime.Today));
            var wrapper = new RequestWrapper((int)TransferDataType.FeatureRequest, Guid.NewGuid().ToString(), JsonConvert.SerializeObject(request));
            // The username given here decides which user the server looks up; the password is left
            // empty.
            var login = new List<LoginInformation> { new LoginInformation(username, "", "SBODEMOUS", TestSubscriptions.ApiKey) };
            var packet = RequestController.GetServerRequest(TestSubscriptions.ApiKey, 151, "OUTLOOK", "client-1", "user", wrapper, login);
            var answers = new List<ResponseWrapper>();
            // Each reply's Data is parsed into its ResponseWrapper, in the order the replies
            // arrive.
            new ServerDataController(reply => answers.Add(ResponseController.GetRequestFromString(reply.Data)), Main.ProductName).HandleDataReceived(JsonConvert.SerializeObject(packet));
            return answers;
        }

        [Fact]
        public void UdfValuesComeFromTheRelatedUserTable()
        {
            // The type the company data reports for BOY_REGION: OUTB.ObjectType 0, a user table of no object (Code, Name).
            var response = ServerRequests.Send(TransferDataType.UdfRelatedTableValidValuesRequest,
                new UdfRelatedTableValidValuesRequest("SBODEMOUS", "BOY_REGION", UdfRelateTableType.NoObject));

            // Read fails the test with the server's error message unless the status is Success.
            var values = ServerRequests.Read<Dictionary<string, string>>(response);
            Assert.Equal("North", values["N"]);
            Assert.Equal(3, values.Count);
        }

        [Fact]
        public void TheDashboardAnswersEachFeatureForTheSignedInUser()
        {
            var answers = SendFeatures("manager", FeatureAsEnum.MyOpenActivities, FeatureAsEnum.SalesKpi, FeatureAsEnum.MyTodoItems);

            // The answers are checked by position, so this relies on them coming back in the order
            // the features were asked for.
            Assert.Equal(3, answers.Count);
            var activities = ServerRequests.Read<FeatureResponse>(answers[0]);
            Assert.Equal(FeatureAsEnum.MyOpenActivities, activities.Feature);
            Assert.Contains(activities.MyOpenObjects, open => open.Description == "Call about order" && open.CardCode == "C20000");
            Assert.Equal(FeatureAsEnum.SalesKpi, ServerRequests.Read<FeatureResponse>(answers[1]).Feature);
            // The to-do items of every filtered kind in one query: the open activities, opportunity, quotation and service call.
            var todo = ServerRequests.Read<FeatureResponse>(answers[2]).MyTodoItems;
            // Each item becomes the integer of its object type, a colon and its number.
            // Assert.Equal compares the sequences in order, so an extra, missing or reordered item
            // fails.
            Assert.Equal(new[] { "33:1", "33:2", "97:1", "23:101", "191:1" }, todo.Select(item => (int)item.ObjectType + ":" + item.Number));
        }

        [Fact]
        public void TheDashboardOfAUserWithoutAnSapUserIsRefused()
        {
            // Only one feature is asked for, so exactly one answer is expected, and it carries the
            // error. Read is not used because it would fail on the error status.
            var answer = Assert.Single(SendFeatures("nobody", FeatureAsEnum.MyOpenActivities));

            Assert.Equal(ResponseStatus.Error, answer.ResponseStatus);
            Assert.Contains("Could not find useridentification for user nobody", answer.ErrorMessage);
        }

        [Fact]
        public void OnlyReportsForABusinessPartnerAreAvailableUnderThePureRules()
        {
            // Report groups 1 and 2 are both switched on, so the single entry expected below is
            // decided by the Pure rule set, not by the groups.
            var request = new UniversalFunctionSqlReportAvailableRequest("SBODEMOUS", UniversalFunctionSqlReportAvailableRulesSet.Pure,
                new Dictionary<int, bool> { { 1, true }, { 2, true } });

            var response = ServerRequests.Read<UniversalFunctionSqlReportAvailableResponse>(ServerRequests.Send(TransferDataType.UniversalFunctionSqlReportAvailableRequest, request));

            var entry = Assert.Single(response.Entries);
            Assert.Equal("SQL001", entry.ReportCode);
            Assert.Equal("Customer balance", entry.ReportName);
        }

        [Fact]
        public void AReportRunsForTheBusinessPartnerWithItsColumnFormat()
        {
            // Report SQL001 for business partner C20000, with report group 1 as the only group
            // switched on.
            var request = new UniversalFunctionSqlReportRequest("SBODEMOUS", "SQL001", "C20000", 1, "manager", "outlook-1", new Dictionary<int, bool> { { 1, true } });

            var response = ServerRequests.Read<UniversalFunctionSqlReportResponse>(ServerRequests.Send(TransferDataType.UniversalFunctionSqlReportRequest, request));

            Assert.Equal(UniversalFunctionSqlReportDataResult.Success, response.Result);
            // Data is a DataTable; Assert.Single checks that the report returned exactly one row.
            var row = Assert.Single(response.Data.Rows.Cast<System.Data.DataRow>());
            Assert.Equal("Norm Thompson", row["CardName"]);
            // Convert.ToDecimal lets the check pass whatever numeric type the column was read as.
            Assert.Equal(1250.5m, Convert.ToDecimal(row["Balance"]));
            // The ColumnFormat entry at 2 carries the caption, sum flag and type checked for the
            // balance.
            var balance = response.ColumnFormat[2];
            Assert.Equal("Open balance", balance.Caption);
            Assert.True(balance.Sum);
            Assert.Equal(SqlColumnFormatType.Decimal, balance.Type);
        }

        [Fact]
        public void AReportOutsideTheUsersReportGroupsIsNotRun()
        {
            // Same request as the previous test except that only report group 2 is switched on, so
            // the refusal below comes from the groups alone.
            var request = new UniversalFunctionSqlReportRequest("SBODEMOUS", "SQL001", "C20000", 1, "manager", "outlook-1", new Dictionary<int, bool> { { 2, true } });

            var response = ServerRequests.Read<UniversalFunctionSqlReportResponse>(ServerRequests.Send(TransferDataType.UniversalFunctionSqlReportRequest, request));

            Assert.Equal(UniversalFunctionSqlReportDataResult.SqlReportNoPermission, response.Result);
            // Even when refused, the response carries an empty table rather than none.
            Assert.Equal(0, response.Data.Rows.Count);
        }

        [Fact]
        public void MailChimpSettingsAreReadPerDatabase()
        {
            // One database is asked for, and Assert.Single below expects exactly one configuration
            // back for it.
            var response = ServerRequests.Send(TransferDataType.MailChimpConfigurationRequest, new MailChimpConfigurationRequest(new List<string> { "SBODEMOUS" }));

            var configuration = Assert.Single(ServerRequests.Read<MailChimpConfigurationResponse>(response).MailChimpConfigurations);
            Assert.Equal("mc-0123456789abcdef-us5", configuration.ApiKey);
            Assert.True(configuration.IsActive);
        }

        [Fact]
        public void TestDataHasTheAskedNumberAndLengthOfRecords()
        {
            var response = ServerRequests.Send(TransferDataType.TestDataRequest, new TestDataRequest(new List<string> { "SBODEMOUS" }, 3, 4));

            var data = ServerRequests.Read<TestDataResponse>(response).Data;
            Assert.Equal(3, data.Count);
            // The request asks for 3 records of length 4, so each record's Data is four X
            // characters.
            Assert.All(data, record => Assert.Equal("XXXX", record.Data));
        }
    }
}
