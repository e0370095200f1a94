/*
 * Creates and updates service calls through the DI API Company. Header fields, user-defined
 * fields, activity lines and solution lines are copied from a transport object onto a ServiceCalls
 * business object. Create and Update each obtain a fresh ServiceCalls object, call the shared
 * SetProperties, edit the line collections, then call Add or Update; a nonzero return code becomes
 * an exception carrying the company's last error description. In both methods a finally block
 * releases the COM object and forces a garbage collection, whether the call succeeded or threw.
 * Create returns the new object key, while Update returns an empty DiApiCallResult.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Common.Interfaces.Model;
using Common.Model;
using SAPbobsCOM;

namespace ServerComponent.Worker.DiApi.Control.SapBusinessObjectController
{
    public class ServiceCallController :
        IDiApiAddController<IServiceCallTransportObject>, IDiApiUpdateController<IServiceCallTransportObject>
    {
        /// <summary>
        /// Used to create business objects and to read error text and new keys. This class never
        /// releases it.
        /// </summary>
        private readonly Company _company;

        public ServiceCallController(Company company)
        {
            _company = company;
        }

        public DiApiCallResult Create(IServiceCallTransportObject transportObject)
        {
            ServiceCalls businessObject = null;
            try
            {
                // Each call asks the company for a new ServiceCalls object, so Create and Update
                // never share one.
                businessObject = GetBusinessObject();

                SetProperties(businessObject, transportObject);

                // Zero means no number was supplied, so DocNum is left as the new object has it.
                if (transportObject.DocNum != 0)
                {
                    businessObject.DocNum = transportObject.DocNum;
                }

                // Series is set only when a numbering series is present, its number is nonzero and
                // it is not manual. Otherwise Series is left untouched.
                if (transportObject.NumberingSeries != null &&
                    transportObject.NumberingSeries.SeriesNumber != 0 &&
                    transportObject.NumberingSeries.IsManual == false)
                {
                    businessObject.Series = transportObject.NumberingSeries.SeriesNumber;
                }

                // The first activity code goes into the line the new object already holds, and
                // each later one calls Add first to append a line. Three activities therefore give
                // the initial line plus two Adds.
                if (transportObject.AddedActivities.Count > 0)
                {
                    bool isFirst = true;
                    foreach (IB1Activity ib1Activity in transportObject.AddedActivities)
                    {
                        if (isFirst)
                        {
                            businessObject.Activities.ActivityCode = ib1Activity.ActivityCode;
                            isFirst = false;
                        }
                        else
                        {
                            businessObject.Activities.Add();
                            businessObject.Activities.ActivityCode = ib1Activity.ActivityCode;
                        }
                    }
                }

                var serviceCallSolutions = transportObject.ServiceCallSolutions;
                // Solutions are filled the same way as activities: the first goes into the
                // existing line, then Add runs before each further one.
                if (serviceCallSolutions.Count > 0)
                {
                    bool isFirst = true;
                    foreach (IServiceCallSolution serviceCallSolution in serviceCallSolutions)
                    {
                        if (isFirst)
                        {
                            businessObject.Solutions.SolutionID = serviceCallSolution.SolutionCode;
                            isFirst = false;
                        }
                        else
                        {
                            businessObject.Solutions.Add();
                            businessObject.Solutions.SolutionID = serviceCallSolution.SolutionCode;
                        }
                    }
                }

                // Add returns 0 on success. Any other code is turned into a plain Exception
                // holding the company's last error text.
                int retVal = businessObject.Add();
                if (retVal != 0)
                {
                    throw new Exception(_company.GetLastErrorDescription());
                }

                // The key is read directly after the successful Add, before any other call on the
                // company.
                return new DiApiCallResult(_company.GetNewObjectKey());
            }
            finally
            {
                // Runs on both success and failure. The object is fully released when it is a COM
                // object, and GC.Collect runs every time, even when no object was obtained.
                if (businessObject != null)
                {
                    if (Marshal.IsComObject(businessObject)) Marshal.FinalReleaseComObject(businessObject);
                }
                GC.Collect();
            }
        }

        private ServiceCalls GetBusinessObject()
        {
            return (ServiceCalls)_company.GetBusinessObject(BoObjectTypes.oServiceCalls);
        }

        /// <summary>
        /// Shared by Create and Update. Zero ids count as unset and are skipped, while customer,
        /// contact, subject, remarks, priority and start date are always written.
        /// </summary>
        private void SetProperties(ServiceCalls businessObject, IServiceCallTransportObject transportObject)
        {
            businessObject.CustomerCode = transportObject.CardCode;
            businessObject.ContactCode = transportObject.ContactCode;

            // A queued call gets the queue and no assignee. Only a call outside a queue can have
            // AssigneeCode set, and only when the user id is nonzero.
            if (transportObject.IsQueue)
            {
                businessObject.BelongsToAQueue = BoYesNoEnum.tYES;
                businessObject.Queue = transportObject.Queue;
            }
            else
            {
                businessObject.BelongsToAQueue = BoYesNoEnum.tNO;

                if (transportObject.AssigneeUserId != 0)
                {
                    businessObject.AssigneeCode = transportObject.AssigneeUserId;
                }
            }

            if (transportObject.TechnicianEmployeeId != 0)
            {
                businessObject.TechnicianCode = transportObject.TechnicianEmployeeId;
            }

            businessObject.Subject = transportObject.Subject;
            businessObject.Description = transportObject.Remarks;
            // Priority is assigned as the int value of the transport's Priority.
            businessObject.Priority = (int)transportObject.Priority;

            if (transportObject.StatusId != 0)
            {
                businessObject.Status = transportObject.StatusId;
            }

            if (transportObject.OriginId != 0)
            {
                businessObject.Origin = transportObject.OriginId;
            }

            if (transportObject.ProblemTypeId != 0)
            {
                businessObject.ProblemType = transportObject.ProblemTypeId;
            }

            if (transportObject.CallTypeId != 0)
            {
                businessObject.CallType = transportObject.CallTypeId;
            }

            businessObject.StartDate = transportObject.StartDate;

            // The null-conditional check skips this step when the list is null or empty. Otherwise
            // a new UdfController writes the requests into the object's user field collection.
            var udfUpdateRequests = transportObject.UdfUpdateRequests;
            if (udfUpdateRequests?.Count > 0)
            {
                IUdfController udfController = new UdfController();
                Fields udfFields = businessObject.UserFields.Fields;
                udfController.UpdateUdfs(udfFields, udfUpdateRequests);
            }
        }

        /// <summary>
        /// Loads the existing call by ServiceCallCallId, applies the header, replaces every
        /// solution, removes and then adds activities, and saves. An unknown id throws
        /// ApplicationException before any property is set.
        /// </summary>
        public DiApiCallResult Update(IServiceCallTransportObject transportObject)
        {
            ServiceCalls businessObject = null;
            try
            {
                businessObject = GetBusinessObject();
                bool isFound = businessObject.GetByKey(transportObject.ServiceCallCallId);
                if (isFound == false)
                {
                    throw new ApplicationException(string.Format("Service call with Id: {0} was not found",
                        transportObject.ServiceCallCallId));
                }

                SetProperties(businessObject, transportObject);

                // Solution lines are deleted from the last index down to 0, so each delete leaves
                // the lower indexes in place. With three lines it deletes index 2, then 1, then 0.
                for (int i = businessObject.Solutions.Count; i > 0; i--)
                {
                    businessObject.Solutions.SetCurrentLine(i - 1);
                    businessObject.Solutions.Delete();
                }
                // Each transport solution is appended with Add before its id is set. Unlike
                // Create, there is no special case for the first line.
                foreach (IServiceCallSolution serviceCallSolution in transportObject.ServiceCallSolutions)
                {
                    businessObject.Solutions.Add();
                    businessObject.Solutions.SolutionID = serviceCallSolution.SolutionCode;
                }

                if (transportObject.RemovedActivities.Count > 0)
                {
                    foreach (IB1Activity ib1Activity in transportObject.RemovedActivities)
                    {
                        // For each removed activity, lines are scanned from index 0 and only the
                        // first line with a matching code is deleted before stopping. A code that
                        // is not found leaves the lines untouched.
                        for (int i = 0; i < businessObject.Activities.Count; i++)
                        {
                            businessObject.Activities.SetCurrentLine(i);
                            if (businessObject.Activities.ActivityCode == ib1Activity.ActivityCode)
                            {
                                businessObject.Activities.Delete();
                                break;
                            }
                        }
                    }
                }
                // Added activities run after removals. Before each one the code checks the line
                // count and current code. For example, with one empty line and two added
                // activities, the empty line takes the first code; the count is then 1 with a
                // nonzero code, so the second goes through Add.
                if (transportObject.AddedActivities.Count > 0)
                {
                    foreach (IB1Activity ib1Activity in transportObject.AddedActivities)
                    {
                        int count = businessObject.Activities.Count;
                        int activityCode = businessObject.Activities.ActivityCode;

                        // When first added the Row is "empty", so if a single empty row then set this 
                        if (count == 1 && activityCode == 0)
                        {
                            businessObject.Activities.ActivityCode = ib1Activity.ActivityCode;
                        }
                        else
                        {
                            businessObject.Activities.Add();
                            businessObject.Activities.ActivityCode = ib1Activity.ActivityCode;
                        }
                    }
                }

                // Update returns 0 on success. A nonzero code throws with the last error
                // description, and the finally block still releases the object.
                int retVal = businessObject.Update();
                if (retVal != 0)
                {
                    throw new Exception(_company.GetLastErrorDescription());
                }
            }
            finally
            {
                if (businessObject != null)
                {
                    if (Marshal.IsComObject(businessObject)) Marshal.FinalReleaseComObject(businessObject);
                }
                GC.Collect();
            }

            // Reached only after a successful update. This result carries no key.
            return new DiApiCallResult();
        }
    }
}
