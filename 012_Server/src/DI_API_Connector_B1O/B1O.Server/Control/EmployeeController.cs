/*
 * Handles employee absences for one company database. The add and update requests resolve
 * connection information and hand the absence to the DI API worker, then answer with values taken
 * from the request. GetAbsenceInformation reads absences straight from the database through a data
 * layer chosen by API key. It builds SQL Server or HANA SQL that joins absence lines to employees
 * and attaches the user-defined field values found for the HEM1 table to each result.
 */
using System;
using System.Collections.Generic;
using B1Connector.Shared.Control;
using B1Outlook.Shared.Model.Request.Objects;
using B1Outlook.Shared.Model.Response.Objects;
using B1Outlook.Shared.Model.Shared;
using Connector.Web.Shared.Constants;
using Connector.Web.Shared.Model;
using SBO.DataAccess;

namespace B1Outlook.Server.Control
{
    public static class EmployeeController
    {
        /// <summary>
        /// Add new absence registration
        /// </summary>
        public static AbsenceAddUpdateResponse NewAbsenceRegistration(HeaderPacket headerPacket, AbsenceAddUpdateRequest request)
        {
            // Connection details come from the header plus the database named in the request and
            // are passed unchanged to the worker.
            var connectionInformation = SubscriptionController.GetConnectionInformationFromRequestAndDatabase(headerPacket, request.DataBase);
            var worker = DiApiWorkerController.Instance;
            worker.AddNewAbsenceRegistration(connectionInformation, request.TransportObject);

            // The response is built only from the request, because the worker call returns
            // nothing; it is reached only if that call did not throw.
            return new AbsenceAddUpdateResponse(request.TransportObject.EmployeeId.ToString(), request.DataBase, request.CallBackIdentificationObject);
        }

        /// <summary>
        /// Update existing absence registration
        /// </summary>
        public static AbsenceAddUpdateResponse UpdateAbsenceRegistration(HeaderPacket headerPacket, AbsenceAddUpdateRequest request)
        {
            var connectionInformation = SubscriptionController.GetConnectionInformationFromRequestAndDatabase(headerPacket, request.DataBase);
            var worker = DiApiWorkerController.Instance;
            worker.UpdateAbsenceRegistration(connectionInformation, request.TransportObject);

            return new AbsenceAddUpdateResponse(request.TransportObject.EmployeeId.ToString(), request.DataBase, request.CallBackIdentificationObject);
        }

        /// <summary>
        /// Returns one AbsenceInformation per matching absence line for employees without a
        /// termination date, limited to a window around the database server's current time. The
        /// list is empty when nothing matches.
        /// </summary>
        public static List<AbsenceInformation> GetAbsenceInformation(string apikey, string database)
        {
            var absenceInformation = new List<AbsenceInformation>();
            // Passed to GetUdfSqlForDbAndTable and later iterated for every row; nothing else in
            // this method adds to it, so it serves as the set of UDF templates read below.
            var udfs = new Dictionary<string, UdfValue>();
            var dataLayer = DatabaseFactoryController.GetDataLayer(apikey);
            var sqlBuilder = new global::Elderix.Utilities.SqlBuilder();
            var factoryType = DatabaseFactoryController.GetFactoryType(apikey);
            DataLayerCommand dataLayerCommand;
            // Only SqlServer and Hana build a query; for any other factory type neither branch
            // runs and the command is made from the empty builder.
            switch (factoryType)
            {
                case B1Connector.Interface.Model.FactoryType.SqlServer:
                    var udfSql = UdfController.GetUdfSqlForDbAndTable(dataLayer, database, "HEM1", udfs);
                    // The database name goes inside brackets, so closing brackets are doubled: a]b
                    // becomes [a]]b]. A null name becomes an empty string.
                    var escapedDatabase = (database ?? string.Empty).Replace("]", "]]");

                    sqlBuilder.AppendFormat("SELECT T0.line AS LineId,");
                    // The UDF column list is spliced in between the LineId and EmpId columns.
                    sqlBuilder.AppendFormat(udfSql);
                    sqlBuilder.AppendFormat("T1.empID AS EmpId,");
                    sqlBuilder.AppendFormat("T1.firstName AS FirstName,");
                    sqlBuilder.AppendFormat("T1.lastName AS LastName,");
                    sqlBuilder.AppendFormat("ISNULL(T1.middleName,'') AS MiddleName,");
                    sqlBuilder.AppendFormat("T0.reason AS Reason, ");
                    sqlBuilder.AppendFormat("T0.fromDate AS FromDate,");
                    sqlBuilder.AppendFormat("T0.toDate AS ToDate, ");
                    sqlBuilder.AppendFormat("T0.cnfrmrNum AS ApprovedByEmpId");
                    sqlBuilder.AppendFormat("FROM [{0}].dbo.HEM1 T0", escapedDatabase);
                    sqlBuilder.AppendFormat("JOIN [{0}].dbo.OHEM T1 ON T0.empID = T1.empID ", escapedDatabase);
                    // Keeps an absence if its start or end lies between four days before and seven
                    // days after now, or if it spans now. With now at day 10, an absence from day
                    // 12 to 20 matches by its start, one from day 2 to 30 matches by spanning, and
                    // one from day 2 to 5 is dropped.
                    sqlBuilder.AppendFormat("WHERE T1.termDate IS NULL AND (T0.fromDate BETWEEN GETDATE() and DATEADD(dd, 7, GETDATE())  ");
                    sqlBuilder.AppendFormat("or T0.fromDate BETWEEN DATEADD(dd, -4, GETDATE()) and GETDATE() ");
                    sqlBuilder.AppendFormat("or T0.toDate BETWEEN GETDATE() and DATEADD(dd, 7, GETDATE()) ");
                    sqlBuilder.AppendFormat("or T0.toDate BETWEEN DATEADD(dd, -4, GETDATE()) and GETDATE() ");
                    sqlBuilder.AppendFormat("or (T0.fromDate <= GETDATE() and T0.toDate >= GETDATE()))");
                    break;
                case B1Connector.Interface.Model.FactoryType.Hana:
                    udfSql = UdfController.GetUdfSqlForDbAndTable(dataLayer, database, "HEM1", udfs, true);
                    // HANA names are wrapped in double quotes, so embedded double quotes are
                    // doubled instead of brackets.
                    escapedDatabase = (database ?? string.Empty).Replace("\"", "\"\"");

                    sqlBuilder.AppendFormat("SELECT");
                    sqlBuilder.AppendFormat("T0.\"{0}\" AS \"LineId\", ", "line");
                    sqlBuilder.AppendFormat(udfSql);
                    sqlBuilder.AppendFormat("T1.\"{0}\" AS \"EmpId\", ", "empID");
                    sqlBuilder.AppendFormat("T1.\"{0}\" AS \"FirstName\", ", "firstName");
                    sqlBuilder.AppendFormat("T1.\"{0}\" AS \"LastName\", ", "lastName");
                    sqlBuilder.AppendFormat("IFNULL(T1.\"{0}\", '') AS \"MiddleName\", ", "middleName");
                    sqlBuilder.AppendFormat("T0.\"{0}\" AS \"Reason\", ", "reason");
                    sqlBuilder.AppendFormat("T0.\"{0}\" AS \"FromDate\", ", "fromDate");
                    sqlBuilder.AppendFormat("T0.\"{0}\" AS \"ToDate\",", "toDate");
                    sqlBuilder.AppendFormat("T0.\"{0}\" AS \"ApprovedByEmpId\" FROM \"{1}\".\"HEM1\" T0 ", "cnfrmrNum", escapedDatabase);
                    sqlBuilder.AppendFormat("INNER JOIN \"{0}\".\"OHEM\" T1 ON T0.\"empID\" = T1.\"empID\" ", escapedDatabase);
                    sqlBuilder.AppendFormat("WHERE T1.\"termDate\" IS NULL ");
                    sqlBuilder.AppendFormat("AND ");
                    sqlBuilder.AppendFormat("(");
                    // Same window as the SQL Server filter, with NOW() and ADD_DAYS in place of
                    // GETDATE() and DATEADD.
                    sqlBuilder.AppendFormat("\tT0.\"{0}\" BETWEEN NOW() AND ADD_DAYS(NOW(), 7)", "fromDate");
                    sqlBuilder.AppendFormat("\tOR T0.\"{0}\" BETWEEN ADD_DAYS(NOW(), -4) AND NOW()", "fromDate");
                    sqlBuilder.AppendFormat("\tOR T0.\"{0}\" BETWEEN NOW() AND ADD_DAYS(NOW(), 7)", "toDate");
                    sqlBuilder.AppendFormat("\tOR T0.\"{0}\" BETWEEN ADD_DAYS(NOW(), -4)  AND NOW()", "toDate");
                    sqlBuilder.AppendFormat("\tOR (T0.\"{0}\" <= NOW() AND T0.\"{1}\" >= NOW())", "fromDate", "toDate");
                    sqlBuilder.AppendFormat(")");
                    break;
            }
            dataLayerCommand = new DataLayerCommand(sqlBuilder.ToString());
            // The using block disposes the result even when a row conversion below throws.
            using (var result = dataLayer.GetRecords(dataLayerCommand))
            {
                foreach (IDataLayerReaderRow row in result.Rows)
                {
                    var lineId = row.GetValueAsInteger("LineId");
                    var employeeId = row.GetValueAsInteger("EmpId");
                    var employeeFirstName = row.GetValueAsString("FirstName");
                    var employeeLastName = row.GetValueAsString("LastName");
                    var employeeMiddleName = row.GetValueAsString("MiddleName");
                    var reason = row.GetValueAsString("Reason");
                    var fromDate = row.GetValueAsDateTime("FromDate");
                    var toDate = row.GetValueAsDateTime("ToDate");
                    var approvedByEmployeeId = row.GetValueAsInteger("ApprovedByEmpId");
                    var udfListForNewItem = new List<UdfValue>();
                    // Each row gets a list built from Clone() of every template, filled from the
                    // column U_ plus the alias. For the alias Priority, the value comes from
                    // U_Priority and the display text from U_Priority_RELATEDVALUE.
                    foreach (KeyValuePair<string, UdfValue> pair in udfs)
                    {
                        var udfClone = pair.Value.Clone();
                        var udfProperty = "U_" + pair.Value.Alias;
                        // Text and Date are both read as strings. Unknown or any unlisted type
                        // throws ArgumentOutOfRangeException, which abandons the whole result, not
                        // just the row.
                        switch (pair.Value.Type)
                        {
                            case UdfType.Text:
                            case UdfType.Date:
                                udfClone.ValueAsString = row.GetValueAsString(udfProperty);
                                break;
                            case UdfType.Numeric:
                                udfClone.ValueAsInteger = row.GetValueAsInteger(udfProperty);
                                break;
                            case UdfType.Decimal:
                                udfClone.ValueAsDouble = row.GetValueAsDouble(udfProperty);
                                break;
                            case UdfType.DateTime:
                                udfClone.ValueAsDateTime = row.GetValueAsDateTime(udfProperty);
                                break;
                            case UdfType.Unknown:
                            default:
                                throw new ArgumentOutOfRangeException();
                        }

                        udfClone.RelatedTableDisplayValue = row.GetValueAsString(udfProperty + "_RELATEDVALUE");
                        udfListForNewItem.Add(udfClone);
                    }
                    // The UDF update list is always empty here; the values read go only into
                    // udfListForNewItem.
                    var info = new AbsenceInformation(lineId, approvedByEmployeeId, database, employeeId, employeeFirstName,
                        fromDate, employeeLastName, employeeMiddleName, reason, toDate, new List<UdfUpdateRequest>(), udfListForNewItem);
                    absenceInformation.Add(info);
                }
            }

            return absenceInformation;
        }
    }
}
