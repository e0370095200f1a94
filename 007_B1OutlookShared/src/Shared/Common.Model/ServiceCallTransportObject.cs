/*
 * Carries a service call's data: partner and contact, status, assignee, queue, technician,
 * subject, priority, origin, problem and call types, and start date. It also holds UDF values and
 * update requests, the numbering series, activities and solutions. Activities come in three lists:
 * current, added and removed. Each interface-typed member has a ConcreteTypeConverter attribute
 * naming its class.
 */
using System;
using System.Collections.Generic;
using Common.Interfaces.Model;
using Elderix.Utilities.Serialization;
using Newtonsoft.Json;

namespace Common.Model
{
    public class ServiceCallTransportObject : IServiceCallTransportObject
    {
        public string Database { get; set; }
        public string CardCode { get; set; }
        public string CardName { get; set; }
        public int ContactCode { get; set; }
        [JsonConverter(typeof(ConcreteTypeConverter<IUdfUpdateRequest, UdfUpdateRequest>))]
        public List<IUdfUpdateRequest> UdfUpdateRequests { get; set; }
        [JsonConverter(typeof(ConcreteTypeConverter<IUdfValue, UdfValue>))]
        public List<IUdfValue> UdfValues { get; set; }

        /// <summary>
        /// Unlike the list converters, this one is given a single type argument, NumberingSeries,
        /// for an interface-typed property.
        /// </summary>
        [JsonConverter(typeof(ConcreteTypeConverter<NumberingSeries>))]
        public INumberingSeries NumberingSeries { get; set; }
        public int ServiceCallCallId { get; set; }
        public int StatusId { get; set; }
        public int DocNum { get; set; }
        public int AssigneeUserId { get; set; }
        public string Queue { get; set; }
        public int TechnicianEmployeeId { get; set; }
        public string Subject { get; set; }
        public string Remarks { get; set; }
        public PriorityType Priority { get; set; }
        public int OriginId { get; set; }
        public int ProblemTypeId { get; set; }
        public int ProblemSubTypeId { get; set; }
        public int CallTypeId { get; set; }
        public DateTime StartDate { get; set; }

        [JsonConverter(typeof(ConcreteTypeConverter<IB1Activity, B1Activity>))]
        public List<IB1Activity> Activities { get; set; }
        /// <summary>
        /// AddedActivities and RemovedActivities are kept apart from Activities and are filled
        /// independently of it.
        /// </summary>
        [JsonConverter(typeof(ConcreteTypeConverter<IB1Activity, B1Activity>))]
        public List<IB1Activity> AddedActivities { get; set; }
        [JsonConverter(typeof(ConcreteTypeConverter<IB1Activity, B1Activity>))]
        public List<IB1Activity> RemovedActivities { get; set; }
        [JsonConverter(typeof(ConcreteTypeConverter<IServiceCallSolution, ServiceCallSolution>))]
        public List<IServiceCallSolution> ServiceCallSolutions { get; set; }

        /// <summary>
        /// IsQueue is a separate flag next to the Queue string, and neither is set from the other
        /// here.
        /// </summary>
        public bool IsQueue { get; set; }

        /// <summary>
        /// All six lists start empty. NumberingSeries stays null, StartDate stays
        /// DateTime.MinValue, and every string stays null until set.
        /// </summary>
        public ServiceCallTransportObject()
        {
            UdfUpdateRequests = new List<IUdfUpdateRequest>();
            UdfValues = new List<IUdfValue>();
            Activities = new List<IB1Activity>();
            AddedActivities = new List<IB1Activity>();
            RemovedActivities = new List<IB1Activity>();
            ServiceCallSolutions = new List<IServiceCallSolution>();
        }
    }
}
