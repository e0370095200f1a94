/*
 * Creates and updates SAP Business One business partner records through the DI API, copying values
 * from a transport object onto a BusinessPartners COM object obtained from the shared Company
 * connection. The create path sets only fields that carry a value, fills contact and address
 * lines, applies user-defined fields, calls Add and returns the new record's key. The update path
 * loads the record by CardCode and overwrites its header fields. It then merges addresses by name
 * and type, changes only contacts it can match by internal code, and calls Update. Both paths
 * throw with the company's last error text on a nonzero result, then release the COM object and
 * force a garbage collection.
 */
using System;
using System.Collections.Generic;
using B1Outlook.Shared.Model.Request.Objects;
using B1Outlook.Shared.Model.Response.Objects;
using B1Outlook.Shared.Model.Shared;
using SAPbobsCOM;

namespace B1Connector.Di.Control.SapBusinessObjectController
{
    public class BusinessPartnerController
    {
        /// <summary>
        /// Connection passed in by the caller and shared by every call; this class neither opens
        /// nor releases it.
        /// </summary>
        private readonly Company _company;

        public BusinessPartnerController(Company company)
        {
            _company = company;
        }

        /// <summary>
        /// Builds a new partner from the transport object, skipping blank strings and zero codes so
        /// the object's defaults stay in place, and returns the key reported after a successful
        /// Add.
        /// </summary>
        public string CreateBusinessPartner(BusinessPartnerTransportObject transportObject)
        {
            BusinessPartners bPartners = null;

            try
            {
                bPartners = GetBusinessObject();

                // A blank CardCode is left unset on the object rather than assigned as an empty
                // value.
                var guid = transportObject.CardCode;

                if (!string.IsNullOrWhiteSpace(guid))
                {
                    bPartners.CardCode = guid;
                }

                // Null-conditional comparison: a null NumberingSeries yields null, which is not
                // equal to false, so Series is only set when a series exists and IsManual is
                // explicitly false.
                if (transportObject.NumberingSeries?.IsManual == false)
                {
                    bPartners.Series = transportObject.NumberingSeries.SeriesNumber;
                }

                var name = transportObject.CardName;

                if (!string.IsNullOrWhiteSpace(name))
                {
                    bPartners.CardName = name;
                }

                // Only null is filtered here, so an empty currency string is still assigned,
                // unlike the text fields around it.
                if (transportObject.Currency != null)
                {
                    bPartners.Currency = transportObject.Currency;
                }

                var email = transportObject.Email;

                if (!string.IsNullOrWhiteSpace(email))
                {
                    bPartners.EmailAddress = email;
                }

                var fedTaxId = transportObject.FederalTaxId;

                if (!string.IsNullOrWhiteSpace(fedTaxId))
                {
                    bPartners.FederalTaxID = fedTaxId;
                }
                // Any type other than these three leaves CardType at the object's default.
                switch (transportObject.Type)
                {
                    case BusinessPartnerType.Lead:
                        bPartners.CardType = BoCardTypes.cLid;
                        break;

                    case BusinessPartnerType.Customer:
                        bPartners.CardType = BoCardTypes.cCustomer;
                        break;

                    case BusinessPartnerType.Supplier:
                        bPartners.CardType = BoCardTypes.cSupplier;
                        break;
                }
                var website = transportObject.Website;

                if (!string.IsNullOrWhiteSpace(website))
                {
                    bPartners.Website = website;
                }

                // Zero is treated as "not given", so group code 0 can never be assigned through
                // this path; the salesperson check below works the same way.
                if (transportObject.Group != 0)
                {
                    bPartners.GroupCode = transportObject.Group;
                }

                var remarks = transportObject.Remarks;

                if (!string.IsNullOrWhiteSpace(remarks))
                {
                    bPartners.FreeText = remarks;
                }

                var salesPerson = transportObject.SalespersonCode;

                if (salesPerson != 0)
                {
                    bPartners.SalesPersonCode = salesPerson;
                }

                var contacts = transportObject.Contacts;

                // Contacts must not be null because Count is read directly. Each pass calls Add
                // and then selects line i, so contact i is written to line i.
                ContactEmployees contactEmps = bPartners.ContactEmployees;
                for (int i = 0; i < contacts.Count; i++)
                {
                    ContactPersonTransportObject cPTO = contacts[i];
                    contactEmps.Add();
                    contactEmps.SetCurrentLine(i);

                    var contactName = cPTO.ContactName;

                    if (!string.IsNullOrWhiteSpace(contactName))
                    {
                        contactEmps.Name = contactName;
                    }

                    var contactEmail = cPTO.EmailAddress;

                    if (!string.IsNullOrWhiteSpace(contactEmail))
                    {
                        contactEmps.E_Mail = contactEmail;
                    }

                    if (!string.IsNullOrEmpty(cPTO.Title))
                    {
                        contactEmps.Title = cPTO.Title;
                    }

                    if (!string.IsNullOrEmpty(cPTO.Position))
                    {
                        contactEmps.Position = cPTO.Position;
                    }

                    // Any gender value other than Male or Female maps to undefined. The phone, fax
                    // and mobile values are assigned even when empty.
                    contactEmps.Gender = cPTO.Gender == Gender.Male ? BoGenderTypes.gt_Male : cPTO.Gender == Gender.Female ? BoGenderTypes.gt_Female : BoGenderTypes.gt_Undefined;
                    contactEmps.Phone1 = cPTO.Phone1;
                    contactEmps.Phone2 = cPTO.Phone2;
                    contactEmps.Fax = cPTO.Fax;
                    contactEmps.MobilePhone = cPTO.Mobile;
                }

                if (!string.IsNullOrWhiteSpace(transportObject.Phone1))
                {
                    bPartners.Phone1 = transportObject.Phone1;
                }

                if (!string.IsNullOrWhiteSpace(transportObject.Phone2))
                {
                    bPartners.Phone2 = transportObject.Phone2;
                }

                if (!string.IsNullOrWhiteSpace(transportObject.Fax))
                {
                    bPartners.Fax = transportObject.Fax;
                }

                if (!string.IsNullOrWhiteSpace(transportObject.Mobile))
                {
                    bPartners.Cellular = transportObject.Mobile;
                }

                // Tracks whether the collection's current line is still unused. The first named
                // address fills that line without Add, and every later named address calls Add
                // first. Example: names "A", "", "B" put A on the existing line, skip the blank
                // one, then Add and write B.
                bool isd = true;
                BPAddresses bpAddresses = bPartners.Addresses;
                if (transportObject.Address.Count > 0)
                {
                    foreach (var address in transportObject.Address)
                    {
                        if (!string.IsNullOrWhiteSpace(address.Name))
                        {
                            if (isd == false)
                            {
                                bpAddresses.Add();
                            }
                            isd = false;

                            bpAddresses.AddressName = address.Name;
                            bpAddresses.Street = address.Street;
                            bpAddresses.ZipCode = address.ZipCode;
                            bpAddresses.City = address.City;
                            bpAddresses.Country = address.Country;
                            bpAddresses.State = address.State;
                            // Address types other than Billing or Shipping leave AddressType at
                            // the line's default.
                            switch (address.Type)
                            {
                                case AddressType.Billing:
                                    bpAddresses.AddressType = BoAddressType.bo_BillTo;
                                    break;

                                case AddressType.Shipping:
                                    bpAddresses.AddressType = BoAddressType.bo_ShipTo;
                                    break;
                            }
                        }
                    }
                }

                // The UDF list must not be null; when it is empty no UdfController is created.
                List<UdfUpdateRequest> udfs = transportObject.UdfUpdateRequests;

                if (udfs.Count > 0)
                {
                    var fields = bPartners.UserFields.Fields;

                    new UdfController().UpdateUdfs(fields, udfs);
                }

                // The DI API signals failure with a nonzero return code, and the error description
                // is read from the company straight after the failed call.
                if (bPartners.Add() != 0)
                {
                    throw new Exception(_company.GetLastErrorDescription());
                }
                // Reports the key of the record just added through the same company connection.
                return _company.GetNewObjectKey();
            }

            finally
            {
                // Runs on success and on exception alike. The COM wrapper is fully released so the
                // DI object does not linger, and a collection is then forced.
                if (bPartners != null)
                {
                    System.Runtime.InteropServices.Marshal.FinalReleaseComObject(bPartners);
                }
                GC.Collect();
            }
        }

        /// <summary>
        /// Asks the company for a generic business object of the partner type and casts it to the
        /// typed interface.
        /// </summary>
        private BusinessPartners GetBusinessObject()
        {
            return (BusinessPartners)_company.GetBusinessObject(BoObjectTypes.oBusinessPartners);
        }

        /// <summary>
        /// Loads an existing partner by CardCode, overwrites its header fields, merges addresses
        /// and contacts, and saves the changes with Update.
        /// </summary>
        public void UpdateBusinessPartner(BusinessPartnerTransportObject transportObject)
        {
            BusinessPartners bPartners = null;

            try
            {
                bPartners = GetBusinessObject();
                // The record is loaded by the transport object's CardCode, and all later
                // assignments apply to that loaded record.
                bPartners.GetByKey(transportObject.CardCode);

                // Unlike the create path, header fields are copied without blank or zero checks,
                // so null, empty or zero values in the transport object are passed straight to the
                // record.
                bPartners.CardName = transportObject.CardName;
                bPartners.Website = transportObject.Website;
                bPartners.EmailAddress = transportObject.Email;
                bPartners.Currency = transportObject.Currency;
                bPartners.GroupCode = transportObject.Group;
                bPartners.FederalTaxID = transportObject.FederalTaxId;
                bPartners.SalesPersonCode = transportObject.SalespersonCode;
                bPartners.Phone1 = transportObject.Phone1;
                bPartners.Phone2 = transportObject.Phone2;
                bPartners.Fax = transportObject.Fax;
                bPartners.Cellular = transportObject.Mobile;


                switch (transportObject.Type)
                {
                    case BusinessPartnerType.Customer:
                        bPartners.CardType = BoCardTypes.cCustomer;
                        break;

                    case BusinessPartnerType.Supplier:
                        bPartners.CardType = BoCardTypes.cSupplier;
                        break;

                    case BusinessPartnerType.Lead:
                        bPartners.CardType = BoCardTypes.cLid;
                        break;
                }
                var remarks = transportObject.Remarks;

                // Remarks are assigned even when empty.
                bPartners.FreeText = remarks;

                // Each named address is matched against existing lines by both name and SAP
                // address type. A match updates street, zip, city, country and state in place and
                // keeps the name and type. Example: a Shipping address "Main" does not match an
                // existing BillTo line named "Main", so it is added as a new ShipTo line.
                foreach (var address in transportObject.Address)
                {
                    if (!string.IsNullOrWhiteSpace(address.Name))
                    {
                        var bpAddresses = bPartners.Addresses;
                        var found = false;
                        // Defaults to BillTo and is only changed inside the scan, so with no
                        // existing lines a new address is written as BillTo whatever its type.
                        var addType = BoAddressType.bo_BillTo;
                        for (int i = 0; i < bpAddresses.Count; i++)
                        {
                            bpAddresses.SetCurrentLine(i);

                            switch (address.Type)
                            {
                                case AddressType.Billing:

                                    addType = BoAddressType.bo_BillTo;

                                    if (address.Name == bpAddresses.AddressName &&
                                        bpAddresses.AddressType == BoAddressType.bo_BillTo)
                                    {
                                        found = true;
                                    }

                                    break;

                                case AddressType.Shipping:
                                    addType = BoAddressType.bo_ShipTo;

                                    if (address.Name == bpAddresses.AddressName &&
                                        bpAddresses.AddressType == BoAddressType.bo_ShipTo)
                                    {
                                        found = true;
                                    }
                                    break;

                                // Throws for any address type other than Billing or Shipping, but
                                // only when there is at least one existing line to scan.
                                default:
                                    throw new ArgumentOutOfRangeException();
                            }

                            if (found)
                            {
                                bpAddresses.Street = address.Street;
                                bpAddresses.ZipCode = address.ZipCode;
                                bpAddresses.City = address.City;
                                bpAddresses.Country = address.Country;
                                bpAddresses.State = address.State;
                                break;
                            }
                        }

                        if (!found)
                        {
                            // A new line is added unless the collection holds a single line with
                            // an empty name, which is reused. With zero lines no Add happens
                            // either. AddressName here is read from the last line the scan
                            // selected.
                            if (bpAddresses.Count>1 || (bpAddresses.Count == 1 && bpAddresses.AddressName != ""))
                            {
                                bpAddresses.Add();
                            }


                            bpAddresses.AddressName = address.Name;
                            bpAddresses.Street = address.Street;
                            bpAddresses.ZipCode = address.ZipCode;
                            bpAddresses.City = address.City;
                            bpAddresses.Country = address.Country;
                            bpAddresses.State = address.State;
                            bpAddresses.AddressType = addType;
                        }
                    }
                }
                // Contacts are matched by InternalCode against ContactCode. An unmatched contact
                // is ignored, so this path never adds new contacts.
                foreach (var cPTO in transportObject.Contacts)
                {
                    var contactEmps = bPartners.ContactEmployees;
                    var found = false;
                    for (int i = 0; i < contactEmps.Count; i++)
                    {
                        contactEmps.SetCurrentLine(i);
                        if (contactEmps.InternalCode == cPTO.ContactCode)
                        {
                            found = true;
                            break;
                        }
                    }
                    if (found)
                    {
                        // On a match every contact field is overwritten, including with null or
                        // empty values.
                        contactEmps.Name = cPTO.ContactName;
                        contactEmps.Title = cPTO.Title;
                        contactEmps.Position = cPTO.Position;
                        contactEmps.E_Mail = cPTO.EmailAddress;
                        contactEmps.Phone1 = cPTO.Phone1;
                        contactEmps.Phone2 = cPTO.Phone2;
                        contactEmps.Fax = cPTO.Fax;
                        contactEmps.MobilePhone = cPTO.Mobile;
                        // A gender value outside these three cases leaves the contact's existing
                        // gender unchanged.
                        switch (cPTO.Gender)
                        {
                            case Gender.Male:
                                contactEmps.Gender = BoGenderTypes.gt_Male;
                                break;

                            case Gender.Female:
                                contactEmps.Gender = BoGenderTypes.gt_Female;
                                break;

                            case Gender.None:
                                contactEmps.Gender = BoGenderTypes.gt_Undefined;
                                break;
                        }
                    }
                }

                List<UdfUpdateRequest> udfs = transportObject.UdfUpdateRequests;
                // As in the create path, UDF changes are applied only when the list is non-empty,
                // and the list must not be null.
                if (udfs.Count > 0)
                {
                    var fields = bPartners.UserFields.Fields;

                    new UdfController().UpdateUdfs(fields, udfs);
                }

                // A nonzero result from Update is turned into an exception carrying the company's
                // last error description.
                if (bPartners.Update() != 0)
                {
                    throw new Exception(_company.GetLastErrorDescription());
                }
            }
            finally
            {
                // Same cleanup as the create path: the COM wrapper is released and a collection is
                // forced, even when Update or an earlier step threw.
                if (bPartners != null)
                {
                    System.Runtime.InteropServices.Marshal.FinalReleaseComObject(bPartners);
                }
                GC.Collect();
            }
        }
    }
}
