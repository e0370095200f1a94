/*
 * Carries one employee absence entry: database, line id, employee id, name parts, reason, start
 * and end dates, the approving employee's id, and two user-defined-field lists, one of update
 * requests and one of values.
 */
using B1Outlook.Shared.Model.Request.Objects;
using System.Collections.Generic;
using B1Outlook.Shared.Model.Response.Objects;
using System;

namespace B1Outlook.Shared.Model.Shared
{
    public class AbsenceInformation
    {
        public string DataBase { get; set; }
        public int LineId { get; set; }
        public int EmployeeId { get; set; }
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string LastName { get; set; }
        public string Reason { get; set; }
        public DateTime FromDate { get; set; }
        public DateTime ToDate { get; set; }
        public int ApprovedByEmpId { get; set; }
        public List<UdfUpdateRequest> UdfUpdateRequests { get; set; }
        public List<UdfValue> UdfValues { get; set; }

		/// <summary>
		/// Copies each argument into the property of the same name. The argument order differs from
		/// the property order, with lineId and approvedByEmpId first, so positional calls must
		/// follow this signature. Both lists are stored as the caller's references.
		/// </summary>
		public AbsenceInformation(int lineId, int approvedByEmpId, string dataBase, int employeeId, string firstName, DateTime fromDate, string lastName, string middleName, string reason, DateTime toDate, List<UdfUpdateRequest> udfUpdateRequests, List<UdfValue> udfValues)
		{
			LineId = lineId;
			ApprovedByEmpId = approvedByEmpId;
			DataBase = dataBase;
			EmployeeId = employeeId;
			FirstName = firstName;
			FromDate = fromDate;
			LastName = lastName;
			MiddleName = middleName;
			Reason = reason;
			ToDate = toDate;
			UdfUpdateRequests = udfUpdateRequests;
			UdfValues = udfValues;
		}
		
		/// <summary>
		/// Leaves strings and lists null, ids zero and both dates at DateTime.MinValue.
		/// </summary>
		public AbsenceInformation()
		{
		}
    }
}
