/*
 * Serves business partner data for one company database and passes new and changed partners to the
 * DI API. Get reads the partner's OCRD row with its default contact, 64 property flags and
 * user-defined fields. It then runs two more queries, one for contact persons in OCPR and one for
 * bill-to and ship-to addresses in CRD1, and assembles everything into one
 * BusinessPartnerTransportObject. All SQL here is SQL Server syntax, with the card code bound as a
 * parameter and the database name escaped into a bracketed identifier. Add and Update cast the
 * request, look up connection details through SubscriptionController and delegate to
 * DiApiWorkerController.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Elderix.Utilities;
using Common.Model;
using SBO.DataAccess;
using ServerComponent.Shared;
using ServerComponent.Worker.Model;
using Connector.Web.Shared.Model;
using ServerComponent.Shared.Control;

namespace ServerComponent.Worker.Control
{
    /// <summary>
    /// Controls logic for business partners. 
    /// </summary>
    public class BusinessPartnerController : IDataLegacyAddUpdateController<BusinessPartnerInformationRequest, BusinessPartnerInformationResponse>, IDataGetController<BusinessPartnerInformationRequest, BusinessPartnerInformationResponse>
    {
        /// <summary>
        /// Get and both private readers run every query through this instance; the SqlHelper and
        /// UdfController built in the constructor share it.
        /// </summary>
        private readonly DataLayerInstance _dataLayerInstance;
        private readonly SqlHelper _sqlHelper;
        private readonly UdfController _udfController;

        /// <summary>
        /// Both helpers are created from the same instance, so all three queries of one Get go
        /// through one data layer.
        /// </summary>
        public BusinessPartnerController(DataLayerInstance dataLayerInstance)
        {
            _dataLayerInstance = dataLayerInstance;
            _sqlHelper = new SqlHelper(dataLayerInstance);
            _udfController = new UdfController(dataLayerInstance);
        }
        #region IBusinessPartnerController Members
        #region IDataGetController<BusinessPartnerInformationRequest,BusinessPartnerInformationResponse> Members
        /// <summary>
        /// Gets the specified request.
        /// </summary>
        public BusinessPartnerInformationResponse Get(HeaderPacket header, BusinessPartnerInformationRequest request)
        {
            // Get the business partner
            BusinessPartnerTransportObject businessPartner = new BusinessPartnerTransportObject();

            // Handed to GetUdfSqlForDbAndTable for table OCRD and then walked once for the single
            // partner row; the contact query keeps a separate dictionary for OCPR.
            Dictionary<string, UdfValue> businessPartnerUdfValues = new Dictionary<string, UdfValue>();

            // The false flag selects the non-HANA form of the UDF columns. The fragment sits
            // between CardName and DefaultContactId, so when it holds columns it must end with a
            // comma.
            string udfSql = _udfController.GetUdfSqlForDbAndTable(new UdfsRequest(request.DatabaseToWorkWith, "OCRD"),businessPartnerUdfValues,false ,"T0");
            // A closing bracket in the name is doubled so the name stays inside [..], e.g. a]b
            // becomes [a]]b]; null becomes empty.
            string escapedDatabase = (request.DatabaseToWorkWith ?? string.Empty).Replace("]", "]]");

            var sqlBuilder = _sqlHelper.InitializeSqlBuilder();
            sqlBuilder.AppendFormat("SELECT ");
            sqlBuilder.AppendFormat("T0.CardName               AS CardName,");
            sqlBuilder.AppendFormat(udfSql);
            // The default contact is the OCPR row whose Name equals the partner's CntctPrsn for
            // the same card code. The LEFT JOIN keeps the partner even when no contact matches.
            sqlBuilder.AppendFormat("T2.CntctCode              AS DefaultContactId,");
            sqlBuilder.AppendFormat("T0.CardType               AS BpType,");
            sqlBuilder.AppendFormat("T0.GroupCode	            AS GroupCode,");
            sqlBuilder.AppendFormat("T0.Currency               AS Currency,");
            sqlBuilder.AppendFormat("T0.LicTradNum             AS FederalTaxId,");
            sqlBuilder.AppendFormat("T0.IntrntSite             AS Website,");
            sqlBuilder.AppendFormat("T0.E_Mail                 AS Email,");
            sqlBuilder.AppendFormat("T0.SlpCode                AS SalesPersonCode,");
            sqlBuilder.AppendFormat("T0.Free_Text              AS Remarks,");
            sqlBuilder.AppendFormat("T0.Phone1                 AS Phone1,");
            sqlBuilder.AppendFormat("T0.Phone2                 AS Phone2,");
            sqlBuilder.AppendFormat("T0.Fax                    AS Fax,");

            // Appends QryGroup1 to QryGroup64 without aliases, each followed by a comma, so the
            // list ends just before Mobile. The read loop further down uses these same column
            // names.
            for (int i = 1; i <= 64; i++)
            {
                sqlBuilder.AppendFormat("T0.QryGroup{0},", i);
            }

            sqlBuilder.AppendFormat("T0.Cellular               AS Mobile               ");
            sqlBuilder.AppendFormat("FROM [{0}].dbo.OCRD T0", escapedDatabase);
            // This is an inner join, so a partner whose GroupCode has no OCRG row yields no row,
            // and Get then returns null.
            sqlBuilder.AppendFormat("JOIN [{0}].dbo.OCRG T1 ON T0.GroupCode = T1.GroupCode", escapedDatabase);
            sqlBuilder.AppendFormat("LEFT JOIN [{0}].dbo.OCPR T2 ON T0.CntctPrsn = T2.Name AND T0.CardCode = T2.CardCode",escapedDatabase);
            // The card code is bound through @CardCode rather than formatted into the SQL text.
            sqlBuilder.AppendFormat("WHERE T0.CardCode = @CardCode");

            DataLayerCommand command ;
            command = new DataLayerCommand(sqlBuilder.ToString());
            command.AddParameter("@CardCode", request.CardCode);

            using (var reader = _dataLayerInstance.GetRecord(command))
            {
                // When no partner matches, Get returns null instead of a response, and the contact
                // and address queries never run; callers have to handle null.
                if (!reader.HasRow)
                {
                    return null;
                }

                string cardName = reader.GetValueAsString("CardName");
                int defaultContactId = reader.GetValueAsInteger("DefaultContactId");

                string bpType = reader.GetValueAsString("BpType");
                int groupCode = reader.GetValueAsInteger("GroupCode");
                string currency = reader.GetValueAsString("Currency");
                string federalTaxId = reader.GetValueAsString("FederalTaxId");
                string website = reader.GetValueAsString("Website");
                string email = reader.GetValueAsString("Email");
                int salespersonCode = reader.GetValueAsInteger("SalesPersonCode");
                string remarks = reader.GetValueAsString("Remarks");
                string phone1 = reader.GetValueAsString("Phone1");
                string phone2 = reader.GetValueAsString("Phone2");
                string fax = reader.GetValueAsString("Fax");
                string mobile = reader.GetValueAsString("Mobile");

                Dictionary<int, bool> properties = new Dictionary<int, bool>();

                // Keys run from 1 to 64, matching the column suffix, e.g. QryGroup5 is stored
                // under key 5. Each key is added once, so Dictionary.Add never meets a duplicate.
                for (var p = 1; p <= 64; p++)
                {
                    properties.Add(p,reader.GetValueAsBoolean(string.Format("QryGroup{0}",p)));
                }

                var udfValues = new List<UdfValue>();
                // Produces one UdfValue per OCRD UDF from the single row. Values are set on the
                // object Clone returns, so the dictionary entries remain untouched templates.
                foreach (var udfDefinition in businessPartnerUdfValues)
                {
                    var definition = udfDefinition.Value.Clone();

                    // udfKey is stored in the DataLayer as "U_+Alias"
                    string udfKey = "U_" + udfDefinition.Value.Alias;

                    // get the value from the recrord based on the type
                    switch (udfDefinition.Value.Type)
                    {
                        case UdfType.Text:
                        case UdfType.EmployeeId:   
                            definition.ValueAsString = reader.GetValueAsString(udfKey);
                            break;
                        case UdfType.Integer:
                            definition.ValueAsInteger = reader.GetValueAsInteger(udfKey);
                            break;
                        case UdfType.Float:
                            definition.ValueAsDouble = reader.GetValueAsDouble(udfKey);
                            break;
                        case UdfType.DateTime:
                            definition.ValueAsDateTime = reader.GetValueAsDateTime(udfKey);
                            break;
                        default:
                            // An unlisted UDF type throws ArgumentOutOfRangeException, and Get
                            // fails before any contacts or addresses are read.
                            throw new ArgumentOutOfRangeException();
                    }

                    definition.RelatedTableDisplayValue = reader.GetValueAsString(udfKey + "_RELATEDVALUE");

                    udfValues.Add(definition);
                }

                // The card code comes from the request rather than from the row; the contact query
                // below reads it back from here.
                businessPartner.CardCode = request.CardCode;
                businessPartner.CardName = cardName;
                businessPartner.ContactCode = defaultContactId;

                // Codes C, L and S, compared case-insensitively, map to customer, lead and vendor.
                // Any other code leaves BpType at the value the transport object was created with.
                switch (bpType.ToUpperInvariant())
                {
                    case "C":
                        businessPartner.BpType =  BusinessPartnerType.Customer;
                        break;
                    case "L":
                        businessPartner.BpType = BusinessPartnerType.Lead;
                        break;
                    case "S":
                        businessPartner.BpType = BusinessPartnerType.Vendor;
                        break;
                }

                businessPartner.Group = groupCode;
                businessPartner.Currency = currency;
                businessPartner.FederalTaxId = federalTaxId;
                businessPartner.Website = website;
                businessPartner.Email = email;
                businessPartner.SalespersonCode = salespersonCode;
                businessPartner.Remarks = remarks;
                businessPartner.Phone1 = phone1;
                businessPartner.Phone2 = phone2;
                businessPartner.Fax = fax;
                businessPartner.Mobile = mobile;
                businessPartner.UdfValues = udfValues;
                businessPartner.Database = request.DatabaseToWorkWith;
                businessPartner.Properties = properties;

            }

            // Get the contacts
            businessPartner.Contacts = GetBusinessPartnerContactPersons(businessPartner.CardCode, businessPartner.CardName, request.DatabaseToWorkWith);

            // Get the addresses
            businessPartner.Address = GetBusinessPartnerAddresses(request.CardCode, request.DatabaseToWorkWith);
            
            return new BusinessPartnerInformationResponse(request.DatabaseToWorkWith, businessPartner);
        }

        /// <summary>
        /// Returns the partner's bill-to (B) and ship-to (S) addresses, marking as default the one
        /// whose name equals OCRD.BillToDef or ShipToDef. If the partner has no address of a type
        /// at all, an empty default entry of that type is appended. Example: rows B "HQ", S "HQ"
        /// and S "Depot", with BillToDef "HQ" and ShipToDef "Depot", give DefaultBill HQ, Ship HQ
        /// and DefaultShip Depot, and nothing is appended.
        /// </summary>
        private List<Address> GetBusinessPartnerAddresses(string cardCode, string database )
        {
            var addresses = new List<Address>();
            // These flags record whether any row of the type was seen, not whether a default
            // matched. A partner with ship-to rows but none equal to ShipToDef therefore gets no
            // empty DefaultShip entry.
            bool defaultBillToAddressFound = false;
            bool defaultShipToAddressFound = false;
            string escapedDatabase = (database ?? string.Empty).Replace("]", "]]");

            var sqlBuilder = _sqlHelper.InitializeSqlBuilder();
            sqlBuilder.AppendFormat("SELECT");
            sqlBuilder.AppendFormat("T0.AdresType              AS AddressType,");
            sqlBuilder.AppendFormat("T0.Address                AS Address,");
            sqlBuilder.AppendFormat("T0.Street                 AS Street,");
            sqlBuilder.AppendFormat("T0.ZipCode                AS ZipCode,");
            sqlBuilder.AppendFormat("T0.City                   AS City,     ");
            sqlBuilder.AppendFormat("T0.State                  AS State,");
            sqlBuilder.AppendFormat("T0.Country                AS Country,");
            sqlBuilder.AppendFormat("T3.BillToDef              AS BillToDef,");
            sqlBuilder.AppendFormat("T3.ShipToDef              AS ShipToDef");
            sqlBuilder.AppendFormat("FROM [{0}].dbo.CRD1 T0",escapedDatabase);
            // The join back to OCRD on the same card code puts the default bill-to and ship-to
            // names on every address row, so each row can be compared on its own.
            sqlBuilder.AppendFormat("LEFT JOIN [{0}].dbo.OCRD T3 ON T0.CardCode = T3.CardCode",escapedDatabase);
            sqlBuilder.AppendFormat("WHERE T0.CardCode = @CardCode");
            sqlBuilder.AppendFormat("AND(");
            sqlBuilder.AppendFormat("T0.AdresType = 'B'");
            sqlBuilder.AppendFormat("OR ");
            sqlBuilder.AppendFormat("T0.AdresType = 'S')");

            DataLayerCommand command =new DataLayerCommand(sqlBuilder.ToString());

            command.AddParameter("@CardCode", cardCode);
            using (var reader = _dataLayerInstance.GetRecords(command))
            {
                foreach (var row in reader.Rows)
                {
                    string key = row.GetValueAsString("AddressType");
                    string defaultBillTo = row.GetValueAsString("BillToDef");
                    string defaultShipTo = row.GetValueAsString("ShipToDef");
                    string address = row.GetValueAsString("Address");
                    // This initial value survives only when the type code matches neither case
                    // below.
                    AddressType addressType = AddressType.DefaultBill;

                    switch (key.ToUpperInvariant())
                    {
                        case "S":
                            // Check if it is the default shipto address
                            if (address == defaultShipTo)
                            {
                                addressType = AddressType.DefaultShip;
                            }
                            else
                            {
                                addressType = AddressType.Ship;
                            }

                            defaultShipToAddressFound = true;
                            break;
                        case "B":
                            // Check if it is default billto addedss
                            if (address == defaultBillTo)
                            {
                                addressType = AddressType.DefaultBill;
                            }
                            else
                            {
                                addressType = AddressType.Bill;
                            }

                            defaultBillToAddressFound = true;

                            break;
                    }

                    string street = row.GetValueAsString("Street");
                    string zipCode = row.GetValueAsString("ZipCode");
                    string city = row.GetValueAsString("City");
                    string state = row.GetValueAsString("State");
                    string country = row.GetValueAsString("Country");

                    // The seventh and ninth constructor arguments are passed as empty strings for
                    // every address read here.
                    addresses.Add(new Address(addressType, address,street,zipCode, city,state,string.Empty,country,string.Empty));
                }
            }

            // The placeholders are added after the loop, so they always come after the real
            // addresses in the list.
            if (defaultBillToAddressFound == false)
            {
                addresses.Add(new Address(AddressType.DefaultBill, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty));    
            }
           
            if(defaultShipToAddressFound ==false)
            {
                addresses.Add(new Address(AddressType.DefaultShip, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty));  
            }

            return addresses;
        }

        /// <summary>
        /// Returns one ContactPersonTransportObject per OCPR row of the card code. Each carries the
        /// database, card code and card name passed in, plus its own OCPR UDF values. A partner
        /// with no contacts yields an empty list.
        /// </summary>
        private List<ContactPersonTransportObject> GetBusinessPartnerContactPersons(string cardCode, string cardName, string database)
        {
            var contacts = new List<ContactPersonTransportObject>();

           // Get udf's for contact persons
            Dictionary<string, UdfValue> contactPersonUdfValues = new Dictionary<string, UdfValue>();
            // This fragment goes right after ContactCode, so when it holds columns it must end
            // with a comma; the dictionary fills with the OCPR UDFs read back per row.
            string udfSql = _udfController.GetUdfSqlForDbAndTable(new UdfsRequest(database,"OCPR"), contactPersonUdfValues, false, "T0");
            string escapedDatabase = (database ?? string.Empty).Replace("]", "]]");

            var sqlBuilder = _sqlHelper.InitializeSqlBuilder();
            sqlBuilder.AppendFormat("SELECT ");
            sqlBuilder.AppendFormat("T0.CntctCode              AS ContactCode,");
            sqlBuilder.AppendFormat(udfSql);
            sqlBuilder.AppendFormat("T0.Name                   AS ContactName,");
            sqlBuilder.AppendFormat("T0.Position               AS position,");
            sqlBuilder.AppendFormat("T0.Gender                 AS Gender,");
            sqlBuilder.AppendFormat("T0.E_MailL                AS EmailAddress,");
            sqlBuilder.AppendFormat("T0.Tel1                   AS Phone1,");
            sqlBuilder.AppendFormat("T0.Tel2                   AS Phone2,");
            sqlBuilder.AppendFormat("T0.Fax                    AS Fax,");
            sqlBuilder.AppendFormat("T0.Cellolar               AS Mobile");
            sqlBuilder.AppendFormat("FROM [{0}].dbo.OCPR T0",escapedDatabase);
            sqlBuilder.AppendFormat("WHERE T0.CardCode = @CardCode");

            DataLayerCommand command = new DataLayerCommand(sqlBuilder.ToString());
            
            command.AddParameter("@CardCode", cardCode);

            // Each row of the reader becomes one contact; the reader is disposed once the loop
            // ends.
            using (var reader = _dataLayerInstance.GetRecords(command))
            {
                foreach (var row in reader.Rows)
                {
                    var contact = new ContactPersonTransportObject();

                    int contactCode = row.GetValueAsInteger("ContactCode");
                    string contactName = row.GetValueAsString("ContactName");
                    string position = row.GetValueAsString("position");

                    string gender = row.GetValueAsString("Gender");
                    // Codes M and F, in any case, map to Male and Female; every other value,
                    // including empty, stays NotSpecified.
                    Gender bbgender = Gender.NotSpecified;
                    switch (gender.ToUpperInvariant())
                    {
                        case "M" :
                            bbgender = Gender.Male;
                            break;
                        case "F" :
                            bbgender = Gender.Female;
                            break;
                    }
                    
                    string email = row.GetValueAsString("EmailAddress");
                    string phone1 = row.GetValueAsString("Phone1");
                    string phone2 = row.GetValueAsString("Phone2");
                    string fax = row.GetValueAsString("Fax");
                    string mobile = row.GetValueAsString("Mobile");

                    var udfValues = new List<UdfValue>();
                    // Works per contact like the partner-level loop: values go onto the object
                    // Clone returns, keyed by U_ plus the alias.
                    foreach (var udfDefinition in contactPersonUdfValues)
                    {
                        var definition = udfDefinition.Value.Clone();

                        // udfKey is stored in the DataLayer as "U_+Alias"
                        string udfKey ="U_" + udfDefinition.Value.Alias;

                        // get the value from the recrord based on the type
                        switch (udfDefinition.Value.Type)
                        {
                            case UdfType.Text:
                            case UdfType.EmployeeId:   
                                definition.ValueAsString = row.GetValueAsString(udfKey);
                                break;
                            case UdfType.Integer:
                                definition.ValueAsInteger = row.GetValueAsInteger(udfKey);
                                break;
                            case UdfType.Float:
                                definition.ValueAsDouble = row.GetValueAsDouble(udfKey);
                                break;
                            case UdfType.DateTime:
                                definition.ValueAsDateTime = row.GetValueAsDateTime(udfKey);
                                break;
                            default:
                                // An unlisted UDF type throws ArgumentOutOfRangeException here,
                                // which also fails the surrounding Get.
                                throw new ArgumentOutOfRangeException();
                        }

                        definition.RelatedTableDisplayValue = row.GetValueAsString(udfKey + "_RELATEDVALUE");

                        udfValues.Add(definition);
                    }

                    // Add info
                    contact.Database = database;
                    // The card code and name are copied from the parameters, not read from OCPR,
                    // so every contact shows the partner values passed in.
                    contact.CardCode = cardCode;
                    contact.CardName = cardName;

                    contact.ContactCode = contactCode;
                    contact.ContactName = contactName;
                    contact.Position = position;
                    contact.Gender = bbgender;
                    contact.EmailAddress = email;
                    contact.Phone1 = phone1;
                    contact.Phone2 = phone2;
                    contact.Fax = fax;
                    contact.Mobile = mobile;
                    contact.UdfValues = udfValues;

                    contacts.Add(contact);
                }
            }

            return contacts;
        }
        #endregion

        #region IController<BusinessPartnerInformationRequest> Members
       /// <summary>
        /// Adds the business information
       /// </summary>
        public IResponse Add(HeaderPacket headerPacket, ISingleDatabaseRequest request)
        {
            // Throws InvalidCastException unless the request is a NewBusinessPartnerRequest, even
            // though the signature accepts any single-database request.
            var newBusinessPartnerRequest = (NewBusinessPartnerRequest)request;
            var connectionInformation = SubscriptionController.GetConnectionInformationFromRequestAndDatabase(headerPacket,newBusinessPartnerRequest.DatabaseToWorkWith);

            // The DI API call returns the card code of the created partner, which is the only
            // value the response passes back to the caller.
            string cardCode = DiApiWorkerController.Instance.AddBusinessPartner(connectionInformation, newBusinessPartnerRequest.BusinessPartnerTransportObject);
                
            return new NewBusinessPartnerResponse(newBusinessPartnerRequest.DatabaseToWorkWith, cardCode);
        }

        /// <summary>
        /// Updates the specified request.
        /// </summary>
        public IResponse Update(HeaderPacket headerPacket, ISingleDatabaseRequest request)
        {
            // Throws InvalidCastException unless the request is a BpUpdateRequest.
            var businessPertnerRequest = (BpUpdateRequest)request;
            var connectionInformation = SubscriptionController.GetConnectionInformationFromRequestAndDatabase(headerPacket, businessPertnerRequest.DatabaseToWorkWith);

            DiApiWorkerController.Instance.UpdateBusinessPartner(connectionInformation, businessPertnerRequest.BusinessPartnerTransportObject);

            // The response echoes the card code from the submitted transport object; nothing is
            // read back from the database after the update.
            return new UpdateBusinessPartnerResponse(businessPertnerRequest.BusinessPartnerTransportObject.CardCode, businessPertnerRequest.DatabaseToWorkWith);
        }
        #endregion
     #endregion
    }
}
