/*
 * Carries one absence record, tagged TransferDataType.AbsenceInformation. The record holds the
 * employee, the names, the reason, a date span, the approver and user-defined field data. Both
 * constructors set that tag, because the full constructor chains to the parameterless one before
 * it assigns its twelve arguments.
 */
using Common.Interfaces.Model;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Common.Model
{
    public class AbsenceInformation : IAbsenceInformation
    {
        public string Database { get; set; }
        public TransferDataType TransferType { get; set; }
        public int LineId { get; set; }
        public int EmployeeId { get; set; }
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string LastName { get; set; }
        public string Reason { get; set; }
        public DateTime FromDate { get; set; }
        public DateTime ToDate { get; set; }
        public int ApprovedByEmpId { get; set; }
        /// <summary>
        /// The two user-defined field lists are typed by interface, and Json.NET cannot create an
        /// interface on its own. Each attribute hands its list to a converter that is given the
        /// concrete class to build for every element.
        /// </summary>
        [JsonConverter(typeof(Elderix.Utilities.Serialization.ConcreteTypeConverter<IUdfUpdateRequest, UdfUpdateRequest>))]
        public List<IUdfUpdateRequest> UdfUpdateRequests { get; set; }
        [JsonConverter(typeof(Elderix.Utilities.Serialization.ConcreteTypeConverter<IUdfValue, UdfValue>))]
        public List<IUdfValue> UdfValues { get; set; }

        /// <summary>
        /// The arguments come in a different order from the properties, and neighbours such as
        /// fromDate and toDate share a type, so a swap still compiles. The lists are stored by
        /// reference, so later changes made by the caller show through.
        /// </summary>
        public AbsenceInformation(int lineId, int approvedByEmpId, string database, int employeeId, string firstName, DateTime fromDate, 
            string lastName, string middleName, string reason, DateTime toDate, List<IUdfUpdateRequest> udfUpdateRequests, List<IUdfValue> udfValues) : this()
        {
            LineId = lineId;
            ApprovedByEmpId = approvedByEmpId;
            Database = database;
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
        public AbsenceInformation()
        {
            TransferType = TransferDataType.AbsenceInformation;
        }
    }
}
