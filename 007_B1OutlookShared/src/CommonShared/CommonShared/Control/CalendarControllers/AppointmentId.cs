/*
 * Identifies an appointment by two strings, EntryId and GlobalAppointmentId. Equals and
 * GetHashCode both go through one shared comparer, so two instances count as equal when either
 * string matches.
 */
using System.Collections.Generic;
using Common.Interfaces.Control.CalendarControllers;

namespace Common.Control.CalendarControllers
{

    public class AppointmentId : IAppointmentId
    {

        public static readonly IEqualityComparer<AppointmentId> Comparer = new AppointmentIdEqualityComparer();

        public string EntryId { get; set; }

        public string GlobalAppointmentId { get; set; }


        public AppointmentId(string entryId, string globalAppointmentId)
        {
            EntryId              = entryId;
            GlobalAppointmentId = globalAppointmentId;
        }

        public override string ToString()
        {
            // Only EntryId is printed, so two equal instances can print differently.
            return EntryId;
        }

        public override int GetHashCode()
        {
            return Comparer.GetHashCode(this);
        }

        public override bool Equals(object obj)
        {
            return Comparer.Equals(this, obj as AppointmentId);
        }

        private class AppointmentIdEqualityComparer : IEqualityComparer<AppointmentId>
        {
            private static readonly IEqualityComparer<string> s_stringComparer = System.StringComparer.Ordinal;

            public bool Equals(AppointmentId x, AppointmentId y) {
                if (x == null) return y == null;
                if (y == null) return false;

                // An ordinal match on either field is enough. The ordinal comparer also treats two
                // null strings as equal, so two null EntryIds match.
                return 
                    s_stringComparer.Equals(x.EntryId,              y.EntryId) || 
                    s_stringComparer.Equals(x.GlobalAppointmentId, y.GlobalAppointmentId);
            }

            public int GetHashCode(AppointmentId obj) {
                // Either field alone can decide equality, so a constant hash keeps equal objects
                // in one bucket; hashed collections then compare entries by Equals.
                return 0;
            }
        }

    }
}
