/*
 * Maps activity transport objects onto the SAP Business One DI API activities service, so callers
 * can create, update, delete and reschedule activities. Each public method looks up the activities
 * service from the shared company, then either builds an empty activity or loads one by code.
 * SetProperties copies the fields onto it and the service call saves it. SetProperties also writes
 * attachment rows through a separate attachments business object, so the attachment entry it sets
 * on the activity exists before the activity is added or updated. Create alone also links a
 * previous activity and copies that activity's sales opportunity reference.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Common.Interfaces.Model;
using Common.Logging;
using Common.Model;
using Microsoft.Practices.ServiceLocation;
using SAPbobsCOM;
using Activity = SAPbobsCOM.Activity;

namespace ServerComponent.Worker.DiApi.Control.SapBusinessObjectController
{
    public class ActivityController : IDiApiAddController<IActivityTransportObject>,
        IDiApiUpdateController<IActivityTransportObject>
    {
        /// <summary>
        /// The company connection is shared by every call here: it supplies the activities service,
        /// the attachments object, the attachment folder, the last error text and the newest object
        /// key.
        /// </summary>
        private readonly Company _company;
        /// <summary>
        /// Created once per controller and used only when the transport object carries user-defined
        /// field update requests.
        /// </summary>
        private readonly UdfController _udfController;

        public ActivityController(Company company)
        {
            _company = company;
            _udfController = new UdfController();
        }

        /// <summary>
        /// Fills a fresh activity data object and adds it; the code assigned by the service is
        /// returned through the result.
        /// </summary>
        public DiApiCallResult Create(IActivityTransportObject transportObject)
        {
            var service = GetService();
            var activity = GetActivityObject(service);

            SetProperties(activity, transportObject);
            // Runs after SetProperties, and SetProperties never touches the sales opportunity
            // fields, so the values copied from the previous activity are not overwritten before
            // the add.
            SetPreviousActivity(transportObject, activity, service);

            var added = service.AddActivity(activity);
            return new DiApiCallResult(added.ActivityCode);
        }

        /// <summary>
        /// Loads the stored activity by its code and reapplies every mapped property. The previous
        /// activity link is not re-evaluated here, only in Create.
        /// </summary>
        public DiApiCallResult Update(IActivityTransportObject transportObject)
        {
            var service = GetService();
            var activity = GetActivityObject(service, transportObject.ActivityCode);
            SetProperties(activity, transportObject);
            service.UpdateActivity(activity);
            return new DiApiCallResult();
        }

        /// <summary>
        /// Tries a real delete first; if the service throws, the error is logged and the activity
        /// is loaded again and marked closed instead. Both paths return an empty result, so callers
        /// cannot tell which one happened. If loading or closing also fails, that exception
        /// propagates.
        /// </summary>
        public DiApiCallResult Delete(int key)
        {
            var service = GetService();

            try
            {
                var param = (ActivityParams)service.GetDataInterface(ActivitiesServiceDataInterfaces.asdiActivityParams);
                param.ActivityCode = key;
                service.DeleteActivity(param);
            }
            catch (Exception e)
            {
                ServiceLocator.Current.GetInstance<ILogController>()
                    .LogMessage("Could not delete activity: " + e, LogEntryType.Error);
                var activity = GetActivityObject(service, key);
                //Due to a missing feature the delete service takes a long time to complete. 
                //As a best practice remediation we therefore let the service take care of closing the activity.
                activity.Closed = BoYesNoEnum.tYES;
                service.UpdateActivity(activity);
            }

            return DiApiCallResult.Empty;
        }

        /// <summary>
        /// Fetches the activity list from the service; the returned list is not kept or returned.
        /// </summary>
        public void Get()
        {
            var service = GetService();
            service.GetActivityList();
        }

        /// <summary>
        /// With a code, the stored activity is fetched through a params object; without one, a new
        /// empty activity data interface is returned for adding.
        /// </summary>
        private Activity GetActivityObject(ActivitiesService businessService, int? activityCode = null)
        {
            var param =
                (ActivityParams)
                businessService.GetDataInterface(ActivitiesServiceDataInterfaces.asdiActivityParams);

            //Gets the data object associated with the activity identifier
            if (activityCode.HasValue)
            {
                param.ActivityCode = activityCode.Value;
                return businessService.GetActivity(param);
            }
            return (Activity)businessService.GetDataInterface(
                ActivitiesServiceDataInterfaces.asdiActivity);
        }

        /// <summary>
        /// Looks the service up on each call instead of caching it, so every public method works
        /// against a freshly obtained service object.
        /// </summary>
        private ActivitiesService GetService()
        {
            return (ActivitiesService)_company.GetCompanyService().GetBusinessService(
                                       ServiceTypes.ActivitiesService);
        }

        /// <summary>
        /// A previous activity number of zero means no link. Otherwise the link is set and the
        /// previous activity is read, and its sales opportunity id and line are copied only when
        /// that id is non-zero.
        /// </summary>
        private static void SetPreviousActivity(IActivityTransportObject activityTransportObject,
                                                Activity activity, ActivitiesService service)
        {
            var activityNumber = activityTransportObject.PreviousActivityNumber;
            if (activityNumber == 0) return;
            activity.PreviousActivity = activityNumber;
            var param = (ActivityParams)service.GetDataInterface(ActivitiesServiceDataInterfaces.asdiActivityParams);
            param.ActivityCode = activityNumber;
            var previousActivity = service.GetActivity(param);
            if (previousActivity == null || previousActivity.SalesOpportunityId == 0) return;
            var sequentialNumber = previousActivity.SalesOpportunityId;
            var row = previousActivity.SalesOpportunityLine;
            activity.SalesOpportunityId = sequentialNumber;
            activity.SalesOpportunityLine = row;
        }

        /// <summary>
        /// Copies the transport object onto the activity in place. Several fields are written only
        /// when the transport value is non-zero or non-null, so on Update a zero or null keeps
        /// whatever the stored activity already has. Dates, times, remarks, content, linked
        /// document and closed state are always overwritten.
        /// </summary>
        private void SetProperties(Activity activity, IActivityTransportObject transportObject)
        {
            if (transportObject.CardCode != null)
            {
                activity.CardCode = transportObject.CardCode;
            }
            if (transportObject.ContactCode != 0)
            {
                activity.ContactPersonCode = transportObject.ContactCode;
            }
            switch (transportObject.Activity)
            {
                case ActivityTypes.Task:
                    activity.Activity = BoActivities.cn_Task;
                    break;
                case ActivityTypes.Meeting:
                    activity.Activity = BoActivities.cn_Meeting;
                    // Address fields are set only for meetings, and a missing meeting address
                    // writes null into each of the five fields rather than leaving them untouched.
                    activity.Street = transportObject.MeetingAddress?.Street;
                    activity.City = transportObject.MeetingAddress?.City;
                    activity.Room = transportObject.MeetingAddress?.Room;
                    activity.Country = transportObject.MeetingAddress?.Country;
                    activity.State = transportObject.MeetingAddress?.State;
                    break;
                case ActivityTypes.Call:
                    activity.Activity = BoActivities.cn_Conversation;
                    break;
                case ActivityTypes.Email:
                    activity.Activity = BoActivities.cn_Note;
                    break;
                case ActivityTypes.Other:
                    activity.Activity = BoActivities.cn_Other;
                    break;
                case ActivityTypes.Campaign:
                    activity.Activity = BoActivities.cn_Campaign;
                    break;
            }

            activity.StartDate = transportObject.StartDate;
            activity.StartTime = transportObject.StartTime;
            activity.EndTime = transportObject.EndTime;
            activity.EndDuedate = transportObject.EndDate;
            activity.Details = transportObject.Remarks;
            activity.Notes = transportObject.Content;

            if (transportObject.Type != 0)
            {
                activity.ActivityType = transportObject.Type;
            }
            if (transportObject.Subject != 0)
            {
                activity.Subject = transportObject.Subject;
            }
            // An absent selection or an id of zero leaves both handler fields as they are. A user
            // type other than User or Employee throws.
            var selectedActivityUserTypeAndId = transportObject.SelectedActivityUserTypeAndId;
            if (selectedActivityUserTypeAndId != null && selectedActivityUserTypeAndId.Id != 0)
            {
                switch (selectedActivityUserTypeAndId.UserType)
                {
                    case UserType.User:
                        activity.HandledBy = selectedActivityUserTypeAndId.Id;
                        break;
                    case UserType.Employee:
                        activity.HandledByEmployee = selectedActivityUserTypeAndId.Id;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            if (transportObject.Reminder)
            {
                activity.Reminder = BoYesNoEnum.tYES;
                // The period is first set in minutes and replaced only for the Days type. For
                // example, a two-day reminder time gives 2880 minutes here, and the Days case then
                // stores 2.
                activity.ReminderPeriod = transportObject.ReminderTime.TotalMinutes;

                switch (transportObject.ReminderType)
                {
                    case ReminderType.Days:
                        activity.ReminderType = BoDurations.du_Days;
                        activity.ReminderPeriod = TimeSpan.FromTicks(transportObject.ReminderTime.Ticks).TotalDays;
                        break;
                    case ReminderType.Minutes:
                        activity.ReminderType = BoDurations.du_Minuts;
                        break;
                }
            }
            // The linked document type is sent as the numeric enum value in text form, with the
            // None value replaced by "-1".
            var linkedDocType = ((int)transportObject.LinkedDocType).ToString();
            if (transportObject.LinkedDocType == ObjectType.RelatedDoc_None)
            {
                linkedDocType = "-1";
            }
            activity.DocTypeEx = linkedDocType;
            activity.DocEntry = transportObject.LinkedDocEntry;
            var udfUpdateRequests = transportObject.UdfUpdateRequests;
            if (udfUpdateRequests != null && udfUpdateRequests.Count > 0)
            {
                var udfsCollection = activity.UserFields;
                _udfController.UpdateUdfs(udfsCollection, udfUpdateRequests);
            }
            // Only the first attachment's path is checked for content; if it is blank, the whole
            // attachment block is skipped even when later entries have paths.
            if (transportObject.Attachments != null &&
                transportObject.Attachments.Count > 0 &&
                !string.IsNullOrWhiteSpace(transportObject.Attachments.First().AttachmentPath))
            {
                var attachments = (Attachments2)_company.GetBusinessObject(BoObjectTypes.oAttachments2);
                var existingAttachments = new List<string>();
                // When the activity already has an attachment entry, its existing file names are
                // collected so that files already attached are not added twice.
                if (activity.AttachmentEntry != 0)
                {
                    attachments.GetByKey(activity.AttachmentEntry);
                    for (int i = 0; i < attachments.Lines.Count; i++)
                    {
                        attachments.Lines.SetCurrentLine(i);
                        existingAttachments.Add(attachments.Lines.FileName);
                    }
                }

                foreach (var attachment in transportObject.Attachments)
                {
                    if (!existingAttachments.Contains(attachment.Filename))
                    {
                        // The company's attachment path is used without its last character, so it
                        // is expected to end in a separator.
                        string path = _company.AttachMentPath.Remove(_company.AttachMentPath.Length - 1); //We remove the '\' at the end

                        // If the combined name resolves outside the attachment folder,
                        // GetPathInFolder throws before any file is touched.
                        string filePath = GetPathInFolder(path, attachment.FullFilename);

                        // Creates an empty placeholder file when none exists at the resolved path,
                        // so the attachment line has a file to point at.
                        if (!File.Exists(filePath))
                        {
                            File.Create(filePath).Dispose();
                        }

                        attachments.Lines.Add();
                        attachments.Lines.FileName = attachment.Filename;
                        attachments.Lines.SourcePath = path;
                        attachments.Lines.FileExtension = attachment.FileExtension;
                        attachments.Lines.Override = BoYesNoEnum.tYES;
                    }
                }
                // Updates the existing attachment entry or adds a new one. Any non-zero return
                // code is turned into an exception carrying the company's last error description.
                if ((activity.AttachmentEntry != 0 ? attachments.Update() : attachments.Add()) != 0)
                {
                    throw new Exception(_company.GetLastErrorDescription());
                }
                if (activity.AttachmentEntry == 0)
                {
                    // A newly added attachment entry's key is read from the company's newest
                    // object key and linked to the activity, so this must run right after Add with
                    // no other object added in between.
                    activity.AttachmentEntry = Int32.Parse(_company.GetNewObjectKey());
                }
            }
            // A missing pattern or the None type leaves the activity's recurrence settings
            // unchanged; any type not handled below throws.
            if (transportObject.RecurrencePattern != null &&
                transportObject.RecurrencePattern.RecurrenceType != RecurrenceType.None)
            {
                var pattern = transportObject.RecurrencePattern;
                switch (pattern.RecurrenceType)
                {
                    case RecurrenceType.Daily:
                        activity.RecurrencePattern = RecurrencePatternEnum.rpt_Daily;
                        // An interval of zero is treated as every working day rather than as a
                        // repeat count.
                        if (pattern.Interval == 0)
                        {
                            activity.RepeatOption = RepeatOptionEnum.rot_EveryWorkingDay;
                            activity.RecurrenceDayOfWeek = RecurrenceDayOfWeekEnum.rdw_Day;
                        }
                        else
                        {
                            activity.Interval = pattern.Interval;
                        }
                        break;
                    case RecurrenceType.Weekly:
                        activity.RecurrencePattern = RecurrencePatternEnum.rpt_Weekly;
                        activity.Monday = pattern.DayOfWeekMask.HasFlag(DaysOfWeek.Monday)
                                              ? BoYesNoEnum.tYES
                                              : BoYesNoEnum.tNO;
                        activity.Tuesday = pattern.DayOfWeekMask.HasFlag(DaysOfWeek.Tuesday)
                                               ? BoYesNoEnum.tYES
                                               : BoYesNoEnum.tNO;
                        activity.Wednesday = pattern.DayOfWeekMask.HasFlag(DaysOfWeek.Wednesday)
                                                 ? BoYesNoEnum.tYES
                                                 : BoYesNoEnum.tNO;
                        activity.Thursday = pattern.DayOfWeekMask.HasFlag(DaysOfWeek.Thursday)
                                                ? BoYesNoEnum.tYES
                                                : BoYesNoEnum.tNO;
                        activity.Friday = pattern.DayOfWeekMask.HasFlag(DaysOfWeek.Friday)
                                              ? BoYesNoEnum.tYES
                                              : BoYesNoEnum.tNO;
                        activity.Saturday = pattern.DayOfWeekMask.HasFlag(DaysOfWeek.Saturday)
                                                ? BoYesNoEnum.tYES
                                                : BoYesNoEnum.tNO;
                        activity.Sunday = pattern.DayOfWeekMask.HasFlag(DaysOfWeek.Sunday)
                                              ? BoYesNoEnum.tYES
                                              : BoYesNoEnum.tNO;
                        break;
                    case RecurrenceType.Monthly:
                        activity.RecurrencePattern = RecurrencePatternEnum.rpt_Monthly;
                        activity.RecurrenceDayInMonth = pattern.DayOfMonth;
                        break;
                    case RecurrenceType.MonthExtended:
                        activity.RecurrencePattern = RecurrencePatternEnum.rpt_Monthly;
                        activity.RecurrenceSequenceSpecifier =
                            ActivityRecurrenceSequenceSpecifier(pattern.Instance);
                        // The three mask values listed select the weekday, weekend-day and any-day
                        // options. Any other mask must be a single day, or GetDayOfWeek throws.
                        switch ((int)pattern.DayOfWeekMask)
                        {
                            case 62:
                                activity.RecurrenceDayOfWeek =
                                    RecurrenceDayOfWeekEnum.rdw_Weekday;
                                break;
                            case 65:
                                activity.RecurrenceDayOfWeek =
                                    RecurrenceDayOfWeekEnum.rdw_WeekendDay;
                                break;
                            case 127:
                                activity.RecurrenceDayOfWeek = RecurrenceDayOfWeekEnum.rdw_Day;
                                break;
                            default:
                                activity.RecurrenceDayOfWeek =
                                    GetDayOfWeek(pattern.DayOfWeekMask);
                                break;
                        }
                        break;
                    case RecurrenceType.Yearly:
                        activity.RecurrencePattern = RecurrencePatternEnum.rpt_Annually;
                        activity.RecurrenceDayInMonth = pattern.DayOfMonth;
                        activity.RecurrenceMonth = pattern.MonthOfYear;
                        break;
                    case RecurrenceType.YearExtended:
                        activity.RecurrencePattern = RecurrencePatternEnum.rpt_Annually;
                        activity.RecurrenceSequenceSpecifier =
                            ActivityRecurrenceSequenceSpecifier(pattern.Instance);
                        // Unlike the monthly extended case, no combined masks are handled here, so
                        // any mask that is not a single day throws.
                        activity.RecurrenceDayOfWeek = GetDayOfWeek(pattern.DayOfWeekMask);
                        activity.RecurrenceMonth = pattern.MonthOfYear;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
                // The end condition is chosen in order: no end date wins, then a positive
                // occurrence count, and otherwise the pattern end date is used. For example,
                // NoEndDate false with 5 occurrences ends after five occurrences, and the end date
                // is ignored.
                if (pattern.NoEndDate)
                {
                    activity.endType = EndTypeEnum.et_NoEndDate;
                }
                else if (pattern.Occurrences > 0)
                {
                    activity.endType = EndTypeEnum.et_Occurrences;
                    activity.MaxOccurrence = pattern.Occurrences;
                }
                else
                {
                    activity.endType = EndTypeEnum.et_EndByDate;
                    activity.SeriesEndDate = pattern.PatternEndDate;
                }
            }
            switch (transportObject.Closed)
            {
                case true:
                    activity.Closed = BoYesNoEnum.tYES;
                    break;
                case false:
                    activity.Closed = BoYesNoEnum.tNO;
                    break;
            }
        }

        /// <summary>
        /// Resolves both paths to full form and requires the combined path to begin with the folder
        /// plus a trailing separator, compared without regard to case. For example, folder C:\att
        /// with name ..\x.txt resolves to C:\x.txt, which does not start with C:\att\, so it
        /// throws. The added separator also rejects a sibling such as C:\attic.
        /// </summary>
        private static string GetPathInFolder(string folder, string fileName)
        {
            var baseFolder = Path.GetFullPath(folder)
                                 .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)
                             + Path.DirectorySeparatorChar;
            var fullPath = Path.GetFullPath(Path.Combine(folder, fileName));
            if (!fullPath.StartsWith(baseFolder, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("Attachment file name must stay inside the attachment folder: " + fileName);
            }
            return fullPath;
        }

        /// <summary>
        /// Maps only single-day values; a combined mask or zero falls to the default and throws.
        /// </summary>
        private static RecurrenceDayOfWeekEnum GetDayOfWeek(DaysOfWeek daysOfWeek)
        {
            switch (daysOfWeek)
            {
                case DaysOfWeek.Sunday:
                    return RecurrenceDayOfWeekEnum.rdw_Sunday;
                case DaysOfWeek.Monday:
                    return RecurrenceDayOfWeekEnum.rdw_Monday;
                case DaysOfWeek.Tuesday:
                    return RecurrenceDayOfWeekEnum.rdw_Tuesday;
                case DaysOfWeek.Wednesday:
                    return RecurrenceDayOfWeekEnum.rdw_Wednesday;
                case DaysOfWeek.Thursday:
                    return RecurrenceDayOfWeekEnum.rdw_Thursday;
                case DaysOfWeek.Friday:
                    return RecurrenceDayOfWeekEnum.rdw_Friday;
                case DaysOfWeek.Saturday:
                    return RecurrenceDayOfWeekEnum.rdw_Saturday;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Instances 1 to 4 map to first through fourth; any other value, including 0, 5 or a
        /// negative number, is treated as the last occurrence.
        /// </summary>
        private static RecurrenceSequenceSpecifierEnum ActivityRecurrenceSequenceSpecifier(int instance)
        {
            switch (instance)
            {
                case 1:
                    return RecurrenceSequenceSpecifierEnum.rsp_First;
                case 2:
                    return RecurrenceSequenceSpecifierEnum.rsp_Second;
                case 3:
                    return RecurrenceSequenceSpecifierEnum.rsp_Third;
                case 4:
                    return RecurrenceSequenceSpecifierEnum.rsp_Fourth;
                default:
                    return RecurrenceSequenceSpecifierEnum.rsp_Last;
            }
        }

        /// <summary>
        /// The one date-and-time value is written to both the start date and the start time, and
        /// the end date and time are left as stored.
        /// </summary>
        public void UpdateActivityDateAndTime(UpdateDateAndTimeActivityRequest request)
        {
            var service = GetService();
            var activity = GetActivityObject(service, request.ActivityCode);
            activity.StartDate = request.NewDateAndTime;
            activity.StartTime = request.NewDateAndTime;
            service.UpdateActivity(activity);
        }
    }
}
