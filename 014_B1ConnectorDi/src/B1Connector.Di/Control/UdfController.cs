/*
 * Writes a list of user-defined field values onto a DI API Fields collection, converting each
 * value according to its declared UdfType.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using B1Outlook.Shared.Model.Request.Objects;
using B1Outlook.Shared.Model.Shared;

namespace B1Connector.Di.Control
{
    public class UdfController
    {
        /// <summary>
        /// Requests are applied in list order. If fields is null, every request is skipped, and an
        /// unknown type throws after earlier fields have already been written.
        /// </summary>
        public void UpdateUdfs(SAPbobsCOM.IFields fields, List<UdfUpdateRequest> udfs)
        {
            foreach (UdfUpdateRequest udf in udfs)
            {
                if (fields != null)
                {
                    string fieldName = udf.Alias;

                    // Aliases may arrive with or without the prefix: "Priority" becomes
                    // "U_Priority", while "U_Priority" stays as it is.
                    if (!fieldName.StartsWith("U_")) fieldName = "U_" + fieldName;

                    switch (udf.Type)
                    {
                        case UdfType.Alpha:
                        case UdfType.Memo:
                            fields.Item(fieldName).Value = udf.Value.ToString();
                            break;
                        case UdfType.Integer:
                            // Integer and Float values are parsed and re-formatted with the
                            // invariant culture, so "3.5" is written as "3.5" whatever the machine
                            // culture. A value that cannot be converted throws.
                            fields.Item(fieldName).Value = Convert.ToInt32(udf.Value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
                            break;
                        case UdfType.Float:
                            fields.Item(fieldName).Value = Convert.ToDouble(udf.Value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
                            break;
                        case UdfType.Date:
                            fields.Item(fieldName).Value = Convert.ToDateTime(udf.Value, CultureInfo.InvariantCulture);
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                }
            }
        }
    }
}
