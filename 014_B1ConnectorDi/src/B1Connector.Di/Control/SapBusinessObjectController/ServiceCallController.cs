/*
 * Creates and updates SAP Business One service calls through the DI API ServiceCalls COM object,
 * copying values from a ServiceCallTransportObject. Both public methods get a fresh business
 * object from the shared Company and fill it through SetProperties and the activity and solution
 * line collections. They then call Add or Update and turn a nonzero return code into an exception
 * carrying the company's last error description. Each method releases the COM object and forces a
 * garbage collection in a finally block, whether it succeeded or threw.
 */
using B1Outlook.Shared.Model.Shared;
using SAPbobsCOM;
using System;
using System.Runtime.InteropServices;

namespace B1Connector.Di.Control.SapBusinessObjectController
{
    public class ServiceCallController
    {
        /// <summary>
        /// Session used to create business objects, read the last error text and fetch the key of a
        /// newly added object.
        /// </summary>
        private readonly Company _company;

        public ServiceCallController(Company company)
        {
            _company = company;
        }

        /// <summary>
        /// Returns the key from GetNewObjectKey, which is read straight after a successful Add so
        /// it belongs to the call just created.
        /// </summary>
        public string CreateNewServiceCall(ServiceCallTransportObject transportObject)
        {
            ServiceCalls businessObject = null;

            try
            {
                businessObject = GetBusinessObject();
                SetProperties(businessObject, transportObject);

                // A DocNum of zero means no number was supplied, so SAP is left to assign one.
                if (transportObject.DocNum != 0)
                    businessObject.DocNum = transportObject.DocNum;

                // The series is set only when one is given and it is not manual; otherwise the
                // object's default series stays.
                if ((transportObject.NumberingSeries != null) && !transportObject.NumberingSeries.IsManual)
                    businessObject.Series = transportObject.NumberingSeries.SeriesNumber;

                if (transportObject.AddedActivities.Count != 0)
                {
                    // The line collection already has a current line, so the first activity fills
                    // it and each later one calls Add first. For activity codes 5 and 9 this gives
                    // two lines, not a blank line followed by two.
                    bool isFirst = true;
                    foreach (B1Activity a in transportObject.AddedActivities)
                    {
                        if (isFirst)
                        {
                            businessObject.Activities.ActivityCode = a.ActivityCode;
                            isFirst = false;
                        }
                        else
                        {
                            businessObject.Activities.Add();
                            businessObject.Activities.ActivityCode = a.ActivityCode;
                        }
                    }
                }

                var serviceCallSolutions = transportObject.ServiceCallSolutions;

                if (serviceCallSolutions.Count != 0)
                {
                    // Solution IDs use the same first-line pattern as activities.
                    bool isFirst = true;
                    foreach (int i in serviceCallSolutions)
                    {
                        if (isFirst)
                        {
                            businessObject.Solutions.SolutionID = i;
                            isFirst = false;
                        }
                        else
                        {
                            businessObject.Solutions.Add();
                            businessObject.Solutions.SolutionID = i;
                        }
                    }
                }

                // Add returns 0 on success; any other code is reported through the company's last
                // error description.
                if (businessObject.Add() != 0)
                    throw new Exception(_company.GetLastErrorDescription());

                return _company.GetNewObjectKey();
            }
            finally
            {
                // Runs on both success and exception so the COM object is released even when Add
                // or property setting fails.
                if (businessObject != null)
                {
                    Marshal.FinalReleaseComObject(businessObject);
                    businessObject = null;
                }
                GC.Collect();
            }
        }

        /// <summary>
        /// Shared by create and update. Zero ids are skipped, leaving the default value on create
        /// and the stored value on update. Customer, contact, subject, description, priority and
        /// start date are always written, even when empty. User-defined fields go to UdfController
        /// only when there are update requests.
        /// </summary>
        private void SetProperties(ServiceCalls businessObject, ServiceCallTransportObject transportObject)
        {
            businessObject.CustomerCode = transportObject.CardCode;
            businessObject.ContactCode = transportObject.ContactCode;

            if (transportObject.AssigneeUserId != 0)
                businessObject.AssigneeCode = transportObject.AssigneeUserId;

            if (transportObject.TechnicianEmployeeId != 0)
                businessObject.TechnicianCode = transportObject.TechnicianEmployeeId;

            businessObject.Subject = transportObject.Subject;
            businessObject.Description = transportObject.Remarks;
            businessObject.Priority = transportObject.Priority;

            if (transportObject.StatusId != 0)
                businessObject.Status = transportObject.StatusId;

            if (transportObject.OriginId != 0)
                businessObject.Origin = transportObject.OriginId;

            if (transportObject.ProblemTypeId != 0)
                businessObject.ProblemType = transportObject.ProblemTypeId;

            if (transportObject.CallTypeId != 0)
                businessObject.CallType = transportObject.CallTypeId;

            businessObject.StartDate = transportObject.StartDate;

            var updateRequests = transportObject.UdfUpdateRequests;

            if (updateRequests.Count > 0)
            {
                var fields = businessObject.UserFields.Fields;
                new UdfController().UpdateUdfs(fields, updateRequests);
            }
        }

        private ServiceCalls GetBusinessObject()
        {
            return (ServiceCalls)_company.GetBusinessObject(BoObjectTypes.oServiceCalls);
        }

        public void UpdateServiceCall(ServiceCallTransportObject transportObject)
        {
            ServiceCalls businessObject = null;

            try
            {
                businessObject = GetBusinessObject();
                // GetByKey loads the existing call into this object; false means no call has that
                // id, and no changes are attempted.
                var getResult = businessObject.GetByKey(transportObject.ServiceCallCallId);

                if (!getResult)
                    throw new ApplicationException(string.Format("Service call with Id: {0} was not found", transportObject.ServiceCallCallId));

                SetProperties(businessObject, transportObject);

                var serviceCallSolutions = transportObject.ServiceCallSolutions;

                // Deletes solution lines from last to first so each deletion does not shift the
                // lines still to be visited. The loop that follows adds every solution in the
                // transport object, so the stored list is fully replaced.
                for (var i = businessObject.Solutions.Count; i > 0; i--)
                {
                    businessObject.Solutions.SetCurrentLine(i - 1);
                    businessObject.Solutions.Delete();
                }

                foreach (int i in serviceCallSolutions)
                {
                    businessObject.Solutions.Add();
                    businessObject.Solutions.SolutionID = i;
                }

                if (transportObject.RemovedActivities.Count != 0)
                {
                    // Only the first line whose code matches is deleted, and break stops the scan
                    // because indexes shift after Delete. Codes with no matching line are ignored.
                    foreach (B1Activity removedActivity in transportObject.RemovedActivities)
                    {
                        for (int i = 0; i < businessObject.Activities.Count; i++)
                        {
                            businessObject.Activities.SetCurrentLine(i);
                            if (businessObject.Activities.ActivityCode == removedActivity.ActivityCode)
                            {
                                businessObject.Activities.Delete();
                                break;
                            }
                        }
                    }
                }

                if (transportObject.AddedActivities.Count != 0)
                {
                    foreach (B1Activity a in transportObject.AddedActivities)
                    {
                        // A single line with code 0 is treated as an empty line and filled in
                        // place. For example, a call with no activities has Count 1 and code 0, so
                        // the first added activity takes that line instead of leaving a blank one.
                        int count = businessObject.Activities.Count;
                        int code = businessObject.Activities.ActivityCode;
                        if (count == 1 && code == 0)
                        {
                            businessObject.Activities.ActivityCode = a.ActivityCode;
                        }
                        else
                        {
                            businessObject.Activities.Add();
                            businessObject.Activities.ActivityCode = a.ActivityCode;
                        }
                    }
                }

                // Update returns 0 on success; a nonzero code raises the last error description.
                if (businessObject.Update() != 0)
                    throw new Exception(_company.GetLastErrorDescription());
            }
            finally
            {
                if (businessObject != null)
                {
                    Marshal.FinalReleaseComObject(businessObject);
                    businessObject = null;
                }
                GC.Collect();
            }
        }

    }
}
