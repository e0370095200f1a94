/*
 * Describes a recurrence pattern with field-by-field equality. Equals compares every field
 * directly except the end of the series. The end counts as matching when the pattern end dates
 * agree and are set, or when the occurrence counts agree and are nonzero. The == and != operators
 * go through static object.Equals, which handles nulls before calling the override, which then
 * defers to the typed Equals.
 */
using System;
using Common.Interfaces;
using Common.Interfaces.Model;

namespace Common.Model {
    public class RecurrencePattern : IEquatable<RecurrencePattern>, IRecurrencePattern {
        public int DayOfMonth { get; set; }

        public DaysOfWeek DayOfWeekMask { get; set; }

        public int Duration { get; set; }

        public DateTime EndTime { get; set; }

        public int Instance { get; set; }

        public int Interval { get; set; }

        public int MonthOfYear { get; set; }

        public bool NoEndDate { get; set; }

        public int Occurrences { get; set; }

        public DateTime PatternEndDate { get; set; }

        public DateTime PatternStartDate { get; set; }

        public RecurrenceType RecurrenceType { get; set; }

        public DateTime StartTime { get; set; }

        public override string ToString() =>
            $"[{RecurrenceType}]({PatternStartDate}) || PatternEndDate: {PatternEndDate} " +
            $"|| Occurrences: {Occurrences}; Infinite: {NoEndDate}; StartTime: {StartTime}; " +
            $"EndTime: {EndTime}; DayOfWeekMask: {DayOfWeekMask}; DayOfMonth: {DayOfMonth}; " +
            $"MonthOfYear: {MonthOfYear}; Instance: {Instance}; Interval: {Interval}";

        #region Equalities

        public bool Equals(RecurrencePattern other) {
            // This comparison uses the overloaded operator, which reaches object.Equals(other,
            // null) and returns true for a null reference without re-entering this method.
            if (other == null) {
                return false;
            }

            if (ReferenceEquals(this, other)) {
                return true;
            }

            // The end-of-series term fails only when neither form of end matches. For example, two
            // patterns with default PatternEndDate and Occurrences 10 pass this term, because
            // their occurrence counts are equal and nonzero.
            if (DayOfMonth != other.DayOfMonth ||
                DayOfWeekMask != other.DayOfWeekMask ||
                Duration != other.Duration ||
                !EndTime.Equals(other.EndTime) ||
                Instance != other.Instance ||
                Interval != other.Interval ||
                MonthOfYear != other.MonthOfYear ||
                NoEndDate != other.NoEndDate ||
                ((!PatternEndDate.Equals(other.PatternEndDate) || PatternEndDate == default(DateTime)) && (Occurrences != other.Occurrences || Occurrences == 0)) ||
                !PatternStartDate.Equals(other.PatternStartDate) ||
                RecurrenceType != other.RecurrenceType ||
                !StartTime.Equals(other.StartTime)) {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Requires the exact runtime type, so an instance of a derived type never equals a plain
        /// RecurrencePattern here.
        /// </summary>
        public override bool Equals(object obj) {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((RecurrencePattern) obj);
        }

        /// <summary>
        /// Mixes all thirteen properties using multiply-by-397 and XOR inside unchecked, so
        /// overflow wraps instead of throwing.
        /// </summary>
        public override int GetHashCode() {
            unchecked {
                int hashCode = DayOfMonth;
                hashCode = (hashCode * 397) ^ (int) DayOfWeekMask;
                hashCode = (hashCode * 397) ^ Duration;
                hashCode = (hashCode * 397) ^ EndTime.GetHashCode();
                hashCode = (hashCode * 397) ^ Instance;
                hashCode = (hashCode * 397) ^ Interval;
                hashCode = (hashCode * 397) ^ MonthOfYear;
                hashCode = (hashCode * 397) ^ NoEndDate.GetHashCode();
                hashCode = (hashCode * 397) ^ Occurrences;
                hashCode = (hashCode * 397) ^ PatternEndDate.GetHashCode();
                hashCode = (hashCode * 397) ^ PatternStartDate.GetHashCode();
                hashCode = (hashCode * 397) ^ (int) RecurrenceType;
                hashCode = (hashCode * 397) ^ StartTime.GetHashCode();
                return hashCode;
            }
        }

        /// <summary>
        /// Static object.Equals handles same-reference and null operands before calling the virtual
        /// Equals, so comparing with null here does not throw.
        /// </summary>
        public static bool operator ==(RecurrencePattern left, RecurrencePattern right) {
            return Equals(left, right);
        }

        public static bool operator !=(RecurrencePattern left, RecurrencePattern right) {
            return !Equals(left, right);
        }

        #endregion
    }
}
