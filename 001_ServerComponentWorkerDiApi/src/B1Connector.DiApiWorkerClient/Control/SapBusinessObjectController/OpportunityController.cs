/*
 * Creates and updates SAP Business One sales opportunities through the DI API from a transport
 * object. Each public call runs inside a company transaction that commits on success and rolls
 * back on any exception before rethrowing it with its original stack trace. Creation adds the
 * header with the first stage line, reads the new key back, then runs separate steps that reload
 * the record by key to set the owner, link activities, append the remaining stages and set a lost
 * or sold status. Updating rewrites the header, interests and open lines, then appends stages not
 * yet in B1. Every step releases its COM object and forces a garbage collection in a finally
 * block, and logs failures before rethrowing.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Runtime.ExceptionServices;
using Common.Interfaces.Model;
using Common.Logging;
using Common.Model;
using Microsoft.Practices.ServiceLocation;
using SAPbobsCOM;
using Activity = SAPbobsCOM.Activity;

namespace ServerComponent.Worker.DiApi.Control.SapBusinessObjectController
{
    /// <summary>
    /// Implements both the add and the update controller contracts for sales opportunities; all
    /// work goes through the single Company connection held by the instance.
    /// </summary>
    public class OpportunityController : IDiApiAddController<ISalesOpportunityTransportObject>, IDiApiUpdateController<ISalesOpportunityTransportObject>
    {
        /// <summary>
        /// Shared by every step, so all of them run inside the transaction that Create or Update
        /// starts on this connection.
        /// </summary>
        private readonly Company _company;

        /// <summary>
        /// The connection is stored as given; no transaction is opened until Create or Update is
        /// called.
        /// </summary>
        public OpportunityController(Company company)
        {
            this._company = company;
        }

        /// <summary>
        /// Order matters: the header and first line must be added before the key exists, and every
        /// later step reloads the opportunity by that key. Any exception from a step rolls the
        /// whole opportunity back, so a partly built record is not committed.
        /// </summary>
        public DiApiCallResult Create(ISalesOpportunityTransportObject transportObject)
        {
            try
            {
                // Starts the transaction that the commit below or the rollback in the catch block
                // ends.
                this._company.StartTransaction();
                this.CreateNewSalesOpportunitySetSalesOpportunityHeaderData(transportObject);

                // Read right after the Add in the header step, because GetNewObjectKey reports the
                // key of the last added object.
                var opprId = this.GetNewlyCreatedSalesOpportunityIdAsInteger();
                // Stored on the transport object because SetDataOwnerShipField and the status step
                // load the opportunity through PrimaryKey rather than a parameter.
                transportObject.PrimaryKey = opprId;

                this.SetDataOwnerShipField(transportObject);
                this.AddActivityToFirstOpportunityLine(transportObject,opprId);
                this.AddAdditionalLines(transportObject, opprId);
                // Lost and Sold are applied only here, after all lines exist; the header step maps
                // only Future to open.
                this.UpdateSalesOpportunitySetOpportunityStatus(transportObject);

                // Commits only if the transaction is still open on the connection.
                if (this._company.InTransaction)
                {
                    this._company.EndTransaction(BoWfTransOpt.wf_Commit);
                }
            }
            catch (Exception ex)
            {
                // Captured before the rollback so that rethrowing keeps the stack trace of the
                // step that failed.
                var edi = ExceptionDispatchInfo.Capture(ex);
                if (this._company.InTransaction)
                {
                    this._company.EndTransaction(BoWfTransOpt.wf_RollBack);
                }

                edi.Throw();
            }
            // The result carries whatever GetNewObjectKey reports after commit, as the DI API
            // returns it, rather than the integer stored in PrimaryKey.
            return new DiApiCallResult(this._company.GetNewObjectKey());
        }

        /// <summary>
        /// Links every activity whose LineNumber is 0 to the opportunity, that is to the stage line
        /// written by the header step from Stages[0]. The opportunity itself is loaded and saved
        /// around the links, but none of its fields are set here.
        /// </summary>
        private void AddActivityToFirstOpportunityLine(ISalesOpportunityTransportObject transportObject, int opprId)
        {
            try
            {
                SalesOpportunities salesOpp = null;
                try
                {
                    salesOpp = (SalesOpportunities)this._company.GetBusinessObject(BoObjectTypes.oSalesOpportunities);
                    salesOpp.GetByKey(opprId);

                    foreach (var activity in transportObject.Activities)
                    {
                        // LineNumber 0 marks the first stage; activities for later stages are
                        // linked by AddAdditionalLines after their lines exist.
                        if (activity.LineNumber == 0)
                        {
                            var ent = activity;
                            this.LinkActivityToSalesOpportunity(ent, opprId);
                        }
                    }

                    // DI API calls return 0 on success; any other code is turned into an exception
                    // carrying the company's last error text, which makes Create roll back.
                    if (salesOpp.Update() != 0)
                    {
                        throw new Exception(this._company.GetLastErrorDescription());
                    }
                }
                finally
                {
                    if (salesOpp != null)
                    {
                        // Releases the COM wrapper at once rather than waiting for finalization,
                        // then forces a collection; the same pattern closes every step in this
                        // class.
                        if (System.Runtime.InteropServices.Marshal.IsComObject(salesOpp)) System.Runtime.InteropServices.Marshal.FinalReleaseComObject(salesOpp);
                    }
                    GC.Collect();
                }
            }
            catch (Exception ex)
            {
                // Logs the failure with the method name, then rethrows with the original trace so
                // Create's catch block can roll back.
                var edi = ExceptionDispatchInfo.Capture(ex);
                ServiceLocator.Current.GetInstance<ILogController>().LogMessage(
                    "Unhandled exception (AddActivityToFirstOpportunityLine): " + ex, LogEntryType.Default);
                edi.Throw();
            }
        }

        private void LinkActivityToSalesOpportunity(IB1Activity b1Activity, int newObjectKey)
        {
            try
            {
                ActivitiesService activitiesService = (ActivitiesService)this._company.GetCompanyService()
                    .GetBusinessService(ServiceTypes.ActivitiesService);
                ActivityParams activityParams = (ActivityParams)activitiesService.GetDataInterface(
                    ActivitiesServiceDataInterfaces.asActivityParams);
                activityParams.ActivityCode = b1Activity.ActivityCode;
                Activity activity = activitiesService.GetActivity(activityParams);
                activity.SalesOpportunityId = newObjectKey;
                activity.SalesOpportunityLine = b1Activity.LineNumber;
                activitiesService.UpdateActivity(activity);
            }
            catch (Exception ex)
            {
                var edi = ExceptionDispatchInfo.Capture(ex);
                ServiceLocator.Current.GetInstance<ILogController>().LogMessage(
                    "Unhandled exception (LinkActivityToSalesOpportunity): " + ex, LogEntryType.Default);
                edi.Throw();
            }
        }

        /// <summary>
        /// Appends Stages[1] onward to the new opportunity, each with the activities whose
        /// LineNumber equals the stage's index. For example three stages give two HandleAddLine
        /// calls: Stages[1] with activities of LineNumber 1, then Stages[2] with those of
        /// LineNumber 2. With zero or one stage nothing happens.
        /// </summary>
        private void AddAdditionalLines(ISalesOpportunityTransportObject transportObject, int opprId)
        {
            var lines = transportObject.Stages;
            int lineCount = lines.Count;
            if (lineCount > 1)
            {
                //Do not start at first line, because it was already created automatically while creating the new opportunity
                for (int i = 1; i < lineCount; i++)
                {
                    //Get the activity related to this line
                    var linkedActivities = new System.Collections.Generic.List<IB1Activity>();
                    // Activities are matched by index, so the transport object's LineNumber values
                    // must follow the order of Stages.
                    foreach (var activity in transportObject.Activities)
                    {
                        if (activity.LineNumber == i)
                        {
                            linkedActivities.Add(activity);
                        }
                    }

                    //Pick the next line from the top and handle it
                    this.HandleAddLine(opprId, lines[i], linkedActivities);
                }
            }
        }

        /// <summary>
        /// Writes one interest into the current line of the interests collection and sets the
        /// primary flag only when its id equals the primary interest id; otherwise the flag keeps
        /// whatever value the line already has.
        /// </summary>
        private static void CreateNewSalesOpportunityAddInterest(
            ISalesOpportunityInterestRangeEntry interest,
            SalesOpportunitiesInterests salesOpportunitiesInterests,
            int primaryInterestId)
        {
            int saoInterestId = interest.InterestId;
            salesOpportunitiesInterests.InterestId = saoInterestId;
            if (saoInterestId == primaryInterestId)
            {
                salesOpportunitiesInterests.PrimaryInterest = BoYesNoEnum.tYES;
            }
        }

        /// <summary>
        /// Builds a new opportunity in memory from the header fields, interests, the first stage,
        /// UDFs and an open status, then saves it with a single Add. Numeric ids that are 0 are
        /// skipped so B1 keeps its own defaults for them. The caller reads the new key straight
        /// after this returns.
        /// </summary>
        private void CreateNewSalesOpportunitySetSalesOpportunityHeaderData(
            ISalesOpportunityTransportObject transportObject)
        {
            try
            {
                SalesOpportunities so_NewOpportunity = null;
                try
                {
                    so_NewOpportunity =
                        (SalesOpportunities)this._company.GetBusinessObject(BoObjectTypes.oSalesOpportunities);

                    so_NewOpportunity.CardCode = transportObject.CardCode;
                    so_NewOpportunity.ContactPerson = transportObject.ContactCode;

                    // Owner, sales person, source and industry are written only when nonzero; 0
                    // means not supplied.
                    if (transportObject.Owner != 0)
                    {
                        so_NewOpportunity.DataOwnershipfield = transportObject.Owner;
                    }

                    if (transportObject.SalesPerson != 0)
                    {
                        so_NewOpportunity.SalesPerson = transportObject.SalesPerson;
                    }

                    so_NewOpportunity.OpportunityName = transportObject.OpportunityName;

                    int infoSource = transportObject.InformationSource;
                    if (infoSource != 0)
                    {
                        so_NewOpportunity.Source = infoSource;
                    }

                    //Creation date is automatically set by B1

                    so_NewOpportunity.StartDate = transportObject.StartDate;
                    //Closing date is automatically set according to the closing date of line 2. 
                    //Adding lines later on will cause an error that the closing date is before the start date
                    so_NewOpportunity.Remarks = transportObject.Remarks;
                    // The predicted closing date is written here; the header's closing date
                    // follows the stage lines.
                    so_NewOpportunity.PredictedClosingDate = transportObject.PredictedClosingDate;

                    int industry = transportObject.Industry;
                    if (industry != 0)
                    {
                        so_NewOpportunity.Industry = industry;
                    }

                    //Set interests   
                    var b1InterestRanges = transportObject.B1InterestRanges;
                    if (b1InterestRanges.Count > 0)
                    {
                        var interests = so_NewOpportunity.Interests;

                        // The collection already holds one empty line, so the first interest fills
                        // it and each later one calls Add first. For example three interest ranges
                        // give one fill and two Add calls, ending with three lines.
                        var first = true;
                        foreach (var interest in b1InterestRanges)
                        {
                            if (first)
                            {
                                CreateNewSalesOpportunityAddInterest(interest, interests,
                                    transportObject.PrimaryInterest);
                                first = false;
                            }
                            else
                            {
                                interests.Add();
                                CreateNewSalesOpportunityAddInterest(interest, interests,
                                    transportObject.PrimaryInterest);
                            }
                        }
                    }

                    //Set first line
                    var salesOpportunitiesLines = so_NewOpportunity.Lines;

                    ISalesOpportunityLine stage = null;
                    // Stages must hold at least one entry; an empty list makes this index throw,
                    // which is logged and then rolls back Create.
                    stage = transportObject.Stages[0];
                    var closingDate = stage.ClosingDate;
                    var stageStartDate = stage.StartDate;

                    var ownerId = stage.OwnerId;
                    if (ownerId != 0)
                    {
                        salesOpportunitiesLines.DataOwnershipfield = ownerId;
                    }

                    // Blank stage remarks are skipped so the line keeps its default text.
                    if (!String.IsNullOrWhiteSpace(stage.Remarks))
                    {
                        salesOpportunitiesLines.Remarks = stage.Remarks;
                    }
                    var stageTotal = stage.TotalPredictedSalesLocal;
                    var stagePercentage = stage.Percentage;

                    var salesPersonId = stage.SalesPersonId;
                    if (salesPersonId != 0)
                    {
                        salesOpportunitiesLines.SalesPerson = salesPersonId;
                    }

                    var stageId = stage.StageId;
                    if (stageId != 0)
                    {
                        salesOpportunitiesLines.StageKey = stageId;
                    }

                    salesOpportunitiesLines.ClosingDate = closingDate;
                    salesOpportunitiesLines.StartDate = stageStartDate;

                    var docType = stage.DocumentType;

                    // A linked document is written only when the type is known and the stage
                    // carries a nonzero DocumentNumber. Types outside the four mapped cases leave
                    // DocumentType unset while the number is still written, and the stored number
                    // comes from DocumentId.
                    if (docType != DocumentObjectType.UnKnown && stage.DocumentNumber != 0)
                    {
                        switch (docType)
                        {
                            case DocumentObjectType.Invoice:
                                salesOpportunitiesLines.DocumentType = BoAPARDocumentTypes.bodt_Invoice;
                                break;
                            case DocumentObjectType.Delivery:
                                salesOpportunitiesLines.DocumentType = BoAPARDocumentTypes.bodt_DeliveryNote;
                                break;
                            case DocumentObjectType.Quotation:
                                salesOpportunitiesLines.DocumentType = BoAPARDocumentTypes.bodt_Quotation;
                                break;
                            case DocumentObjectType.Order:
                                salesOpportunitiesLines.DocumentType = BoAPARDocumentTypes.bodt_Order;
                                break;
                        }

                        salesOpportunitiesLines.DocumentNumber = stage.DocumentId;
                    }

                    // Converted with the invariant culture, so a value that arrives as text is
                    // read with a period as decimal separator whatever the server culture is.
                    salesOpportunitiesLines.MaxLocalTotal =
                        Convert.ToDouble(stageTotal, CultureInfo.InvariantCulture);
                    salesOpportunitiesLines.PercentageRate =
                        Convert.ToDouble(stagePercentage, CultureInfo.InvariantCulture);

                    //Set the UDFS
                    var udfRequests = transportObject.UdfUpdateRequests;
                    // UDF values are set on the unsaved object so they go in with the Add below.
                    if (udfRequests.Count > 0)
                    {
                        var udfCollection = so_NewOpportunity.UserFields.Fields;
                        new UdfController().UpdateUdfs(udfCollection, udfRequests);
                    }

                    //Set the opportunity status
                    switch (transportObject.Status)
                    {
                        case StatusType.Future:
                            so_NewOpportunity.Status = BoSoOsStatus.sos_Open;
                            break;
                    }

                    // Add returns 0 on success; otherwise the last error text becomes the
                    // exception.
                    if (so_NewOpportunity.Add() != 0)
                    {
                        throw new Exception(this._company.GetLastErrorDescription());
                    }
                }
                finally
                {
                    if (so_NewOpportunity != null)
                    {
                        if (System.Runtime.InteropServices.Marshal.IsComObject(so_NewOpportunity)) System.Runtime.InteropServices.Marshal.FinalReleaseComObject(so_NewOpportunity);
                    }
                    GC.Collect();
                }
            }
            catch (Exception ex)
            {
                var edi = ExceptionDispatchInfo.Capture(ex);
                ServiceLocator.Current.GetInstance<ILogController>().LogMessage(
                    "Unhandled exception (CreateNewSalesOpportunitySetSalesOpportunityHeaderData): " + ex, LogEntryType.Default);
                edi.Throw();
            }
        }

        /// <summary>
        /// Gets the newly created sales opportunity identifier as integer.
        /// 
        /// Why? Because the get new object key returns an un-trimmed string when you work with multiple-line strings.
        /// </summary>
        private int GetNewlyCreatedSalesOpportunityIdAsInteger()
        {
            var newObjectKey = this._company.GetNewObjectKey();
            // Convert.ToInt32 accepts leading and trailing white space, which removes the padding
            // described above; a non-numeric key throws here without logging and Create rolls
            // back.
            return Convert.ToInt32(newObjectKey);
        }

        /// <summary>
        /// Reloads the opportunity, appends one line with Lines.Add, which makes the new line
        /// current, fills it from the stage, and saves. The given activities are linked only after
        /// the save, so the line they point to already exists; null entries are skipped. Unlike the
        /// first line, stage remarks are not copied.
        /// </summary>
        private void HandleAddLine(
            int opprId,
            ISalesOpportunityLine line,
            System.Collections.Generic.List<IB1Activity> activities)
        {
            try
            {
                SalesOpportunities so_Update = null;

                try
                {
                    so_Update = (SalesOpportunities)this._company.GetBusinessObject(BoObjectTypes.oSalesOpportunities);
                    so_Update.GetByKey(opprId);

                    so_Update.Lines.Add();
                    var closingDate = line.ClosingDate;
                    var lineStartDate = line.StartDate;

                    var ownerId = line.OwnerId;
                    if (ownerId != 0)
                    {
                        so_Update.Lines.DataOwnershipfield = ownerId;
                    }

                    var stageTotal = line.TotalPredictedSalesLocal;
                    var stagePercentage = line.Percentage;

                    var salesPersonId = line.SalesPersonId;
                    if (salesPersonId != 0)
                    {
                        so_Update.Lines.SalesPerson = salesPersonId;
                    }
                    var stageId = line.StageId;
                    if (stageId != 0)
                    {
                        so_Update.Lines.StageKey = stageId;
                    }

                    so_Update.Lines.ClosingDate = closingDate;
                    so_Update.Lines.StartDate = lineStartDate;
                    var docType = line.DocumentType;

                    // Same document mapping as for the first line: only when the type is known and
                    // DocumentNumber is nonzero, with DocumentId written as the number.
                    if (docType != DocumentObjectType.UnKnown && line.DocumentNumber != 0)
                    {
                        switch (docType)
                        {
                            case DocumentObjectType.Invoice:
                                so_Update.Lines.DocumentType = BoAPARDocumentTypes.bodt_Invoice;
                                break;
                            case DocumentObjectType.Delivery:
                                so_Update.Lines.DocumentType = BoAPARDocumentTypes.bodt_DeliveryNote;
                                break;
                            case DocumentObjectType.Quotation:
                                so_Update.Lines.DocumentType = BoAPARDocumentTypes.bodt_Quotation;
                                break;
                            case DocumentObjectType.Order:
                                so_Update.Lines.DocumentType = BoAPARDocumentTypes.bodt_Order;
                                break;
                        }

                        so_Update.Lines.DocumentNumber = line.DocumentId;
                    }

                    // Invariant culture, as for the first line.
                    so_Update.Lines.MaxLocalTotal =
                        Convert.ToDouble(stageTotal, CultureInfo.InvariantCulture);
                    so_Update.Lines.PercentageRate =
                        Convert.ToDouble(stagePercentage, CultureInfo.InvariantCulture);


                    // The line must be saved before linking, because
                    // LinkActivityToSalesOpportunity refers to it by number.
                    if (so_Update.Update() != 0)
                    {
                        throw new Exception(this._company.GetLastErrorDescription());
                    }

                    foreach (var activity in activities)
                    {
                        if (activity != null)
                        {
                            this.LinkActivityToSalesOpportunity(activity, opprId);
                        }
                    }
                }
                finally
                {
                    if (so_Update != null)
                    {
                        if (System.Runtime.InteropServices.Marshal.IsComObject(so_Update)) System.Runtime.InteropServices.Marshal.FinalReleaseComObject(so_Update);
                    }
                    GC.Collect();
                }
            }
            catch (Exception ex)
            {
                var edi = ExceptionDispatchInfo.Capture(ex);
                ServiceLocator.Current.GetInstance<ILogController>().LogMessage(
                    "Unhandled exception (HandleAddLine): " + ex, LogEntryType.Default);
                edi.Throw();
            }
        }

        /// <summary>
        /// Reloads the opportunity by PrimaryKey and writes the owner if it is nonzero. The record
        /// is saved even when the owner is 0, so a failing save still rolls the transaction back.
        /// </summary>
        private void SetDataOwnerShipField(ISalesOpportunityTransportObject transportObject)
        {
            try
            {
                SalesOpportunities so_Update = null;

                try
                {
                    so_Update = (SalesOpportunities)this._company.GetBusinessObject(BoObjectTypes.oSalesOpportunities);
                    so_Update.GetByKey(transportObject.PrimaryKey);

                    if (transportObject.Owner != 0)
                    {
                        so_Update.DataOwnershipfield = transportObject.Owner;
                    }

                    if (so_Update.Update() != 0)
                    {
                        throw new Exception(this._company.GetLastErrorDescription());
                    }
                }
                finally
                {
                    if (so_Update != null)
                    {
                        if (System.Runtime.InteropServices.Marshal.IsComObject(so_Update)) System.Runtime.InteropServices.Marshal.FinalReleaseComObject(so_Update);
                    }
                    GC.Collect();
                }
            }
            catch (Exception ex)
            {
                var edi = ExceptionDispatchInfo.Capture(ex);
                ServiceLocator.Current.GetInstance<ILogController>().LogMessage(
                    "Unhandled exception (SetDataOwnerShipField): " + ex, LogEntryType.Default);
                edi.Throw();
            }
        }

        private void UpdateSalesOpportunityAddAdditionalLines(ISalesOpportunityTransportObject transportObject)
        {
            var lines = transportObject.Stages.FindAll(x => x.PreExistingLine == 0).ToArray();

            //Existing lines should not be modified, because that will give all line-activities a sales opportunity line nr 0, which is incorrect!

            if (lines.Length >= 1)
            {
                //Do start at the top always, that is the line that was created last locally. Or a line that was edited
                for (int i = 0; i < lines.Length; i++)
                {
                    //Get the activity related to this line
                    var linkedActivities = new System.Collections.Generic.List<IB1Activity>();
                    foreach (var activity in transportObject.Activities)
                    {
                        // Pre-existing activities are already linked and are left alone, so
                        // relinking cannot move them.
                        if (activity.PreExisting != 1 && activity.LineNumber == lines[i].LineNumber)
                        {
                            linkedActivities.Add(activity);
                        }
                    }

                    //Pick the next line from the top and handle it
                    this.HandleAddLine(transportObject.PrimaryKey, lines[i], linkedActivities);
                }
            }

        }

        /// <summary>
        /// Maps Lost to missed and Sold to sold; any other status leaves the stored value as it is,
        /// but the record is still saved.
        /// </summary>
        private void UpdateSalesOpportunitySetOpportunityStatus(ISalesOpportunityTransportObject transportObject)
        {
            try
            {
                SalesOpportunities so_Update = null;

                try
                {
                    so_Update = (SalesOpportunities)this._company.GetBusinessObject(BoObjectTypes.oSalesOpportunities);
                    so_Update.GetByKey(transportObject.PrimaryKey);

                    //Set the opportunity status
                    switch (transportObject.Status)
                    {
                        case StatusType.Lost:
                            so_Update.Status = BoSoOsStatus.sos_Missed;
                            break;
                        case StatusType.Sold:
                            so_Update.Status = BoSoOsStatus.sos_Sold;
                            break;
                    }

                    if (so_Update.Update() != 0)
                    {
                        throw new Exception(this._company.GetLastErrorDescription());
                    }
                }
                finally
                {
                    if (so_Update != null)
                    {
                        if (System.Runtime.InteropServices.Marshal.IsComObject(so_Update)) System.Runtime.InteropServices.Marshal.FinalReleaseComObject(so_Update);
                    }
                    GC.Collect();
                }
            }
            catch (Exception ex)
            {
                var edi = ExceptionDispatchInfo.Capture(ex);
                ServiceLocator.Current.GetInstance<ILogController>().LogMessage(
                    "Unhandled exception (UpdateSalesOpportunitySetOpportunityStatus): " + ex, LogEntryType.Default);
                edi.Throw();
            }
        }

        /// <summary>
        /// Rewrites the header of a stored opportunity, adds new interests, rewrites every open
        /// line from the last pre-existing stage, links that stage's new activities, sets UDFs and
        /// saves. Unlike the create path, owner, sales person and contact are written even when 0.
        /// </summary>
        private void UpdateSalesOpportunitySetSalesOpportunityHeaderData(ISalesOpportunityTransportObject transportObject)
        {
            try
            {
                SalesOpportunities so_Update = null;

                try
                {
                    so_Update = (SalesOpportunities)this._company.GetBusinessObject(BoObjectTypes.oSalesOpportunities);
                    so_Update.GetByKey(transportObject.PrimaryKey);

                    // Only Future is mapped; Lost and Sold are left to the status step that runs
                    // after the new lines are added.
                    var salesStatus = transportObject.Status;
                    switch (salesStatus)
                    {
                        case StatusType.Future:
                            so_Update.Status = BoSoOsStatus.sos_Open;
                            break;
                    }

                    so_Update.DataOwnershipfield = transportObject.Owner;

                    so_Update.SalesPerson = transportObject.SalesPerson;
                    so_Update.ContactPerson = transportObject.ContactCode;

                    so_Update.OpportunityName = transportObject.OpportunityName;

                    so_Update.StartDate = transportObject.StartDate;

                    so_Update.Remarks = transportObject.Remarks;
                    so_Update.PredictedClosingDate = transportObject.PredictedClosingDate;

                    int infoSource = transportObject.InformationSource;
                    if (infoSource != 0)
                    {
                        so_Update.Source = infoSource;
                    }

                    int industry = transportObject.Industry;
                    if (industry != 0)
                    {
                        so_Update.Industry = industry;
                    }

                    //Set interests   
                    var b1InterestRanges = transportObject.B1InterestRanges;
                    var interests = so_Update.Interests;
                    if (b1InterestRanges.Count > 0)
                    {
                        //for the new ones (ID = -1)
                        foreach (var interest in b1InterestRanges)
                        {
                            // Only interests marked with LineNumber -1 are new; interests already
                            // stored are not touched here.
                            if (interest.LineNumber == -1)
                            {
                                //If there is only one line and and interestid is 0, then this is an empty line, so we have to put in the interestid, otherwise add a new line
                                if(interests.Count == 1)
                                {
                                    // An InterestId of 0 on the only line means the collection is
                                    // empty, so that line is filled in place instead of adding one
                                    // after it.
                                    if (interests.InterestId == 0)
                                    {
                                        interests.InterestId = interest.InterestId;
                                    }
                                    else
                                    {
                                        interests.Add();
                                        interests.InterestId = interest.InterestId;
                                    }
                                }
                                else
                                {
                                    //There was more than one line in an empty state
                                    interests.Add();
                                    interests.InterestId = interest.InterestId;
                                }
                            }
                        }

                        //Set the new primary primary interest                        
                        for (var i = 0; i < interests.Count; i++)
                        {
                            interests.SetCurrentLine(i);
                            if (interests.InterestId != transportObject.PrimaryInterest)
                            {
                                interests.PrimaryInterest = BoYesNoEnum.tNO;
                            }
                            else
                            {
                                interests.PrimaryInterest = BoYesNoEnum.tYES;
                            }
                        }
                    }

                    //Get the new stage data
                    //Some stages were not pre-existing, and are thus new lines
                    var stages = transportObject.Stages.FindAll(x => x.PreExistingLine == 1);
                    var max = stages.Max(x => x.LineNumber);
                    // Picks the first stage in the whole list with the highest stored line number.
                    // For example stored line numbers 0, 1 and 2 give max 2, and that stage's data
                    // is used below.
                    var stage = transportObject.Stages.Find(x => x.LineNumber == max);

                    // update header and run the update:
                    for (var j = 0; j < so_Update.Lines.Count; j++)
                    {
                        so_Update.Lines.SetCurrentLine(j);

                        if (so_Update.Lines.Status == BoSoStatus.so_Open)
                        {
                            // Remarks are copied even when empty, unlike the create path.
                            so_Update.Lines.Remarks = stage.Remarks;
                            
                            var closingDate = stage.ClosingDate;
                            var stageStartDate = stage.StartDate;

                            var ownerId = stage.OwnerId;
                            if (ownerId != 0)
                            {
                                so_Update.Lines.DataOwnershipfield = ownerId;
                            }

                            var stageTotal = stage.TotalPredictedSalesLocal;

                            var stagePercentage = stage.Percentage;

                            var salesPersonId = stage.SalesPersonId;
                            if (salesPersonId != 0)
                            {
                                so_Update.Lines.SalesPerson = salesPersonId;
                            }

                            var stageId = stage.StageId;
                            if (stageId != 0)
                            {
                                so_Update.Lines.StageKey = stageId;
                            }

                            so_Update.Lines.ClosingDate = closingDate;
                            so_Update.Lines.StartDate = stageStartDate;

                            // Here the document link needs a type other than -1 and UnKnown and a
                            // nonzero DocumentId, where the create path checks DocumentNumber.
                            if ((int)stage.DocumentType != -1 && stage.DocumentId != 0)
                            {
                                var docType = stage.DocumentType;
                                if (docType != DocumentObjectType.UnKnown)
                                {
                                    switch (docType)
                                    {
                                        case DocumentObjectType.Invoice:
                                            so_Update.Lines.DocumentType = BoAPARDocumentTypes.bodt_Invoice;
                                            break;
                                        case DocumentObjectType.Delivery:
                                            so_Update.Lines.DocumentType = BoAPARDocumentTypes.bodt_DeliveryNote;
                                            break;
                                        case DocumentObjectType.Quotation:
                                            so_Update.Lines.DocumentType = BoAPARDocumentTypes.bodt_Quotation;
                                            break;
                                        case DocumentObjectType.Order:
                                            so_Update.Lines.DocumentType = BoAPARDocumentTypes.bodt_Order;
                                            break;
                                    }
                                    so_Update.Lines.DocumentNumber = stage.DocumentId;
                                }
                            }                            

                            so_Update.Lines.MaxLocalTotal =
                                Convert.ToDouble(stageTotal, CultureInfo.InvariantCulture);
                            so_Update.Lines.PercentageRate =
                                Convert.ToDouble(stagePercentage, CultureInfo.InvariantCulture);

                            // Saving inside the loop means a failure on any open line aborts the
                            // update and triggers rollback.
                            if (so_Update.Update() != 0)
                            {
                                throw new Exception(this._company.GetLastErrorDescription());
                            }
                        }
                    }

                    //Link the new activites to the sales opportunity
                    var activitiesToLink = transportObject.Activities.Where(x => x.PreExisting != 1 && x.LineNumber == max).ToList();
                    foreach (var activity in activitiesToLink)
                    {
                        if (activity != null)
                        {
                            this.LinkActivityToSalesOpportunity(activity, transportObject.PrimaryKey);
                        }
                    }

                    //Set the UDFS
                    var udfRequests = transportObject.UdfUpdateRequests;
                    // UDFs are set after the line loop and written by the final save below.
                    if (udfRequests.Count > 0)
                    {
                        var udfCollection = so_Update.UserFields.Fields;
                        new UdfController().UpdateUdfs(udfCollection, udfRequests);
                    }

                    // Final save after the UDFs, even when no open lines were found.
                    if (so_Update.Update() != 0)
                    {
                        throw new Exception(this._company.GetLastErrorDescription());
                    }
                }
                finally
                {
                    if (so_Update != null)
                    {
                        if (System.Runtime.InteropServices.Marshal.IsComObject(so_Update)) System.Runtime.InteropServices.Marshal.FinalReleaseComObject(so_Update);
                    }
                    GC.Collect();
                }
            }
            catch (Exception ex)
            {
                var edi = ExceptionDispatchInfo.Capture(ex);
                ServiceLocator.Current.GetInstance<ILogController>().LogMessage(
                    "Unhandled exception (UpdateSalesOpportunitySetSalesOpportunityHeaderData): " + ex, LogEntryType.Default);
                edi.Throw();
            }
        }

        /// <summary>
        /// Runs the header rewrite, owner, new lines and status steps in one transaction against
        /// the key in PrimaryKey, which must already be set. New lines are appended after the
        /// header step, so the open-line rewrite only covers lines that existed when it loaded the
        /// record.
        /// </summary>
        public DiApiCallResult Update(ISalesOpportunityTransportObject transportObject)
        {
            try
            {
                this._company.StartTransaction();
                this.UpdateSalesOpportunitySetSalesOpportunityHeaderData(transportObject);
                // Writes the owner a second time, only when nonzero, in its own load and save.
                this.SetDataOwnerShipField(transportObject);
                this.UpdateSalesOpportunityAddAdditionalLines(transportObject);
                this.UpdateSalesOpportunitySetOpportunityStatus(transportObject);

                // Commits only while the transaction is still open on the connection.
                if (this._company.InTransaction)
                {
                    this._company.EndTransaction(BoWfTransOpt.wf_Commit);
                }
            }
            catch (Exception ex)
            {
                // Captured before the rollback so the rethrow keeps the failing step's stack
                // trace.
                var edi = ExceptionDispatchInfo.Capture(ex);
                if (this._company.InTransaction)
                {
                    this._company.EndTransaction(BoWfTransOpt.wf_RollBack);
                }
                edi.Throw();
            }

            // Unlike Create, the result carries no object key.
            return new DiApiCallResult();
        }
    }
}
