/*
 * Creates and updates SAP Business One sales opportunities through the DI API. It turns a
 * SalesOpportunityTransportObject into header data, interest lines, stage lines, user-defined
 * fields and activity links. CreateOpportunity and UpdateOpportunity each open a transaction on
 * the shared company connection, call private helpers in a fixed order and commit, or roll back
 * and rethrow when any helper throws. Each helper loads its own SalesOpportunities object by key,
 * so it sees what earlier helpers saved; it writes with Add or Update, turns a non-zero return
 * code into an exception carrying the company's last error text, logs and rethrows, and releases
 * the COM object in its finally block. Creation needs the new key read right after the first Add,
 * because every later helper and ActivityController call is keyed by it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elderix.Logging;
using B1Outlook.Shared.Model.Request.Objects;
using B1Outlook.Shared.Model.Response.Objects;
using B1Outlook.Shared.Model.Shared;

namespace B1Connector.Di.Control.SapBusinessObjectController
{
    public class OpportunityController
    {
        /// <summary>
        /// Shared DI connection that supplies every business object, the transaction and the
        /// last-error and new-key lookups. Helper saves made between StartTransaction and
        /// EndTransaction therefore all belong to the same transaction.
        /// </summary>
        private readonly SAPbobsCOM.Company _company;

        /// <summary>
        /// Stores the connection as given; it is not checked here for null or for being connected.
        /// </summary>
        public OpportunityController(SAPbobsCOM.Company company)
        {
            this._company = company;
        }

        /// <summary>
        /// Create Opportunity
        /// </summary>
        public string CreateOpportunity(SalesOpportunityTransportObject transportObject)
        {
            // The steps run in this order because each later step is keyed by the id that the
            // first Add produces; if any step throws, the catch below undoes everything saved so
            // far.
            try
            {
                this._company.StartTransaction();

                // Adds the opportunity with its header, interests, user-defined fields, status and
                // only the first stage; the remaining stages are appended by AddAdditionalLines.
                this.CreateNewSalesOpportunitySetSalesOpportunityHeaderData(transportObject);
                // Must run directly after the Add above, since GetNewObjectKey reports the key of
                // the most recent object added on this connection.
                var opprId = this.GetNewlyCreatedSalesOpportunityIdAsInteger();
                // Stored on the transport object because SetDataOwnerShipField reads the key from
                // there rather than from a parameter.
                transportObject.PrimaryKey = opprId;

                // Reloads the saved record and writes the owner again in a separate Update.
                this.SetDataOwnerShipField(transportObject);

                // Links the activities whose LineNumber is 0, which match Stages[0], the stage the
                // Add above already saved.
                this.AddActivityToFirstOpportunityLine(transportObject, opprId);
                // Appends Stages[1] onwards, each with the activities whose LineNumber equals its
                // list index.
                this.AddAdditionalLines(transportObject, opprId);

                // Commits only if the connection still reports an open transaction.
                if (this._company.InTransaction)
                {
                    this._company.EndTransaction(SAPbobsCOM.BoWfTransOpt.wf_Commit);
                }
            }
            catch
            {
                // Any exception from a helper, including DI error text wrapped in an Exception,
                // rolls back every Add and Update made since StartTransaction and is then rethrown
                // unchanged to the caller.
                if (this._company.InTransaction)
                {
                    this._company.EndTransaction(SAPbobsCOM.BoWfTransOpt.wf_RollBack);
                }

                throw;
            }

            // The returned key is read from the connection after commit rather than taken from
            // opprId.
            return this._company.GetNewObjectKey();
        }

        /// <summary>
        /// Update Opportunity
        /// </summary>
        public string UpdateOpportunity(SalesOpportunityTransportObject transportObject)
        {
            // Unlike creation, the opportunity must already exist: every helper loads it by
            // transportObject.PrimaryKey, and none of them adds a new opportunity.
            try
            {
                this._company.StartTransaction();

                // Saves header fields, new interests, the open stage lines, new activities for the
                // highest flagged stage and user-defined fields.
                this.UpdateSalesOpportunitySetSalesOpportunityHeaderData(transportObject);

                // Writes the owner a second time, and only when it is non-zero; the header step
                // above assigns it even when it is zero.
                this.SetDataOwnerShipField(transportObject);

                // Appends the stages flagged PreExistingLine == 0 only after the open-line loop in
                // the header step has finished, so that loop never writes to them.
                this.UpdateSalesOpportunityAddAdditionalLines(transportObject);

                // Runs last, so the status is written on a record reloaded with all earlier saves
                // of this transaction.
                this.UpdateSalesOpportunitySetOpportunityStatus(transportObject);

                if (this._company.InTransaction)
                {
                    this._company.EndTransaction(SAPbobsCOM.BoWfTransOpt.wf_Commit);
                }
            }
            catch
            {
                if (this._company.InTransaction)
                {
                    this._company.EndTransaction(
                        SAPbobsCOM.BoWfTransOpt.wf_RollBack);
                }

                throw;
            }
            // Returns the key that came in, formatted as a string, rather than a key reported by
            // the connection.
            var opprId = transportObject.PrimaryKey;
            return opprId.ToString();
        }

        #region Update Opportunity

        /// <summary>
        /// Update sales opportunity header information, update existing stages information
        /// </summary>
        private void UpdateSalesOpportunitySetSalesOpportunityHeaderData(SalesOpportunityTransportObject transportObject)
        {
            // Stays null until the business object is fetched, so the finally block can tell
            // whether there is anything to release.
            SAPbobsCOM.SalesOpportunities salesOpportunities = null;

            try
            {
                salesOpportunities =
                    (SAPbobsCOM.SalesOpportunities)this._company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oSalesOpportunities);

                // The return value of GetByKey is not checked; on success the object holds the
                // stored header, interest lines and stage lines that the assignments below change.
                salesOpportunities.GetByKey(transportObject.PrimaryKey);

                // Only NotAssigned is handled here, and it reopens the opportunity; Open and
                // Closed are written later by UpdateSalesOpportunitySetOpportunityStatus, and any
                // other value leaves the stored status.
                if (transportObject.Status == StatusType.NotAssigned)
                {
                    salesOpportunities.Status = SAPbobsCOM.BoSoOsStatus.sos_Open;
                }

                // These header values are assigned even when zero or empty, whereas creation skips
                // a zero owner or sales person. Source and Industry below keep their stored values
                // when the request sends 0.
                salesOpportunities.DataOwnershipfield = transportObject.Owner;
                salesOpportunities.SalesPerson = transportObject.SalesPerson;
                salesOpportunities.ContactPerson = transportObject.ContactCode;
                salesOpportunities.OpportunityName = transportObject.OpportunityName;
                salesOpportunities.StartDate = transportObject.StartDate;
                salesOpportunities.Remarks = transportObject.Remarks;
                salesOpportunities.PredictedClosingDate = transportObject.PredictedClosingDate;

                var informationSource = transportObject.InformationSource;
                if (informationSource != 0)
                {
                    salesOpportunities.Source = informationSource;
                }

                var industry = transportObject.Industry;
                if (industry != 0)
                {
                    salesOpportunities.Industry = industry;
                }

                // Handle interests range
                var interestRanges = transportObject.B1InterestRanges;
                // Interest entries with LineNumber -1 are appended as new lines; entries with any
                // other LineNumber are skipped and the stored lines are left as they are.
                var interestsRangeService = salesOpportunities.Interests;
                if (interestRanges.Count > 0)
                {
                    foreach (var interest in interestRanges)
                    {
                        if (interest.LineNumber == -1)
                        {
                            // A single line with InterestId 0 is treated as the empty placeholder
                            // line and filled in, instead of a new line being added beside it.
                            if (interestsRangeService.Count == 1)
                            {
                                if (interestsRangeService.InterestId == 0)
                                {
                                    interestsRangeService.InterestId = interest.InterestId;
                                }
                                else
                                {
                                    interestsRangeService.Add();
                                    interestsRangeService.InterestId = interest.InterestId;
                                }
                            }
                            else
                            {
                                // With zero lines or several lines, a new line is always appended
                                // before the id is set.
                                interestsRangeService.Add();
                                interestsRangeService.InterestId = interest.InterestId;
                            }
                        }
                    }

                    // Recomputes the primary flag across all lines, old and new, so exactly the
                    // lines whose InterestId equals PrimaryInterest are marked yes. This runs only
                    // when the request carries at least one interest entry. Example: stored [5],
                    // new entry 7 and PrimaryInterest 7 give lines [5, 7], with 5 set to no and 7
                    // set to yes.
                    for (int i = 0; i < interestsRangeService.Count; i++)
                    {
                        interestsRangeService.SetCurrentLine(i);

                        if (interestsRangeService.InterestId != transportObject.PrimaryInterest)
                        {
                            interestsRangeService.PrimaryInterest = SAPbobsCOM.BoYesNoEnum.tNO;
                        }
                        else
                        {
                            interestsRangeService.PrimaryInterest = SAPbobsCOM.BoYesNoEnum.tYES;
                        }
                    }
                }
                // Selects the stages flagged PreExistingLine == 1; stages flagged 0 are appended
                // later by UpdateSalesOpportunityAddAdditionalLines.
                var allNonPreExistingLines = transportObject.Stages.FindAll(x => x.PreExistingLine == 1);

                // Max throws InvalidOperationException when no stage has that flag, which aborts
                // the whole update. Example: flagged stages with LineNumbers 0, 1 and 2 give max
                // 2, and the stage with LineNumber 2 becomes the source for every open line below.
                var max = allNonPreExistingLines.Max(x => x.LineNumber);
                var line = transportObject.Stages.Find(x => x.LineNumber == max);

                // Update existing sales opportunity line
                int lineCount = salesOpportunities.Lines.Count;
                // Walks every stored stage line but writes only the open ones, copying the single
                // chosen stage into each; lines that are not open are left untouched.
                for (int j = 0; j < lineCount; j++)
                {
                    // SetCurrentLine selects which stored line the following Lines assignments
                    // apply to.
                    salesOpportunities.Lines.SetCurrentLine(j);
                    if (salesOpportunities.Lines.Status == SAPbobsCOM.BoSoStatus.sos_Open)
                    {
                        // Remarks are copied here even when blank, whereas creation skips blank
                        // remarks.
                        salesOpportunities.Lines.Remarks = line.Remarks;

                        var closingDate = line.ClosingDate;
                        var startDate = line.StartDate;

                        var ownerId = line.OwnerId;
                        // A zero owner, sales person or stage key keeps the stored value; dates,
                        // total and percentage are always overwritten.
                        if (ownerId != 0)
                        {
                            salesOpportunities.Lines.DataOwnershipfield = ownerId;
                        }

                        var totalPredictedSales = line.TotalPredictedSalesLocal;
                        var percentage = line.Percentage;

                        var salesPersonId = line.SalesPersonId;
                        if (salesPersonId != 0)
                        {
                            salesOpportunities.Lines.SalesPerson = salesPersonId;
                        }

                        var stageId = line.StageId;
                        if (stageId != 0)
                        {
                            salesOpportunities.Lines.StageKey = stageId;
                        }

                        salesOpportunities.Lines.ClosingDate = closingDate;
                        salesOpportunities.Lines.StartDate = startDate;

                        // Document data is touched only when the stage carries both a type other
                        // than Unknown and a non-zero document id.
                        if (line.DocumentType != ObjectType.Unknown && line.DocumentId != 0)
                        {
                            // Only order, invoice, quotation and delivery map to a DI document
                            // type; return, credit note and any other value leave the stored type
                            // unchanged.
                            switch (line.DocumentType)
                            {
                                case ObjectType.OrderObject:
                                    salesOpportunities.Lines.DocumentType = SAPbobsCOM.BoAPARDocumentTypes.bodt_Order;
                                    break;
                                case ObjectType.InvoiceObject:
                                    salesOpportunities.Lines.DocumentType = SAPbobsCOM.BoAPARDocumentTypes.bodt_Invoice;
                                    break;
                                case ObjectType.QuoteObject:
                                    salesOpportunities.Lines.DocumentType = SAPbobsCOM.BoAPARDocumentTypes.bodt_Quotation;
                                    break;
                                case ObjectType.DeliveryObject:
                                    salesOpportunities.Lines.DocumentType = SAPbobsCOM.BoAPARDocumentTypes.bodt_DeliveryNote;
                                    break;
                                case ObjectType.ReturnObject:
                                    break;
                                case ObjectType.CreditNoteObject:
                                    break;
                                default:
                                    break;
                            }

                            // The number is written for every type except None and is taken from
                            // DocumentId here, while HandleAddLine and creation use
                            // DocumentNumber.
                            if (line.DocumentType != ObjectType.None)
                            {
                                salesOpportunities.Lines.DocumentNumber = line.DocumentId;
                            }
                        }

                        salesOpportunities.Lines.MaxLocalTotal = totalPredictedSales;
                        salesOpportunities.Lines.PercentageRate = percentage;

                        // Saves after each open line, so a DI error on any line stops the loop and
                        // aborts the update before later lines are written.
                        if (salesOpportunities.Update() != 0)
                        {
                            throw new Exception(this._company.GetLastErrorDescription());
                        }
                    }
                }

                // Link newly added activities to the specific opportunity line - Only the last one selected
                foreach (var entry in transportObject.Activities.Where(entry => entry.PreExisting != 1 && entry.LineNumber == max).ToList())
                {
                    // Links only activities that are not flagged PreExisting and that carry the
                    // chosen stage's LineNumber; activities for new stages are linked in
                    // HandleAddLine. A new ActivityController on the same connection is built for
                    // each activity.
                    if (entry != null)
                    {
                        var activityController = new ActivityController(this._company);
                        activityController.LinkActivityToSalesOpportunity(entry, transportObject.PrimaryKey);
                    }
                }
                
                // Update udfs
                var udfUpdateRequests = transportObject.UdfUpdateRequests;
                // UdfController writes the requested values into the loaded record's user-field
                // collection; they reach the database only with the Update that follows.
                if (udfUpdateRequests.Count > 0)
                {
                    var fields = salesOpportunities.UserFields.Fields;
                    UdfController udfController = new UdfController();
                    udfController.UpdateUdfs(fields, udfUpdateRequests);
                }

                // Final save for the header fields, interest lines and user-defined fields set
                // above.
                if (salesOpportunities.Update() != 0)
                {
                    throw new Exception(this._company.GetLastErrorDescription());
                }
            }
            catch (Exception ex)
            {
                // Logs with the method name and rethrows the original exception, so the caller's
                // catch can roll back.
                Log.WriteDefaultLogEntry("Unhandled exception (UpdateSalesOpportunitySetSalesOpportunityHeaderData): " + ex);
                throw;
            }
            finally
            {
                // Releases the COM object even when an exception was thrown, then forces a garbage
                // collection; every helper in this class ends the same way.
                if (salesOpportunities != null)
                {
                    System.Runtime.InteropServices.Marshal.FinalReleaseComObject(salesOpportunities);
                }
                GC.Collect();
            }
        }

        /// <summary>
        /// Update sales opportunity - add additional lines
        /// </summary>
        private void UpdateSalesOpportunityAddAdditionalLines(SalesOpportunityTransportObject transportObject)
        {
            // Stages with PreExistingLine == 0 are the ones to append; stages with any other flag
            // are not handled here.
            var nonPreExistingRows = transportObject.Stages.FindAll(x => x.PreExistingLine == 0).ToArray();

            if (nonPreExistingRows.Length >= 1)
            {
                for (int i = 0; i < nonPreExistingRows.Length; i++)
                {
                    // Gathers, for this stage, the activities that are not flagged PreExisting and
                    // whose LineNumber equals the stage's LineNumber.
                    var activities = new List<B1Activity>();
                    foreach (var entry in transportObject.Activities)
                    {
                        if (entry.PreExisting != 1 && entry.LineNumber == nonPreExistingRows[i].LineNumber)
                        {
                            activities.Add(entry);
                        }
                    }

                    // Each new line is appended and saved in its own load-and-update cycle, so
                    // later iterations reload a record that already holds the earlier added lines.
                    this.HandleAddLine(transportObject.PrimaryKey, nonPreExistingRows[i], activities);
                }
            }
        }

        /// <summary>
        /// Maps the requested status onto the stored opportunity: Open becomes sos_Missed and
        /// Closed becomes sos_Sold, as the switch below writes it. NotAssigned and other values
        /// leave the status alone, though Update is still called.
        /// </summary>
        private void UpdateSalesOpportunitySetOpportunityStatus(SalesOpportunityTransportObject transportObject)
        {
            SAPbobsCOM.SalesOpportunities salesOpportunities = null;
            try
            {
                salesOpportunities =
                    (SAPbobsCOM.SalesOpportunities)this._company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oSalesOpportunities);
                // Reloads by key, so the status is written on a record that already contains the
                // lines added earlier in this transaction.
                salesOpportunities.GetByKey(transportObject.PrimaryKey);

                switch (transportObject.Status)
                {
                    case StatusType.Open:
                        salesOpportunities.Status = SAPbobsCOM.BoSoOsStatus.sos_Missed;
                        break;
                    case StatusType.Closed:
                        salesOpportunities.Status = SAPbobsCOM.BoSoOsStatus.sos_Sold;
                        break;
                }

                if (salesOpportunities.Update() != 0)
                {
                    throw new Exception(this._company.GetLastErrorDescription());
                }
            }
            catch (Exception ex)
            {
                Log.WriteDefaultLogEntry("Unhandled exception (UpdateSalesOpportunitySetOpportunityStatus): " + ex);
                throw;
            }
            finally
            {
                if (salesOpportunities != null)
                {
                    System.Runtime.InteropServices.Marshal.FinalReleaseComObject(salesOpportunities);
                }
                GC.Collect();
            }
        }

        #endregion

        #region helpers

        /// <summary>
        /// Sets the data owner ship field.
        /// </summary>
        /// <param name="transportObject">The transport object.</param>
        private void SetDataOwnerShipField(SalesOpportunityTransportObject transportObject)
        {
            SAPbobsCOM.SalesOpportunities salesOpportunities = null;
            try
            {
                salesOpportunities =
                    (SAPbobsCOM.SalesOpportunities)this._company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oSalesOpportunities);
                salesOpportunities.GetByKey(transportObject.PrimaryKey);

                // A zero owner leaves the stored value; Update is called either way, so a DI error
                // still aborts the surrounding transaction.
                if (transportObject.Owner != 0)
                {
                    salesOpportunities.DataOwnershipfield = transportObject.Owner;
                }

                if (salesOpportunities.Update() != 0)
                {
                    throw new Exception(this._company.GetLastErrorDescription());
                }
            }
            catch (Exception ex)
            {
                Log.WriteDefaultLogEntry("Unhandled exception (SetDataOwnerShipField): " + ex);
                throw;
            }
            finally
            {
                if (salesOpportunities != null)
                {
                    System.Runtime.InteropServices.Marshal.FinalReleaseComObject(salesOpportunities);
                }
                GC.Collect();
            }
        }

        /// <summary>
        /// Appends one stage line to a stored opportunity and links the given activities after the
        /// line's Update succeeds. If Update fails, none of the activities are linked, and the
        /// exception rolls back the caller's transaction.
        /// </summary>
        private void HandleAddLine(int opprId, SalesOpportunityLine line, List<B1Activity> activities)
        {
            SAPbobsCOM.SalesOpportunities salesOpportunities = null;
            try
            {
                salesOpportunities =
                    (SAPbobsCOM.SalesOpportunities)this._company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oSalesOpportunities);
                salesOpportunities.GetByKey(opprId);

                // Adds a new line and makes it current, so every Lines assignment below targets
                // that line rather than a stored one.
                salesOpportunities.Lines.Add();

                var closingDate = line.ClosingDate;
                var startDate = line.StartDate;

                var ownerId = line.OwnerId;
                if (ownerId != 0)
                {
                    salesOpportunities.Lines.DataOwnershipfield = ownerId;
                }

                var totalPredictedSales = line.TotalPredictedSalesLocal;
                var percentage = line.Percentage;

                var salesPersonId = line.SalesPersonId;
                if (salesPersonId != 0)
                {
                    salesOpportunities.Lines.SalesPerson = salesPersonId;
                }

                var stageId = line.StageId;
                if (stageId != 0)
                {
                    salesOpportunities.Lines.StageKey = stageId;
                }

                salesOpportunities.Lines.ClosingDate = closingDate;
                salesOpportunities.Lines.StartDate = startDate;

                // Uses the same document-type mapping as the other stage writers: return, credit
                // note and unmapped values set no type.
                switch (line.DocumentType)
                {
                    case ObjectType.OrderObject:
                        salesOpportunities.Lines.DocumentType = SAPbobsCOM.BoAPARDocumentTypes.bodt_Order;
                        break;
                    case ObjectType.InvoiceObject:
                        salesOpportunities.Lines.DocumentType = SAPbobsCOM.BoAPARDocumentTypes.bodt_Invoice;
                        break;
                    case ObjectType.QuoteObject:
                        salesOpportunities.Lines.DocumentType = SAPbobsCOM.BoAPARDocumentTypes.bodt_Quotation;
                        break;
                    case ObjectType.DeliveryObject:
                        salesOpportunities.Lines.DocumentType = SAPbobsCOM.BoAPARDocumentTypes.bodt_DeliveryNote;
                        break;
                    case ObjectType.ReturnObject:
                        break;
                    case ObjectType.CreditNoteObject:
                        break;
                    default:
                        break;
                }

                // DocumentNumber is written for every type except None, including types that set
                // no DocumentType above.
                if (line.DocumentType != ObjectType.None)
                {
                    salesOpportunities.Lines.DocumentNumber = line.DocumentNumber;
                }

                salesOpportunities.Lines.MaxLocalTotal = totalPredictedSales;
                salesOpportunities.Lines.PercentageRate = percentage;

                if (salesOpportunities.Update() != 0)
                {
                    throw new Exception(this._company.GetLastErrorDescription());
                }

                // Each activity is linked by opportunity id only; the line itself is not passed to
                // ActivityController.
                foreach (var activity in activities)
                {
                    if (activity != null)
                    {
                        var activityController = new ActivityController(this._company);
                        activityController.LinkActivityToSalesOpportunity(activity, opprId);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.WriteDefaultLogEntry("Unhandled exception (HandleAddLine): " + ex);
                throw;
            }
            finally
            {
                if (salesOpportunities != null)
                {
                    System.Runtime.InteropServices.Marshal.FinalReleaseComObject(salesOpportunities);
                }
                GC.Collect();
            }
        }

        #endregion

        #region Sales Opportunity creation

        /// <summary>
        /// Parses the key string reported for the most recent Add. Convert.ToInt32 throws if that
        /// string is not a 32-bit integer and returns 0 for null.
        /// </summary>
        private int GetNewlyCreatedSalesOpportunityIdAsInteger()
        {
            return Convert.ToInt32(this._company.GetNewObjectKey());
        }

        /// <summary>
        /// Fills the current interest line and marks it yes only when its id matches; it never sets
        /// no, so non-matching lines keep their default.
        /// </summary>
        private static void CreateNewSalesOpportunityAddInterest(SalesOpportunityInterestRangeEntry interest, SAPbobsCOM.SalesOpportunitiesInterests salesOpportunitiesInterests, int primaryInterestId)
        {
            var interestId = interest.InterestId;
            salesOpportunitiesInterests.InterestId = interestId;
            if(interestId == primaryInterestId)
            {
                salesOpportunitiesInterests.PrimaryInterest = SAPbobsCOM.BoYesNoEnum.tYES;
            }
        }

        /// <summary>
        /// Set Sales Opportunity header information, create a new opportunity
        /// </summary>
        private void CreateNewSalesOpportunitySetSalesOpportunityHeaderData(SalesOpportunityTransportObject transportObject)
        {
            SAPbobsCOM.SalesOpportunities salesOpportunities = null;

            try
            {
                salesOpportunities =
                    (SAPbobsCOM.SalesOpportunities)this._company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oSalesOpportunities);

                // Card code and contact are always set; owner and sales person are set only when
                // non-zero.
                salesOpportunities.CardCode = transportObject.CardCode;
                salesOpportunities.ContactPerson = transportObject.ContactCode;

                if (transportObject.Owner != 0)
                {
                    salesOpportunities.DataOwnershipfield = transportObject.Owner;
                }

                if (transportObject.SalesPerson != 0)
                {
                    salesOpportunities.SalesPerson = transportObject.SalesPerson;
                }

                salesOpportunities.OpportunityName = transportObject.OpportunityName;

                var informationSource = transportObject.InformationSource;
                if (informationSource != 0)
                {
                    salesOpportunities.Source = informationSource;
                }

                salesOpportunities.StartDate = transportObject.StartDate;
                salesOpportunities.Remarks = transportObject.Remarks;
                salesOpportunities.PredictedClosingDate = transportObject.PredictedClosingDate;

                var industry = transportObject.Industry;
                if (industry != 0)
                {
                    salesOpportunities.Industry = industry;
                }

                var interestRanges = transportObject.B1InterestRanges;
                if (interestRanges.Count > 0)
                {
                    var interestsRangeService = salesOpportunities.Interests;
                    var isFirst = true;
                    foreach (var interest in interestRanges)
                    {
                        if (isFirst)
                        {
                            CreateNewSalesOpportunityAddInterest(interest, interestsRangeService, transportObject.PrimaryInterest);
                            isFirst = false;
                        }
                        else
                        {
                            interestsRangeService.Add();
                            CreateNewSalesOpportunityAddInterest(interest, interestsRangeService, transportObject.PrimaryInterest);
                        }
                    }
                }
                

                // Handling of sales opportunity stages

                var lines = salesOpportunities.Lines;

                // Only Stages[0] is written into the initial line before Add. The List indexer
                // throws ArgumentOutOfRangeException when Stages is empty, so a create needs at
                // least one stage.
                var stage = transportObject.Stages[0];
                var closingDate = stage.ClosingDate;
                var startDate = stage.StartDate;

                var ownerId = stage.OwnerId;
                if (ownerId != 0)
                {
                    lines.DataOwnershipfield = ownerId;
                }

                // Blank or whitespace remarks are skipped, leaving the line remark at its default.
                if (!string.IsNullOrWhiteSpace(stage.Remarks))
                {
                    lines.Remarks = stage.Remarks;
                }

                var totalPredictedSales = stage.TotalPredictedSalesLocal;
                var percentage = stage.Percentage;

                var salesPersonId = stage.SalesPersonId;
                if (salesPersonId != 0)
                {
                    lines.SalesPerson = salesPersonId;
                }

                var stageId = stage.StageId;
                if (stageId != 0)
                {
                    lines.StageKey = stageId;
                }

                lines.ClosingDate = closingDate;
                lines.StartDate = startDate;

                // Maps the document type as the update paths do, but without their check for a
                // non-zero document id.
                switch (stage.DocumentType)
                {
                    case ObjectType.OrderObject:
                        lines.DocumentType = SAPbobsCOM.BoAPARDocumentTypes.bodt_Order;
                        break;
                    case ObjectType.InvoiceObject:
                        lines.DocumentType = SAPbobsCOM.BoAPARDocumentTypes.bodt_Invoice;
                        break;
                    case ObjectType.QuoteObject:
                        lines.DocumentType = SAPbobsCOM.BoAPARDocumentTypes.bodt_Quotation;
                        break;
                    case ObjectType.DeliveryObject:
                        lines.DocumentType = SAPbobsCOM.BoAPARDocumentTypes.bodt_DeliveryNote;
                        break;
                    case ObjectType.ReturnObject:
                        break;
                    case ObjectType.CreditNoteObject:
                        break;
                    default:
                        break;
                }

                if (stage.DocumentType != ObjectType.None)
                {
                    lines.DocumentNumber = stage.DocumentNumber;
                }

                lines.MaxLocalTotal = totalPredictedSales;
                lines.PercentageRate = percentage;

                // User-defined fields are written before Add, so they are stored together with the
                // header in one insert.
                var udfUpdateRequests = transportObject.UdfUpdateRequests;
                if (udfUpdateRequests.Count > 0)
                {
                    var fields = salesOpportunities.UserFields.Fields;
                    UdfController udfController = new UdfController();
                    udfController.UpdateUdfs(fields, udfUpdateRequests);
                }

                // Status mapping as written: NotAssigned opens the opportunity, Open becomes
                // sos_Missed and Closed becomes sos_Sold; other values leave the default.
                switch (transportObject.Status)
                {
                    case StatusType.NotAssigned:
                        salesOpportunities.Status = SAPbobsCOM.BoSoOsStatus.sos_Open;
                        break;
                    case StatusType.Open:
                        salesOpportunities.Status = SAPbobsCOM.BoSoOsStatus.sos_Missed;
                        break;
                    case StatusType.Closed:
                        salesOpportunities.Status = SAPbobsCOM.BoSoOsStatus.sos_Sold;
                        break;
                }

                // Add inserts the opportunity; a non-zero code becomes an exception with the DI
                // error text, and the caller then rolls back.
                if (salesOpportunities.Add() != 0)
                {
                    throw new Exception(this._company.GetLastErrorDescription());
                }
            }
            catch (Exception ex)
            {
                Log.WriteDefaultLogEntry("Unhandled exception (CreateNewSalesOpportunitySetSalesOpportunityHeaderData): " + ex);
                throw;
            }
            finally
            {
                if (salesOpportunities != null)
                {
                    System.Runtime.InteropServices.Marshal.FinalReleaseComObject(salesOpportunities);
                }
                GC.Collect();
            }
        }

        /// <summary>
        /// Add first activity to first sale opportunity line
        /// </summary>
        private void AddActivityToFirstOpportunityLine(SalesOpportunityTransportObject transportObject, int opprId)
        {
            SAPbobsCOM.SalesOpportunities salesOpportunities = null;

            try
            {
                salesOpportunities =
                    (SAPbobsCOM.SalesOpportunities)this._company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oSalesOpportunities);
                salesOpportunities.GetByKey(opprId);

                // Links every activity with LineNumber 0, without the PreExisting check used in
                // the update paths.
                foreach (var entry in transportObject.Activities)
                {
                    if (entry.LineNumber == 0)
                    {
                        var activity = entry;
                        var activityController = new ActivityController(this._company);
                        activityController.LinkActivityToSalesOpportunity(activity, opprId);
                    }
                }

                // Saves the reloaded record even though this method changes none of its fields; a
                // non-zero result still aborts the transaction.
                if (salesOpportunities.Update() != 0)
                {
                    throw new Exception(this._company.GetLastErrorDescription());
                }
            }
            catch (Exception ex)
            {
                Log.WriteDefaultLogEntry("Unhandled exception (AddActivityToFirstOpportunityLine): " + ex);
                throw;
            }
            finally
            {
                if (salesOpportunities != null)
                {
                    System.Runtime.InteropServices.Marshal.FinalReleaseComObject(salesOpportunities);
                }
                GC.Collect();
            }
        }

        /// <summary>
        /// Add new stages to the sales opportunity
        /// </summary>
        private void AddAdditionalLines(SalesOpportunityTransportObject transportObject, int opprId)
        {
            // Stages[0] was already written by the Add, so only indexes 1 and up are appended;
            // with zero or one stage nothing happens.
            var rows = transportObject.Stages;
            var stagesCount = rows.Count;
            if (stagesCount > 1)
            {
                for (int i = 1; i < stagesCount; i++)
                {
                    var activities = new List<B1Activity>();
                    foreach (var entry in transportObject.Activities)
                    {
                        // Activities are matched to a stage by list index, not by the stage's own
                        // LineNumber. Example: with three stages, an activity with LineNumber 2 is
                        // linked together with Stages[2].
                        if (entry.LineNumber == i)
                        {
                            activities.Add(entry);
                        }
                    }

                    this.HandleAddLine(opprId, rows[i], activities);
                }
            }
        }

        #endregion
    }
}
