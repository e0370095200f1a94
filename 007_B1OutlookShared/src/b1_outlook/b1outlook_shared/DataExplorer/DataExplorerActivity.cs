/*
 * Holds one activity row for a Data Explorer list, filled either by the full constructor or by the
 * empty constructor plus setters. StartDate is the only stored date, and StartDateAndTime and
 * StartTime both read it. Action is worked out on each read by passing ActionCode to
 * ActivityActionCodeToNameHelper.GetName. ActivityTypeSummary builds on Action by adding Type and
 * Subject.
 */
using System;
using Common.Mappers;

namespace Common.Model.DataExplorer
{
    public class DataExplorerActivity
    {
        public int Number { get; set; }

        // ReSharper disable once UnusedMember.Global
        public DateTime StartDateAndTime { get { return StartDate; } set { StartDate = value; } }

        // ReSharper disable once ConvertToAutoProperty
        public DateTime StartDate { get; set; }

        // ReSharper disable once UnusedMember.Global
        public DateTime StartTime { get { return StartDate; } }

        public string HandledBy { get; set; }
        public string ActionCode { get; set; }

        public string Type { get; set; }
        public string Subject { get; set; }
        public string Telephone { get; set; }

        public string BusinessPartnerCode { get; set; }
        public string BusinessPartnerName { get; set; }
        public string ContactPerson { get; set; }
        public string Remarks { get; set; }

        // ReSharper disable once UnusedMember.Global
        public string ActivityTypeSummary
        {
            get
            {
                // The summary starts from the mapped action name, so it changes whenever
                // ActionCode changes.
                var name = Action;

                // Suppose Action is "Call", Type is "Visit" and Subject is "Pricing": the result
                // is "Call (Visit - Pricing)". A Subject without a Type adds nothing.
                if (!string.IsNullOrWhiteSpace(Type) && !string.IsNullOrWhiteSpace(Subject))
                {
                    name += " (" + Type + " - " + Subject + ")";
                }
                else if (!string.IsNullOrWhiteSpace(Type))
                {
                    name += " (" + Type + ")";
                }

                return name;
            }
        }

        public DataExplorerActivity(int number, DateTime startDateAndTime, string handledBy, string actionCode, string type, string subject, string telephone, string businessPartnerCode, string businessPartnerName, string contactPerson, string remarks)
        {
            Number = number;
            // The startDateAndTime argument lands in StartDate, which also backs StartDateAndTime
            // and StartTime.
            StartDate = startDateAndTime;
            HandledBy = handledBy;
            ActionCode = actionCode;
            Type = type;
            Subject = subject;
            Telephone = telephone;
            BusinessPartnerCode = businessPartnerCode;
            BusinessPartnerName = businessPartnerName;
            ContactPerson = contactPerson;
            Remarks = remarks;
        }

        // ReSharper disable once TooManyChainedReferences
        public DataExplorerActivity()
        {
        }

        // ReSharper disable once UnusedMember.Global
        // ReSharper disable once TooManyChainedReferences
        public string Action
        {
            // This is not cached, so a later change to ActionCode shows up here and in
            // ActivityTypeSummary.
            get { return ActivityActionCodeToNameHelper.GetName(ActionCode); }
        }
    }
}
