/*
 * Carries one service call between layers: the customer and user-defined-field data also found on
 * ITransportObject, the call's header values, and lists of activities and solutions. It repeats
 * ITransportObject's six members rather than inheriting them. A class can therefore implement both
 * interfaces with one set of properties. It still can't be passed where ITransportObject is
 * expected unless it declares that interface too.
 */
using Common.Model;
using System;
using System.Collections.Generic;

namespace Common.Interfaces.Model
{
    public interface IServiceCallTransportObject
    {
        string Database { get; set; }
        string CardCode { get; set; }
        string CardName { get; set; }
        int ContactCode { get; set; }
        List<IUdfUpdateRequest> UdfUpdateRequests { get; set; }
        List<IUdfValue> UdfValues { get; set; }

        INumberingSeries NumberingSeries { get; set; }
        int ServiceCallCallId { get; set; }
        int StatusId { get; set; }
        int DocNum { get; set; }
        int AssigneeUserId { get; set; }
        string Queue { get; set; }
        int TechnicianEmployeeId { get; set; }
        string Subject { get; set; }
        string Remarks { get; set; }
        PriorityType Priority { get; set; }
        int OriginId { get; set; }
        int ProblemTypeId { get; set; }
        int ProblemSubTypeId { get; set; }
        int CallTypeId { get; set; }
        DateTime StartDate { get; set; }

        List<IB1Activity> Activities { get; set; }
        List<IB1Activity> AddedActivities { get; set; }
        List<IB1Activity> RemovedActivities { get; set; }
        List<IServiceCallSolution> ServiceCallSolutions { get; set; }

        bool IsQueue { get; set; }
    }
}
