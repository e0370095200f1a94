/*
 * Reads activities, the calendar, service calls and absence data through the server's HANA path
 * and checks the replies against fixed seed rows. Each test sends one typed request with
 * ServerRequests.Send and reads the typed reply with ServerRequests.Read. Interface-typed members
 * are cast to their model classes before they are inspected, while the error cases check the
 * response status and message instead. Every test gets a new instance, so the constructor saves
 * the HANA subscription under the test API key before each test and Dispose hands _subscriptions
 * back after it. No test here writes data, so the tests do not depend on each other's order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Backend.Tests.Shared;
using Common.Converters;
using Common.Interfaces;
using Common.Interfaces.Model;
using Common.Model;
using Connector.Web.Shared.Model;
using ServerComponent.Shared.Control;
using Xunit;

namespace Backend.Tests.Server
{
    // Reading activities, the calendar, service calls and their lookup lists, and absence reasons (seed rows in
    // stubs/hana/02_sbodemous.sql and 04_activities.sql).
    [Collection("Subscription file")]
    public class ActivityJobsTests : IDisposable
    {
        private const string Database = "SBODEMOUS";
        /// <summary>
        /// Requests that take a list of databases get this single-entry list, so each lookup reply
        /// holds exactly one entry, which the tests take with Single.
        /// </summary>
        private static readonly List<string> Databases = new List<string> { Database };
        private readonly TestSubscriptions _subscriptions = new TestSubscriptions();

        public ActivityJobsTests()
        {
            SubscriptionController.AddOrUpdateSubscriptionAndSave(TestSubscriptions.ApiKey, TestSubscriptions.HanaSubscription());
        }

        public void Dispose()
        {
            _subscriptions.Dispose();
        }

        [Fact]
        public void AnExistingActivityIsReadWithItsBusinessPartnerAndContact()
        {
            var response = ServerRequests.Send(TransferDataType.ExistingActivityRequest, new ExistingActivityRequest(Database, 2));

            // Single also checks that asking for code 2 gives back exactly one activity.
            var activity = (ActivityTransportObject)ServerRequests.Read<ExistingActivityResponse>(response).ActivityTransportObjects.Single();
            Assert.Equal(ActivityTypes.Meeting, activity.Activity);
            Assert.Equal("Norm Thompson", activity.CardName);
            Assert.Equal("Mary Cole", activity.ContactName);
            Assert.Equal("Product demo", activity.Remarks);
            Assert.Equal(new DateTime(2024, 5, 10, 9, 0, 0), activity.Start);
            Assert.Equal(new DateTime(2024, 5, 10, 11, 0, 0), activity.End);
            Assert.Equal(UserType.Employee, activity.SelectedActivityUserTypeAndId.UserType);
            // An email (OCLG.Action 'E') is read as the other readers and the worker take it.
            var email = ServerRequests.Read<ExistingActivityResponse>(ServerRequests.Send(TransferDataType.ExistingActivityRequest, new ExistingActivityRequest(Database, 3)));
            Assert.Equal(ActivityTypes.Email, ((ActivityTransportObject)email.ActivityTransportObjects.Single()).Activity);
        }

        [Fact]
        public void AnActivityThatDoesNotExistComesBackAsAnError()
        {
            // Code 999 is not among the seed rows, so the reply is an error with a message naming
            // the number, not an empty list.
            var response = ServerRequests.Send(TransferDataType.ExistingActivityRequest, new ExistingActivityRequest(Database, 999));

            Assert.Equal(ResponseStatus.Error, response.ResponseStatus);
            Assert.Contains("Activity with number 999 was not found", response.ErrorMessage);
        }

        [Fact]
        public void ANewActivityGetsTheBusinessPartnerNameAndContactPhone()
        {
            // The template names only the partner, the contact and the activity type. The reply
            // fills in the partner name, the contact's phone, the activity UDFs and a reminder.
            var template = new ActivityTransportObject { Database = Database, CardCode = "C20000", ContactCode = 1, Activity = ActivityTypes.Call };

            var response = ServerRequests.Send(TransferDataType.GetNewActivityRequest, new GetNewActivityRequest(template));

            var activity = (ActivityTransportObject)ServerRequests.Read<GetActivityResponse>(response).TransportObject;
            Assert.Equal("Norm Thompson", activity.CardName);
            Assert.Equal("978-555-0101", activity.Phone);
            Assert.Contains(activity.Udfs, udf => udf.Alias == "BOY_OUTLOOKID");
            // With no reminder on the template, the reply carries 15 minutes. Once the template is
            // given 30 * 60 = 1800 seconds, the same request returns 30 minutes, so a reminder the
            // client sets is kept.
            Assert.Equal(15, activity.ReminderTime.TotalMinutes);
            template.ReminderTime = new TimeSpanObject(TimeSpan2.FromSeconds(30 * 60));
            var reminder = ServerRequests.Read<GetActivityResponse>(ServerRequests.Send(TransferDataType.GetNewActivityRequest, new GetNewActivityRequest(template)));
            Assert.Equal(30, ((ActivityTransportObject)reminder.TransportObject).ReminderTime.TotalMinutes);
        }

        [Fact]
        public void RelatedActivitiesAreReadTogether()
        {
            var related = new List<IRelatedActivity> { new RelatedActivity(1, false), new RelatedActivity(3, false) };

            var response = ServerRequests.Send(TransferDataType.GetRelatedActivitiesRequest, new RelatedActivitiesRequest(related, Database));

            // The replies are sorted by activity code, so the test does not depend on the server's
            // order. Codes 1 and 3 then give the two remarks in that order.
            var activities = ServerRequests.Read<ExistingActivityResponse>(response).ActivityTransportObjects.OrderBy(x => x.ActivityCode).ToList();
            Assert.Equal(new[] { "Call about order", "Price list" }, activities.Select(x => x.Remarks));
            Assert.Equal("Jacob Stone", activities[1].ContactName);
        }

        [Fact]
        public void TheCalendarHoldsTheLoggedInUsersActivitiesOfTheAskedTypes()
        {
            // Asks for meetings only, across a two-month window that holds activity 2.
            var request = new CalendarRequest(TransferDataType.CalendarRequest, Databases, new DateTime(2024, 4, 1), new DateTime(2024, 5, 31), ActivityTypes.Meeting, false);
            // The login list goes with the calendar request, since the calendar lists only the
            // activities of the logged-in user. The list holds the user name, password, company
            // and API key.
            var logins = new List<LoginInformation> { new LoginInformation("manager", "secret", Database, TestSubscriptions.ApiKey) };

            var response = ServerRequests.Send(TransferDataType.CalendarRequest, request, logins);

            // The reply's Values hold one calendar item, built from activity 2 with its remarks as
            // the subject.
            var item = ServerRequests.Read<BaseResponse<CalendarItem>>(response).Values.Single();
            Assert.Equal(2, item.Code);
            Assert.Equal("Product demo", item.Subject);
            Assert.Equal(new DateTime(2024, 5, 10, 9, 0, 0), item.StartTime);
            Assert.Equal(new DateTime(2024, 5, 10, 11, 0, 0), item.EndTime);
        }

        [Fact]
        public void TheActivityLookupListsLeaveOutInactiveSubjects()
        {
            var response = ServerRequests.Send(TransferDataType.ActivityValidValuesRequest, new BaseDatabaseRequest(Databases, TransferDataType.ActivityValidValuesRequest));

            var values = ServerRequests.Read<BaseResponse<ActivityValidValues>>(response).Values.Single();
            // Names are compared in order, so this also fixes the order in which the server lists
            // activity types and subjects.
            Assert.Equal(new[] { "General", "Meeting", "Phone call" }, values.ActivityTypes.Cast<ActivityType>().Select(x => x.Name));
            Assert.Equal(new[] { "Follow up", "General", "Quotation" }, values.ActivitySubjects.Cast<ActivitySubject>().Select(x => x.Name));
        }

        [Fact]
        public void AnExistingServiceCallIsReadWithItsActivitiesAndSolutions()
        {
            var response = ServerRequests.Send(TransferDataType.ExistingServiceCallRequest, new ExistingServiceCallRequest(Database, 1));

            // The numbering series, activities and solutions are interface-typed, so each one is
            // cast to its model class before it is read.
            var call = ServerRequests.Read<ExistingServiceCallResponse>(response).ServiceCallTransportObject;
            Assert.Equal("Printer jams", call.Subject);
            Assert.Equal("Norm Thompson", call.CardName);
            Assert.Equal(PriorityType.High, call.Priority);
            Assert.Equal("Primary", ((NumberingSeries)call.NumberingSeries).SeriesName);
            Assert.Equal("Manager", ((B1Activity)call.Activities.Single()).Name);
            Assert.Equal("Replace the feed roller", ((ServiceCallSolution)call.ServiceCallSolutions.Single()).Description);
        }

        [Fact]
        public void TheServiceCallLookupListsLeaveOutInactiveQueues()
        {
            var response = ServerRequests.Send(TransferDataType.ServiceCallValidValuesRequest, new ServiceCallValidValuesRequest(Databases));

            var values = ServerRequests.Read<ServiceCallValidValuesResponse>(response).ServiceCallValidValues.Single();
            // Origins and statuses are compared in order. Call and problem types are looked up by
            // id, so their order does not matter. Single on the sub-types and the queues checks
            // that only one of each is left.
            Assert.Equal(new[] { "Phone", "E-Mail" }, values.Origins.Select(x => x.OriginName));
            Assert.Equal(new[] { "Open", "Pending", "Closed" }, values.Statuses.Select(x => x.StatusName));
            Assert.Equal("Installation", values.CallTypes.Single(x => x.CallTypeId == 2).CallTypeName);
            Assert.Equal("Software", values.ProblemTypes.Single(x => x.ProblemTypeId == 2).ProblemTypeName);
            Assert.Equal("Printer", values.ProblemSubTypes.Single().Name);
            Assert.Equal("SUPPORT", values.Queues.Single().Id);
        }

        [Fact]
        public void ServiceCallSolutionsAreFoundByASearchTerm()
        {
            // The search term is sent with the company name, and exactly one solution matches it.
            var response = ServerRequests.Send(TransferDataType.ServiceCallSolutionListRequest, new ServiceCallSolutionsRequest(Database, "cable"));

            var solution = (ServiceCallSolution)ServerRequests.Read<BaseResponse<IServiceCallSolution>>(response).Values.Single();
            Assert.Equal("No display", solution.SolutionSubject);
            Assert.Equal("Internal", solution.StatusDescription);
        }

        [Fact]
        public void AbsenceReasonsComeFromCurrentEmployeesOnly()
        {
            var response = ServerRequests.Send(TransferDataType.AbsenceValidValuesRequest, new BaseDatabaseRequest(Databases, TransferDataType.AbsenceValidValuesRequest));

            var values = ServerRequests.Read<BaseResponse<AbsenceReasonValidValues>>(response).Values.Single();
            // Only one reason is listed, which the test name ties to employees who are still
            // current.
            Assert.Equal(new[] { "Vacation" }, values.AbsenceReasons.Select(x => x.Reason));
        }
    }
}
