/*
 * Finds business partners in one or more company databases whose e-mail, phones, contact persons,
 * codes or addresses match a search term. Each match carries its contacts, default addresses,
 * open-document counts, tracking counts, property flags and any requested user-defined field
 * values. Get checks the request and calls GetMatch once per database; every call appends to one
 * shared list, which is cut to 200 entries. GetMatch builds the UDF column fragment, then the main
 * query from GetMatchSql, and for each partner row it runs a contact-person query and an address
 * query. The UDF helpers fill dictionaries of value templates whose keys must equal the column
 * aliases they emit, because rows are later read back by those keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Text;
using Elderix.Utilities;
using Common.Interfaces.Model;
using Common.Logging;
using Common.Model;
using Connector.Web.Shared.Model;
using JetBrains.Annotations;
using Microsoft.Practices.ServiceLocation;
using SBO.DataAccess;
using ServerComponent.Shared.Model;
using ServerComponent.Worker.Model;

namespace ServerComponent.Worker.Control
{
    /// <summary>
    /// Serves business partner match requests. Every query it builds runs through the data layer
    /// instance passed to the constructor, and no per-request state is kept in fields.
    /// </summary>
    [UsedImplicitly]
    public class BusinessPartnerMatchController : IDataGetController<BusinessPartnerMatchRequest, BusinessPartnerMatchResponse>
    {
        /// <summary>
        /// Runs every query and is also handed to all three helpers below.
        /// </summary>
        private readonly IDataLayerInstance _dataLayerInstance;
        /// <summary>
        /// Supplies the SqlBuilder instances that hold the match, contact and address queries.
        /// </summary>
        private readonly SqlHelper _sqlHelper;
        /// <summary>
        /// Asked, for each partner row, how many SQL reports a database offers; a non-zero count
        /// sets the match's enabled flag.
        /// </summary>
        private readonly UniversalFunctionSqlReportController _universalFunctionSqlReportController;
        /// <summary>
        /// Returns UDF metadata per database and table, keyed by upper-case field name. It decides
        /// how each requested UDF column is selected and read back.
        /// </summary>
        private readonly GetUdfControllerLegacy _udfController;

        /// <summary>
        /// All helpers are built from the one data layer instance, so they and this class query the
        /// same source.
        /// </summary>
        public BusinessPartnerMatchController(IDataLayerInstance dataLayerInstance)
        {
            _dataLayerInstance = dataLayerInstance;
            _sqlHelper = new SqlHelper(dataLayerInstance);
            _universalFunctionSqlReportController = new UniversalFunctionSqlReportController(_dataLayerInstance);
            _udfController = new GetUdfControllerLegacy(dataLayerInstance);
        }

        /// <summary>
        /// Returns an empty match list, not an error, when the search term is empty, when the
        /// filter is null, or when the filter allows none of customers, leads and suppliers.
        /// Otherwise each database in DatabasesToGetDataFrom is searched in order into one list,
        /// and only the first 200 entries are kept. With three databases each yielding its TOP 100,
        /// 300 rows are gathered and the third database's rows are dropped. FromWindow is echoed
        /// back unchanged in every case.
        /// </summary>
        public BusinessPartnerMatchResponse Get(HeaderPacket header, BusinessPartnerMatchRequest request)
        {
            if (string.IsNullOrEmpty(request.SearchTerm))
            {
                return new BusinessPartnerMatchResponse(new List<BusinessPartnerMatch>(), request.FromWindow);
            }

            // Null UDF lists become empty so the helpers can read Count without null checks; this
            // writes back into the request object.
            if (request.BpUdfs == null)
            {
                request.BpUdfs = new List<UdfRequest>();
            }

            if (request.BpContactUdfs == null)
            {
                request.BpContactUdfs = new List<UdfRequest>();
            }

            var filter = request.Filter;

            if (filter == null)
            {
                return new BusinessPartnerMatchResponse(new List<BusinessPartnerMatch>(), request.FromWindow);
            }

            // With no partner type enabled, the WHERE clause would allow only the placeholder type
            // and no row could match, so returning here skips the queries.
            if (!filter.Customers && !filter.Leads && !filter.Suppliers)
            {
                return new BusinessPartnerMatchResponse(new List<BusinessPartnerMatch>(), request.FromWindow);
            }

            var result = new List<BusinessPartnerMatch>();

            // Each call appends to result; an exception in one database ends the whole request and
            // the rows already found are not returned.
            foreach (var database in request.DatabasesToGetDataFrom)
            {
                GetMatch(
                    request,
                    filter,
                    database,
                    result);
            }

            // Take(200) limits the combined list, while each database's query is already capped at
            // TOP 100 rows.
            return new BusinessPartnerMatchResponse(
                result
                    .Take(200)
                    .ToList(),
                request.FromWindow);
        }

        /// <summary>
        /// Runs the match query for one database and turns every returned partner row into a
        /// BusinessPartnerMatch appended to result. For each row it also runs a contact-person
        /// query, an address query and a report count, so one database costs up to three extra
        /// round trips for each of up to 100 rows. The search term serves as e-mail, phone or
        /// keyword depending on SearchType.
        /// </summary>
        private void GetMatch([NotNull] BusinessPartnerMatchRequest businessPartnerMatchRequest, [NotNull] InformationRequestFilter filter, [NotNull] string database, [NotNull] List<BusinessPartnerMatch> result)
        {
            var emailToFind = businessPartnerMatchRequest.SearchTerm;

            ContactPerson foundContact = null;

            // GetBpUdfSql fills this with one value template per requested partner UDF, keyed by
            // the column name the main query will return.
            var foundBpUdfs = new Dictionary<string, UdfValue>();
            var bpUdfSql = GetBpUdfSql(businessPartnerMatchRequest, database, foundBpUdfs);

            var searchType = businessPartnerMatchRequest.SearchType;

            // @EmailToFind always carries the search term, while @SearchKeyword decides whether
            // the keyword branch of the WHERE clause takes part.
            var sqlCommand = new DataLayerCommand(GetMatchSql(filter, database, bpUdfSql, searchType).ToString());
            sqlCommand.AddParameter("@EmailGuid", businessPartnerMatchRequest.EmailGuid);
            sqlCommand.AddParameter("@EmailToFind", emailToFind);

            // Email mode passes an empty keyword, so the keyword branch's UPPER(@SearchKeyword) <>
            // '' test is false and only e-mail, contact phone and contact name matches count.
            // Keyword mode passes the term in both parameters, so both branches apply. Any other
            // search type throws before a query runs.
            switch (searchType)
            {
                case SearchType.Email:
                    sqlCommand.AddParameter("@SearchKeyword", "");
                    break;
                case SearchType.Keyword:
                    sqlCommand.AddParameter("@SearchKeyword", emailToFind);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            IDataLayerReader reader;

            try
            {
                reader = _dataLayerInstance.GetRecords(sqlCommand);
            }
            catch (Exception exception)
            {
                // On failure, the SQL text with its parameter declarations and the exception are
                // logged as an error. ExceptionDispatchInfo then rethrows the original exception
                // with its stack trace kept.
                var exceptionDispatchInfo = ExceptionDispatchInfo.Capture(exception);
                var message = $"Could not execute SQL: {sqlCommand.CommandTextWithParameterDeclaration} : {exception}";
                ServiceLocator.Current.GetInstance<ILogController>().LogMessage(message, LogEntryType.Error);
                exceptionDispatchInfo.Throw();
                // C# flow analysis does not know that Throw never returns; this statement ends the
                // catch so reader counts as assigned below.
                throw;
            }

            // Disposing the reader ends the main result set once every partner row has been
            // processed, and also when a row throws.
            using (var recordSet = reader)
            {
                foreach (IDataLayerReaderRow row in recordSet.Rows)
                {
                    
                    // Reset for every partner, so a contact matched for the previous partner is
                    // never carried over.
                    foundContact = null;
                    var cardCode = row.GetValueAsString("CardCode");
                    var name = row.GetValueAsString("CardName");

                    var bpType = row.GetValueAsString("CardType");
                    var bpContactPerson = row.GetValueAsString("CntctPrsn");
                    var bpGroup = row.GetValueAsString("GroupName");
                    var bpAssignedSalesEmployee = row.GetValueAsInteger("SlpCode");
                    var federalTaxId = row.GetValueAsString("FederalTaxId");

                    // Card types are mapped case-sensitively here; any value other than C, L or S
                    // throws before contacts or addresses are loaded.
                    var type = bpType switch
                    {
                        "C" => BusinessPartnerType.Customer,
                        "L" => BusinessPartnerType.Lead,
                        "S" => BusinessPartnerType.Supplier,
                        _ => throw new ArgumentException()
                    };

                    // Comes from frozenFor, which the main query aliases as Inactive.
                    var inactive = row.GetValueAsBoolean("Inactive");

                    // EmailTracked counts tracking rows for this card code, and MyEmailTracked
                    // counts rows carrying the request's e-mail GUID; both are subqueries in
                    // GetMatchSql.
                    var emailTracked = row.GetValueAsInteger("EmailTracked");
                    var myEmailTracked = row.GetValueAsInteger("MyEmailTracked");

                    var phone1 = row.GetValueAsString("Phone1");
                    var phone2 = row.GetValueAsString("Phone2");
                    var fax = row.GetValueAsString("Fax");
                    var mobile = row.GetValueAsString("Mobile");
                    var internetshop = row.GetValueAsString("IntrntSite");
                    var email = row.GetValueAsString("E_Mail");

                    var balance = row.GetValueAsDouble("Balance");
                    var balanceFc = row.GetValueAsDouble("BalanceFC");
                    var currency = row.GetValueAsString("Currency");
                    var remarks = row.GetValueAsString("Remarks");
                    var companyName = row.GetValueAsString("CompanyName");
                    var localCurrency = row.GetValueAsString("LocalCurrency");

                    // The contact UDF fragment and its templates are rebuilt for every partner
                    // row, and the metadata lookup inside runs again each time.
                    var foundContactUdfs = new Dictionary<string, UdfValue>();
                    var contactUdfSql = GetContactUdfSql(businessPartnerMatchRequest, database, foundContactUdfs);

                    var contactPersons = new List<ContactPerson>();

                    // Selects the active contact persons of this card code, with any requested
                    // contact UDF columns first. The aliases given here are the names read back in
                    // the loop below.
                    var sqlBuilder = _sqlHelper.InitializeSqlBuilder();

                    sqlBuilder.AppendFormat("SELECT ");
                    sqlBuilder.AppendFormat(contactUdfSql.ToString());
                    sqlBuilder.AppendFormat("T0.CntctCode AS ContactPersonCode,");
                    sqlBuilder.AppendFormat("T0.Name AS ContactPersonName,");
                    sqlBuilder.AppendFormat("T0.Title AS ContactPersonSalutation,");
                    sqlBuilder.AppendFormat("T0.Position AS ContactPersonPosition,");
                    sqlBuilder.AppendFormat("T0.Tel1 AS ContactPersonPhone1,");
                    sqlBuilder.AppendFormat("T0.Tel2 AS ContactPersonPhone2,");
                    sqlBuilder.AppendFormat("T0.Gender AS ContactPersonGender,");
                    sqlBuilder.AppendFormat("T0.Cellolar AS ContactPersonMobile,");
                    sqlBuilder.AppendFormat("T0.E_MailL AS ContactEmail");
                    // The database name is escaped for the brackets; the card code travels as a
                    // parameter.
                    sqlBuilder.AppendFormat("FROM [{0}].dbo.OCPR T0 WHERE T0.CardCode = @CardCode AND T0.Active = 'Y'", EscapeIdentifier(database));

                    var contactSqlCommand = new DataLayerCommand(sqlBuilder.ToString());
                    contactSqlCommand.AddParameter("@EmailToFind", emailToFind);
                    contactSqlCommand.AddParameter("@CardCode", cardCode);

                    IDataLayerReader contactPersonReader;

                    try
                    {
                        contactPersonReader = _dataLayerInstance.GetRecords(contactSqlCommand);
                    }
                    catch (Exception exception)
                    {
                        // Same logging and rethrow as for the main query, here with the contact
                        // query text.
                        var exceptionDispatchInfo = ExceptionDispatchInfo.Capture(exception);
                        var message = $"Could not execute SQL: {contactSqlCommand.CommandTextWithParameterDeclaration} : {exception}";
                        ServiceLocator.Current.GetInstance<ILogController>().LogMessage(message, LogEntryType.Error);
                        exceptionDispatchInfo.Throw();
                        throw;
                    }

                    // Each contact row becomes a ContactPerson. The first one matching the search
                    // term becomes foundContact and goes to the front of contactPersons.
                    using (var contactPersonRecordSet = contactPersonReader)
                    {
                        foreach (IDataLayerReaderRow contactPersonsRow in contactPersonRecordSet.Rows)
                        {
                            
                            // Only M and F map to a gender; anything else, including an empty
                            // value, stays NA.
                            var contactPersonGender = Gender.NA;

                            switch (contactPersonsRow.GetValueAsString("ContactPersonGender"))
                            {
                                case "M":
                                    contactPersonGender = Gender.Male;
                                    break;
                                case "F":
                                    contactPersonGender = Gender.Female;
                                    break;
                            }

                            var contactPersonEmail = contactPersonsRow.GetValueAsString("ContactEmail");
                            var contactPersonName = contactPersonsRow.GetValueAsString("ContactPersonName");
                            var contactPersonCode = contactPersonsRow.GetValueAsInteger("ContactPersonCode");
                            var contactPersonSalutation = contactPersonsRow.GetValueAsString("ContactPersonSalutation");
                            var contactPersonPosition = contactPersonsRow.GetValueAsString("ContactPersonPosition");
                            var contactPersonPhone1 = contactPersonsRow.GetValueAsString("ContactPersonPhone1");
                            var contactPersonPhone2 = contactPersonsRow.GetValueAsString("ContactPersonPhone2");
                            var contactPersonMobile = contactPersonsRow.GetValueAsString("ContactPersonMobile");

                            // Only non-empty numbers are listed, in the order phone, phone 2,
                            // mobile, so a contact with just a mobile gets a one-entry list.
                            var contactPersonsNumbers = new List<ContactNumbers>();

                            if (!string.IsNullOrEmpty(contactPersonPhone1))
                            {
                                contactPersonsNumbers.Add(new ContactNumbers(contactPersonPhone1, PhoneType.Phone));
                            }

                            if (!string.IsNullOrEmpty(contactPersonPhone2))
                            {
                                contactPersonsNumbers.Add(new ContactNumbers(contactPersonPhone2, PhoneType.Phone2));
                            }

                            if (!string.IsNullOrEmpty(contactPersonMobile))
                            {
                                contactPersonsNumbers.Add(new ContactNumbers(contactPersonMobile, PhoneType.Mobile));
                            }

                            var contactUdfValues = new List<IUdfValue>();

                            // A clone of each template from GetContactUdfSql is filled from the
                            // column named by its key, which is the CONTACT_ alias rather than the
                            // raw field name. A UDF type outside the listed cases throws.
                            foreach (var contactUdf in foundContactUdfs)
                            {
                                var udfValue = contactUdf.Value.Clone();

                                switch (contactUdf.Value.Type)
                                {
                                    case UdfType.Text:
                                    case UdfType.LongText:
                                        udfValue.ValueAsString = contactPersonsRow.GetValueAsString(contactUdf.Key);
                                        break;
                                    case UdfType.Integer:
                                        udfValue.ValueAsInteger = contactPersonsRow.GetValueAsInteger(contactUdf.Key);
                                        break;
                                    case UdfType.Float:
                                        udfValue.ValueAsDouble = contactPersonsRow.GetValueAsDouble(contactUdf.Key);
                                        break;
                                    case UdfType.Date:
                                        udfValue.ValueAsDateTime = contactPersonsRow.GetValueAsDateTime(contactUdf.Key);
                                        break;
                                    default:
                                        throw new ArgumentOutOfRangeException();
                                }

                                // Reads the companion column emitted by GetContactUdfSql; for
                                // field U_Region this is CONTACT_U_REGION_RELATEDVALUE.
                                udfValue.RelatedTableDisplayValue = contactPersonsRow.GetValueAsString(contactUdf.Key + "_RELATEDVALUE");

                                contactUdfValues.Add(udfValue);
                            }

                            var contactPerson = new ContactPerson(
                                contactPersonCode,
                                contactPersonName,
                                contactPersonGender,
                                contactPersonSalutation,
                                contactPersonPosition,
                                contactPersonsNumbers,
                                contactUdfValues,
                                contactPersonEmail);

                            // Only the first matching contact is taken; later matches for the same
                            // partner are ignored.
                            if (foundContact == null)
                            {
                                switch (searchType)
                                {
                                    case SearchType.Email:
                                        if (!string.IsNullOrWhiteSpace(emailToFind) && (contactPersonEmail.ToUpperInvariant() == emailToFind.ToUpperInvariant() || contactPersonPhone1.ToUpperInvariant() == emailToFind.ToUpperInvariant()))
                                        {
                                            foundContact = contactPerson;
                                        }

                                        break;
                                    case SearchType.Keyword:
                                        // Keyword mode uses a case-insensitive substring match on
                                        // e-mail, both phones, mobile and name; the term "smi"
                                        // matches a contact named "Smith".
                                        if (!string.IsNullOrWhiteSpace(emailToFind))
                                        {
                                            if (contactPersonEmail.ToUpperInvariant().Contains(emailToFind.ToUpperInvariant())
                                                || contactPersonPhone1.ToUpperInvariant().Contains(emailToFind.ToUpperInvariant())
                                                || contactPersonPhone2.ToUpperInvariant().Contains(emailToFind.ToUpperInvariant())
                                                || contactPersonMobile.ToUpperInvariant().Contains(emailToFind.ToUpperInvariant())
                                                || contactPersonName.ToUpperInvariant().Contains(emailToFind.ToUpperInvariant()))
                                            {
                                                foundContact = contactPerson;
                                            }
                                        }

                                        break;
                                }
                            }

                            // This reference comparison is true only for the contact matched in
                            // this iteration, which is inserted at index 0. Every other contact is
                            // appended in query order.
                            if (foundContact == contactPerson)
                            {
                                contactPersons.Insert(0, contactPerson);
                            }
                            else
                            {
                                contactPersons.Add(contactPerson);
                            }
                        }
                    }

                    // If didn't find by email, then use the default contact person
                    if (foundContact == null)
                    {
                        // The default contact is found by a case-insensitive name match against
                        // CntctPrsn. It keeps its place in contactPersons instead of moving to the
                        // front, and foundContact stays null if no name matches.
                        foundContact = contactPersons.FirstOrDefault(x => x.Name.ToUpperInvariant() == bpContactPerson.ToUpperInvariant());
                    }

                    // Maps property numbers 1 to 64 to the QryGroup1 to QryGroup64 flags, which
                    // GetMatchSql always selects.
                    var inventoryGroups = new Dictionary<int, bool>();

                    for (var i = 1; i <= 64; i++)
                    {
                        inventoryGroups.Add(i, row.GetValueAsBoolean($"QryGroup{i}"));
                    }

                    // Same order as for contacts, with fax added last; empty numbers are skipped.
                    var businessPartnerNumbers = new List<ContactNumbers>();

                    if (!string.IsNullOrEmpty(phone1))
                    {
                        businessPartnerNumbers.Add(new ContactNumbers(phone1, PhoneType.Phone));
                    }

                    if (!string.IsNullOrEmpty(phone2))
                    {
                        businessPartnerNumbers.Add(new ContactNumbers(phone2, PhoneType.Phone2));
                    }

                    if (!string.IsNullOrEmpty(mobile))
                    {
                        businessPartnerNumbers.Add(new ContactNumbers(mobile, PhoneType.Mobile));
                    }

                    if (!string.IsNullOrEmpty(fax))
                    {
                        businessPartnerNumbers.Add(new ContactNumbers(fax, PhoneType.Fax));
                    }

                    var foundBpUdfValues = new List<IUdfValue>();

                    // A clone of each partner UDF template is filled from the row column named by
                    // its key, which is the field name as requested. Both that column and its
                    // _RELATEDVALUE companion come from GetBpUdfSql.
                    foreach (var foundBpUdf in foundBpUdfs)
                    {
                        var udfValue = foundBpUdf.Value.Clone();

                        switch (foundBpUdf.Value.Type)
                        {
                            case UdfType.Text:
                            case UdfType.LongText:
                                udfValue.ValueAsString = row.GetValueAsString(foundBpUdf.Key);
                                break;
                            case UdfType.Integer:
                                udfValue.ValueAsInteger = row.GetValueAsInteger(foundBpUdf.Key);
                                break;
                            case UdfType.Float:
                                udfValue.ValueAsDouble = row.GetValueAsDouble(foundBpUdf.Key);
                                break;
                            case UdfType.Date:
                                udfValue.ValueAsDateTime = row.GetValueAsDateTime(foundBpUdf.Key);
                                break;
                            default:
                                throw new ArgumentOutOfRangeException();
                        }

                        udfValue.RelatedTableDisplayValue = row.GetValueAsString(foundBpUdf.Key + "_RELATEDVALUE");

                        foundBpUdfValues.Add(udfValue);
                    }

                    // Loads only the default bill-to and ship-to addresses, with one query per
                    // partner row.
                    var businessPartnerAddresses = GetBpAddresses(database, cardCode);

                    Dictionary<ObjectType, int> objects;

                    // Which open-document counts a match carries depends on its type. Every count
                    // column exists in the row even when the filter disabled it, in which case it
                    // holds 0.
                    switch (bpType.ToUpperInvariant())
                    {
                        // Leads get quotations, orders, opportunities and activities.
                        case "L":
                            objects = new Dictionary<ObjectType, int>
                            {
                                {
                                    ObjectType.SalesQuotation, row.GetValueAsInteger("OpenSalesQuotation")
                                },
                                {
                                    ObjectType.SalesOrder, row.GetValueAsInteger("OpenSalesOrder")
                                },
                                {
                                    ObjectType.SalesOpportunity, row.GetValueAsInteger("OpenSalesOpportunity")
                                },
                                {
                                    ObjectType.GeneralActivity, row.GetValueAsInteger("OpenActivity")
                                }
                            };

                            break;
                        
                        // Customers get the lead set plus open invoices and service calls.
                        case "C":

                            objects = new Dictionary<ObjectType, int>
                            {
                                {
                                    ObjectType.SalesQuotation, row.GetValueAsInteger("OpenSalesQuotation")
                                },
                                {
                                    ObjectType.SalesOrder, row.GetValueAsInteger("OpenSalesOrder")
                                },
                                {
                                    ObjectType.SalesInvoice, row.GetValueAsInteger("OpenSalesInvoice")
                                },
                                {
                                    ObjectType.SalesOpportunity, row.GetValueAsInteger("OpenSalesOpportunity")
                                },
                                {
                                    ObjectType.GeneralActivity, row.GetValueAsInteger("OpenActivity")
                                },
                                {
                                    ObjectType.ServiceCall, row.GetValueAsInteger("OpenServiceCall")
                                }
                            };

                            break;

                        // Suppliers get purchase quotations, orders and invoices, plus activities.
                        case "S":
                            objects = new Dictionary<ObjectType, int>
                            {
                                {
                                    ObjectType.PurchaseQuotation, row.GetValueAsInteger("OpenPurchaseQuotation")
                                },
                                {
                                    ObjectType.PurchaseOrder, row.GetValueAsInteger("OpenPurchaseOrder")
                                },
                                {
                                    ObjectType.PurchaseInvoice, row.GetValueAsInteger("OpenPurchaseInvoice")
                                },
                                {
                                    ObjectType.GeneralActivity, row.GetValueAsInteger("OpenActivity")
                                }
                            };

                            break;
                        
                        default:
                            throw new ServerException($"Unknown CardType: {bpType}", "0", database);
                    }

                    // True when the database offers at least one SQL report; this is asked again
                    // for every row of the same database.
                    var enabled = _universalFunctionSqlReportController.GetAvailableSqlReportsCount(database) != 0;

                    result.Add(new BusinessPartnerMatch(database, cardCode, name, type, bpGroup, internetshop, email, balance, balanceFc, currency, businessPartnerNumbers, businessPartnerAddresses, foundContact, contactPersons, objects, emailTracked, myEmailTracked, foundBpUdfValues, bpAssignedSalesEmployee, remarks, federalTaxId, enabled, inventoryGroups, companyName, localCurrency, inactive));
                }
            }
        }

        /// <summary>
        /// Builds the main partner query for one database. The select list holds the requested UDF
        /// columns, partner fields, 64 property flags, company values, tracking counts and one
        /// count column per document kind. Each count column is either a subquery or a literal 0,
        /// as the filter decides, so GetMatch can read every column unconditionally. Contacts are
        /// left-joined so the WHERE clause can test contact e-mail, phones and name. No contact
        /// column is selected, so DISTINCT collapses the duplicate partner rows that several joined
        /// contacts produce, and TOP 100 caps the rows per database.
        /// </summary>
        private SqlBuilder GetMatchSql([NotNull] InformationRequestFilter filter, [NotNull] string database, [NotNull] StringBuilder bpUdfSql, SearchType searchType)
        {
            var sqlBuilder = _sqlHelper.InitializeSqlBuilder();

            // The name is escaped once here, so every format below can place it inside brackets.
            database = EscapeIdentifier(database);

            sqlBuilder.AppendFormat("SELECT DISTINCT TOP 100");
            // The UDF fragment ends each column with a comma, so it can sit before the fixed
            // columns.
            sqlBuilder.AppendFormat(bpUdfSql.ToString());
            sqlBuilder.AppendFormat("T0.CardCode,");
            sqlBuilder.AppendFormat("T0.CardName,");
            sqlBuilder.AppendFormat("T0.CardType,");
            sqlBuilder.AppendFormat("T0.CntctPrsn,");
            sqlBuilder.AppendFormat("T0.Balance,");
            sqlBuilder.AppendFormat("T0.BalanceFC,");
            sqlBuilder.AppendFormat("T0.LicTradNum AS FederalTaxId,");
            sqlBuilder.AppendFormat("T0.Currency,");
            sqlBuilder.AppendFormat("T0.IntrntSite,");
            sqlBuilder.AppendFormat("T0.SlpCode,");
            sqlBuilder.AppendFormat("T0.E_Mail,");
            sqlBuilder.AppendFormat("T0.Phone1,");
            sqlBuilder.AppendFormat("T0.Phone2,");
            sqlBuilder.AppendFormat("T0.Fax,");
            sqlBuilder.AppendFormat("T0.Cellular AS Mobile,");
            sqlBuilder.AppendFormat("T0.frozenFor AS Inactive,");
            // Remarks is cast to NVARCHAR(4000), so longer texts arrive cut to 4000 characters.
            sqlBuilder.AppendFormat("CAST(T0.Free_Text AS NVARCHAR(4000)) AS Remarks,");
            sqlBuilder.AppendFormat("T1.GroupName,");

            // Emits QryGroup1 through QryGroup64, each followed by a comma; the loop in GetMatch
            // reads them back.
            for (var i = 1; i <= 64; i++)
            {
                sqlBuilder.AppendFormat("T0.QryGroup{0},", i);
            }

            // Company name and main currency come from TOP 1 subqueries and repeat on every row of
            // this database.
            sqlBuilder.AppendFormat("(SELECT TOP 1 CompnyName FROM [{0}].dbo.OADM) AS CompanyName,", database);
            sqlBuilder.AppendFormat("(SELECT TOP 1 MainCurncy FROM [{0}].dbo.OADM) AS LocalCurrency,", database);
            // Both counts read the same user table; its table and column names are passed as
            // format arguments, with the @ and U_ prefixes added here. MyEmailTracked does not
            // depend on the partner, so it has the same value on every row.
            sqlBuilder.AppendFormat("(SELECT COUNT(*) FROM [{0}].dbo.[@{1}] TS0 WHERE TS0.U_{2} = T0.CardCode)  AS EmailTracked,", database, "BOY_F3_TRACK", "BOY_BPCODE");
            sqlBuilder.AppendFormat("(SELECT COUNT(*) FROM [{0}].dbo.[@{1}] WHERE U_{2} = @EmailGuid)  AS MyEmailTracked,", database, "BOY_F3_TRACK", "BOY_EMAILGUID");

            // Each document block either counts the partner's open documents or emits 0 under the
            // same alias, which keeps the column set fixed. The CASE limits sales-side counts to
            // non-supplier types, so a lead with open quotations gets its count while a supplier
            // always gets 0.
            if (filter.ArQuotations)
            {
                sqlBuilder.AppendFormat("CASE WHEN T0.CardType <> 'S' THEN (SELECT COUNT(*) FROM [{0}].dbo.OQUT TS0 WHERE TS0.CardCode = T0.CardCode AND TS0.DocStatus = 'O') ELSE 0 END AS OpenSalesQuotation, ", database);
            }
            else
            {
                sqlBuilder.AppendFormat("0 AS OpenSalesQuotation, ");
            }

            if (filter.ApQuotations)
            {
                sqlBuilder.AppendFormat("CASE WHEN T0.CardType = 'S' THEN (SELECT COUNT(*) FROM [{0}].dbo.OPQT TS0 WHERE TS0.CardCode = T0.CardCode AND TS0.DocStatus = 'O') ELSE 0 END AS OpenPurchaseQuotation,", database);
            }
            else
            {
                sqlBuilder.AppendFormat("0 AS OpenPurchaseQuotation, ");
            }

            if (filter.ArOrders)
            {
                sqlBuilder.AppendFormat("CASE WHEN T0.CardType <> 'S' THEN (SELECT COUNT(*) FROM [{0}].dbo.ORDR TS0 WHERE TS0.CardCode = T0.CardCode AND TS0.DocStatus = 'O') ELSE 0 END AS OpenSalesOrder,", database);
            }
            else
            {
                sqlBuilder.AppendFormat("0 AS OpenSalesOrder, ");
            }

            if (filter.ApOrders)
            {
                sqlBuilder.AppendFormat("CASE WHEN T0.CardType = 'S' THEN (SELECT COUNT(*) FROM [{0}].dbo.OPOR TS0 WHERE TS0.CardCode = T0.CardCode AND TS0.DocStatus = 'O') ELSE 0 END AS OpenPurchaseOrder,", database);
            }
            else
            {
                sqlBuilder.AppendFormat("0 AS OpenPurchaseOrder, ");
            }

            // Invoice and service call counts apply only to customers, so leads get 0 even when
            // these filters are enabled.
            if (filter.ArInvoices)
            {
                sqlBuilder.AppendFormat("CASE WHEN T0.CardType = 'C' THEN (SELECT COUNT(*) FROM [{0}].dbo.OINV TS0 WHERE TS0.CardCode = T0.CardCode AND TS0.DocStatus = 'O') ELSE 0 END AS OpenSalesInvoice,", database);
            }
            else
            {
                sqlBuilder.AppendFormat("0 AS OpenSalesInvoice, ");
            }

            if (filter.ApInvoices)
            {
                sqlBuilder.AppendFormat("CASE WHEN T0.CardType = 'S' THEN (SELECT COUNT(*) FROM [{0}].dbo.OPCH TS0 WHERE TS0.CardCode = T0.CardCode AND TS0.DocStatus = 'O') ELSE 0 END AS OpenPurchaseInvoice,", database);
            }
            else
            {
                sqlBuilder.AppendFormat("0 AS OpenPurchaseInvoice, ");
            }

            if (filter.SalesOpportunities)
            {
                sqlBuilder.AppendFormat("CASE WHEN T0.CardType <> 'S' THEN (SELECT COUNT(*) FROM [{0}].dbo.OOPR TS0 WHERE TS0.CardCode = T0.CardCode AND TS0.Status = 'O') ELSE 0 END AS OpenSalesOpportunity,", database);
            }
            else
            {
                sqlBuilder.AppendFormat("0 AS OpenSalesOpportunity, ");
            }

            if (filter.Activities)
            {
                // Activities are counted for every partner type, covering any row not marked
                // closed.
                sqlBuilder.AppendFormat("(SELECT COUNT(*) FROM [{0}].dbo.OCLG TS0 WHERE TS0.CardCode = T0.CardCode AND TS0.Closed <> 'Y') AS OpenActivity,", database);
            }
            else
            {
                sqlBuilder.AppendFormat("0 AS OpenActivity, ");
            }

            if (filter.ServiceCalls)
            {
                sqlBuilder.AppendFormat("CASE WHEN T0.CardType = 'C' THEN (SELECT COUNT(*) FROM [{0}].dbo.OSCL TS0 WHERE TS0.customer = T0.CardCode AND TS0.status <> -1) ELSE 0 END AS OpenServiceCall,", database);
            }
            else
            {
                sqlBuilder.AppendFormat("0 AS OpenServiceCall, ");
            }

            // Every earlier column ends with a comma; this constant column closes the list so that
            // trailing comma is valid SQL.
            sqlBuilder.AppendFormat("0 AS DummyValue");

            sqlBuilder.AppendFormat("FROM [{0}].dbo.OCRD T0", database);
            sqlBuilder.AppendFormat("JOIN [{0}].dbo.OCRG T1 ON T0.GroupCode = T1.GroupCode", database);

            // The contact join differs by mode. Email mode joins contacts whose e-mail or first
            // phone equals the term, and keyword mode also joins contacts whose phones, mobile or
            // name contain it. In both modes the default contact named in CntctPrsn is joined as
            // well, and partners without a matching contact still appear with null contact
            // columns.
            switch (searchType)
            {
                case SearchType.Email:
                    sqlBuilder.AppendFormat("LEFT JOIN [{0}].dbo.OCPR T2 ON T0.CardCode = T2.CardCode AND ((UPPER(T2.E_MailL) = UPPER(@EmailToFind) OR UPPER(T2.Tel1) = UPPER(@EmailToFind) AND UPPER(@EmailToFind) <> '') OR UPPER(T2.Name) = UPPER(T0.CntctPrsn))", database);
                    break;
                case SearchType.Keyword:
                    sqlBuilder.AppendFormat("LEFT JOIN [{0}].dbo.OCPR T2 ON T0.CardCode = T2.CardCode AND ((UPPER(T2.E_MailL) = UPPER(@EmailToFind) OR UPPER(T2.Tel1) LIKE N'%'+UPPER(@EmailToFind)+N'%' OR UPPER(T2.Tel2) LIKE N'%'+UPPER(@EmailToFind)+N'%' OR UPPER(T2.Cellolar) LIKE N'%'+UPPER(@EmailToFind)+N'%' OR UPPER(T2.Name) LIKE N'%'+UPPER(@EmailToFind)+N'%' AND UPPER(@EmailToFind) <> '') OR UPPER(T2.Name) = UPPER(T0.CntctPrsn))", database);
                    break;
            }
            
            // The quoted placeholder keeps the IN list from being empty; with Customers and Leads
            // set, the clause becomes IN ('DUMMY','C','L').
            var allowedBpTypes = new List<string>
            {
                "'DUMMY'"
            };

            if (filter.Customers)
            {
                allowedBpTypes.Add("'C'");
            }

            if (filter.Suppliers)
            {
                allowedBpTypes.Add("'S'");
            }

            if (filter.Leads)
            {
                allowedBpTypes.Add("'L'");
            }

            sqlBuilder.AppendFormat("WHERE T0.CardType IN ({0})", string.Join(",", allowedBpTypes));

            // Two alternative branches, each enabled by a non-empty parameter. The first matches
            // the term against the partner e-mail or contact e-mail exactly, and against contact
            // phones and name by substring. The second matches the keyword against the card code
            // exactly, and against name, phones, e-mail, fax, address, zip code, city and mail
            // address by substring. In email mode @SearchKeyword is empty, so only the first
            // branch can match.
            sqlBuilder.AppendFormat("AND ( ");
            sqlBuilder.AppendFormat("(UPPER(@EmailToFind) <> '' AND (UPPER(T0.E_Mail) = UPPER(@EmailToFind) OR UPPER(T2.E_MailL) = UPPER(@EmailToFind)  OR UPPER(T2.Tel1) LIKE N'%'+UPPER(@EmailToFind)+N'%' OR UPPER(T2.Tel2) LIKE N'%'+UPPER(@EmailToFind)+N'%' OR UPPER(T2.Cellolar) LIKE N'%'+UPPER(@EmailToFind)+N'%' OR UPPER(T2.Name) LIKE N'%'+UPPER(@EmailToFind)+N'%'))");
            sqlBuilder.AppendFormat("OR");
            sqlBuilder.AppendFormat("(UPPER(@SearchKeyword) <> '' AND (UPPER(T0.CardCode) = UPPER(@SearchKeyword) OR UPPER(T0.CardName) LIKE N'%'+UPPER(@SearchKeyword)+N'%' OR UPPER(T0.Phone1) LIKE N'%'+UPPER(@SearchKeyword)+N'%' OR UPPER(T0.E_Mail) LIKE N'%'+UPPER(@SearchKeyword)+N'%' OR UPPER(T0.Phone2) LIKE N'%'+UPPER(@SearchKeyword)+N'%' OR UPPER(T0.Cellular) LIKE N'%'+UPPER(@SearchKeyword)+N'%' OR UPPER(T0.Fax) LIKE N'%'+UPPER(@SearchKeyword)+N'%' OR UPPER(T0.Address) LIKE N'%'+UPPER(@SearchKeyword)+N'%' OR UPPER(T0.ZipCode) LIKE N'%'+UPPER(@SearchKeyword)+N'%' OR UPPER(T0.City) LIKE N'%'+UPPER(@SearchKeyword)+N'%' OR UPPER(T0.MailAddres) LIKE N'%'+UPPER(@SearchKeyword)+N'%'))");
            sqlBuilder.AppendFormat(" ) ");
            
            return sqlBuilder;
        }

        /// <summary>
        /// Builds the select-list fragment for the partner UDFs requested for this database and
        /// registers a value template for each in foundBpUdfs. Requests aimed at other databases,
        /// and fields the OCRD metadata does not know, are skipped without error. Each kept field
        /// adds two columns: the field itself, and a Field_RELATEDVALUE column holding a display
        /// value from its related table or an empty string. Every emitted line ends with a comma,
        /// as GetMatchSql expects.
        /// </summary>
        [NotNull]
        private StringBuilder GetBpUdfSql(BusinessPartnerMatchRequest businessPartnerMatchRequest, [NotNull] string database, Dictionary<string, UdfValue> foundBpUdfs)
        {
            var bpUdfSql = new StringBuilder();
            var escapedDatabase = EscapeIdentifier(database);

            if (businessPartnerMatchRequest.BpUdfs.Count > 0)
            {
                // Fetched once per call whenever any partner UDF was requested, even if none of
                // them targets this database.
                var bpUdfs = _udfController.Get(new HeaderPacket(), new UdfsRequest(database, "OCRD"));

                // Database names compare case-insensitively. Metadata keys are upper-case, so the
                // field name is upper-cased for the lookup only.
                foreach (var bpUdf in businessPartnerMatchRequest.BpUdfs.Where(x => x.Database.ToUpperInvariant() == database.ToUpperInvariant()))
                {
                    var udfKey = bpUdf.Field.ToUpperInvariant();

                    if (bpUdfs.Udfs.ContainsKey(udfKey))
                    {
                        var udfMetadata = bpUdfs.Udfs[udfKey];

                        // The key is the field as requested, which is also the column alias
                        // GetMatch reads; requesting the same field, spelled identically, twice
                        // for one database makes Add throw.
                        foundBpUdfs.Add(bpUdf.Field, new UdfValue(udfMetadata.Alias, udfMetadata.Description, udfMetadata.Type, DateTime.MinValue, 0, 0, string.Empty, string.Empty));

                        // Long text columns are cast and re-aliased to the field name, so values
                        // beyond 4000 characters are cut.
                        if (udfMetadata.Type == UdfType.LongText)
                        {
                            bpUdfSql.AppendLine("CAST(T0." + bpUdf.Field + " AS NVARCHAR(4000)) AS " + bpUdf.Field + ", ");
                        }
                        else
                        {
                            bpUdfSql.AppendLine("T0." + bpUdf.Field + ", ");
                        }

                        var foundBpUdfRelatedTableValue = bpUdf.Field + "_RELATEDVALUE";

                        // The display value is fetched with MAX, so the scalar subquery yields one
                        // value even when several related rows match. Header and master tables
                        // give Name by Code, lines give LineId by Code, documents give DocNum by
                        // DocEntry, and linked documents give LineId by DocEntry. With no related
                        // table, or with another type, an empty string is selected so the column
                        // always exists.
                        if (!string.IsNullOrEmpty(udfMetadata.RelatedTable))
                        {
                            switch (udfMetadata.RelatedTableType)
                            {
                                case UdfRelateTableType.Header:
                                case UdfRelateTableType.Master:
                                    bpUdfSql.AppendLine("(SELECT MAX(TS0.Name) FROM [" + escapedDatabase + "].dbo.[@" + udfMetadata.RelatedTable + "] TS0 WHERE TS0.Code = T0." + bpUdf.Field + ") AS " + foundBpUdfRelatedTableValue + ", ");
                                    break;
                                case UdfRelateTableType.Lines:
                                    bpUdfSql.AppendLine("(SELECT MAX(TS0.LineId) AS Name FROM [" + escapedDatabase + "].dbo.[@" + udfMetadata.RelatedTable + "] TS0 WHERE TS0.Code = T0." + bpUdf.Field + ") AS " + foundBpUdfRelatedTableValue + ", ");
                                    break;
                                case UdfRelateTableType.Document:
                                    bpUdfSql.AppendLine("(SELECT MAX(TS0.DocNum) AS Name FROM [" + escapedDatabase + "].dbo.[@" + udfMetadata.RelatedTable + "] TS0 WHERE TS0.DocEntry = T0." + bpUdf.Field + ") AS " + foundBpUdfRelatedTableValue + ", ");
                                    break;
                                case UdfRelateTableType.LinkedDocument:
                                    bpUdfSql.AppendLine("(SELECT MAX(TS0.LineId) AS Name FROM [" + escapedDatabase + "].dbo.[@" + udfMetadata.RelatedTable + "] TS0 WHERE TS0.DocEntry = T0." + bpUdf.Field + ") AS " + foundBpUdfRelatedTableValue + ", ");
                                    break;
                                default:
                                    bpUdfSql.AppendLine("'' AS " + foundBpUdfRelatedTableValue + ", ");
                                    break;
                            }
                        }
                        else
                        {
                            bpUdfSql.AppendLine("'' AS " + foundBpUdfRelatedTableValue + ", ");
                        }
                    }
                }
            }

            return bpUdfSql;
        }
        
        /// <summary>
        /// Works like GetBpUdfSql, but for contact-person UDFs of the OCPR table. Each field is
        /// aliased as CONTACT_ plus its upper-case name, and that alias is the dictionary key. For
        /// field U_Region the columns are CONTACT_U_REGION and CONTACT_U_REGION_RELATEDVALUE, which
        /// the contact loop in GetMatch reads back. Here the related-value column is emitted before
        /// the field column.
        /// </summary>
        [NotNull]
        private StringBuilder GetContactUdfSql(BusinessPartnerMatchRequest businessPartnerMatchRequest, [NotNull] string database, Dictionary<string, UdfValue> foundBpContactUdfs)
        {
            var bpContactUdfSql = new StringBuilder();
            var escapedDatabase = EscapeIdentifier(database);

            if (businessPartnerMatchRequest.BpContactUdfs.Count > 0)
            {
                var bpUdfs = _udfController.Get(new HeaderPacket(), new UdfsRequest(database, "OCPR"));

                foreach (var bpContactUdf in businessPartnerMatchRequest.BpContactUdfs.Where(x => x.Database.ToUpperInvariant() == database.ToUpperInvariant()))
                {
                    var udfKey = bpContactUdf.Field.ToUpperInvariant();

                    if (bpUdfs.Udfs.ContainsKey(udfKey))
                    {
                        var udfMetadata = bpUdfs.Udfs[udfKey];
                        // Both column aliases derive from this key, and it is also the key stored
                        // in foundBpContactUdfs.
                        var knownUdfKey = "CONTACT_" + udfKey;
                        var foundBpLinkedTableValue = knownUdfKey + "_RELATEDVALUE";

                        if (!string.IsNullOrEmpty(udfMetadata.RelatedTable))
                        {
                            switch (udfMetadata.RelatedTableType)
                            {
                                case UdfRelateTableType.Header:
                                case UdfRelateTableType.Master:
                                    bpContactUdfSql.AppendLine("(SELECT MAX(TS0.Name) FROM [" + escapedDatabase + "].dbo.[@" + udfMetadata.RelatedTable + "] TS0 WHERE TS0.Code = T0." + bpContactUdf.Field + ") AS " + foundBpLinkedTableValue + ", ");
                                    break;
                                case UdfRelateTableType.Lines:
                                    bpContactUdfSql.AppendLine("(SELECT MAX(TS0.LineId) AS Name FROM [" + escapedDatabase + "].dbo.[@" + udfMetadata.RelatedTable + "] TS0 WHERE TS0.Code = T0." + bpContactUdf.Field + ") AS " + foundBpLinkedTableValue + ", ");
                                    break;
                                case UdfRelateTableType.Document:
                                    bpContactUdfSql.AppendLine("(SELECT MAX(TS0.DocNum) AS Name FROM [" + escapedDatabase + "].dbo.[@" + udfMetadata.RelatedTable + "] TS0 WHERE TS0.DocEntry = T0." + bpContactUdf.Field + ") AS " + foundBpLinkedTableValue + ", ");
                                    break;
                                case UdfRelateTableType.LinkedDocument:
                                    bpContactUdfSql.AppendLine("(SELECT MAX(TS0.LineId) AS Name FROM [" + escapedDatabase + "].dbo.[@" + udfMetadata.RelatedTable + "] TS0 WHERE TS0.DocEntry = T0." + bpContactUdf.Field + ") AS " + foundBpLinkedTableValue + ", ");
                                    break;
                                default:
                                    bpContactUdfSql.AppendLine("'' AS " + foundBpLinkedTableValue + ", ");
                                    break;
                            }
                        }
                        else
                        {
                            bpContactUdfSql.AppendLine("'' AS " + foundBpLinkedTableValue + ", ");
                        }

                        // Keyed by the upper-cased alias, so a field requested twice for one
                        // database, in any letter case, makes Add throw.
                        foundBpContactUdfs.Add(knownUdfKey, new UdfValue(udfMetadata.Alias, udfMetadata.Description, udfMetadata.Type, DateTime.MinValue, 0, 0, string.Empty, string.Empty));

                        bpContactUdfSql.AppendLine("T0." + bpContactUdf.Field + " AS " + knownUdfKey + ", ");
                    }
                }
            }

            return bpContactUdfSql;
        }

        /// <summary>
        /// Loads only the partner's default bill-to and ship-to addresses: CRD1 rows whose name
        /// equals OCRD's BillToDef for type B or ShipToDef for type S. The inner join to the
        /// country table drops addresses whose country code has no match there. The state join is a
        /// left join, so the state name may be missing.
        /// </summary>
        [NotNull]
        private List<Common.Model.Address> GetBpAddresses([NotNull] string database, [NotNull] string cardCode)
        {
            var result = new List<Common.Model.Address>();

            var sqlBuilder = _sqlHelper.InitializeSqlBuilder();

            database = EscapeIdentifier(database);

            sqlBuilder.AppendFormat("SELECT");
            sqlBuilder.AppendFormat("T0.AdresType,");
            sqlBuilder.AppendFormat("T0.Address,");
            sqlBuilder.AppendFormat("T0.Street,");
            sqlBuilder.AppendFormat("T0.ZipCode,");
            sqlBuilder.AppendFormat("T0.City,");
            sqlBuilder.AppendFormat("T0.State,");
            sqlBuilder.AppendFormat("T2.Name AS StateName,");
            sqlBuilder.AppendFormat("T0.Country,");
            sqlBuilder.AppendFormat("T1.Name AS CountryName");

            sqlBuilder.AppendFormat("FROM [{0}].dbo.CRD1 T0", database);
            sqlBuilder.AppendFormat("JOIN [{0}].dbo.OCRY T1 ON T0.Country = T1.Code", database);
            sqlBuilder.AppendFormat("LEFT JOIN [{0}].dbo.OCST T2 ON T0.State = T2.Code", database);
            sqlBuilder.AppendFormat("LEFT JOIN [{0}].dbo.OCRD T3 ON T0.CardCode = T3.CardCode", database);

            sqlBuilder.AppendFormat("WHERE T0.CardCode = @CardCode");
            sqlBuilder.AppendFormat("AND ");
            sqlBuilder.AppendFormat("( ");
            // AND binds tighter than OR in SQL, so this reads as (bill and default bill) or (ship
            // and default ship).
            sqlBuilder.AppendFormat("T0.AdresType = 'B' AND T0.Address = T3.BillToDef ");
            sqlBuilder.AppendFormat("OR  ");
            sqlBuilder.AppendFormat("T0.AdresType = 'S' AND T0.Address = T3.ShipToDef ");
            sqlBuilder.AppendFormat(") ");

            var sqlCommand = new DataLayerCommand(sqlBuilder.ToString());
            sqlCommand.AddParameter("@CardCode", cardCode);

            // Each row becomes an Address, and the reader is disposed when the loop ends or a row
            // throws.
            using (var recordSet = _dataLayerInstance.GetRecords(sqlCommand))
            {
                foreach (IDataLayerReaderRow row in recordSet.Rows)
                {
                    var addressType = row.GetValueAsString("AdresType");
                    var address = row.GetValueAsString("Address");
                    var address2 = row.GetValueAsString("Street");
                    var zipCode = row.GetValueAsString("ZipCode");
                    var city = row.GetValueAsString("City");
                    var stateCode = row.GetValueAsString("State");
                    var stateName = row.GetValueAsString("StateName");
                    var countryCode = row.GetValueAsString("Country");
                    var countryName = row.GetValueAsString("CountryName");

                    AddressType type;
                    // Only B and S are mapped; the WHERE clause already limits rows to these two,
                    // and any other code would throw.
                    switch (addressType)
                    {
                        case "B":
                            type = AddressType.Bill;
                            break;
                        case "S":
                            type = AddressType.Ship;
                            break;
                        default:
                            throw new ArgumentException();
                    }

                    result.Add(new Common.Model.Address(type, address, address2, zipCode, city, stateCode, stateName, countryCode, countryName, ""));
                }
            }

            return result;
        }

        /// <summary>
        /// Doubles every closing bracket so a name can sit between [ and ]; "Db]1" becomes "Db]]1"
        /// and is written as [Db]]1]. Null returns null.
        /// </summary>
        private static string EscapeIdentifier(string identifier)
        {
            return identifier?.Replace("]", "]]");
        }
    }
}
