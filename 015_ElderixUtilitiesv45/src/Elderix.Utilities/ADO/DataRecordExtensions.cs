using System;
using System.Data;

namespace Elderix.Utilities.ADO
{
    public static class DataRecordExtensions
    {
        public static T GetValue<T>(this IDataRecord record, int index)
        {
            var value = record.GetValue(index);
            if (value == null || value is DBNull)
            {
                return default(T);
            }
            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            return (T)Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
