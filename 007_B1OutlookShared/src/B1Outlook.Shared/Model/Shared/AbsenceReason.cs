/*
 * Holds one absence reason text with its database as a B1Data result, set through the constructor
 * or the setters.
 */
using B1Outlook.Shared.Model.Response.Objects;

namespace B1Outlook.Shared.Model.Shared
{
    public class AbsenceReason : B1Data
    {
        public string Database { get; set; }
        public string Reason { get; set; }

        public AbsenceReason(string database, string reason)
        {
            Database = database;
            Reason = reason;
        }

        public AbsenceReason()
        {
        }
    }
}
