/*
 * Checks that transport objects survive a JSON round trip in the two ways the server handles them.
 * One test writes and reads a request with default Json.NET settings, as a request is read, and
 * checks that interface-typed members come back as their concrete classes. The other test writes
 * and reads a response with ServerSettings. Both tests build their payload from the Activity
 * helper, which fills every interface-typed member the assertions inspect.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Converters;
using Common.Interfaces.Model;
using Common.Model;
using Newtonsoft.Json;
using Xunit;

namespace Backend.Tests.Models
{
    // The requests and responses cross the wire as JSON: ServerDataController reads a request with
    // JsonConvert.DeserializeObject<T> and writes its answer with these settings.
    public class TransportJsonTests
    {
        /// <summary>
        /// TypeNameHandling.Auto writes a $type entry only where the runtime type differs from the
        /// declared one, as in the IActivityTransportObject list. PreserveReferencesHandling.All
        /// adds $id and $ref entries, and reading back with the same settings resolves both.
        /// </summary>
        private static readonly JsonSerializerSettings ServerSettings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Auto,
            PreserveReferencesHandling = PreserveReferencesHandling.All
        };

        private static ActivityTransportObject Activity(int code)
        {
            return new ActivityTransportObject
            {
                ActivityCode = code,
                Database = "SBODEMOUS",
                CardCode = "C20000",
                Activity = ActivityTypes.Meeting,
                ReminderTime = new TimeSpanObject(TimeSpan2.FromSeconds(900)),
                SelectedActivityUserTypeAndId = new SelectedActivityUserTypeAndId(UserType.Employee, 7),
                Attachments = new List<IAttachmentModel> { new AttachmentModel("offer.pdf", "/attachments", "SBODEMOUS") },
                RecurrencePattern = new RecurrencePattern { RecurrenceType = RecurrenceType.Weekly, DayOfWeekMask = DaysOfWeek.Monday | DaysOfWeek.Friday }
            };
        }

        [Fact]
        public void ARequestWithInterfaceMembersIsReadAsTheServerReadsIt()
        {
            // No settings are passed on either side, so no $type entries are written, yet the
            // assertions below expect the concrete model classes back.
            var json = JsonConvert.SerializeObject(new NewActivityRequest(Activity(1)));

            var request = JsonConvert.DeserializeObject<NewActivityRequest>(json);

            Assert.Equal(TransferDataType.NewActivityRequest, request.TransferType);
            Assert.Equal("SBODEMOUS", request.DatabaseToWorkWith);
            var activity = Assert.IsType<ActivityTransportObject>(request.ActivityTransportObject);
            Assert.Equal(ActivityTypes.Meeting, activity.Activity);
            // The reminder was built from 900 seconds, so it reads back as 900 / 60 = 15 minutes
            // and prints as "15 minutes".
            Assert.Equal(15, activity.ReminderTime.TotalMinutes);
            Assert.Equal("15 minutes", activity.ReminderTime.Output);
            Assert.Equal(UserType.Employee, activity.SelectedActivityUserTypeAndId.UserType);
            Assert.Equal("offer.pdf", Assert.IsType<AttachmentModel>(activity.Attachments.Single()).FullFilename);
            Assert.Equal(DaysOfWeek.Monday | DaysOfWeek.Friday, ((RecurrencePattern)activity.RecurrencePattern).DayOfWeekMask);
        }

        [Fact]
        public void AResponseWrittenWithTheServerSettingsIsReadBack()
        {
            var response = new ExistingActivityResponse("SBODEMOUS", new List<IActivityTransportObject> { Activity(1), Activity(2) });

            var json = JsonConvert.SerializeObject(response, ServerSettings);
            var read = JsonConvert.DeserializeObject<ExistingActivityResponse>(json, ServerSettings);

            // The order is asserted: activity codes 1 and 2 come back in the order they were
            // listed.
            Assert.Equal(new[] { 1, 2 }, read.ActivityTransportObjects.Cast<ActivityTransportObject>().Select(a => a.ActivityCode));
            Assert.Equal(7, ((ActivityTransportObject)read.ActivityTransportObjects[1]).SelectedActivityUserTypeAndId.Id);
        }
    }
}
