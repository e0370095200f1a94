/*
 * Holds a time of day as an hour and a minute. It can be built from a string of digits, an
 * hour-minute pair or a DateTime, and converted back to a DateTime or to an "HH:mm" string.
 * GetB1TimeFromString strips non-digits from its input, parses the rest through the string
 * constructor, and then range-checks the result.
 */
using System;
using System.Globalization;

namespace Common.Model
{
    public class B1Time
    {
        public B1Time(string timeRepresentation)
        {
            // Short input is zero-filled on the left, so "930" reads as 09:30. Only the first four
            // characters are parsed, so "123456" gives 12:34. NumberStyles.None rejects signs and
            // spaces. Ranges are not checked in this constructor.
            timeRepresentation = timeRepresentation.PadLeft(4, '0');

            int hour;
            var hourSubstring = timeRepresentation.Substring(0, 2);
            if (!int.TryParse(hourSubstring, NumberStyles.None, CultureInfo.InvariantCulture, out hour)) 
                throw new Exception("Could not convert " + hourSubstring + " to hours");

            int minute;
            var minutesSubstring = timeRepresentation.Substring(2, 2);
            if (!int.TryParse(minutesSubstring, NumberStyles.None, CultureInfo.InvariantCulture, out minute)) 
                throw new Exception("Could not convert " + minutesSubstring + " to minutes");

            Hour = hour;
            Minute = minute;
        }

        public B1Time(int hour, int minute)
        {
            Hour = hour;
            Minute = minute;

            // Carries each whole 60 minutes into the hour and then wraps the hour, so (23, 75)
            // becomes 00:15.
            while (Minute > 59)
            {
                Minute -= 60;
                Hour++;
            }

            Hour %= 24;
        }

        public B1Time(DateTime timeAsDateTime)
        {
            Hour = timeAsDateTime.Hour;
            Minute = timeAsDateTime.Minute;
        }

        public static B1Time GetB1TimeFromString(string stringToTransform)
        {
            var timeRepresentation = string.Empty;

            // Keeps only the digit characters, so "9:30" becomes "930" before parsing.
            foreach (char letter in stringToTransform)
            {
                int digit;
                if (int.TryParse(letter.ToString(NumberFormatInfo.InvariantInfo), NumberStyles.None, NumberFormatInfo.InvariantInfo, out digit))
                { 
                    timeRepresentation += letter.ToString(NumberFormatInfo.InvariantInfo);
                }
            }

            var time = new B1Time(timeRepresentation);

            if (time.Hour > 23 || time.Hour < 0) 
                throw new Exception("InvalidTimeValue");
            if (time.Minute > 59 || time.Minute < 0) 
                throw new Exception("InvalidTimeValue");

            return time;
        }

        public int Hour { get; set; }
        public int Minute { get; set; }

        /// <summary>
        /// Places the time on the minimum DateTime date.
        /// </summary>
        public DateTime GetAsDateTime()
        {
            var result = DateTime.MinValue;
            result = result.AddHours(Hour);
            return result.AddMinutes(Minute);
        }

        /// <summary>
        /// An hour of 9 and a minute of 5 print as "09:05".
        /// </summary>
        public override string ToString()
        {
            return $"{Hour.ToString().PadLeft(2, '0')}:{Minute.ToString().PadLeft(2, '0')}";
        }
    }
}
