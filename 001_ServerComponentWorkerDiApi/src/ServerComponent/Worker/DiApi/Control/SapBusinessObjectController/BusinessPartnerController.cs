/*
 * Turns a business-partner transport object into an SAP DI API BusinessPartners card, either
 * adding a new card (Create) or loading and changing an existing one (Update). Both paths get a
 * fresh business object from GetBusinessObject and pass it through SetHeader, which copies header
 * fields, properties, card type and UDFs. Update first creates every contact whose ContactCode is
 * 0 through the shared ContactPersonController and writes the new code back onto the transport
 * object. Only then does it load the card, so the later matching and deletion passes see those
 * contacts. A nonzero DI API result becomes an exception carrying the company's last error
 * description, and the COM object is released in finally whether the call succeeds or throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Interfaces.Model;
using Common.Model;
using SAPbobsCOM;

namespace ServerComponent.Worker.DiApi.Control.SapBusinessObjectController
{
    /// <summary>
    /// Control class which takes incoming <see cref="BusinessPartnerTransportObject"/> requests and handles
    /// the DIAPI calls to SAP Business Objects for managing Business Partners.
    /// </summary>
    public class BusinessPartnerController : IDiApiAddController<BusinessPartnerTransportObject>,
        IDiApiUpdateController<BusinessPartnerTransportObject>
    {
        /// <summary>
        /// DI API connection used for every business object and error lookup; the contact
        /// controller is built over the same connection.
        /// </summary>
        private readonly SAPbobsCOM.Company _company;
        /// <summary>
        /// Used only by Update, to commit contacts that have no ContactCode yet before the partner
        /// card is loaded.
        /// </summary>
        private readonly ContactPersonController _contactPersonController;

        /// <summary>
        /// Create a new <see cref="BusinessPartnerController"/> instance which
        /// will process incoming Business Partner transport objects.
        /// </summary>
        /// <param name="company">The DIAPI instance to use.</param>
        public BusinessPartnerController(SAPbobsCOM.Company company)
        {
            _company = company;
            // Built after _company is assigned, because the contact controller captures the same
            // connection.
            _contactPersonController = new ContactPersonController(_company);
        }

        /// <inheritdoc />
        public DiApiCallResult Create(BusinessPartnerTransportObject transportObject)
        {
            // Starts as null so finally only releases an object that GetBusinessObject actually
            // returned.
            BusinessPartners businessObject = null;

            try
            {
                businessObject = GetBusinessObject();

                string cardCode = transportObject.CardCode;

                // An explicit CardCode takes precedence; the numbering series is only used when no
                // code is given. For example, a blank CardCode with a non-manual series 5 sets
                // Series = 5. A null series, series 0 or a manual series sets neither value.
                if (!string.IsNullOrWhiteSpace(cardCode))
                {
                    businessObject.CardCode = cardCode;
                }

                else if (transportObject.NumberingSeries != null && transportObject.NumberingSeries.SeriesNumber != 0 &&
                    !transportObject.NumberingSeries.IsManual)
                {
                    businessObject.Series = transportObject.NumberingSeries.SeriesNumber;
                }

                // SetHeader already maps BpType to CardType; the switch below applies the same
                // mapping, and any other BpType value leaves CardType as it was.
                SetHeader(transportObject, businessObject);

                switch (transportObject.BpType)
                {
                    case BusinessPartnerType.Supplier:
                        businessObject.CardType = BoCardTypes.cSupplier;
                        break;
                    case BusinessPartnerType.Customer:
                        businessObject.CardType = BoCardTypes.cCustomer;
                        break;
                    case BusinessPartnerType.Lead:
                        businessObject.CardType = BoCardTypes.cLid;
                        break;
                }

                // Cast throws InvalidCastException if any element of Contacts is not a
                // ContactPersonTransportObject.
                List<ContactPersonTransportObject> contacts = transportObject.Contacts.Cast<ContactPersonTransportObject>().ToList();
                ContactEmployees employees = businessObject.ContactEmployees;

                var numEmployeesAdded = 0;

                for (var index = 0; index < contacts.Count; index++)
                {
                    ContactPersonTransportObject contactPerson = contacts[index];
                    string contactName = contactPerson.ContactName;
                    string contactEmail = contactPerson.EmailAddress;

                    // Only add contact if there is a valid name
                    // or email
                    if (!string.IsNullOrWhiteSpace(contactName) || !string.IsNullOrWhiteSpace(contactEmail))
                    {
                        employees.Add();
                        employees.SetCurrentLine(numEmployeesAdded);

                        if (!string.IsNullOrWhiteSpace(contactName))
                        {
                            employees.Name = contactName;
                        }

                        if (!string.IsNullOrWhiteSpace(contactEmail))
                        {
                            employees.E_Mail = contactEmail;
                        }

                        if (!string.IsNullOrEmpty(contactPerson.Title))
                            employees.Title = contactPerson.Title;

                        if (!string.IsNullOrEmpty(contactPerson.Position))
                            employees.Position = contactPerson.Position;

                        // Gender is cast to BoGenderTypes by its numeric value here, whereas
                        // Update maps it name by name through a switch.
                        employees.Gender = (BoGenderTypes)contactPerson.Gender;
                        employees.Phone1 = contactPerson.Phone1;
                        employees.Phone2 = contactPerson.Phone2;
                        employees.Fax = contactPerson.Fax;
                        employees.MobilePhone = contactPerson.Mobile;

                        numEmployeesAdded += 1;
                    }
                }
                businessObject.Phone1 = transportObject.Phone1;
                businessObject.Phone2 = transportObject.Phone2;
                businessObject.Fax = transportObject.Fax;
                businessObject.Cellular = transportObject.Mobile;


                // There is always a "Bill To" and a "Ship To" address available. They cannot be deleted.
                // Because of this, when we are trying to add new addresses, we need to set
                // the very first address to what we need instead... so we do.
                var firstAdded = true;
                // Blank-named addresses are skipped and do not use up the first slot. For [blank,
                // "Main", "Depot"], "Main" is written into the existing current line, and Add is
                // called only before "Depot".
                var addresses = businessObject.Addresses;

                if (transportObject.Address.Count > 0)
                {
                    foreach (var address in transportObject.Address)
                    {
                        if (!string.IsNullOrWhiteSpace(address.Name))
                        {
                            if (!firstAdded)
                            {
                                addresses.Add();
                            }

                            firstAdded = false;
                            addresses.AddressName = address.Name;
                            addresses.Street = address.Street;
                            addresses.ZipCode = address.ZipCode;
                            addresses.City = address.City;
                            addresses.Country = address.Country;
                            addresses.State = address.State;

                            // Both is stored as a bill-to line and Unknown as a ship-to line; any
                            // other value leaves AddressType unchanged.
                            switch (address.Type)
                            {
                                case AddressType.BillTo:
                                case AddressType.Both:
                                    addresses.AddressType = BoAddressType.bo_BillTo;
                                    break;
                                case AddressType.ShipTo:
                                case AddressType.Unknown:
                                    addresses.AddressType = BoAddressType.bo_ShipTo;
                                    break;
                            }
                        }
                    }
                }

                // Add returns 0 on success; any other code is turned into an exception built from
                // the DI API's last error text.
                var resultCode = businessObject.Add();

                if (resultCode != 0)
                {
                    throw new Exception(_company.GetLastErrorDescription());
                }

                // After a successful Add, GetNewObjectKey yields the key of the card just created,
                // as a string; it is returned as the result's new primary key.
                var cardCodeResult = _company.GetNewObjectKey();
                return new DiApiCallResult(cardCodeResult);
            }
            finally
            {
                if (businessObject != null)
                {
                    // Runs even when an exception was thrown, so the COM reference is always let
                    // go; GC.Collect then forces a full collection.
                    if (System.Runtime.InteropServices.Marshal.IsComObject(businessObject)) System.Runtime.InteropServices.Marshal.FinalReleaseComObject(businessObject);
                }

                GC.Collect();
            }
        }

        /// <inheritdoc />
        public DiApiCallResult Update(BusinessPartnerTransportObject transportObject)
        {
            BusinessPartners businessObject = null;

            try
            {
                businessObject = GetBusinessObject();

                // When contact persons are added to card (eg. UpdateTransportObjects)
                // we have no way of caching the new contact structure for future updates.
                // Therefore, we handle new contacts separately, before the card is read:
                foreach (ContactPersonTransportObject contact in transportObject.Contacts.Cast<ContactPersonTransportObject>().Where(c => c.ContactCode == 0))
                {
                    // Try to fix it by using the card code instead
                    if (string.IsNullOrWhiteSpace(contact.CardCode))
                    {
                        // Falls back to the partner's CardCode, because
                        // ContactPersonController.Create loads the card by the contact's CardCode.
                        contact.CardCode = transportObject.CardCode;
                    }

                    // Create the new contact...
                    if (contact.UdfUpdateRequests == null)
                    {
                        // ContactPersonController.Create reads UdfUpdateRequests.Count, so a null
                        // list is replaced with an empty one.
                        contact.UdfUpdateRequests = new List<IUdfUpdateRequest>();
                    }

                    // Create commits the contact on its own BusinessPartners instance and returns
                    // the new InternalCode. Storing that code on the contact lets the matching
                    // loop below find the line. Without it, the deletion pass would see a line
                    // that matches no contact and delete the contact that was just created.
                    contact.ContactCode = _contactPersonController.Create(contact).GetNewPrimaryKeyAsInteger();
                }

                // Loaded only after the new contacts are committed, so its ContactEmployees
                // already include them; the return value of GetByKey is not checked.
                businessObject.GetByKey(transportObject.CardCode);

                SetHeader(transportObject, businessObject);

                foreach (var address in transportObject.Address.Where(address => !string.IsNullOrWhiteSpace(address.Name)))
                {
                    var addresses = businessObject.Addresses;
                    var addressFound = false;
                    var addressType = BoAddressType.bo_BillTo;

                    // An existing line matches only when both the name and the SAP address type
                    // agree, so "Main" as bill-to and "Main" as ship-to are separate lines.
                    for (var i = 0; i < addresses.Count; i++)
                    {
                        addresses.SetCurrentLine(i);

                        switch (address.Type)
                        {
                            case AddressType.BillTo:
                            case AddressType.Both:
                                addressType = BoAddressType.bo_BillTo;

                                if (address.Name == addresses.AddressName && addresses.AddressType == BoAddressType.bo_BillTo)
                                {
                                    addressFound = true;
                                }
                                break;
                            case AddressType.ShipTo:
                            case AddressType.Unknown:
                                addressType = BoAddressType.bo_ShipTo;

                                if (address.Name == addresses.AddressName && addresses.AddressType == BoAddressType.bo_ShipTo)
                                {
                                    addressFound = true;
                                }
                                break;
                            default:
                                // Any AddressType outside the four handled values aborts the whole
                                // update.
                                throw new ArgumentOutOfRangeException();
                        }

                        if (addressFound)
                        {
                            // Name and type already match, so only the location fields are
                            // overwritten, and scanning stops at the first match.
                            addresses.Street = address.Street;
                            addresses.ZipCode = address.ZipCode;
                            addresses.City = address.City;
                            addresses.Country = address.Country;
                            addresses.State = address.State;

                            break;
                        }
                    }

                    if (!addressFound)
                    {
                        // A card with a single unnamed line reuses that line instead of appending.
                        // Count 1 with an empty AddressName fills it in place, while Count 1 with
                        // a name, or Count 2 or more, calls Add first.
                        if (addresses.Count > 1 || (addresses.Count == 1 && addresses.AddressName != ""))
                        {
                            addresses.Add();
                        }

                        addresses.AddressName = address.Name;
                        addresses.Street = address.Street;
                        addresses.ZipCode = address.ZipCode;
                        addresses.City = address.City;
                        addresses.Country = address.Country;
                        addresses.State = address.State;
                        addresses.AddressType = addressType;
                    }
                }

                // Includes the contacts created above, which now carry their new ContactCode.
                List<ContactPersonTransportObject> contacts = transportObject.Contacts.Cast<ContactPersonTransportObject>().ToList();
                ContactEmployees employee = businessObject.ContactEmployees;

                foreach (ContactPersonTransportObject contact in contacts)
                {
                    bool success = false;
                    for (int i = 0; i < employee.Count; i++)
                    {
                        employee.SetCurrentLine(i);

                        // Lines are matched on the DI API InternalCode, so a contact whose code is
                        // on no line is not written here.
                        if (employee.InternalCode == contact.ContactCode)
                        {
                            success = true;
                            break;
                        }
                    }

                    // A matched contact with a blank ContactName leaves its line untouched.
                    // Otherwise every field is overwritten, including with null or empty values.
                    if (success && !string.IsNullOrWhiteSpace(contact.ContactName))
                    {
                        employee.Name = contact.ContactName;
                        employee.Title = contact.Title;
                        employee.Position = contact.Position;
                        employee.E_Mail = contact.EmailAddress;
                        employee.Phone1 = contact.Phone1;
                        employee.Phone2 = contact.Phone2;
                        employee.Fax = contact.Fax;
                        employee.MobilePhone = contact.Mobile;

                        // When this line is the partner's designated contact, the card's
                        // ContactPerson is kept in step with its new name.
                        if (employee.InternalCode == transportObject.ContactCode)
                        {
                            businessObject.ContactPerson = employee.Name;
                        }

                        // Gender values outside the three handled cases leave the line's gender
                        // unchanged.
                        switch (contact.Gender)
                        {
                            case Gender.Unknown:
                                employee.Gender = BoGenderTypes.gt_Undefined;
                                break;
                            case Gender.Male:
                                employee.Gender = BoGenderTypes.gt_Male;
                                break;
                            case Gender.Female:
                                employee.Gender = BoGenderTypes.gt_Female;
                                break;
                        }
                    }
                }

                var employeesToDelete = new Stack<int>();

                for (var j = 0; j < employee.Count; j++)
                {
                    employee.SetCurrentLine(j);

                    if (contacts.All(x => x.ContactCode != employee.InternalCode))
                    {
                        employeesToDelete.Push(j);
                    }
                }

                foreach (var employeeToDelete in employeesToDelete)
                {
                    employee.SetCurrentLine(employeeToDelete);
                    employee.Delete();
                }

                // If an attachments folder is configured, add the attachments.
                var attachmentsFolderPath = _company.GetCompanyService().GetPathAdmin().AttachmentsFolderPath;

                if (!String.IsNullOrWhiteSpace(attachmentsFolderPath))
                {
                    if (transportObject.Attachments != null)
                    {
                        foreach (AttachmentModel attachment in transportObject.Attachments)
                        {
                            // A fresh Attachments2 object is fetched for each attachment. If the
                            // partner already has an attachment entry, a line is appended to it
                            // and updated. Otherwise a new entry is added and its key stored on
                            // the partner, so the next attachment in the same loop finds it. With
                            // two attachments and no existing entry, the first adds the entry and
                            // the second appends to it.
                            var attachmentToUpdate = (Attachments2)_company.GetBusinessObject(BoObjectTypes.oAttachments2);

                            if (attachmentToUpdate.GetByKey(businessObject.AttachmentEntry))
                            {
                                attachmentToUpdate.Lines.Add();
                                attachmentToUpdate.Lines.FileName = attachment.Filename;
                                // Drops the last character of the company's attachment path, such
                                // as a trailing separator; an empty path makes Remove throw.
                                attachmentToUpdate.Lines.SourcePath = _company.AttachMentPath.Remove(_company.AttachMentPath.Length - 1);
                                attachmentToUpdate.Lines.FileExtension = attachment.FileExtension;
                                attachmentToUpdate.Lines.Override = BoYesNoEnum.tYES;

                                if (attachmentToUpdate.Update() != 0)
                                {
                                    throw new Exception(_company.GetLastErrorDescription());
                                }
                            }
                            else
                            {
                                attachmentToUpdate.Lines.FileName = attachment.Filename;
                                attachmentToUpdate.Lines.SourcePath = _company.AttachMentPath.Remove(_company.AttachMentPath.Length - 1);
                                attachmentToUpdate.Lines.FileExtension = attachment.FileExtension;
                                attachmentToUpdate.Lines.Override = BoYesNoEnum.tYES;

                                if (attachmentToUpdate.Add() != 0)
                                {
                                    throw new Exception(_company.GetLastErrorDescription());
                                }

                                // The new entry key is parsed to int and stored on the partner; it
                                // is saved only by the Update call below.
                                businessObject.AttachmentEntry = int.Parse(_company.GetNewObjectKey());
                            }
                        }
                    }
                }

                // A single Update commits the header, address, contact, deletion and
                // AttachmentEntry changes together; a nonzero code becomes an exception.
                var resultCode = businessObject.Update();

                if (resultCode != 0)
                {
                    throw new Exception(_company.GetLastErrorDescription());
                }

                // Update returns a result without a new key, because the card already existed.
                return new DiApiCallResult();
            }
            finally
            {
                if (businessObject != null)
                {
                    if (System.Runtime.InteropServices.Marshal.IsComObject(businessObject)) System.Runtime.InteropServices.Marshal.FinalReleaseComObject(businessObject);
                }

                GC.Collect();
            }
        }


        /// <summary>
        /// Create a Business Partner object which the Control can modify.
        /// </summary>
        /// <returns>A new Business Partner object.</returns>
        private BusinessPartners GetBusinessObject()
        {
            // Each call returns a new COM business object, and the caller is responsible for
            // releasing it.
            return (BusinessPartners)_company.GetBusinessObject(BoObjectTypes.oBusinessPartners);
        }

        /// <summary>
        /// Process the header information found within the <see cref="BusinessPartnerTransportObject"/>
        /// that is provided, and add them to the given Business object.
        /// </summary>
        /// <param name="transportObject">The transport object containing header information.</param>
        /// <param name="businessObject">The object receiving the header information.</param>
        private void SetHeader(BusinessPartnerTransportObject transportObject, BusinessPartners businessObject)
        {
            // Shared by Create and Update. These fields are always overwritten with the transport
            // values, even when they are null or empty.
            businessObject.CardName = transportObject.CardName;
            businessObject.Website = transportObject.Website;
            businessObject.EmailAddress = transportObject.Email;
            businessObject.Currency = transportObject.Currency;
            businessObject.FederalTaxID = transportObject.FederalTaxId;

            // A SalespersonCode of 0 means "leave as is", and the same holds for Group below.
            if (transportObject.SalespersonCode != 0)
            {
                businessObject.SalesPersonCode = transportObject.SalespersonCode;
            }

            businessObject.Phone1 = transportObject.Phone1;
            businessObject.Phone2 = transportObject.Phone2;
            businessObject.Fax = transportObject.Fax;
            businessObject.Cellular = transportObject.Mobile;
            businessObject.FreeText = transportObject.Remarks;

            if (transportObject.Group != 0)
            {
                businessObject.GroupCode = transportObject.Group;
            }

            foreach (var pair in transportObject.Properties)
            {
                // Each property number given as a key is set to tYES for true and tNO for false;
                // properties not in the dictionary are not touched.
                businessObject.Properties[pair.Key] = pair.Value ? BoYesNoEnum.tYES : BoYesNoEnum.tNO;
            }

            switch (transportObject.BpType)
            {
                case BusinessPartnerType.Customer:
                    businessObject.CardType = BoCardTypes.cCustomer;
                    break;
                case BusinessPartnerType.Supplier:
                    businessObject.CardType = BoCardTypes.cSupplier;
                    break;
                case BusinessPartnerType.Lead:
                    businessObject.CardType = BoCardTypes.cLid;
                    break;
            }

            // UdfUpdateRequests must not be null, since Count is read; an empty list skips
            // UdfController entirely.
            List<IUdfUpdateRequest> udfs = transportObject.UdfUpdateRequests;

            if (udfs.Count > 0)
            {
                Fields cardFields = businessObject.UserFields.Fields;
                var udfController = new UdfController();
                udfController.UpdateUdfs(cardFields, udfs);
            }
        }
    }
}
