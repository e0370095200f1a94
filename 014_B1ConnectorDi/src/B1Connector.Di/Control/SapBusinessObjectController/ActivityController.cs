/*
 * Creates and updates SAP Business One activities through the DI API ActivitiesService, and links
 * existing activities to a sales opportunity. Create and Update both obtain an Activity from
 * GetActivityObject, a blank one for Create and a stored one for Update, then copy the request
 * onto it with SetProperties before saving. Create also runs SetPreviousActivity, which can carry
 * a sales opportunity over from the preceding activity. User-defined fields are written through a
 * UdfController that each instance owns.
 */
using System;
using B1Outlook.Shared.Model.Request.Objects;
using B1Outlook.Shared.Model.Shared;


namespace B1Connector.Di.Control.SapBusinessObjectController
{
    public class ActivityController
    {
        private readonly SAPbobsCOM.Company _company;
        private readonly UdfController _udfController;

        public ActivityController(SAPbobsCOM.Company company)
        {
            _company = company;
            _udfController = new UdfController();
        }

        /// <summary>
        /// Copies the mapped fields of the request onto the activity. Several steps are
        /// conditional, and a skipped step leaves the activity's current value in place; on Update
        /// that means the stored value is kept.
        /// </summary>
        private void SetProperties(SAPbobsCOM.Activity activity, ActivityTransportObject transportObject)
        {
            var trueValue = true;

            activity.CardCode = transportObject.CardCode;
            activity.ContactPersonCode = transportObject.ContactCode;
            // There is no default branch, so an Activity value not listed here leaves the activity
            // type unchanged.
            switch (transportObject.Activity)
            {
                case Activity.Conversation:
                    activity.Activity = SAPbobsCOM.BoActivities.cn_Conversation;
                    break;
                case Activity.Meeting:
                    activity.Activity = SAPbobsCOM.BoActivities.cn_Meeting;
                    break;
                case Activity.Task:
                    activity.Activity = SAPbobsCOM.BoActivities.cn_Task;
                    break;
                case Activity.Note:
                    activity.Activity = SAPbobsCOM.BoActivities.cn_Note;
                    break;
                case Activity.Campaign:
                    activity.Activity = SAPbobsCOM.BoActivities.cn_Campaign;
                    break;
                case Activity.Other:
                    activity.Activity = SAPbobsCOM.BoActivities.cn_Other;
                    break;
            }

            activity.StartDate = transportObject.StartDate;
            activity.StartTime = transportObject.StartTime;
            activity.EndTime = transportObject.EndTime;

            activity.EndDuedate = transportObject.EndDate;

            activity.Details = transportObject.Remarks;
            activity.Notes = transportObject.Content;
            activity.ActivityType = transportObject.Type;

            // A Subject of 0 counts as not given and leaves the activity's subject unchanged.
            if (transportObject.Subject != 0) activity.Subject = transportObject.Subject;

            //handled by van gebruiker waarvoor je deze activity aanmaakt
            if (transportObject.SelectedActivityUserTypeAndId.Id != 0)
            {
                // The user type decides which field receives the id: HandledBy for a sales
                // employee, HandledByEmployee for an employee. Any other type throws, after the
                // fields above have already been set on the activity.
                switch (transportObject.SelectedActivityUserTypeAndId.UserType)
                {
                    case UserType.SalesEmployee:
                        activity.HandledBy = transportObject.SelectedActivityUserTypeAndId.Id;
                        break;
                    case UserType.EmployeeInfo:
                        activity.HandledByEmployee = transportObject.SelectedActivityUserTypeAndId.Id;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            //Reminder
            if (transportObject.Reminder)
            {
                activity.Reminder = SAPbobsCOM.BoYesNoEnum.tYES;
                activity.ReminderPeriod = transportObject.ReminderTime;
                // A ReminderType other than Hours or Minutes leaves the reminder unit unchanged.
                // When Reminder is false, none of the reminder fields are touched.
                switch (transportObject.ReminderType)
                {
                    case ReminderType.Hours:
                        activity.ReminderType = SAPbobsCOM.BoDurations.du_Hours;
                        break;
                    case ReminderType.Minutes:
                        activity.ReminderType = SAPbobsCOM.BoDurations.du_Minuts;
                        break;
                }
            }

            
            //Koppel document
            if (!string.IsNullOrWhiteSpace(transportObject.LinkedDocType) && !string.IsNullOrWhiteSpace(transportObject.LinkedDocEntry))
            {
                // Both values are set only when type and entry are both non-blank, so a
                // half-filled link is ignored rather than written.
                activity.DocTypeEx = transportObject.LinkedDocType;
                activity.DocEntry = transportObject.LinkedDocEntry;
            }

            var updateRequests = transportObject.UdfUpdateRequests;
            if (updateRequests.Count > 0)
            {
                var fields = activity.UserFields;
                _udfController.UpdateUdfs(fields, updateRequests);
            }

            //closed?
            if (transportObject.Closed)
            {
                // Together with the else branch below, true writes tYES and false writes tNO, so
                // the closed flag is always set explicitly.
                if (transportObject.Closed == trueValue)
                    activity.Closed = SAPbobsCOM.BoYesNoEnum.tYES;
            }
            else
            {
                activity.Closed = SAPbobsCOM.BoYesNoEnum.tNO;
            }
        }

        /// <summary>
        /// Loads the stored activity by ActivityCode, overlays the request on it, and saves it back
        /// in one UpdateActivity call.
        /// </summary>
        public void Update(ActivityTransportObject activityTransportObject)
        {
            var activitiesService = GetService();
            var activity = GetActivityObject(activitiesService, activityTransportObject.ActivityCode);
            SetProperties(activity, activityTransportObject);
            activitiesService.UpdateActivity(activity);
        }

        /// <summary>
        /// With a code, asks the service for that stored activity; without one, returns a new empty
        /// Activity data interface to be filled in and added.
        /// </summary>
        private SAPbobsCOM.Activity GetActivityObject(SAPbobsCOM.ActivitiesService businessService, int? activityCode = null)
        {
            var oParamsToLook = (SAPbobsCOM.ActivityParams)businessService.GetDataInterface(SAPbobsCOM.ActivitiesServiceDataInterfaces.asdiActivityParams);

            if (activityCode.HasValue)
            {
                oParamsToLook.ActivityCode = activityCode.Value;
                return businessService.GetActivity(oParamsToLook);
            }
            return (SAPbobsCOM.Activity)businessService.GetDataInterface(SAPbobsCOM.ActivitiesServiceDataInterfaces.asdiActivity);
        }

        private SAPbobsCOM.ActivitiesService GetService()
        {
            return (SAPbobsCOM.ActivitiesService)_company.GetCompanyService().GetBusinessService(SAPbobsCOM.ServiceTypes.ActivitiesService);
        }

        /// <summary>
        /// Returns the new activity's code as text, taken from the ActivityParams that AddActivity
        /// returns.
        /// </summary>
        internal string Create(ActivityTransportObject activityTransportObject)
        {
            var activitiesService = (SAPbobsCOM.ActivitiesService)_company.GetCompanyService().GetBusinessService(SAPbobsCOM.ServiceTypes.ActivitiesService);
            var activity = GetActivityObject(activitiesService);
            SetProperties(activity, activityTransportObject);
            // This has to run before AddActivity, because the previous-activity link and any
            // copied sales opportunity are saved only as part of the add.
            SetPreviousActivity(activityTransportObject, activity, activitiesService);
            return activitiesService.AddActivity(activity).ActivityCode.ToString();
        }

        private static void SetPreviousActivity(ActivityTransportObject activityTransportObject, SAPbobsCOM.Activity activity, SAPbobsCOM.ActivitiesService service)
        {
            var previousActivityId = activityTransportObject.PreviousActivityNumber;
            if (previousActivityId != 0)
            {
                activity.PreviousActivity = previousActivityId;

                var oParamsToLook = (SAPbobsCOM.ActivityParams)service.GetDataInterface(SAPbobsCOM.ActivitiesServiceDataInterfaces.asdiActivityParams);
                oParamsToLook.ActivityCode = previousActivityId;

                var activityToLink = service.GetActivity(oParamsToLook);

                if (activityToLink != null && activityToLink.SalesOpportunityId != 0)
                {
                    var salesOpportunityId = activityToLink.SalesOpportunityId;
                    var salesOpportunityLine = activityToLink.SalesOpportunityLine;

                    activity.SalesOpportunityId = salesOpportunityId;
                    activity.SalesOpportunityLine = salesOpportunityLine;
                }
            }
        }

        /// <summary>
        /// Points an existing activity at a sales opportunity: newObjectKey becomes the opportunity
        /// id and the B1Activity line number becomes its line. Any failure is written to the
        /// default log with the exception text and then rethrown, so callers still see it.
        /// </summary>
        public void LinkActivityToSalesOpportunity(B1Activity b1Activity, int newObjectKey)
        {
            SAPbobsCOM.ActivitiesService service = null;

            try
            {
                service = (SAPbobsCOM.ActivitiesService)_company.GetCompanyService().GetBusinessService(SAPbobsCOM.ServiceTypes.ActivitiesService);

                var oParamsToLook = (SAPbobsCOM.ActivityParams)service.GetDataInterface(SAPbobsCOM.ActivitiesServiceDataInterfaces.asdiActivityParams);

                oParamsToLook.ActivityCode = b1Activity.ActivityCode;

                var activity = service.GetActivity(oParamsToLook);

                activity.SalesOpportunityId = newObjectKey;
                activity.SalesOpportunityLine = b1Activity.LineNumber;

                service.UpdateActivity(activity);
            }
            catch (Exception ex)
            {
                Elderix.Logging.Log.WriteDefaultLogEntry("Unhandled exception (LinkActivityToSalesOpportunity): " + ex);
                throw;
            }
        }
    }
}
