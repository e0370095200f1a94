/*
 * Writes user-defined field values onto a DI API IFields collection. Both UpdateUdfs overloads
 * pass each entry's alias, type and value, in list order, to one shared routine.
 */
namespace ServerComponent.Worker.DiApi.Control
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;

    using Common.Interfaces.Model;
    using Common.Model;

    using SAPbobsCOM;

    using CultureInfo = System.Globalization.CultureInfo;

    public class UdfController : IUdfController
    {
        public void UpdateUdfs(IFields fields, List<IUdfUpdateRequest> udfs)
        {
            foreach (var udf in udfs)
            {
                UpdateUdfWork(fields, udf.Alias, udf.Type, udf.Value);
            }
        }

        private static void UpdateUdfWork(IFields fields, string alias, UdfType type, object value)
        {
            // A null collection or a null value skips the entry silently instead of failing.
            if (fields == null || value == null)
            {
                return;
            }

            // Adds the prefix only when it is missing: "BOY_SAPEMP" becomes "U_BOY_SAPEMP", while
            // "U_BOY_SAPEMP" is left as is.
            if (!alias.StartsWith("U_"))
            {
                alias = "U_" + alias;
            }

            switch (type)
            {
                case UdfType.Alpha:
                case UdfType.Phone:
                    fields.Item(alias).Value = value.ToString();
                    break;
                case UdfType.Integer:
                    // Converted with the invariant culture and written back as a string. A double
                    // 3.5 becomes "4" by round-half-to-even, and the string "3.5" throws
                    // FormatException.
                    fields.Item(alias).Value = Convert.ToInt32(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
                    break;
                case UdfType.Float:
                    fields.Item(alias).Value = Convert.ToDouble(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
                    break;
                case UdfType.Date:
                    // Dates are assigned as DateTime objects, not strings.
                    fields.Item(alias).Value = Convert.ToDateTime(value, CultureInfo.InvariantCulture);
                    break;
                default:
                    // An unknown type throws, and the remaining entries are not written.
                    throw new ArgumentOutOfRangeException();
            }
        }

        public void UpdateUdfs(IFields fields, List<IUdfEx> udfs)
        {
            foreach (var udf in udfs)
            {
                UpdateUdfWork(fields, udf.Alias, udf.Type, udf.Value);
            }
        }
    }
}
