/*
 * Drives the server's DI API jobs end to end. Each test sends a typed request through
 * ServerRequests.Send, then either reads the typed reply or checks the error status, message and
 * database. The class fixture starts one worker process that every test of the class shares. Each
 * test gets a fresh instance, which saves the HANA subscription under the test API key before the
 * test runs and disposes _subscriptions afterwards. A test that updates a record first adds it
 * through the worker in the same test, as AddMeeting does, so the update has something to find.
 * Sharing the "Subscription file" collection stops these classes from running in parallel with
 * other classes that rewrite the same subscription.
 */
using System;
using System.Collections.Generic;
using Backend.Tests.Shared;
using Backend.Tests.Worker;
using Common.Interfaces.Model;
using Common.Model;
using Connector.Web.Shared.Model;
using ServerComponent.Shared.Control;
using Xunit;

namespace Backend.Tests.Server
{
    // Activities, absences, user-defined fields and settings written through the DI API worker (a running
    // B1Connector.DiApiWorkerClient.exe over the SAPbobsCOM stand-in, which holds only what these tests added).
    [Collection("Subscription file")]
    public class ActivityDiJobsTests : IClassFixture<DiApiWorkerTests.RunningWorker>, IDisposable
    {
        private const string Database = "SBODEMOUS";
        private readonly TestSubscriptions _subscriptions = new TestSubscriptions();

        public ActivityDiJobsTests()
        {
            SubscriptionController.AddOrUpdateSubscriptionAndSave(TestSubscriptions.ApiKey, TestSubscriptions.HanaSubscription());
        }

        public void Dispose()
        {
            _subscriptions.Dispose();
        }

        [Fact]
        public void AnActivityAndAMeetingAreAddedWithNewCodes()
        {
            // Both requests carry the same meeting. The first goes as a plain activity request and
            // the second as a meeting request, and the two replies must get different codes.
            var activity = ServerRequests.Read<NewActivityResponse>(ServerRequests.Send(TransferDataType.NewActivityRequest, new NewActivityRequest(Meeting())));
            var meeting = ServerRequests.Read<NewActivityResponse>(ServerRequests.Send(TransferDataType.NewMeetingToDoRequest, new NewActivityRequest(Meeting())));

            Assert.True(int.Parse(activity.Code) > 0, activity.Code);
            Assert.NotEqual(activity.Code, meeting.Code);
            Assert.Equal(Database, meeting.Database);
            Assert.Equal("Meeting", meeting.NewB1Activity.Action);
            Assert.Equal("Product demo", meeting.NewB1Activity.Details);
        }

        [Fact]
        public void AnAddedActivityIsUpdated()
        {
            var activity = Meeting();
            // The meeting is added first and its returned code is set on the object, so the update
            // targets a record the worker holds.
            activity.ActivityCode = AddMeeting();
            activity.Remarks = "Demo moved";
            activity.Closed = true;

            var response = ServerRequests.Read<UpdateActivityResponse>(ServerRequests.Send(TransferDataType.UpdateActivityRequest, new UpdateActivityRequest(Database, activity)));

            // The reply echoes the updated activity's code as a string, along with the company.
            Assert.Equal(activity.ActivityCode.ToString(), response.Code);
            Assert.Equal(Database, response.Database);
        }

        [Fact]
        public void UpdatingAnActivityThatWasNeverAddedAnswersTheDiApiError()
        {
            var activity = Meeting();
            activity.ActivityCode = 9999;

            // No test adds an activity under code 9999, so the reply is an error whose message
            // names that code and whose ErrorDatabase names the company.
            var response = ServerRequests.Send(TransferDataType.UpdateActivityRequest, new UpdateActivityRequest(Database, activity));

            Assert.Equal(ResponseStatus.Error, response.ResponseStatus);
            Assert.Contains("9999", response.ErrorMessage);
            Assert.Equal(Database, response.ErrorDatabase);
        }

        [Fact]
        public void AMeetingIsMovedFromTheCalendar()
        {
            // The meeting is added first and then moved to a new start time under its code. The
            // move changes an existing activity, so the result carries no new primary key.
            var request = new UpdateDateAndTimeActivityRequest(Database, AddMeeting(), new DateTime(2024, 6, 4, 14, 0, 0));

            var response = ServerRequests.Send(TransferDataType.CreateMeetingFromCalendarRequest, request);

            Assert.Null(ServerRequests.Read<DiApiCallResult>(response).NewPrimaryKey);
        }

        // The stand-in holds no employees (the program never adds one), so the worker's Update of the employee
        // fails and the reply carries the DI API's reason, as SAP answers for an employee that does not exist.
        [Fact]
        public void AnAbsenceIsAddedAndUpdatedForAnEmployeeOfTheCompanyOnly()
        {
            var absence = new AbsenceInformation
            {
                Database = Database, EmployeeId = 1, Reason = "Holiday", FromDate = new DateTime(2024, 7, 1), ToDate = new DateTime(2024, 7, 5),
                UdfUpdateRequests = new List<IUdfUpdateRequest>(),
            };

            var added = ServerRequests.Send(TransferDataType.AddAbsenceRequest, new AbsenceAddRequest(Database, absence));
            var updated = ServerRequests.Send(TransferDataType.UpdateAbsenceRequest, new AbsenceUpdateRequest(Database, absence));
            // The same absence object is reused with another employee id to get the error reply
            // for the third request.
            absence.EmployeeId = 99;
            var unknown = ServerRequests.Send(TransferDataType.AddAbsenceRequest, new AbsenceAddRequest(Database, absence));

            Assert.Equal(ResponseStatus.Success, added.ResponseStatus);
            Assert.Equal(ResponseStatus.Success, updated.ResponseStatus);
            Assert.Equal(ResponseStatus.Error, unknown.ResponseStatus);
            Assert.Contains("EmployeesInfo", unknown.ErrorMessage);
        }

        [Fact]
        public void AUserDefinedFieldOfAnAddedBusinessPartnerIsUpdated()
        {
            var partner = new BusinessPartnerTransportObject
            {
                Database = Database, CardCode = "C90001", CardName = "Udf Partner", BpType = BusinessPartnerType.Customer,
                UdfUpdateRequests = new List<IUdfUpdateRequest>(),
            };
            // The partner is added first, so the UDF update below finds a business partner with
            // card code C90001.
            ServerRequests.Read<NewBusinessPartnerResponse>(ServerRequests.Send(TransferDataType.NewBusinessPartnerRequest, new NewBusinessPartnerRequest(partner)));

            var response = ServerRequests.Send(TransferDataType.UdfUpdateRequest, new UdfUpdateRequest(Database, "C90001", 0, UdfType.STRING, "BOY_REGION", "North"));

            var result = ServerRequests.Read<UdfUpdateResponse>(response);
            Assert.Equal("C90001", result.Code);
            Assert.Equal(Database, result.Database);
        }

        [Fact]
        public void SettingsAnswerTheSubscriptionsAttachmentProviderAndTheWorkersBitness()
        {
            var response = ServerRequests.Send(TransferDataType.SettingsRequest, new BaseRequest(TransferDataType.SettingsRequest));

            var settings = ServerRequests.Read<SettingsResponse>(response);
            Assert.Null(settings.AttachmentProvider);
            // IntPtr.Size is 8 in a 64-bit process and 4 in a 32-bit one, so the expected value is
            // 64 or 32 depending on how the test process runs. The test expects the worker to
            // report the same bitness.
            Assert.Equal(IntPtr.Size * 8, settings.Bitness);
        }

        /// <summary>
        /// Adds a fresh meeting through the worker and returns its code parsed as an int, for tests
        /// that need an activity that already exists.
        /// </summary>
        private static int AddMeeting()
        {
            return int.Parse(ServerRequests.Read<NewActivityResponse>(ServerRequests.Send(TransferDataType.NewActivityRequest, new NewActivityRequest(Meeting()))).Code);
        }

        /// <summary>
        /// Builds a one-hour meeting for partner C20000 and contact 1 with "Product demo" as
        /// remarks. AnActivityAndAMeetingAreAddedWithNewCodes expects those remarks back as the
        /// reply's details.
        /// </summary>
        private static ActivityTransportObject Meeting()
        {
            return new ActivityTransportObject
            {
                Database = Database,
                CardCode = "C20000",
                ContactCode = 1,
                Activity = ActivityTypes.Meeting,
                Remarks = "Product demo",
                Start = new DateTime(2024, 6, 3, 9, 0, 0),
                End = new DateTime(2024, 6, 3, 10, 0, 0),
            };
        }
    }
}
