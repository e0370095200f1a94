/*
 * Reads and writes employee absence registrations for one company database. Get builds one SELECT
 * over HEM1 joined to OHEM, in SQL Server or HANA syntax depending on the provider. It adds the
 * columns of any user-defined fields of HEM1 and turns each row into an AbsenceInformation with
 * its UDF values attached. Add and Update run no SQL: they cast the request, resolve connection
 * details through SubscriptionController and hand the transport object to DiApiWorkerController.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Common.Interfaces.Model;
using Common.Model;
using SBO;
using SBO.DataAccess;
using Elderix.Utilities;
using ServerComponent.Shared;
using ServerComponent.Shared.Control;
using ServerComponent.Worker.Model;
using Connector.Web.Shared.Model;

namespace ServerComponent.Worker.Control
{
    /// <summary>
    /// Controls logic for abencesregistrations. 
    /// </summary>
    public class GetAbsenceController : IDataLegacyAddUpdateController<ISingleDatabaseRequest, BaseResponse<AbsenceInformation>>, IDataGetController<ISingleDatabaseRequest, BaseResponse<AbsenceInformation>>
    {
        /// <summary>
        /// Get uses this to pick the SQL dialect and run the query; the two helpers below are built
        /// on this same instance.
        /// </summary>
        private readonly IDataLayerInstance _dataLayerInstance;
        private readonly SqlHelper _sqlHelper;
        private readonly UdfController _udfController;

        /// <summary>
        /// Controls logic for abencesregistrations. 
        /// </summary>
        public GetAbsenceController(IDataLayerInstance dataLayerInstance)
        {
            // Both helpers receive the same data layer instance, so the UDF lookup and the main
            // query go through one provider.
            _dataLayerInstance = dataLayerInstance;
            _sqlHelper = new SqlHelper(dataLayerInstance);
            _udfController = new UdfController(dataLayerInstance);
        }
        #region IDataGetController<ISingleDatabaseRequest,BaseResponse<AbsenceInformation>> Members

        /// <summary>
        /// Returns one AbsenceInformation per registration of an employee with no termination date
        /// whose period touches a window from four days back to seven days ahead. It matches when
        /// fromDate or toDate falls in [now-4d, now] or [now, now+7d], or when the absence spans
        /// now. For example, an absence from ten to five days ago is left out, because neither date
        /// is within four days and it does not cover now. An absence from thirty days ago to thirty
        /// days ahead is kept by the last condition. When nothing matches, the response holds an
        /// empty list.
        /// </summary>
        public BaseResponse<AbsenceInformation> Get(HeaderPacket header, ISingleDatabaseRequest request)
        {
            var absenceRegistrations = new List<AbsenceInformation>();

            // get properties for the table
            var udfValues = new Dictionary<string, UdfValue>();
            
            // Both branches below assign this, so it is definitely assigned before the query runs.
            DataLayerCommand command;

            // Prepare statement depending on source
            var sqlBuilder = _sqlHelper.InitializeSqlBuilder();
            
            // Both branches produce the same column aliases, so the row reading further down
            // serves either dialect; only quoting, NULL handling and date functions differ.
            if (!_dataLayerInstance.Provider.IsHanaConnection)
            {
                // The false flag and the T0 alias ask for the non-HANA form of the HEM1 UDF
                // columns. The fragment sits between LineId and EmpId, so when it holds columns it
                // must end with its own comma.
                var udfSql = _udfController.GetUdfSqlForDbAndTable(new UdfsRequest(request.DatabaseToWorkWith, "HEM1"), udfValues, false, "T0");
                // Doubling a closing bracket keeps the database name inside the [..] identifier,
                // e.g. a]b becomes [a]]b]; a null name becomes empty.
                var escapedDatabase = (request.DatabaseToWorkWith ?? string.Empty).Replace("]", "]]");

                sqlBuilder.AppendFormat("SELECT T0.line AS LineId,");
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
                // GETDATE() includes the time of day, so the bounds are exact instants: four days
                // back means 96 hours before the query runs.
                sqlBuilder.AppendFormat("WHERE T1.termDate IS NULL AND (T0.fromDate BETWEEN GETDATE() and DATEADD(dd, 7, GETDATE())  ");
                sqlBuilder.AppendFormat("or T0.fromDate BETWEEN DATEADD(dd, -4, GETDATE()) and GETDATE() ");
                sqlBuilder.AppendFormat("or T0.toDate BETWEEN GETDATE() and DATEADD(dd, 7, GETDATE()) ");
                sqlBuilder.AppendFormat("or T0.toDate BETWEEN DATEADD(dd, -4, GETDATE()) and GETDATE() ");
                sqlBuilder.AppendFormat("or (T0.fromDate <= GETDATE() and T0.toDate >= GETDATE()))");

                command = new DataLayerCommand(sqlBuilder.ToString());
            }
            else
            {
                // The true flag asks for the HANA form of the UDF columns, to match the
                // double-quoted identifiers below.
                var udfSql = _udfController.GetUdfSqlForDbAndTable(new UdfsRequest(request.DatabaseToWorkWith, "HEM1"), udfValues, true, "T0");
                // HANA quotes identifiers with double quotes, so an embedded quote is doubled,
                // e.g. a"b becomes "a""b".
                var escapedDatabase = (request.DatabaseToWorkWith ?? string.Empty).Replace("\"", "\"\"");

                sqlBuilder.AppendFormat("SELECT");
                sqlBuilder.AppendFormat("T0.\"line\" AS \"LineId\", ");
                sqlBuilder.AppendFormat(udfSql);
                sqlBuilder.AppendFormat("T1.\"empID\" AS \"EmpId\", ");
                sqlBuilder.AppendFormat("T1.\"firstName\" AS \"FirstName\", ");
                sqlBuilder.AppendFormat("T1.\"lastName\" AS \"LastName\", ");
                sqlBuilder.AppendFormat("IFNULL(T1.\"middleName\", '') AS \"MiddleName\", ");
                sqlBuilder.AppendFormat("T0.\"reason\" AS \"Reason\", ");
                sqlBuilder.AppendFormat("T0.\"fromDate\" AS \"FromDate\", ");
                sqlBuilder.AppendFormat("T0.\"toDate\" AS \"ToDate\",");
                sqlBuilder.AppendFormat("T0.\"cnfrmrNum\" AS \"ApprovedByEmpId\" FROM \"{0}\".\"HEM1\" T0 ", escapedDatabase);
                sqlBuilder.AppendFormat("INNER JOIN \"{0}\".\"OHEM\" T1 ON T0.\"empID\" = T1.\"empID\" ", escapedDatabase);
                sqlBuilder.AppendFormat("WHERE T1.\"termDate\" IS NULL "); 
                sqlBuilder.AppendFormat("AND ");
                sqlBuilder.AppendFormat("(");
                // This is the same five-way window as in the SQL Server branch, written with NOW()
                // and ADD_DAYS in place of GETDATE() and DATEADD.
                sqlBuilder.AppendFormat("\tT0.\"fromDate\" BETWEEN NOW() AND ADD_DAYS(NOW(), 7)");
                sqlBuilder.AppendFormat("\tOR T0.\"fromDate\" BETWEEN ADD_DAYS(NOW(), -4) AND NOW()");
                sqlBuilder.AppendFormat("\tOR T0.\"toDate\" BETWEEN NOW() AND ADD_DAYS(NOW(), 7)");
                sqlBuilder.AppendFormat("\tOR T0.\"toDate\" BETWEEN ADD_DAYS(NOW(), -4)  AND NOW()");
                sqlBuilder.AppendFormat("\tOR (T0.\"fromDate\" <= NOW() AND T0.\"toDate\" >= NOW())");
                sqlBuilder.AppendFormat(")");

                command = new DataLayerCommand(sqlBuilder.ToString());
            }

            // The using block disposes the reader after every row has been turned into a result.
            using (var reader = _dataLayerInstance.GetRecords(command, QueryParsingOptions.ParseSqlForHanaFirst))
            {

                foreach (var rowRecord in reader.Rows)
                {
                    int lineId = rowRecord.GetValueAsInteger("LineId");
                    int empId = rowRecord.GetValueAsInteger("EmpId");
                    string firstName = rowRecord.GetValueAsString("FirstName");
                    string lastName = rowRecord.GetValueAsString("LastName");
                    string middleName = rowRecord.GetValueAsString("MiddleName");
                    string reason = rowRecord.GetValueAsString("Reason");
                    DateTime fromDate = rowRecord.GetValueAsDateTime("FromDate");
                    DateTime toDate = rowRecord.GetValueAsDateTime("ToDate");
                    int approvedBy = rowRecord.GetValueAsInteger("ApprovedByEmpId");

                    // A new list is built for each row, so no two absences share one list of UDF
                    // values.
                    List<IUdfValue> UdfValues ;
                    UdfValues = new List<IUdfValue>();
                    foreach (var udfDefinition in udfValues)
                    {
                        // Values are set on the object Clone returns, not on the dictionary entry,
                        // which stays as the template for the next row.
                        var definition = udfDefinition.Value.Clone();

                        // UDF columns come back named U_ plus the alias, and the linked table's
                        // display value comes back under the same name with _RELATEDVALUE
                        // appended.
                        string udfKey = "U_" + udfDefinition.Value.Alias;

                        // EmployeeId UDFs are read as text. A UDF type not listed here throws
                        // ArgumentOutOfRangeException and aborts the whole Get.
                        switch (udfDefinition.Value.Type)
                        {
                            case UdfType.Text:
                            case UdfType.EmployeeId:   
                                definition.ValueAsString = rowRecord.GetValueAsString(udfKey);
                                break;
                            case UdfType.Integer:
                                definition.ValueAsInteger = rowRecord.GetValueAsInteger(udfKey);
                                break;
                            case UdfType.Float:
                                definition.ValueAsDouble = rowRecord.GetValueAsDouble(udfKey);
                                break;
                            case UdfType.DateTime:
                                definition.ValueAsDateTime = rowRecord.GetValueAsDateTime(udfKey);
                                break;
                            default:
                                throw new ArgumentOutOfRangeException();
                        }

                        definition.RelatedTableDisplayValue = rowRecord.GetValueAsString(udfKey + "_RELATEDVALUE");

                        UdfValues.Add(definition);
                    }
                    
                    // The update-request list passed here is always empty; only the values read
                    // from the row are carried back.
                    var resultItem = new AbsenceInformation(lineId, approvedBy, request.DatabaseToWorkWith, empId, firstName, fromDate, lastName, middleName, reason, toDate,
                        new List<IUdfUpdateRequest>(), UdfValues);

                    absenceRegistrations.Add(resultItem);

                }
            }


            return new BaseResponse<AbsenceInformation>(absenceRegistrations);
        }


        /// <summary>
        /// Add a new absencce registration. 
        /// </summary>
        public IResponse Add(HeaderPacket headerPacket, ISingleDatabaseRequest request)
        {
           // value with udfs
            var absenceRegistrationAddRequest = (AbsenceAddRequest)request;

            // Get our proxyConnection
            var connectionInformation = SubscriptionController.GetConnectionInformationFromRequestAndDatabase(headerPacket, request.DatabaseToWorkWith);

            // Add the registration
            DiApiWorkerController.Instance.AddNewAbsenceRegistration(connectionInformation, absenceRegistrationAddRequest.TransportObject);

            // This line is reached only after the DI API call has returned. A failed cast or a
            // failure inside the call propagates as an exception, and the empty Response carries
            // no key of the new registration.
            return new Response();
        }

        /// <summary>
        /// Update an absence.  
        /// </summary>
        public IResponse Update(HeaderPacket headerPacket, ISingleDatabaseRequest request)
        {
            // Throws InvalidCastException unless the request is an AbsenceUpdateRequest, even
            // though the signature accepts any single-database request.
            var absenceRegistrationUpdateRequest = (AbsenceUpdateRequest)request;

            // Get our proxyConnection
            var connectionInformation = SubscriptionController.GetConnectionInformationFromRequestAndDatabase(headerPacket, request.DatabaseToWorkWith);

            // Update the registration
            DiApiWorkerController.Instance.UpdateAbsenceRegistration(connectionInformation, absenceRegistrationUpdateRequest.TransportObject);

            // Like Add, this returns an empty Response; any failure surfaces only as an exception
            // from the cast or the DI API call.
            return new Response();
        }
        #endregion
    }
}
