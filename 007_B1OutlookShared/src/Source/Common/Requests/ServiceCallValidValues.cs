/*
 * Groups the lookup lists for service calls (origins, problem types, subtypes, call types,
 * statuses, queues) from one database. The subtypes and queues keep their own Database field as
 * well. The chained parameterless constructor tags it ServiceCallValidValues, the same tag its
 * request and response use.
 */
using System.Collections.Generic;
using Common.Interfaces.Model;

namespace Common.Model
{
    public class ServiceCallValidValues
    {
        public string Database { get; set; }

        public List<ServiceCallOrigin> Origins { get; set; }

        public TransferDataType TransferType { get; set; }

        public List<ServiceCallProblemType> ProblemTypes { get; set; }

        public List<ServiceCallProblemSubType> ProblemSubTypes { get; set; }

        public List<ServiceCallCallType> CallTypes { get; set; }

        public List<ServiceCallStatus> Statuses { get; set; }

        public List<ServiceCallQueue> Queues { get; set; }

        public ServiceCallValidValues(string database, List<ServiceCallOrigin> origins, List<ServiceCallProblemType> problemTypes, List<ServiceCallProblemSubType> problemSubTypes,
            List<ServiceCallCallType> callTypes, List<ServiceCallStatus> statuses, List<ServiceCallQueue> queues) : this()
        {
            Database = database;
            Origins = origins;
            ProblemTypes = problemTypes;
            ProblemSubTypes = problemSubTypes;
            CallTypes = callTypes;
            Statuses = statuses;
            Queues = queues;
        }

        public ServiceCallValidValues()
        {
            TransferType = TransferDataType.ServiceCallValidValues;
        }
    }
}
