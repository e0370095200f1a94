/*
 * Adds and edits contact persons on an existing business partner through the DI API. Both methods
 * load the partner card by CardCode, change one ContactEmployees line and commit through the
 * partner's Update rather than through a separate contact object. Create reloads the card
 * afterwards to return the new contact's InternalCode, which BusinessPartnerController.Update
 * writes back onto contacts it creates. A nonzero DI API result becomes a DiConnectionException
 * carrying the error text and the code, and an unknown contact in Update becomes a DiException.
 * Both release their COM objects in finally.
 */
using System.Collections.Generic;
using Common.Interfaces.Model;
using Common.Model;
using SAPbobsCOM;
using ServerComponent.Worker.DiApi.Model;

namespace ServerComponent.Worker.DiApi.Control.SapBusinessObjectController
{
    /// <summary>
    /// Control class which takes incoming <see cref="ContactPersonTransportObject"/> requests and handles
    /// the DIAPI calls to SAP Business Objects for managing Contact Persons.
    /// </summary>
    public class ContactPersonController : IDiApiAddController<ContactPersonTransportObject>,
        IDiApiUpdateController<ContactPersonTransportObject>
    {
        /// <summary>
        /// DI API connection supplied by the caller; BusinessPartnerController passes in its own
        /// connection.
        /// </summary>
        private readonly Company _company;

        /// <summary>
        /// Create a new <see cref="ContactPersonController"/> instance which
        /// will process incoming <see cref="ContactPersonTransportObject"/>s.
        /// </summary>
        /// <param name="company">The DIAPI instance to use.</param>
        public ContactPersonController(Company company)
        {
            _company = company;
        }

        /// <inheritdoc />
        public DiApiCallResult Create(ContactPersonTransportObject transportObject)
        {
            var businessObject = GetBusinessObject();
            // The card must already exist under this CardCode; the return value of GetByKey is not
            // checked.
            businessObject.GetByKey(transportObject.CardCode);
            ContactEmployees employee = businessObject.ContactEmployees;

            try
            {
                if (employee.Count > 1 || (employee.Count == 1 && !string.IsNullOrWhiteSpace(employee.Name)))
                {
                    employee.Add();
                }

                // All fields are written to the current line, which is the line just appended or
                // the reused empty one; null values are written as given.
                employee.Name = transportObject.ContactName;
                employee.FirstName = transportObject.FirstName;
                employee.MiddleName = transportObject.MiddleName;
                employee.LastName = transportObject.LastName;
                employee.Title = transportObject.Title;
                employee.Position = transportObject.Position;
                employee.Phone1 = transportObject.Phone1;
                employee.Phone2 = transportObject.Phone2;
                employee.MobilePhone = transportObject.Mobile;
                employee.Fax = transportObject.Fax;

                switch (transportObject.Gender)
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

                employee.E_Mail = transportObject.EmailAddress;
                employee.Address = transportObject.Address;

                List<IUdfUpdateRequest> udfs = transportObject.UdfUpdateRequests;

                // UdfUpdateRequests must not be null; BusinessPartnerController.Update replaces a
                // null list with an empty one before calling here.
                if (udfs.Count > 0)
                {
                    Fields contactFields = employee.UserFields.Fields;
                    var udfController = new UdfController();
                    udfController.UpdateUdfs(contactFields, udfs);
                }

                // The contact is saved by updating the whole partner card; a nonzero code is
                // reported with the DI API's last error description.
                var resultCode = businessObject.Update();

                if (resultCode != 0)
                {
                    throw new DiConnectionException(_company.GetLastErrorDescription(), resultCode.ToString());
                }

                // The card is reloaded so the line carries the InternalCode that was assigned on
                // save. The last line is taken as the new contact, which it would be after Add, or
                // on a card with a single line.
                businessObject.GetByKey(transportObject.CardCode);
                employee = businessObject.ContactEmployees;
                employee.SetCurrentLine(employee.Count - 1);

                // Return the new contact key
                int contactId = employee.InternalCode;
                return new DiApiCallResult(contactId);
            }
            finally
            {
                // The employee collection is released before its owning business object, even when
                // the save threw.
                if (System.Runtime.InteropServices.Marshal.IsComObject(employee)) System.Runtime.InteropServices.Marshal.FinalReleaseComObject(employee);
                if (System.Runtime.InteropServices.Marshal.IsComObject(businessObject)) System.Runtime.InteropServices.Marshal.FinalReleaseComObject(businessObject);
            }
        }

        /// <inheritdoc />
        public DiApiCallResult Update(ContactPersonTransportObject transportObject)
        {
            var businessObject = GetBusinessObject();
            businessObject.GetByKey(transportObject.CardCode);

            ContactEmployees employee = businessObject.ContactEmployees;

            try
            {
                bool success = false;

                // Contacts are looked up by InternalCode; the loop stops on the first match, which
                // leaves that line current for the writes below.
                for (int i = 0; i < employee.Count; i++)
                {
                    employee.SetCurrentLine(i);

                    if (employee.InternalCode == transportObject.ContactCode)
                    {
                        success = true;
                        break;
                    }
                }

                if (success)
                {
                    // Every field is overwritten with the transport value, so null or empty values
                    // clear what was stored.
                    employee.Name = transportObject.ContactName;
                    employee.FirstName = transportObject.FirstName;
                    employee.MiddleName = transportObject.MiddleName;
                    employee.LastName = transportObject.LastName;
                    employee.Title = transportObject.Title;
                    employee.Position = transportObject.Position;
                    employee.E_Mail = transportObject.EmailAddress;
                    employee.Phone1 = transportObject.Phone1;
                    employee.Phone2 = transportObject.Phone2;
                    employee.MobilePhone = transportObject.Mobile;
                    employee.Fax = transportObject.Fax;

                    switch (transportObject.Gender)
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

                    employee.E_Mail = transportObject.EmailAddress;
                    employee.Address = transportObject.Address;

                    List<IUdfUpdateRequest> udfs = transportObject.UdfUpdateRequests;

                    if (udfs.Count > 0)
                    {
                        Fields contactFields = employee.UserFields.Fields;
                        var udfController = new UdfController();
                        udfController.UpdateUdfs(contactFields, udfs);
                    }

                    // Only a found contact triggers a save; a nonzero code is reported with the
                    // error description and the numeric result.
                    var resultCode = businessObject.Update();

                    if (resultCode != 0)
                    {
                        throw new DiConnectionException(_company.GetLastErrorDescription(), resultCode.ToString());
                    }
                }
                else
                {
                    // An unknown ContactCode, including 0, throws before any save, and the card is
                    // left unchanged.
                    throw new DiException("Could not find contact with id: " + transportObject.ContactCode);
                }
            }
            finally
            {
                if (System.Runtime.InteropServices.Marshal.IsComObject(employee)) System.Runtime.InteropServices.Marshal.FinalReleaseComObject(employee);
                if (System.Runtime.InteropServices.Marshal.IsComObject(businessObject)) System.Runtime.InteropServices.Marshal.FinalReleaseComObject(businessObject);
            }

            // Reached only when the update succeeded, and only after finally has released both COM
            // objects.
            return new DiApiCallResult();
        }

        /// <summary>
        /// Create a Business Partner object which the Control can modify.
        /// </summary>
        /// <returns>A new Business Partner object.</returns>
        private BusinessPartners GetBusinessObject()
        {
            // Returns a new partner object on each call; Create and Update release it themselves.
            return (BusinessPartners)_company.GetBusinessObject(BoObjectTypes.oBusinessPartners);
        }
    }
}
