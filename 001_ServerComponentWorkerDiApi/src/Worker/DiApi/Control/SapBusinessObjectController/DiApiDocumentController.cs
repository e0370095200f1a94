/*
 * Writes sales or purchase documents to SAP Business One through the DI API, either adding a new
 * one with Create or changing an existing one with Update. Both entry points drop the transport's
 * empty lines and fetch a Documents business object for the transport's ObjectType. They then fill
 * the header through SetHeaderProperties and each line through SetLineProperties, which hands
 * user-defined fields to UdfController. A nonzero result from Add or Update is turned into an
 * exception carrying the company's last error text, and the COM objects are released in a finally
 * block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Common.Interfaces.Model;
using Common.Model;
using SAPbobsCOM;

namespace ServerComponent.Worker.DiApi.Control.SapBusinessObjectController
{
    public class DiApiDocumentController : IDiApiAddController<ISapDocument>, IDiApiUpdateController<ISapDocument>
    {
        private readonly Company _company;
        /// <summary>
        /// Overwritten by each Create or Update call with the document being processed.
        /// </summary>
        private ISapDocument _transportObject;
        private readonly UdfController _udfController;

        public DiApiDocumentController(Company company)
        {
            _company = company;
            _udfController = new UdfController();
        }

        public DiApiCallResult Create(ISapDocument transportObject)
        {
            _transportObject = transportObject;

            // RemoveAll works on the caller's own list, so the caller also sees the empty lines
            // removed.
            _transportObject.Lines.RemoveAll(l => l.IsEmptyLine);

            // The numeric ObjectType is cast straight to BoObjectTypes, so it must name a document
            // type for the cast to Documents to succeed.
            var boDocument = (Documents) _company.GetBusinessObject((BoObjectTypes)transportObject.ObjectType);
            var lines = boDocument.Lines;
            try
            {
                SetHeaderProperties(transportObject, boDocument, true);

                // A fresh Documents object already has one current line, so the first transport
                // line is written into it. Each later line needs lines.Add first, for example
                // three transport lines lead to two Add calls.
                var firstLine = true;

                foreach (var line in transportObject.Lines)
                {
                    if (firstLine)
                    {
                        firstLine = false;
                    }
                    else
                    {
                        //Add a new Line to the lines collection of the SBO
                        lines.Add();
                    }

                    SetLineProperties(lines, line, transportObject.ItemOrService);
                }

                var result = boDocument.Add();

                if (result != 0)
                {
                    // The DI API reports failure as a nonzero return code, and the details are
                    // only available from the company afterwards.
                    throw new Exception(_company.GetLastErrorDescription());
                }

                // GetNewObjectKey returns the key of the document that Add has just created.
                return new DiApiCallResult(_company.GetNewObjectKey());
            }
            finally
            {
                // Releasing both COM references and forcing a collection frees the DI API objects
                // right away rather than whenever the finalizer runs.
                if (Marshal.IsComObject(boDocument)) Marshal.FinalReleaseComObject(boDocument);
                if (Marshal.IsComObject(lines)) Marshal.FinalReleaseComObject(lines);
                GC.Collect();
            }
        }

        /// <summary>
        /// Writes into whichever line is current in lines, so callers must first position it with
        /// Add or SetCurrentLine.
        /// </summary>
        private void SetLineProperties(Document_Lines lines, ISapDocumentLine line, ItemOrService itemOrService)
        {
            // Item documents carry item code, quantity and warehouse. Service documents carry only
            // a G/L account. The fields after the switch apply to both kinds.
            switch (itemOrService)
            {
                case ItemOrService.Item:
                    lines.ItemCode = line.ItemCode;
                    lines.Quantity = (double) line.Quantity;
                    lines.WarehouseCode = line.Warehouse;
                    break;
                case ItemOrService.Service:
                    lines.AccountCode = line.GlAccount;
                    break;
            }

            lines.ItemDescription = line.Description;

            SetLinePropertyTaxOrVat(lines, line);

            lines.DiscountPercent = (double) line.DiscountPercentage;
            lines.UnitPrice = (double) line.UnitPrice;
            lines.Currency = line.Currency;

            if (!string.IsNullOrWhiteSpace(line.Project))
            {
                lines.ProjectCode = line.Project;
            }

            // A DeliveryDate left at default(DateTime) counts as not given, and ShipDate is left
            // as it is.
            if(line.DeliveryDate != default(DateTime))
            {
                lines.ShipDate = line.DeliveryDate;
            }

            var udfs = line.Udfs;

            if (udfs.Count == 0)
            {
                return;
            }

            //Update the Udfs for the line in the SAP Business one environment.
            var sboFields = lines.UserFields.Fields;
            _udfController.UpdateUdfs(sboFields, udfs);
        }

        /// <summary>
        /// Decides from the values already on the current SBO line, not from the transport line. If
        /// only TaxCode is filled, only TaxCode is written. If only VatGroup is filled, only
        /// VatGroup is written. If both or neither are filled, the same code goes into both.
        /// </summary>
        private static void SetLinePropertyTaxOrVat(Document_Lines lines, ISapDocumentLine line)
        {
            //If VatGroup is not set, than it is initializes an empty string by the SBO.
            if (string.IsNullOrWhiteSpace(lines.VatGroup) && !string.IsNullOrWhiteSpace(lines.TaxCode))
            {
                lines.TaxCode = line.TaxOrVatCode;
            }
            else if (!string.IsNullOrWhiteSpace(lines.VatGroup) && string.IsNullOrWhiteSpace(lines.TaxCode))
            {
                lines.VatGroup = line.TaxOrVatCode;
            }
            else
            {
                lines.TaxCode = line.TaxOrVatCode;
                lines.VatGroup = line.TaxOrVatCode;
            }
        }

        public DiApiCallResult Update(ISapDocument transportObject)
        {
            _transportObject = transportObject;

            _transportObject.Lines.RemoveAll(l => l.IsEmptyLine);

            var boDocument = (Documents) _company.GetBusinessObject((BoObjectTypes)transportObject.ObjectType);

            if (!boDocument.GetByKey(transportObject.DocEntry))
            {
                throw new Exception(string.Format("Document with DocEntry: {0} was not found", transportObject.DocEntry));
            }

            var lines = boDocument.Lines;
            try
            {
                // Passing false skips CardCode, CardName and Series, which are only set when a
                // document is added.
                SetHeaderProperties(transportObject, boDocument, false);

                // Remove the lines of the SBO document that are not present in the transportObject.
                for (int i = lines.Count - 1; i >= 0; i--)
                {
                    // The loop runs from the last index down, because Delete shifts the indices of
                    // the lines after the one removed. Walking backwards keeps the indices still
                    // to be visited valid.
                    lines.SetCurrentLine(i);

                    // Any SBO line whose LineNum appears in none of the transport lines is
                    // deleted.
                    if (transportObject.Lines.All(x => x.LineNum != lines.LineNum))
                    {
                        lines.Delete();
                    }
                }

                //This dictionary maps the sapDocumentLine lineNummer to the index of the SAPBobsCOM.Document_Lines Lines collection after only having deleted lines that are 
                //not present in the transportObject.
                var linesMap = MapLines(lines);

                //Add the new lines and update the existing lines in the SAPDocument.
                foreach (var line in transportObject.Lines)
                {
                    // Lines not flagged as existing are appended. Existing lines whose LineNum is
                    // missing from linesMap are skipped without change.
                    if (!line.ExistingLine)
                    {
                        //Create the line in the Business one document and set its properties
                        lines.Add();
                        SetLineProperties(lines, line, transportObject.ItemOrService);
                    }
                    else if (linesMap.ContainsKey(line.LineNum))
                    {
                        //Set the current line in the SAP document to the mapped index of the line.
                        lines.SetCurrentLine(linesMap[line.LineNum]);
                        SetLineProperties(lines, line, transportObject.ItemOrService);
                    }
                }

                // Update returns 0 on success. Any other value is reported through
                // GetLastErrorDescription, just as in Create.
                var result = boDocument.Update();

                if (result != 0)
                {
                    throw new Exception(_company.GetLastErrorDescription());
                }

                // No key is returned, because the caller already knows the DocEntry.
                return new DiApiCallResult();
            }
            finally
            {
                if (Marshal.IsComObject(boDocument)) Marshal.FinalReleaseComObject(boDocument);
                if (Marshal.IsComObject(lines)) Marshal.FinalReleaseComObject(lines);
                GC.Collect();
            }
        }

        /// <summary>
        /// Maps each remaining line's LineNum to its current index. Dictionary.Add throws if two
        /// lines share a LineNum.
        /// </summary>
        private Dictionary<int, int> MapLines(Document_Lines lines)
        {
            var dictionary = new Dictionary<int, int>();

            for (var i = 0; i < lines.Count; i++)
            {
                lines.SetCurrentLine(i);
                dictionary.Add(lines.LineNum, i);
            }
            return dictionary;
        }

        private void SetHeaderProperties(ISapDocument transportObject, Documents document, bool addMode)
        {
            if (addMode)
            {
                document.CardCode = transportObject.CardCode;
                document.CardName = transportObject.CardName;
                document.Series = transportObject.NumberingSeries.SeriesNumber;
            }

            document.DocDate = transportObject.DocDate;
            document.DocDueDate = transportObject.DocDueDate;
            document.TaxDate = transportObject.TaxDate;

            // A ContactPersonCode of -1 means none was chosen, so the document keeps its current
            // contact person.
            if (transportObject.ContactPersonCode != -1)
            {
                document.ContactPersonCode = transportObject.ContactPersonCode;
            }

            document.SalesPersonCode = transportObject.SalesEmployeeCode;

            // An owner id of 0 or a header discount of 0 leaves the document's existing value as
            // it is.
            if (transportObject.EmployeeOwnerId != 0)
            {
                document.DocumentsOwner = transportObject.EmployeeOwnerId;
            }

            document.Comments = transportObject.Remarks;
            document.NumAtCard = transportObject.ReferenceNumber;

            if (transportObject.HeaderLevelDiscountPercentage != 0)
            {
                document.DiscountPercent = (double) transportObject.HeaderLevelDiscountPercentage;
            }
            document.Project = transportObject.ProjectCode;
            document.PaymentGroupCode = transportObject.PaymentTermsCode;

            // Ship-to and bill-to address codes are written only when they are not blank. The
            // street, city, zip, state and country parts are always written into AddressExtension,
            // even when empty.
            if (!string.IsNullOrWhiteSpace(transportObject.ShipToAddress.Code))
            {
                document.ShipToCode = transportObject.ShipToAddress.Code;
            }

            // Shipping address is extra here because the address extension might not always be needed for shipping to addresses
            var addressExtension = document.AddressExtension;
            addressExtension.ShipToStreet = transportObject.ShipToAddress.Street;
            addressExtension.ShipToCity = transportObject.ShipToAddress.City;
            addressExtension.ShipToZipCode = transportObject.ShipToAddress.Zip;
            addressExtension.ShipToState = transportObject.ShipToAddress.StateCode;
            addressExtension.ShipToCountry = transportObject.ShipToAddress.CountryCode;


            if (!string.IsNullOrWhiteSpace(transportObject.BillToAddress.Code))
            {
                document.PayToCode = transportObject.BillToAddress.Code;
            }

            addressExtension.BillToStreet = transportObject.BillToAddress.Street;
            addressExtension.BillToCity = transportObject.BillToAddress.City;
            addressExtension.BillToZipCode = transportObject.BillToAddress.Zip;
            addressExtension.BillToState = transportObject.BillToAddress.StateCode;
            addressExtension.BillToCountry = transportObject.BillToAddress.CountryCode;

            var udfs = transportObject.Udfs;

            // Unlike the line UDFs, a null list is allowed here and simply means there are no
            // header UDFs to write.
            if (udfs == null || udfs.Count <= 0)
            {
                return;
            }

            //Update the Udfs for the document in the SAP Business one environment.
            var sboFields = document.UserFields.Fields;
            _udfController.UpdateUdfs(sboFields, udfs);
        }
    }
}
