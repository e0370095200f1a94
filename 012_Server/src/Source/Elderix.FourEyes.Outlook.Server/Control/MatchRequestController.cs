/*
 * Finds business partners in the subscription's company databases that match a search term from a
 * mail item. It returns them with contact, address, open-document and user-defined-field details.
 * InformationRequest validates the request, replaces null UDF lists, loads the subscription from
 * the API key and chooses one database or all of them. Both database helpers call GetMatch, which
 * appends to one shared result list that InformationRequest then caps at 100 entries. For each
 * database, GetMatch builds and runs one partner query from the requested UDFs, the filter flags
 * and the search level. For every returned row it then runs a second query for that partner's
 * default addresses before adding a BusinessPartnerMatch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elderix.Logging;
using Elderix.Utilities;
using B1Connector.Interface.Model;
using B1Connector.Shared.Control;
using B1Connector.Shared.Model;
using B1Outlook.Shared.Model.Request.Objects;
using B1Outlook.Shared.Model.Response.Objects;
using B1Outlook.Shared.Model.Shared;
using SBO.DataAccess;
using ContactNumbers = B1Outlook.Shared.Model.Shared.ContactNumbers;
using InformationRequest = B1Outlook.Shared.Model.Request.Objects.InformationRequest;
using InformationResponse = B1Outlook.Shared.Model.Response.Objects.InformationResponse;

namespace B1Outlook.Server.Control {
    /// <summary>
    ///     Contains methods for interaction with the database.
    /// </summary>
    public static class MatchRequestController {
        #region Methods

        /// <summary>
        ///     Gets all udf values for the current mail item and the linked BP object
        /// </summary>
        /// <param name="apiKey">API Key</param>
        /// <param name="informationRequest">Request containing a full Outlook Mail item</param>
        /// <returns>A list of information about the current customer</returns>
        public static InformationResponse InformationRequest(string apiKey, InformationRequest informationRequest) {
            // An empty or null search term returns an empty response before the subscription is
            // looked up, so no database is queried.
            if (string.IsNullOrEmpty(informationRequest.SearchTerm)) {
                return new InformationResponse(new List<BusinessPartnerMatch>());
            }

            // Null UDF lists, here and for contact UDFs below, are replaced with empty ones
            // because GetMatch reads BpUdfs.Count and BpContactUdfs.Count without null checks.
            if (informationRequest.BpUdfs == null) {
                informationRequest.BpUdfs = new List<UdfRequest>();
            }

            if (informationRequest.BpContactUdfs == null) {
                informationRequest.BpContactUdfs = new List<UdfRequest>();
            }

            /** Check subscription @begin **/
            Subscription subscription = SubscriptionController.GetSubscriptionFromApiKey(apiKey);
            /** Check subscription @end **/

            /** Extract the information request filter from the information request @begin **/
            InformationRequestFilter filter = informationRequest.Filter;
            // A missing filter, or one that selects none of customers, leads and suppliers, gives
            // an empty response. Passing this check also guarantees that GetMatch's card-type list
            // holds at least one real type.
            if (filter == null) {
                return new InformationResponse(new List<BusinessPartnerMatch>());
            }
            if (!filter.Customers && !filter.Leads && !filter.Suppliers) {
                return new InformationResponse(new List<BusinessPartnerMatch>());
            }
            /** Extract the information request filter from the information request @end **/

            List<BusinessPartnerMatch> result = new List<BusinessPartnerMatch>();
            // Without Details the search covers every database of the subscription. With Details,
            // its Type decides, and any value other than the two handled cases throws
            // ArgumentOutOfRangeException.
            RequestType requestType = RequestType.MultipleDatabases;
            if (informationRequest.Details != null) {
                requestType = informationRequest.Details.Type;
            }

            switch (requestType) {
                case RequestType.SingleDatabase:
                    GetMatchInformationFromSingleDatabase(apiKey, informationRequest, subscription, filter, result);
                    break;

                case RequestType.MultipleDatabases:
                    GetMatchInformationFromMultipleDatabases(apiKey, informationRequest, subscription, filter, result);
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }

            // Each database contributes at most 25 rows, so the cap matters only from five
            // databases on. For example, six databases returning 25 rows each give 150 entries,
            // and Take keeps the first 100, which drops the last two databases' rows entirely.
            return new InformationResponse(result.Take(100).ToList());
        }

        /// <summary>
        /// Runs GetMatch for each database of the subscription in turn, all writing into the same
        /// result list. GetMatch can still skip a database because of the filter's database list.
        /// </summary>
        private static void GetMatchInformationFromMultipleDatabases(string apiKey, InformationRequest informationRequest, Subscription subscription, InformationRequestFilter filter, List<BusinessPartnerMatch> result) {
            /** Add udf value for the linked information @begin **/
            foreach (SapDatabaseModel databaseModel in subscription.SapDatabases) {
                GetMatch(apiKey, informationRequest, filter, databaseModel, result);
            }
            /** Add udf value for the linked information @end **/
        }

        /// <summary>
        /// Only databases whose name equals Details.DataBase are searched. The comparison is the
        /// string Equals, which is ordinal and case-sensitive, whereas the database-list check
        /// inside GetMatch ignores case.
        /// </summary>
        private static void GetMatchInformationFromSingleDatabase(string apiKey, InformationRequest informationRequest, Subscription subscription, InformationRequestFilter filter, List<BusinessPartnerMatch> result) {
            /** Add udf value for the linked information @begin **/
            foreach (SapDatabaseModel databaseModel in subscription.SapDatabases) {
                if (databaseModel.Database.Equals(informationRequest.Details.DataBase)) {
                    GetMatch(apiKey, informationRequest, filter, databaseModel, result);
                }
            }
            /** Add udf value for the linked information @end **/
            
        }

        /// <summary>
        /// Queries one company database for partners matching the search term and appends one
        /// BusinessPartnerMatch per returned row to result. Every column the row loop reads back
        /// must be produced by the SQL assembled here, including the UDF columns and their display
        /// columns.
        /// </summary>
        private static void GetMatch(string apiKey, InformationRequest informationRequest, InformationRequestFilter filter, SapDatabaseModel databaseModel, List<BusinessPartnerMatch> result) {
            // A null database list means no restriction. A non-null list, even an empty one,
            // admits only the databases named in it, compared ignoring case.
            if (filter.Databases != null && informationRequest.Filter.Databases.Any(x => string.Equals(x, databaseModel.Database, StringComparison.InvariantCultureIgnoreCase)) == false) {
                return;
            }

            // The data layer and its factory type come from the API key, not from the database
            // model. The database name is instead written into every table reference as
            // [database].dbo.
            DataLayerInstance dataLayer = DatabaseFactoryController.GetDataLayer(apiKey);
            FactoryType factoryType = DatabaseFactoryController.GetFactoryType(apiKey);
            string database = databaseModel.Database;

            /** Structure the data to be gotten for customers @begin **/
            Dictionary<string, UdfValue> bpUdfValues = new Dictionary<string, UdfValue>();
            // Both dictionaries map a result-column name to a template UdfValue holding empty
            // default values. The row loop clones each template and fills it from the column of
            // the same name, so the keys and the selected column names must stay identical.
            Dictionary<string, UdfValue> bpContactUdfValues = new Dictionary<string, UdfValue>();
            string selectString = string.Empty;
            // Only UDFs of the partner table OCRD that were requested for this database are used,
            // with the database matched ignoring case. Requested fields that the returned
            // definitions do not contain under their upper-cased name are skipped silently.
            if (informationRequest.BpUdfs.Count > 0) {
                Dictionary<string, Udf> bpUdfs = UdfController.GetUdfsForTable(dataLayer, database, "OCRD");
                foreach (UdfRequest udf in informationRequest.BpUdfs.Where(x => x.Database.ToUpperInvariant() == database.ToUpperInvariant())) {
                    string fieldName = udf.Field.ToUpperInvariant();
                    if (!bpUdfs.ContainsKey(fieldName)) {
                        continue;
                    }
                    Udf bpUdf = bpUdfs[fieldName];
                    // The key is the field name as the client wrote it, and the T0 column selected
                    // below carries that same name. Requesting the same field twice for one
                    // database makes Add throw ArgumentException.
                    bpUdfValues.Add(udf.Field, new UdfValue(bpUdf.Alias, bpUdf.Description, bpUdf.Type, DateTime.MinValue, 0d, 0, string.Empty, string.Empty));

                    // Every fragment ends in a comma and a space, so selectString can precede the
                    // fixed column list without any extra joining.
                    selectString += String.Format("T0.{0}, ", udf.Field);

                    // Each UDF also gets a companion display column; for example, field U_REGION
                    // yields U_REGION_RELATEDVALUE, which the row loop reads after the UDF value
                    // itself.
                    string aliasName = udf.Field + "_RELATEDVALUE";
                    if (!string.IsNullOrEmpty(bpUdf.RelatedTable)) {
                        // The display subquery depends on the related table kind. Static and
                        // StaticDynamic return Name matched on Code, Dynamic returns LineId
                        // matched on Code, System returns DocNum matched on DocEntry, and
                        // LessSystem returns LineId matched on DocEntry. Each is aliased as Name
                        // and limited to one row.
                        switch (bpUdf.RelatedTableType) {
                            case UdfRelateTableType.Static:
                            case UdfRelateTableType.StaticDynamic:
                                selectString += String.Format("(SELECT TOP 1 TS0.Name FROM [{0}].dbo.[@{1}] TS0 WHERE TS0.Code = T0.{2}) AS {3}, ", database, bpUdf.RelatedTable, udf.Field, aliasName);
                                break;
                            case UdfRelateTableType.Dynamic:
                                selectString += String.Format("(SELECT TOP 1 TS0.LineId AS Name FROM [{0}].dbo.[@{1}] TS0 WHERE TS0.Code = T0.{2}) AS {3}, ", database, bpUdf.RelatedTable, udf.Field, aliasName);
                                break;
                            case UdfRelateTableType.System:
                                selectString += String.Format("(SELECT TOP 1 TS0.DocNum AS Name FROM [{0}].dbo.[@{1}] TS0 WHERE TS0.DocEntry = T0.{2}) AS {3}, ", database, bpUdf.RelatedTable, udf.Field, aliasName);
                                break;
                            case UdfRelateTableType.LessSystem:
                                selectString += String.Format("(SELECT TOP 1 TS0.LineId AS Name FROM [{0}].dbo.[@{1}] TS0 WHERE TS0.DocEntry = T0.{2}) AS {3}, ", database, bpUdf.RelatedTable, udf.Field, aliasName);
                                break;
                            default:
                                // Any other kind, like a UDF without a related table in the branch
                                // below, gets an empty-string column, so the companion column
                                // exists for every selected UDF.
                                selectString += String.Format("'' AS {0}, ", aliasName);
                                break;
                        }
                    } else {
                        selectString += String.Format("'' AS {0}, ", aliasName);
                    }
                }
            }
            /** Structure the data to be gotten for customers @end **/

            /** Structure the data to be gotten for contact persons @begin **/
            string joinString = string.Empty;
            SearchType searchLevel = informationRequest.SearchType;
            // Contact UDFs come from the contact table OCPR and are read from T2, the contact
            // person joined further down. Their keys are CONTACT_ plus the upper-cased name; for
            // example, u_phone becomes CONTACT_U_PHONE, which keeps them apart from partner UDF
            // columns.
            if (informationRequest.BpContactUdfs.Count > 0) {
                Dictionary<string, Udf> bpContactUdfs = UdfController.GetUdfsForTable(dataLayer, database, "OCPR");
                foreach (UdfRequest udf in informationRequest.BpContactUdfs.Where(x => x.Database.ToUpperInvariant() == database.ToUpperInvariant())) {
                    string fieldName = udf.Field.ToUpperInvariant();
                    if (!bpContactUdfs.ContainsKey(fieldName)) {
                        continue;
                    }
                    Udf bpUdf = bpContactUdfs[fieldName];
                    string key = "CONTACT_" + fieldName;
                    // As with partner UDFs, a field requested twice for this database produces the
                    // same key twice, and Add throws.
                    bpContactUdfValues.Add(key, new UdfValue(bpUdf.Alias, bpUdf.Description, bpUdf.Type, DateTime.MinValue, 0d, 0, string.Empty, string.Empty));

                    // The plain contact columns go into joinString, but their display subqueries
                    // go into selectString. Both strings end up in the select list, with
                    // selectString first.
                    joinString += String.Format("T2.{0} AS {1}, ", udf.Field, key);

                    string aliasName = key + "_RELATEDVALUE";
                    // These subqueries compare against T2, so when no contact is joined for a
                    // partner the lookup matches no row and the display column comes back NULL.
                    if (!string.IsNullOrEmpty(bpUdf.RelatedTable)) {
                        switch (bpUdf.RelatedTableType) {
                            case UdfRelateTableType.Static:
                            case UdfRelateTableType.StaticDynamic:
                                selectString += String.Format("(SELECT TOP 1 TS0.Name FROM [{0}].dbo.[@{1}] TS0 WHERE TS0.Code = T2.{2}) AS {3}, ", database, bpUdf.RelatedTable, udf.Field, aliasName);
                                break;
                            case UdfRelateTableType.Dynamic:
                                selectString += String.Format("(SELECT TOP 1 TS0.LineId AS Name FROM [{0}].dbo.[@{1}] TS0 WHERE TS0.Code = T2.{2}) AS {3}, ", database, bpUdf.RelatedTable, udf.Field, aliasName);
                                break;
                            case UdfRelateTableType.System:
                                selectString += String.Format("(SELECT TOP 1 TS0.DocNum AS Name FROM [{0}].dbo.[@{1}] TS0 WHERE TS0.DocEntry = T2.{2}) AS {3}, ", database, bpUdf.RelatedTable, udf.Field, aliasName);
                                break;
                            case UdfRelateTableType.LessSystem:
                                selectString += String.Format("(SELECT TOP 1 TS0.LineId AS Name FROM [{0}].dbo.[@{1}] TS0 WHERE TS0.DocEntry = T2.{2}) AS {3}, ", database, bpUdf.RelatedTable, udf.Field, aliasName);
                                break;
                            default:
                                selectString += String.Format("'' AS {0}, ", aliasName);
                                break;
                        }
                    } else {
                        selectString += String.Format("'' AS {0}, ", aliasName);
                    }
                }
            }
            /** Structure the data to be gotten for contact persons @end **/

            /** Build the SQL @begin **/
            SqlBuilder sqlBuilder = new SqlBuilder();
            // The isolation-level statement is prefixed only when the factory type is SapHana;
            // other factory types get the query without it.
            if (factoryType == FactoryType.SapHana) {
                sqlBuilder.AppendFormat("SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED");
            }
            // TOP 25 limits each database separately; the overall limit of 100 is applied
            // afterwards by InformationRequest.
            sqlBuilder.AppendFormat("SELECT TOP 25");

            /** Append udf values to be selected **/
            sqlBuilder.AppendFormat(selectString);
            sqlBuilder.AppendFormat(joinString);
            /** Append udf values to be selected **/

            sqlBuilder.AppendFormat("T0.CardCode,");
            sqlBuilder.AppendFormat("T0.CardName,");
            sqlBuilder.AppendFormat("T0.CardType,");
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
            sqlBuilder.AppendFormat("T0.Free_Text AS Remarks,");
            sqlBuilder.AppendFormat("T1.GroupName,");
            // Contact columns come from the LEFT JOIN on T2 and are NULL when no contact satisfied
            // the join condition for that partner.
            sqlBuilder.AppendFormat("T2.CntctCode AS ContactPersonCode,");
            // The LinkedIn id is read from the user field formed by placing BOY_F3_LINKEDIN after
            // the literal U_ prefix.
            sqlBuilder.AppendFormat("T2.U_{0} AS ContactPersonLinkedInId,", "BOY_F3_LINKEDIN");
            sqlBuilder.AppendFormat("T2.Name AS ContactPersonName,");
            sqlBuilder.AppendFormat("T2.Title AS ContactPersonSalutation,");
            sqlBuilder.AppendFormat("T2.Position AS ContactPersonPosition,");
            sqlBuilder.AppendFormat("T2.Tel1 AS ContactPersonPhone1,");
            sqlBuilder.AppendFormat("T2.Tel2 AS ContactPersonPhone2,");
            sqlBuilder.AppendFormat("T2.Gender AS ContactPersonGender,");
            sqlBuilder.AppendFormat("T2.Cellolar AS ContactPersonMobile,");
            sqlBuilder.AppendFormat("T2.E_MailL AS ContactEmail,");

            // EmailTracked counts rows of the user table @BOY_F3_TRACK whose U_BOY_BPCODE equals
            // this partner's code. MyEmailTracked, on the next line, counts rows whose
            // U_BOY_EMAILGUID equals the request's EmailGuid, so it does not depend on the partner
            // and is the same on every row.
            sqlBuilder.AppendFormat("(SELECT COUNT(*) FROM [{0}].dbo.[@{1}] TS0 WHERE TS0.U_{2} = T0.CardCode)  AS EmailTracked,", database, "BOY_F3_TRACK", "BOY_BPCODE");
            sqlBuilder.AppendFormat("(SELECT COUNT(*) FROM [{0}].dbo.[@{1}] WHERE U_{2} = @EmailGuid)  AS MyEmailTracked,", database, "BOY_F3_TRACK", "BOY_EMAILGUID");
            // Each document flag adds either a correlated count of open documents (DocStatus 'O')
            // or a constant 0 column, so the column is always present for the reader. The CASE
            // guards return 0 for card types a document does not apply to; for example, a supplier
            // row always gets 0 open sales quotations.
            if (filter.ArQuotations) {
                sqlBuilder.AppendFormat("CASE WHEN T0.CardType <> 'S' THEN (SELECT COUNT(*) FROM [{0}].dbo.OQUT TS0 WHERE TS0.CardCode = T0.CardCode AND TS0.DocStatus = 'O') ELSE 0 END AS OpenSalesQuotation, ", database);
            } else {
                sqlBuilder.AppendFormat("0 AS OpenSalesQuotation, ");
            }
            if (filter.ApQuotations) {
                sqlBuilder.AppendFormat("CASE WHEN T0.CardType = 'S' THEN (SELECT COUNT(*) FROM [{0}].dbo.OPQT TS0 WHERE TS0.CardCode = T0.CardCode AND TS0.DocStatus = 'O') ELSE 0 END AS OpenPurchaseQuotation,", database);
            } else {
                sqlBuilder.AppendFormat("0 AS OpenPurchaseQuotation, ");
            }
            if (filter.ArOrders) {
                sqlBuilder.AppendFormat("CASE WHEN T0.CardType <> 'S' THEN (SELECT COUNT(*) FROM [{0}].dbo.ORDR TS0 WHERE TS0.CardCode = T0.CardCode AND TS0.DocStatus = 'O') ELSE 0 END AS OpenSalesOrder,", database);
            } else {
                sqlBuilder.AppendFormat("0 AS OpenSalesOrder, ");
            }
            if (filter.ApOrders) {
                sqlBuilder.AppendFormat("CASE WHEN T0.CardType = 'S' THEN (SELECT COUNT(*) FROM [{0}].dbo.OPOR TS0 WHERE TS0.CardCode = T0.CardCode AND TS0.DocStatus = 'O') ELSE 0 END AS OpenPurchaseOrder,", database);
            } else {
                sqlBuilder.AppendFormat("0 AS OpenPurchaseOrder, ");
            }
            // Sales invoices here and service calls below are counted only for card type 'C', so
            // leads get 0 for both even when the flag is set. Activities are counted for every
            // card type.
            if (filter.ArInvoices) {
                sqlBuilder.AppendFormat("CASE WHEN T0.CardType = 'C' THEN (SELECT COUNT(*) FROM [{0}].dbo.OINV TS0 WHERE TS0.CardCode = T0.CardCode AND TS0.DocStatus = 'O') ELSE 0 END AS OpenSalesInvoice,", database);
            } else {
                sqlBuilder.AppendFormat("0 AS OpenSalesInvoice, ");
            }
            if (filter.ApInvoices) {
                sqlBuilder.AppendFormat("CASE WHEN T0.CardType = 'S' THEN (SELECT COUNT(*) FROM [{0}].dbo.OPCH TS0 WHERE TS0.CardCode = T0.CardCode AND TS0.DocStatus = 'O') ELSE 0 END AS OpenPurchaseInvoice,", database);
            } else {
                sqlBuilder.AppendFormat("0 AS OpenPurchaseInvoice, ");
            }
            if (filter.SalesOpportunities) {
                sqlBuilder.AppendFormat("CASE WHEN T0.CardType <> 'S' THEN (SELECT COUNT(*) FROM [{0}].dbo.OOPR TS0 WHERE TS0.CardCode = T0.CardCode AND TS0.Status = 'O') ELSE 0 END AS OpenSalesOpportunity,", database);
            } else {
                sqlBuilder.AppendFormat("0 AS OpenSalesOpportunity, ");
            }
            if (filter.Activities) {
                sqlBuilder.AppendFormat("(SELECT COUNT(*) FROM [{0}].dbo.OCLG TS0 WHERE TS0.CardCode = T0.CardCode AND TS0.Closed <> 'Y') AS OpenActivity,", database);
            } else {
                sqlBuilder.AppendFormat("0 AS OpenActivity, ");
            }
            if (filter.ServiceCalls) {
                // Service calls are matched on the customer column and counted whenever their
                // status is anything other than -1.
                sqlBuilder.AppendFormat("CASE WHEN T0.CardType = 'C' THEN (SELECT COUNT(*) FROM [{0}].dbo.OSCL TS0 WHERE TS0.customer = T0.CardCode AND TS0.status <> -1) ELSE 0 END AS OpenServiceCall,", database);
            } else {
                sqlBuilder.AppendFormat("0 AS OpenServiceCall, ");
            }
            sqlBuilder.AppendFormat("0 AS DummyValue"); // To avoid the last comma
            sqlBuilder.AppendFormat("FROM [{0}].dbo.OCRD T0", database);
            sqlBuilder.AppendFormat("JOIN [{0}].dbo.OCRG T1 ON T0.GroupCode = T1.GroupCode", database);
            // The contact join decides which contact person comes back with each partner. Level 1
            // joins a contact whose e-mail equals the term ignoring case, or whose Tel1 equals the
            // term and the term is non-empty, or whose upper-cased name equals the partner's
            // CntctPrsn. Level 2 adds substring matches on Tel1, Tel2, Cellolar and Name. Several
            // matching contacts give one row, and so one result entry, per contact. Any other
            // level adds no join here but is rejected when parameters are bound, before the query
            // runs.
            switch (searchLevel) {
                case SearchType.SearchLevel1:
                    sqlBuilder.AppendFormat("LEFT JOIN [{0}].dbo.OCPR T2 ON T0.CardCode = T2.CardCode AND ((UPPER(T2.E_MailL) = UPPER(@EmailToFind) OR UPPER(T2.Tel1) = @EmailToFind AND UPPER(@EmailToFind) <> '') OR UPPER(T2.Name) = T0.CntctPrsn)", database);
                    break;
                case SearchType.SearchLevel2:
                    sqlBuilder.AppendFormat("LEFT JOIN [{0}].dbo.OCPR T2 ON T0.CardCode = T2.CardCode AND ((UPPER(T2.E_MailL) = UPPER(@EmailToFind) OR UPPER(T2.Tel1) LIKE N'%'+UPPER(@EmailToFind)+N'%' OR UPPER(T2.Tel2) LIKE N'%'+UPPER(@EmailToFind)+N'%' OR UPPER(T2.Cellolar) LIKE N'%'+UPPER(@EmailToFind)+N'%' OR UPPER(T2.Name) LIKE N'%'+UPPER(@EmailToFind)+N'%' AND UPPER(@EmailToFind) <> '') OR T2.Name = T0.CntctPrsn)", database);
                    break;
            }

            /** Structure the CardTypes currently being wanted in the query @begin **/
            List<string> allowedCardTypes = new List<string> {"'DUMMY'"}; // A dumb item to make sure we have at least one item for later
            if (filter.Customers) {
                allowedCardTypes.Add("'C'");
            }
            if (filter.Suppliers) {
                allowedCardTypes.Add("'S'");
            }
            if (filter.Leads) {
                allowedCardTypes.Add("'L'");
            }
            // With Customers and Leads selected, the clause reads WHERE T0.CardType IN
            // ('DUMMY','C','L'). The early return in InformationRequest ensures that at least one
            // real type follows the placeholder.
            sqlBuilder.AppendFormat("WHERE T0.CardType IN ({0})", string.Join(",", allowedCardTypes));
            /** Structure the CardTypes currently being wanted in the query @end **/

            /** Structure the filters currently being applied @begin **/
            sqlBuilder.AppendFormat("AND ( ");
            // The e-mail branch applies only to a non-empty term. It matches the partner's own
            // e-mail exactly, or the joined contact's e-mail exactly, or the contact's phones and
            // name by substring. Because T2 comes from a LEFT JOIN, a partner with no joined
            // contact can pass this branch only through its own e-mail.
            sqlBuilder.AppendFormat("(UPPER(@EmailToFind) <> '' AND (UPPER(T0.E_Mail) = UPPER(@EmailToFind) OR UPPER(T2.E_MailL) = UPPER(@EmailToFind)  OR UPPER(T2.Tel1) LIKE N'%'+UPPER(@EmailToFind)+N'%' OR UPPER(T2.Tel2) LIKE N'%'+UPPER(@EmailToFind)+N'%' OR UPPER(T2.Cellolar) LIKE N'%'+UPPER(@EmailToFind)+N'%' OR UPPER(T2.Name) LIKE N'%'+UPPER(@EmailToFind)+N'%'))");
            sqlBuilder.AppendFormat("OR");
            // The keyword branch is switched off at level 1, where @SearchKeyword is bound to an
            // empty string. At level 2 it matches the card code exactly and the name, phones, fax,
            // e-mail and both address fields by substring; for example, the term smith finds a
            // partner named Smith Ltd.
            sqlBuilder.AppendFormat("(UPPER(@SearchKeyword) <> '' AND (UPPER(T0.CardCode) = UPPER(@SearchKeyword) OR UPPER(T0.CardName) LIKE N'%'+UPPER(@SearchKeyword)+N'%' OR UPPER(T0.Phone1) LIKE N'%'+UPPER(@SearchKeyword)+N'%' OR UPPER(T0.E_Mail) LIKE N'%'+UPPER(@SearchKeyword)+N'%' OR UPPER(T0.Phone2) LIKE N'%'+UPPER(@SearchKeyword)+N'%' OR UPPER(T0.Cellular) LIKE N'%'+UPPER(@SearchKeyword)+N'%' OR UPPER(T0.Fax) LIKE N'%'+UPPER(@SearchKeyword)+N'%' OR UPPER(T0.Address) LIKE N'%'+UPPER(@SearchKeyword)+N'%' OR UPPER(T0.MailAddres) LIKE N'%'+UPPER(@SearchKeyword)+N'%'))");
            sqlBuilder.AppendFormat(" ) ");
            /** Structure the filters currently being applied @end **/

            DataLayerCommand command = new DataLayerCommand(sqlBuilder.ToString());
            command.AddParameter("@EmailGuid", informationRequest.EmailGuid);
            // Parameters are bound by search level. Level 1 sends the term only as @EmailToFind,
            // level 2 sends it as both @EmailToFind and @SearchKeyword, and any other level throws
            // ArgumentOutOfRangeException here, before anything is executed.
            switch (searchLevel) {
                case SearchType.SearchLevel1:
                    command.AddParameter("@EmailToFind", informationRequest.SearchTerm);
                    command.AddParameter("@SearchKeyword", "");
                    break;
                case SearchType.SearchLevel2:
                    command.AddParameter("@EmailToFind", informationRequest.SearchTerm);
                    command.AddParameter("@SearchKeyword", informationRequest.SearchTerm);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            IDataLayerReader rowReader;
            // A failing query is logged with its full text, including parameter declarations, and
            // then rethrown with throw, keeping the original stack trace, so the whole request
            // fails.
            try {
                rowReader = dataLayer.GetRecords(command);
            } catch (Exception ex) {
                Log.WriteDefaultLogEntry("Could not execute SQL: " + command.CommandTextWithParameterDeclaration + " : " + ex);
                throw;
            }
            /** Build the SQL @end **/
            using (rowReader) {
                // Each row becomes one result entry. An exception inside this loop, such as an
                // unknown card type or UDF type, propagates out of InformationRequest and fails
                // the whole request. The SQL-report flag fetched further down depends only on the
                // API key and database name, so it is the same for every row of one database.
                foreach (IDataLayerReaderRow row in rowReader.Rows) {
                    /** Get customer values @begin **/
                    string cardCode = row.GetValueAsString("CardCode");
                    string cardName = row.GetValueAsString("CardName");
                    string cardType = row.GetValueAsString("CardType");
                    string groupName = row.GetValueAsString("GroupName");
                    int owner = row.GetValueAsInteger("SlpCode");
                    string federalTaxId = row.GetValueAsString("FederalTaxId");
                    BusinessPartnerType businessPartnerType;
                    // C, L and S map to Customer, Lead and Supplier; any other value throws
                    // ArgumentException. The WHERE clause selects only these codes apart from the
                    // placeholder.
                    switch (cardType) {
                        case "C":
                            businessPartnerType = BusinessPartnerType.Customer;
                            break;
                        case "L":
                            businessPartnerType = BusinessPartnerType.Lead;
                            break;
                        case "S":
                            businessPartnerType = BusinessPartnerType.Supplier;
                            break;
                        default:
                            throw new ArgumentException();
                    }
                    int emailTracked = row.GetValueAsInteger("EmailTracked");
                    int myEmailTracked = row.GetValueAsInteger("MyEmailTracked");
                    string phone1 = row.GetValueAsString("Phone1");
                    string phone2 = row.GetValueAsString("Phone2");
                    string fax = row.GetValueAsString("Fax");
                    string mobile = row.GetValueAsString("Mobile");
                    string internetSite = row.GetValueAsString("IntrntSite");
                    string email = row.GetValueAsString("E_Mail");
                    double balance = row.GetValueAsDouble("Balance");
                    double balanceFc = row.GetValueAsDouble("BalanceFC");
                    string currency = row.GetValueAsString("Currency");
                    int contactPersonCode = row.GetValueAsInteger("ContactPersonCode");
                    string contactPersonName = row.GetValueAsString("ContactPersonName");
                    string contactPersonSalutation = row.GetValueAsString("ContactPersonSalutation");
                    string contactPersonPosition = row.GetValueAsString("ContactPersonPosition");
                    string contactPersonPhone1 = row.GetValueAsString("ContactPersonPhone1");
                    string contactPersonPhone2 = row.GetValueAsString("ContactPersonPhone2");
                    string contactPersonMobile = row.GetValueAsString("ContactPersonMobile");
                    string contactPersonLinkedInId = row.GetValueAsString("ContactPersonLinkedInId");
                    string contactPersonGender = row.GetValueAsString("ContactPersonGender");
                    string contactEmail = row.GetValueAsString("ContactEmail");
                    string remarks = row.GetValueAsString("Remarks");

                    // Gender codes M and F map to Male and Female. Any other value, including what
                    // comes back when no contact was joined, leaves the gender Unknown.
                    Gender gender = Gender.Unknown;
                    switch (contactPersonGender) {
                        case "M":
                            gender = Gender.Male;
                            break;
                        case "F":
                            gender = Gender.Female;
                            break;
                    }

                    // Partner numbers are collected in the order Phone1 as Work, Phone2 as Home,
                    // Cellular as Mobile and Fax as Fax, skipping empty values. The contact
                    // person's list below uses the same mapping but has no fax.
                    List<ContactNumbers> contactNumbers = new List<ContactNumbers>();
                    if (!string.IsNullOrEmpty(phone1)) {
                        contactNumbers.Add(new ContactNumbers(phone1, PhoneType.Work));
                    }
                    if (!string.IsNullOrEmpty(phone2)) {
                        contactNumbers.Add(new ContactNumbers(phone2, PhoneType.Home));
                    }
                    if (!string.IsNullOrEmpty(mobile)) {
                        contactNumbers.Add(new ContactNumbers(mobile, PhoneType.Mobile));
                    }
                    if (!string.IsNullOrEmpty(fax)) {
                        contactNumbers.Add(new ContactNumbers(fax, PhoneType.Fax));
                    }

                    List<ContactNumbers> contactPersonNumbers = new List<ContactNumbers>();
                    if (!string.IsNullOrEmpty(contactPersonPhone1)) {
                        contactPersonNumbers.Add(new ContactNumbers(contactPersonPhone1, PhoneType.Work));
                    }
                    if (!string.IsNullOrEmpty(contactPersonPhone2)) {
                        contactPersonNumbers.Add(new ContactNumbers(contactPersonPhone2, PhoneType.Home));
                    }
                    if (!string.IsNullOrEmpty(contactPersonMobile)) {
                        contactPersonNumbers.Add(new ContactNumbers(contactPersonMobile, PhoneType.Mobile));
                    }

                    // For every row a clone of each template is filled from the column named by
                    // its key, using the accessor that matches the UDF type. Alpha and ShortAlpha
                    // are read as strings, Integer as int, Decimals as double and Datetime as
                    // DateTime, and any other type throws ArgumentOutOfRangeException.
                    List<UdfValue> bpUdfValuesForBp = new List<UdfValue>();
                    foreach (KeyValuePair<string, UdfValue> kvPair in bpUdfValues) {
                        UdfValue udfValue = kvPair.Value.Clone();
                        switch (kvPair.Value.Type) {
                            case UdfType.Alpha:
                            case UdfType.ShortAlpha:
                                udfValue.ValueAsString = row.GetValueAsString(kvPair.Key);
                                break;
                            case UdfType.Integer:
                                udfValue.ValueAsInteger = row.GetValueAsInteger(kvPair.Key);
                                break;
                            case UdfType.Decimals:
                                udfValue.ValueAsDouble = row.GetValueAsDouble(kvPair.Key);
                                break;
                            case UdfType.Datetime:
                                udfValue.ValueAsDateTime = row.GetValueAsDateTime(kvPair.Key);
                                break;
                            default:
                                throw new ArgumentOutOfRangeException();
                        }
                        // The display value comes from the companion _RELATEDVALUE column. The
                        // query produces this column for every selected UDF, with an empty string
                        // when there is no related table.
                        udfValue.RelatedTableDisplayValue = row.GetValueAsString(kvPair.Key + "_RELATEDVALUE");
                        bpUdfValuesForBp.Add(udfValue);
                    }

                    List<UdfValue> bpContactUdfValuesForBp = new List<UdfValue>();
                    foreach (KeyValuePair<string, UdfValue> kvPair in bpContactUdfValues) {
                        // This fills contact UDFs the same way, using the CONTACT_ keys, so their
                        // values come from the joined T2 row.
                        UdfValue udfValue = kvPair.Value.Clone();
                        switch (kvPair.Value.Type) {
                            case UdfType.Alpha:
                            case UdfType.ShortAlpha:
                                udfValue.ValueAsString = row.GetValueAsString(kvPair.Key);
                                break;
                            case UdfType.Integer:
                                udfValue.ValueAsInteger = row.GetValueAsInteger(kvPair.Key);
                                break;
                            case UdfType.Decimals:
                                udfValue.ValueAsDouble = row.GetValueAsDouble(kvPair.Key);
                                break;
                            case UdfType.Datetime:
                                udfValue.ValueAsDateTime = row.GetValueAsDateTime(kvPair.Key);
                                break;
                            default:
                                throw new ArgumentOutOfRangeException();
                        }
                        udfValue.RelatedTableDisplayValue = row.GetValueAsString(kvPair.Key + "_RELATEDVALUE");
                        bpContactUdfValuesForBp.Add(udfValue);
                    }
                    /** Get customer values @end **/

                    /** Get addresses for current customer @begin **/
                    List<Address> addresses = new List<Address>();

                    // A separate address query runs for each partner row, so a search returning n
                    // rows runs n further queries on the same data layer while the main reader is
                    // still open.
                    SqlBuilder addressSqlBuilder = new SqlBuilder();
                    if (factoryType == FactoryType.SapHana) {
                        addressSqlBuilder.AppendFormat("SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED");
                    }
                    addressSqlBuilder.AppendFormat("SELECT");
                    addressSqlBuilder.AppendFormat("T0.AdresType,");
                    addressSqlBuilder.AppendFormat("T0.Address,");
                    addressSqlBuilder.AppendFormat("T0.Street,");
                    addressSqlBuilder.AppendFormat("T0.ZipCode,");
                    addressSqlBuilder.AppendFormat("T0.City,");
                    addressSqlBuilder.AppendFormat("T0.State,");
                    addressSqlBuilder.AppendFormat("T2.Name AS StateName,");
                    addressSqlBuilder.AppendFormat("T0.Country,");
                    addressSqlBuilder.AppendFormat("T1.Name AS CountryName");
                    addressSqlBuilder.AppendFormat("FROM [{0}].dbo.CRD1 T0", database);
                    // The inner join to OCRY drops addresses whose country code has no country
                    // row, while the LEFT JOIN to OCST leaves StateName NULL for an unknown state.
                    addressSqlBuilder.AppendFormat("JOIN [{0}].dbo.OCRY T1 ON T0.Country = T1.Code", database);
                    addressSqlBuilder.AppendFormat("LEFT JOIN [{0}].dbo.OCST T2 ON T0.State = T2.Code", database);
                    addressSqlBuilder.AppendFormat("LEFT JOIN [{0}].dbo.OCRD T3 ON T0.CardCode = T3.CardCode", database);
                    addressSqlBuilder.AppendFormat("WHERE T0.CardCode = @CardCode");
                    addressSqlBuilder.AppendFormat("AND ");
                    addressSqlBuilder.AppendFormat("( ");
                    // Only the partner's default addresses are returned: the billing row named by
                    // BillToDef and the shipping row named by ShipToDef.
                    addressSqlBuilder.AppendFormat("T0.AdresType = 'B' AND T0.Address = T3.BillToDef ");
                    addressSqlBuilder.AppendFormat("OR  ");
                    addressSqlBuilder.AppendFormat("T0.AdresType = 'S' AND T0.Address = T3.ShipToDef ");
                    addressSqlBuilder.AppendFormat(") ");

                    DataLayerCommand addressCommand = new DataLayerCommand(addressSqlBuilder.ToString());
                    // The partner code from the current row is the only parameter, which binds the
                    // address query to that partner.
                    addressCommand.AddParameter("@CardCode", cardCode);
                    using (IDataLayerReader addressRowReader = dataLayer.GetRecords(addressCommand)) {
                        foreach (IDataLayerReaderRow addressRow in addressRowReader.Rows) {
                            string adresType = addressRow.GetValueAsString("AdresType");
                            AddressType addressType;
                            // B maps to Billing and S to Shipping; any other type throws
                            // ArgumentException.
                            switch (adresType) {
                                case "B":
                                    addressType = AddressType.Billing;
                                    break;
                                case "S":
                                    addressType = AddressType.Shipping;
                                    break;
                                default:
                                    throw new ArgumentException();
                            }
                            string address = addressRow.GetValueAsString("Address");
                            string street = addressRow.GetValueAsString("Street");
                            string zipCode = addressRow.GetValueAsString("ZipCode");
                            string city = addressRow.GetValueAsString("City");
                            string state = addressRow.GetValueAsString("State");
                            string stateName = addressRow.GetValueAsString("StateName");
                            string country = addressRow.GetValueAsString("Country");
                            string countryName = addressRow.GetValueAsString("CountryName");
                            addresses.Add(new Address(addressType, address, street, zipCode, city, state, stateName, country, countryName));
                        }
                    }
                    /** Get addresses for current customer @end **/

                    /** Linked items for current customer @begin **/
                    Dictionary<ObjectType, int> links;
                    // The set of document counts depends on card type. Leads get sales quotation,
                    // order, opportunity and activity; customers add sales invoice and service
                    // call to these; suppliers get purchase quotation, order, invoice and
                    // activity. A count whose filter flag was off reads 0 from its constant
                    // column.
                    switch (cardType.ToUpperInvariant()) {
                        case "L":
                            links = new Dictionary<ObjectType, int> {
                                {ObjectType.SalesQuotation, row.GetValueAsInteger("OpenSalesQuotation")},
                                {ObjectType.SalesOrder, row.GetValueAsInteger("OpenSalesOrder")},
                                {ObjectType.SalesOpportunity, row.GetValueAsInteger("OpenSalesOpportunity")},
                                {ObjectType.Activity, row.GetValueAsInteger("OpenActivity")},
                            };
                            break;
                        case "C":
                            links = new Dictionary<ObjectType, int> {
                                {ObjectType.SalesQuotation, row.GetValueAsInteger("OpenSalesQuotation")},
                                {ObjectType.SalesOrder, row.GetValueAsInteger("OpenSalesOrder")},
                                {ObjectType.SalesInvoice, row.GetValueAsInteger("OpenSalesInvoice")},
                                {ObjectType.SalesOpportunity, row.GetValueAsInteger("OpenSalesOpportunity")},
                                {ObjectType.Activity, row.GetValueAsInteger("OpenActivity")},
                                {ObjectType.ServiceCall, row.GetValueAsInteger("OpenServiceCall")},
                            };
                            break;
                        case "S":
                            links = new Dictionary<ObjectType, int> {
                                {ObjectType.PurchaseQuotation, row.GetValueAsInteger("OpenPurchaseQuotation")},
                                {ObjectType.PuchaseOrder, row.GetValueAsInteger("OpenPurchaseOrder")},
                                {ObjectType.PurchaseInvoice, row.GetValueAsInteger("OpenPurchaseInvoice")},
                                {ObjectType.Activity, row.GetValueAsInteger("OpenActivity")},
                            };
                            break;
                        default:
                            throw new Exception("Unknown CardType: " + cardType);
                    }
                    /** Linked items for current customer @end **/

                    /** Does the company have a stored procedures for SQL reporting @begin **/
                    bool stateSqlReport = UniversalFunctionSqlReportController.GetAvailableSqlReportsCount(apiKey, databaseModel.Database) != 0;
                    /** Does the company have a stored procedures for SQL reporting @end **/

                    result.Add(new BusinessPartnerMatch(databaseModel.Database, MatchType.EmailMatch, cardCode, cardName,
                        businessPartnerType, groupName, internetSite, email, balance, balanceFc, currency, contactNumbers,
                        addresses, new ContactPerson(contactPersonCode, contactPersonName, gender, contactPersonSalutation,
                            contactPersonPosition, contactPersonNumbers, bpContactUdfValuesForBp, contactPersonLinkedInId,
                            contactEmail), links, emailTracked, myEmailTracked, bpUdfValuesForBp, owner, remarks, federalTaxId, stateSqlReport));
                }
                // Every entry added above is tagged MatchType.EmailMatch, whichever search level
                // produced it. Returning inside the using block still disposes the row reader
                // before control goes back to the helper that called GetMatch.
                return;
            }
        }

        #endregion Methods
    }
}
