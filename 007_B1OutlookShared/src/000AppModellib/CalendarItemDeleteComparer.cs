/*
 * Matches items with the same non-zero Code when the second item is closed and differs from the
 * first under CalendarItem.Equals. Argument order matters, because only y's Closed flag is
 * checked.
 */
using System.Collections.Generic;
using Common.Interfaces.Model;

namespace Common.Model
{
    public class CalendarItemDeleteComparer : IEqualityComparer<CalendarItem>
    {
        public bool Equals(CalendarItem x, CalendarItem y)
        {
            if (x == null || y == null || 0.Equals(x.Code) || 0.Equals(y.Code))
            {
                return false;
            }
            return x.Code.Equals(y.Code) && (y.Closed && !x.Equals(y));
        }

        public int GetHashCode(CalendarItem obj)
        {
            return obj.Code.GetHashCode();
        }
    }
}
