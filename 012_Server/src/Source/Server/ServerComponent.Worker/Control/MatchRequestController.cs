/*
 * Searches business partners across the databases of the subscription tied to an API key. It
 * returns, for each hit, its contact data, default addresses, custom field values and counts of
 * open documents. InformationRequest first screens out empty searches and filters that allow no
 * card type. It then picks the databases and calls GetMatch once for each of them, collecting
 * everything into one shared result list. GetMatch builds a single parameterised SELECT per
 * database from the request's custom fields and filter flags. For every returned row it runs a
 * second query for the addresses and turns the row into a BusinessPartnerMatch. The caller trims
 * the combined list to 100 entries.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Elderix.Logging;
using Elderix.Utilities;
using Common.Model;
using SBO.DataAccess;
using ServerComponent.Shared.Control;
using ServerComponent.Shared.Model;

namespace ServerComponent.Worker.Control
{
    public static class MatchRequestController
    {
        /// <summary>
        /// Gets its result by collecting matches from one or several databases into a single list
        /// and returning at most the first 100. Each database query returns up to 25 rows, so five
        /// databases can yield 125 matches, of which the last 25 (from the last databases in
        /// subscription order) are dropped.
        /// </summary>
        public static InformationResponse InformationRequest(string apiKey, InformationRequest informationRequest)
        {
            // If they aren't searching for anything, then they don't get anything
            if (string.IsNullOrEmpty(informationRequest.SearchTerm))
            {
                // This check comes before the subscription lookup, so a blank term costs no
                // database work at all.
                return new InformationResponse(matches: new List<BusinessPartnerMatch>());
            }

            // GetMatch reads BpUdfs.Count and BpContactUdfs.Count without null checks, so the null
            // lists are replaced here on the request object itself, and the caller sees the
            // change.
            if (informationRequest.BpUdfs == null) informationRequest.BpUdfs = new List<UdfRequest>();
            if (informationRequest.BpContactUdfs == null) informationRequest.BpContactUdfs = new List<UdfRequest>();

            var subscription = SubscriptionController.GetSubscriptionFromApiKey(apiKey);
            var filter = informationRequest.Filter;

            // they have filtered everything away, so the find nothing
            if (filter == null)
            {
                // A missing filter is treated like a filter that excludes everything, rather than
                // like no filter.
                return new InformationResponse(matches: new List<BusinessPartnerMatch>());
            }

            // At least one card type must be allowed, because the WHERE clause built in GetMatch
            // only admits the card types chosen here.
            if (!filter.Customers && !filter.Leads && !filter.Suppliers)
            {
                return new InformationResponse(matches: new List<BusinessPartnerMatch>());
            }

            var result = new List<BusinessPartnerMatch>();

            // A request without Details searches every database of the subscription;
            // SingleDatabase is only used when Details is present and asks for it.
            var requestType = informationRequest.Details == null ? RequestType.MultipleDatabases : informationRequest.Details.Type;

            switch (requestType)
            {
                case RequestType.SingleDatabase:
                    GetMatchInformationFromSingleDatabase(apiKey, informationRequest, subscription, filter, result);
                    break;
                case RequestType.MultipleDatabases:
                    GetMatchInformationFromMultipleDatabases(apiKey, informationRequest, subscription, filter, result);
                    break;
                default:
                    // Any RequestType value other than the two handled ones fails the whole
                    // request.
                    throw new ArgumentOutOfRangeException();
            }

            // The results keep the order in which the databases were visited and, within each
            // database, the order the query returned them.
            return new InformationResponse(result.Take(100).ToList());
        }

        /// <summary>
        /// Visits every database of the subscription in order; GetMatch can still skip a database
        /// through filter.Databases.
        /// </summary>
        private static void GetMatchInformationFromMultipleDatabases(string apiKey, InformationRequest informationRequest, Subscription subscription, InformationRequestFilter filter, List<BusinessPartnerMatch> result)
        {
            foreach (var databaseModel in subscription.SapDatabases)
            {
                GetMatch(apiKey, informationRequest, filter, databaseModel, result);
            }
        }

        /// <summary>
        /// Details is non-null here, since the request type came from it. The database name is
        /// compared with string.Equals, which is case-sensitive, so a name differing only in case
        /// matches nothing and the result stays empty. If the subscription lists the same database
        /// twice, it is queried twice.
        /// </summary>
        private static void GetMatchInformationFromSingleDatabase(string apiKey, InformationRequest informationRequest, Subscription subscription, InformationRequestFilter filter, List<BusinessPartnerMatch> result)
        {
            foreach (var databaseModel in subscription.SapDatabases)
            {
                if (databaseModel.Database.Equals(informationRequest.Details.DataBase))
                {
                    GetMatch(apiKey, informationRequest, filter, databaseModel, result);
                }
            }
        }

        /// <summary>
        /// Appends the matches from one database to result. It first prepares the select-list
        /// fragments for the requested custom fields of the partner (OCRD) and contact (OCPR). Then
        /// it builds and runs the main query and, for each row, reads the fields, loads the default
        /// addresses and assembles a BusinessPartnerMatch.
        /// </summary>
        private static void GetMatch(string apiKey, InformationRequest informationRequest, InformationRequestFilter filter, SapDatabaseModel databaseModel, List<BusinessPartnerMatch> result)
        {
            // If the client has filtered for specific databases, check if the supplied database should be excluded
            if (filter.Databases != null && !filter.Databases.Any(x => string.Equals(x, databaseModel.Database, StringComparison.InvariantCultureIgnoreCase))) return;

            // The data layer and factory type are resolved from the API key on every call, once
            // per visited database.
            var dataLayer = DatabaseFactoryController.GetDataLayer(apiKey);
            var factoryType = DatabaseFactoryController.GetFactoryType(apiKey);

            var database = databaseModel.Database;

            // ***
            // *** Prepare UDFs for OCRD
            // ***
            var bpUdfsDictionary = new Dictionary<string, UdfValue>();

            string bpUdfsQuery = string.Empty;
            // The metadata lookup for OCRD fields is skipped entirely when no partner fields were
            // requested.
            if (informationRequest.BpUdfs.Count > 0)
            {
                var bpUdfs = UdfController.GetUdfsForTable(dataLayer, database, "OCRD");

                // Only requested fields whose Database equals the current one (compared in upper
                // case) are used, so a single request can carry different fields for each
                // database.
                foreach (var requestedBpUdf in informationRequest.BpUdfs.Where(x => x.Database.ToUpperInvariant() == database.ToUpperInvariant()))
                {
                    var bpUdfField = requestedBpUdf.Field.ToUpperInvariant();
                    // The metadata is looked up by the upper-cased field name; requested fields
                    // that don't exist in this database are skipped without error.
                    if (bpUdfs.ContainsKey(bpUdfField))
                    {
                        var bpUdf = bpUdfs[bpUdfField];
                        // A template holding only the field's alias, description and type; the
                        // placeholder values are replaced per row after cloning.
                        bpUdfsDictionary.Add(requestedBpUdf.Field, new UdfValue(bpUdf.Alias, bpUdf.Description, bpUdf.Type, DateTime.MinValue, 0d, 0, string.Empty, string.Empty));
                        // Every fragment ends in ", " so the whole string can sit directly after
                        // SELECT TOP 25 and before the fixed columns.
                        bpUdfsQuery += string.Format("T0.{0}, ", requestedBpUdf.Field);

                        // Each field gets a companion column; for example a field U_REGION gets
                        // U_REGION_RELATEDVALUE, which the row loop reads back for the display
                        // value.
                        var relatedValueKey = requestedBpUdf.Field + "_RELATEDVALUE";
                        if (!string.IsNullOrEmpty(bpUdf.RelatedTable))
                        {
                            // The related table type decides which column is shown and how it is
                            // keyed. Master tables are matched on Code and user tables on
                            // DocEntry. TOP 1 keeps the subquery scalar even when several rows
                            // match.
                            switch (bpUdf.RelatedTableType)
                            {
                                case UdfRelateTableType.NotSet:
                                case UdfRelateTableType.UserMasterTable:
                                    bpUdfsQuery += string.Format("(SELECT TOP 1 TS0.Name FROM [{0}].dbo.[@{1}] TS0 WHERE TS0.Code = T0.{2}) AS {3}, ", database, bpUdf.RelatedTable, requestedBpUdf.Field, relatedValueKey);
                                    break;
                                case UdfRelateTableType.UserMasterTableCodeName:
                                    bpUdfsQuery += string.Format("(SELECT TOP 1 TS0.LineId AS Name FROM [{0}].dbo.[@{1}] TS0 WHERE TS0.Code = T0.{2}) AS {3}, ", database, bpUdf.RelatedTable, requestedBpUdf.Field, relatedValueKey);
                                    break;
                                case UdfRelateTableType.UserTable:
                                    bpUdfsQuery += string.Format("(SELECT TOP 1 TS0.DocNum AS Name FROM [{0}].dbo.[@{1}] TS0 WHERE TS0.DocEntry = T0.{2}) AS {3}, ", database, bpUdf.RelatedTable, requestedBpUdf.Field, relatedValueKey);
                                    break;
                                case UdfRelateTableType.UserTableLines:
                                    bpUdfsQuery += string.Format("(SELECT TOP 1 TS0.LineId AS Name FROM [{0}].dbo.[@{1}] TS0 WHERE TS0.DocEntry = T0.{2}) AS {3}, ", database, bpUdf.RelatedTable, requestedBpUdf.Field, relatedValueKey);
                                    break;
                                default:
                                    // Unknown table types still produce the companion column, as
                                    // an empty string, so reading it later doesn't fail.
                                    bpUdfsQuery += string.Format("'' AS {0}, ", relatedValueKey);
                                    break;
                            }
                        }
                        else
                        {
                            // Fields without a related table also get an empty companion column
                            // for the same reason.
                            bpUdfsQuery += string.Format("'' AS {0}, ", relatedValueKey);
                        }
                    }
                }
            }

            // ***
            // *** Prepare UDFs for OCPR
            // ***
            var bpContactUdfsDictionary = new Dictionary<string, UdfValue>();
            // Contact fields come from the T2 alias, which the LEFT JOIN may leave null when no
            // contact row matched the partner.
            var bpContactUdfsQuery = string.Empty;
            var searchType = informationRequest.SearchType;

            // Contact fields are selected the same way as the partner fields above, with a
            // different key scheme.
            if (informationRequest.BpContactUdfs.Count > 0)
            {
                var bpContactUdfs = UdfController.GetUdfsForTable(dataLayer, database, "OCPR");

                foreach (var requestedBpContactUdf in informationRequest.BpContactUdfs.Where(x => x.Database.ToUpperInvariant() == database.ToUpperInvariant()))
                {
                    var bpContactUdfField = requestedBpContactUdf.Field.ToUpperInvariant();
                    if (bpContactUdfs.ContainsKey(bpContactUdfField))
                    {
                        var bpContactUdf = bpContactUdfs[bpContactUdfField];
                        // The CONTACT_ prefix and the alias keep a contact field apart from a
                        // partner field with the same name. For example, U_REGION on the contact
                        // becomes column CONTACT_U_REGION, with companion
                        // CONTACT_U_REGION_RELATEDVALUE.
                        var udfKey = "CONTACT_" + bpContactUdfField;
                        bpContactUdfsDictionary.Add(udfKey, new UdfValue(bpContactUdf.Alias, bpContactUdf.Description, bpContactUdf.Type, DateTime.MinValue, 0d, 0, string.Empty, string.Empty));
                        bpContactUdfsQuery += string.Format("T2.{0} AS {1}, ", requestedBpContactUdf.Field, udfKey);

                        var relatedValueKey = udfKey + "_RELATEDVALUE";
                        if (!string.IsNullOrEmpty(bpContactUdf.RelatedTable))
                        {
                            // Uses the same choice of display column and key as the partner case,
                            // but matched against the contact's column T2.{field}.
                            switch (bpContactUdf.RelatedTableType)
                            {
                                case UdfRelateTableType.NotSet:
                                case UdfRelateTableType.UserMasterTable:
                                    bpUdfsQuery += string.Format("(SELECT TOP 1 TS0.Name FROM [{0}].dbo.[@{1}] TS0 WHERE TS0.Code = T2.{2}) AS {3}, ", database, bpContactUdf.RelatedTable, requestedBpContactUdf.Field, relatedValueKey);
                                    break;
                                case UdfRelateTableType.UserMasterTableCodeName:
                                    bpUdfsQuery += string.Format("(SELECT TOP 1 TS0.LineId AS Name FROM [{0}].dbo.[@{1}] TS0 WHERE TS0.Code = T2.{2}) AS {3}, ", database, bpContactUdf.RelatedTable, requestedBpContactUdf.Field, relatedValueKey);
                                    break;
                                case UdfRelateTableType.UserTable:
                                    bpUdfsQuery += string.Format("(SELECT TOP 1 TS0.DocNum AS Name FROM [{0}].dbo.[@{1}] TS0 WHERE TS0.DocEntry = T2.{2}) AS {3}, ", database, bpContactUdf.RelatedTable, requestedBpContactUdf.Field, relatedValueKey);
                                    break;
                                case UdfRelateTableType.UserTableLines:
                                    bpUdfsQuery += string.Format("(SELECT TOP 1 TS0.LineId AS Name FROM [{0}].dbo.[@{1}] TS0 WHERE TS0.DocEntry = T2.{2}) AS {3}, ", database, bpContactUdf.RelatedTable, requestedBpContactUdf.Field, relatedValueKey);
                                    break;
                                default:
                                    bpUdfsQuery += string.Format("'' AS {0}, ", relatedValueKey);
                                    break;
                            }
                        }
                        else
                        {
                            bpUdfsQuery += string.Format("'' AS {0}, ", relatedValueKey);
                        }
                    }
                }
            }

            var sql = new SqlBuilder();

            // For a Hana factory the statement is preceded by an isolation-level setting, so the
            // count subqueries read without waiting on uncommitted changes.
            if (factoryType == FactoryType.Hana)
            {
                sql.AppendFormat("SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED");
            }

            // TOP 25 caps the rows returned per database before the overall limit of 100 is
            // applied.
            sql.AppendFormat("SELECT TOP 25");
            // The custom field fragments go first, since each ends in a comma and must be followed
            // by more columns.
            sql.AppendFormat(bpUdfsQuery);
            sql.AppendFormat(bpContactUdfsQuery);
            sql.AppendFormat("T0.CardCode,");
            sql.AppendFormat("T0.CardName,");
            sql.AppendFormat("T0.CardType,");
            sql.AppendFormat("T0.Balance,");
            sql.AppendFormat("T0.BalanceFC,");
            sql.AppendFormat("T0.LicTradNum AS FederalTaxId,");
            sql.AppendFormat("T0.Currency,");
            sql.AppendFormat("T0.IntrntSite,");
            sql.AppendFormat("T0.SlpCode,");
            sql.AppendFormat("T0.E_Mail,");
            sql.AppendFormat("T0.Phone1,");
            sql.AppendFormat("T0.Phone2,");
            sql.AppendFormat("T0.Fax,");
            sql.AppendFormat("T0.Cellular AS Mobile,");
            sql.AppendFormat("T0.Free_Text AS Remarks,");
            sql.AppendFormat("T1.GroupName,");
            sql.AppendFormat("T2.CntctCode AS ContactPersonCode,");
            sql.AppendFormat("T2.U_{0} AS ContactPersonLinkedInId,", "BOY_F3_LINKEDIN");
            sql.AppendFormat("T2.Name AS ContactPersonName,");
            sql.AppendFormat("T2.Title AS ContactPersonSalutation,");
            sql.AppendFormat("T2.Position AS ContactPersonPosition,");
            sql.AppendFormat("T2.Tel1 AS ContactPersonPhone1,");
            sql.AppendFormat("T2.Tel2 AS ContactPersonPhone2,");
            sql.AppendFormat("T2.Gender AS ContactPersonGender,");
            sql.AppendFormat("T2.Cellolar AS ContactPersonMobile,");
            sql.AppendFormat("T2.E_MailL AS ContactEmail,");

            // EmailTracked counts tracking rows for this partner's CardCode. MyEmailTracked is not
            // tied to the row: it counts tracking rows for @EmailGuid, so it has the same value
            // for every row in this database.
            sql.AppendFormat("(SELECT COUNT(*) FROM [{0}].dbo.[@{1}] TS0 WHERE TS0.U_{2} = T0.CardCode)  AS EmailTracked,", database, "BOY_F3_TRACK", "BOY_BPCODE");
            sql.AppendFormat("(SELECT COUNT(*) FROM [{0}].dbo.[@{1}] WHERE U_{2} = @EmailGuid)  AS MyEmailTracked,", database, "BOY_F3_TRACK", "BOY_EMAILGUID");

            // Each document flag adds either a correlated count or a literal 0 under the same
            // alias, so the column always exists when matchDocuments reads it. A disabled flag
            // therefore reports 0 open documents. CardType <> 'S' covers both customers and leads.
            if (filter.ArQuotations)
            {
                sql.AppendFormat("CASE WHEN T0.CardType <> 'S' THEN (SELECT COUNT(*) FROM [{0}].dbo.OQUT TS0 WHERE TS0.CardCode = T0.CardCode AND TS0.DocStatus = 'O') ELSE 0 END AS OpenSalesQuotation, ", database);
            }
            else
            {
                sql.AppendFormat("0 AS OpenSalesQuotation, ");
            }

            // Purchase-side counts are only computed for card type 'S'; every other type gets 0 in
            // SQL.
            if (filter.ApQuotations)
            {
                sql.AppendFormat("CASE WHEN T0.CardType = 'S' THEN (SELECT COUNT(*) FROM [{0}].dbo.OPQT TS0 WHERE TS0.CardCode = T0.CardCode AND TS0.DocStatus = 'O') ELSE 0 END AS OpenPurchaseQuotation,", database);
            }
            else
            {
                sql.AppendFormat("0 AS OpenPurchaseQuotation, ");
            }

            if (filter.ArOrders)
            {
                sql.AppendFormat("CASE WHEN T0.CardType <> 'S' THEN (SELECT COUNT(*) FROM [{0}].dbo.ORDR TS0 WHERE TS0.CardCode = T0.CardCode AND TS0.DocStatus = 'O') ELSE 0 END AS OpenSalesOrder,", database);
            }
            else
            {
                sql.AppendFormat("0 AS OpenSalesOrder, ");
            }

            if (filter.ApOrders)
            {
                sql.AppendFormat("CASE WHEN T0.CardType = 'S' THEN (SELECT COUNT(*) FROM [{0}].dbo.OPOR TS0 WHERE TS0.CardCode = T0.CardCode AND TS0.DocStatus = 'O') ELSE 0 END AS OpenPurchaseOrder,", database);
            }
            else
            {
                sql.AppendFormat("0 AS OpenPurchaseOrder, ");
            }

            // Open invoices are only counted for card type 'C', so leads get 0 even when the flag
            // is set.
            if (filter.ArInvoices)
            {
                sql.AppendFormat("CASE WHEN T0.CardType = 'C' THEN (SELECT COUNT(*) FROM [{0}].dbo.OINV TS0 WHERE TS0.CardCode = T0.CardCode AND TS0.DocStatus = 'O') ELSE 0 END AS OpenSalesInvoice,", database);
            }
            else
            {
                sql.AppendFormat("0 AS OpenSalesInvoice, ");
            }

            if (filter.ApInvoices)
            {
                sql.AppendFormat("CASE WHEN T0.CardType = 'S' THEN (SELECT COUNT(*) FROM [{0}].dbo.OPCH TS0 WHERE TS0.CardCode = T0.CardCode AND TS0.DocStatus = 'O') ELSE 0 END AS OpenPurchaseInvoice,", database);
            }
            else
            {
                sql.AppendFormat("0 AS OpenPurchaseInvoice, ");
            }

            if (filter.SalesOpportunities)
            {
                sql.AppendFormat("CASE WHEN T0.CardType <> 'S' THEN (SELECT COUNT(*) FROM [{0}].dbo.OOPR TS0 WHERE TS0.CardCode = T0.CardCode AND TS0.Status = 'O') ELSE 0 END AS OpenSalesOpportunity,", database);
            }
            else
            {
                sql.AppendFormat("0 AS OpenSalesOpportunity, ");
            }

            // Open activities have no card type guard and are counted for every kind of partner.
            if (filter.Activities)
            {
                sql.AppendFormat("(SELECT COUNT(*) FROM [{0}].dbo.OCLG TS0 WHERE TS0.CardCode = T0.CardCode AND TS0.Closed <> 'Y') AS OpenActivity,", database);
            }
            else
            {
                sql.AppendFormat("0 AS OpenActivity, ");
            }

            // Service calls are matched through the customer column and count as open while status
            // is not -1; they are only counted for card type 'C'.
            if (filter.ServiceCalls)
            {
                sql.AppendFormat("CASE WHEN T0.CardType = 'C' THEN (SELECT COUNT(*) FROM [{0}].dbo.OSCL TS0 WHERE TS0.customer = T0.CardCode AND TS0.status <> -1) ELSE 0 END AS OpenServiceCall,", database);
            }
            else
            {
                sql.AppendFormat("0 AS OpenServiceCall, ");
            }

            // Every earlier fragment ends in a comma, and this literal column closes the select
            // list without a trailing comma.
            sql.AppendFormat("0 AS DummyValue");

            sql.AppendFormat("FROM [{0}].dbo.OCRD T0", database);
            // An inner join, so a partner whose GroupCode has no OCRG row is never returned.
            sql.AppendFormat("JOIN [{0}].dbo.OCRG T1 ON T0.GroupCode = T1.GroupCode", database);

            // The search type decides how contacts are joined. Because it is a LEFT JOIN, partners
            // without a matching contact still appear with null contact columns. A partner with
            // several matching contacts appears once per contact. Search types not handled here
            // leave T2 unjoined, and the parameter switch below throws before the query runs.
            switch (searchType)
            {
                case SearchType.ExactMatch:
                    {
                        // Equality only: the contact's e-mail or Tel1 must equal the term, or the
                        // contact's Name must equal the partner's CntctPrsn.
                        sql.AppendFormat("LEFT JOIN [{0}].dbo.OCPR T2 ON T0.CardCode = T2.CardCode AND ((UPPER(T2.E_MailL) = UPPER(@EmailToFind) OR UPPER(T2.Tel1) = @EmailToFind AND UPPER(@EmailToFind) <> '') OR UPPER(T2.Name) = T0.CntctPrsn)", database);
                    }
                    break;
                case SearchType.ContainsMatch:
                    {
                        // Substring matching on Tel1, Tel2, Cellolar and Name, plus exact e-mail
                        // equality. The condition also admits the contact named in the partner's
                        // CntctPrsn.
                        sql.AppendFormat("LEFT JOIN [{0}].dbo.OCPR T2 ON T0.CardCode = T2.CardCode AND ((UPPER(T2.E_MailL) = UPPER(@EmailToFind) OR UPPER(T2.Tel1) LIKE N'%'+UPPER(@EmailToFind)+N'%' OR UPPER(T2.Tel2) LIKE N'%'+UPPER(@EmailToFind)+N'%' OR UPPER(T2.Cellolar) LIKE N'%'+UPPER(@EmailToFind)+N'%' OR UPPER(T2.Name) LIKE N'%'+UPPER(@EmailToFind)+N'%' AND UPPER(@EmailToFind) <> '') OR T2.Name = T0.CntctPrsn)", database);
                    }
                    break;
            }

            // The 'DUMMY' entry keeps the IN list from being empty. With Customers and Leads
            // selected, the clause becomes IN ('DUMMY','C','L').
            var cardTypes = new List<string> { "'DUMMY'" };
            if (filter.Customers) cardTypes.Add("'C'");
            if (filter.Suppliers) cardTypes.Add("'S'");
            if (filter.Leads) cardTypes.Add("'L'");

            sql.AppendFormat("WHERE T0.CardType IN ({0})", string.Join(",", cardTypes));

            // A row qualifies through the term-as-email branch or the keyword branch. Each branch
            // is guarded by its parameter being non-empty, so sending string.Empty switches that
            // branch off.
            sql.AppendFormat("AND ( ");
            sql.AppendFormat("(UPPER(@EmailToFind) <> '' AND (UPPER(T0.E_Mail) = UPPER(@EmailToFind) OR UPPER(T2.E_MailL) = UPPER(@EmailToFind)  OR UPPER(T2.Tel1) LIKE N'%'+UPPER(@EmailToFind)+N'%' OR UPPER(T2.Tel2) LIKE N'%'+UPPER(@EmailToFind)+N'%' OR UPPER(T2.Cellolar) LIKE N'%'+UPPER(@EmailToFind)+N'%' OR UPPER(T2.Name) LIKE N'%'+UPPER(@EmailToFind)+N'%'))");
            sql.AppendFormat("OR");
            sql.AppendFormat("(UPPER(@SearchKeyword) <> '' AND (UPPER(T0.CardCode) = UPPER(@SearchKeyword) OR UPPER(T0.CardName) LIKE N'%'+UPPER(@SearchKeyword)+N'%' OR UPPER(T0.Phone1) LIKE N'%'+UPPER(@SearchKeyword)+N'%' OR UPPER(T0.E_Mail) LIKE N'%'+UPPER(@SearchKeyword)+N'%' OR UPPER(T0.Phone2) LIKE N'%'+UPPER(@SearchKeyword)+N'%' OR UPPER(T0.Cellular) LIKE N'%'+UPPER(@SearchKeyword)+N'%' OR UPPER(T0.Fax) LIKE N'%'+UPPER(@SearchKeyword)+N'%' OR UPPER(T0.Address) LIKE N'%'+UPPER(@SearchKeyword)+N'%' OR UPPER(T0.MailAddres) LIKE N'%'+UPPER(@SearchKeyword)+N'%'))");
            sql.AppendFormat(" ) ");

            var dataLayerCommand = new DataLayerCommand(sql.ToString());
            // @EmailGuid only feeds the MyEmailTracked count.
            dataLayerCommand.AddParameter("@EmailGuid", informationRequest.EmailGuid);

            switch (searchType)
            {
                case SearchType.ExactMatch:
                    // ExactMatch sends an empty @SearchKeyword, which disables the partner-field
                    // branch of the WHERE clause. Only the e-mail and contact conditions can then
                    // match.
                    dataLayerCommand.AddParameter("@EmailToFind", informationRequest.SearchTerm);
                    dataLayerCommand.AddParameter("@SearchKeyword", string.Empty);
                    break;
                case SearchType.ContainsMatch:
                    dataLayerCommand.AddParameter("@EmailToFind", informationRequest.SearchTerm);
                    // ContainsMatch sends the same term to both parameters, so a term such as
                    // "smith" can match the partner's name, address or phones as well as its
                    // contacts.
                    dataLayerCommand.AddParameter("@SearchKeyword", informationRequest.SearchTerm);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            IDataLayerReader dataLayerReader;
            try
            {
                dataLayerReader = dataLayer.GetRecords(dataLayerCommand);
            }
            catch (Exception ex)
            {
                // The log entry holds the full SQL with its parameter declarations; the bare throw
                // rethrows the original exception with its stack trace.
                Log.WriteDefaultLogEntry("Could not execute SQL: " + dataLayerCommand.CommandTextWithParameterDeclaration + " : " + ex);
                throw;
            }

            // The reader stays open for the whole loop, while a second query for addresses runs on
            // the same data layer for each row.
            using (dataLayerReader)
            {
                foreach (IDataLayerReaderRow row in dataLayerReader.Rows)
                {
                    var cardCode = row.GetValueAsString("CardCode");
                    var cardName = row.GetValueAsString("CardName");
                    var cardType = row.GetValueAsString("CardType");
                    var groupName = row.GetValueAsString("GroupName");
                    var slpCode = row.GetValueAsInteger("SlpCode");
                    var federalTaxId = row.GetValueAsString("FederalTaxId");
                    BusinessPartnerType businessPartnerType;
                    // Only C, L and S can arrive here, since the WHERE clause limits CardType to
                    // those values and 'DUMMY'.
                    switch (cardType)
                    {
                        case "C":
                            businessPartnerType = BusinessPartnerType.Customer;
                            break;
                        case "L":
                            businessPartnerType = BusinessPartnerType.Lead;
                            break;
                        case "S":
                            businessPartnerType = BusinessPartnerType.Vendor;
                            break;
                        default:
                            throw new ArgumentException();
                    }

                    var emailTracked = row.GetValueAsInteger("EmailTracked");
                    var myEmailTracked = row.GetValueAsInteger("MyEmailTracked");
                    var phone1 = row.GetValueAsString("Phone1");
                    var phone2 = row.GetValueAsString("Phone2");
                    var fax = row.GetValueAsString("Fax");
                    var mobile = row.GetValueAsString("Mobile");
                    var intrntSite = row.GetValueAsString("IntrntSite");
                    var email = row.GetValueAsString("E_Mail");
                    var balance = row.GetValueAsDouble("Balance");
                    var balanceFc = row.GetValueAsDouble("BalanceFC");
                    var currency = row.GetValueAsString("Currency");
                    var contactPersonCode = row.GetValueAsInteger("ContactPersonCode");
                    var contactPersonName = row.GetValueAsString("ContactPersonName");
                    var contactPersonSalutation = row.GetValueAsString("ContactPersonSalutation");
                    var contactPersonPosition = row.GetValueAsString("ContactPersonPosition");
                    var contactPersonPhone1 = row.GetValueAsString("ContactPersonPhone1");
                    var contactPersonPhone2 = row.GetValueAsString("ContactPersonPhone2");
                    var contactPersonMobile = row.GetValueAsString("ContactPersonMobile");
                    var contactPersonLinkedInId = row.GetValueAsString("ContactPersonLinkedInId");
                    var contactPersonGender = row.GetValueAsString("ContactPersonGender");
                    var contactEmail = row.GetValueAsString("ContactEmail");
                    var remarks = row.GetValueAsString("Remarks");

                    // Any gender value other than "M" or "F", including empty or null, stays
                    // NotSet.
                    var gender = Gender.NotSet;
                    switch (contactPersonGender)
                    {
                        case "M":
                            gender = Gender.Male;
                            break;
                        case "F":
                            gender = Gender.Female;
                            break;
                    }

                    // Only non-empty numbers are kept, in the order Phone1, Phone2, Mobile, Fax; a
                    // partner with only a fax gets a one-element list.
                    var bpContactNumbers = new List<ContactNumbers>();
                    if (!string.IsNullOrEmpty(phone1)) bpContactNumbers.Add(new ContactNumbers(phone1, PhoneType.Phone1));
                    if (!string.IsNullOrEmpty(phone2)) bpContactNumbers.Add(new ContactNumbers(phone2, PhoneType.Phone2));
                    if (!string.IsNullOrEmpty(mobile)) bpContactNumbers.Add(new ContactNumbers(mobile, PhoneType.Mobile));
                    if (!string.IsNullOrEmpty(fax)) bpContactNumbers.Add(new ContactNumbers(fax, PhoneType.Fax));

                    var contactPersonNumbers = new List<ContactNumbers>();
                    if (!string.IsNullOrEmpty(contactPersonPhone1)) contactPersonNumbers.Add(new ContactNumbers(contactPersonPhone1, PhoneType.Phone1));
                    if (!string.IsNullOrEmpty(contactPersonPhone2)) contactPersonNumbers.Add(new ContactNumbers(contactPersonPhone2, PhoneType.Phone2));
                    if (!string.IsNullOrEmpty(contactPersonMobile)) contactPersonNumbers.Add(new ContactNumbers(contactPersonMobile, PhoneType.Mobile));

                    // Each row gets fresh clones of the templates, so values from one row never
                    // leak into the next. The column names used to read the values are the
                    // dictionary keys.
                    var bpUdfValues = new List<UdfValue>();
                    foreach (var keyValuePair in bpUdfsDictionary)
                    {
                        var udfValue = keyValuePair.Value.Clone();
                        switch (keyValuePair.Value.Type)
                        {
                            case UdfType.String:
                            case UdfType.Memo:
                                udfValue.ValueAsString = row.GetValueAsString(keyValuePair.Key);
                                break;
                            case UdfType.Integer:
                                udfValue.ValueAsInteger = row.GetValueAsInteger(keyValuePair.Key);
                                break;
                            case UdfType.Double:
                                udfValue.ValueAsDouble = row.GetValueAsDouble(keyValuePair.Key);
                                break;
                            case UdfType.DateTime:
                                udfValue.ValueAsDateTime = row.GetValueAsDateTime(keyValuePair.Key);
                                break;
                            default:
                                // A field type outside these five aborts the whole request,
                                // including matches already collected from earlier databases.
                                throw new ArgumentOutOfRangeException();
                        }

                        udfValue.RelatedTableDisplayValue = row.GetValueAsString(keyValuePair.Key + "_RELATEDVALUE");

                        bpUdfValues.Add(udfValue);
                    }

                    var bpContactUdfValues = new List<UdfValue>();
                    foreach (var keyValuePair in bpContactUdfsDictionary)
                    {
                        var udfValue = keyValuePair.Value.Clone();
                        switch (keyValuePair.Value.Type)
                        {
                            case UdfType.String:
                            case UdfType.Memo:
                                udfValue.ValueAsString = row.GetValueAsString(keyValuePair.Key);
                                break;
                            case UdfType.Integer:
                                udfValue.ValueAsInteger = row.GetValueAsInteger(keyValuePair.Key);
                                break;
                            case UdfType.Double:
                                udfValue.ValueAsDouble = row.GetValueAsDouble(keyValuePair.Key);
                                break;
                            case UdfType.DateTime:
                                udfValue.ValueAsDateTime = row.GetValueAsDateTime(keyValuePair.Key);
                                break;
                            default:
                                throw new ArgumentOutOfRangeException();
                        }

                        // The companion column name is built from the prefixed key, for example
                        // CONTACT_U_REGION_RELATEDVALUE.
                        udfValue.RelatedTableDisplayValue = row.GetValueAsString(keyValuePair.Key + "_RELATEDVALUE");

                        bpContactUdfValues.Add(udfValue);
                    }

                    var addresses = new List<Address>();

                    // ***
                    // *** Get all addresses
                    // ***
                    var addressSql = new SqlBuilder();

                    if (factoryType == FactoryType.Hana)
                    {
                        addressSql.AppendFormat("SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED");
                    }

                    addressSql.AppendFormat("SELECT");
                    addressSql.AppendFormat("T0.AdresType,");
                    addressSql.AppendFormat("T0.Address,");
                    addressSql.AppendFormat("T0.Street,");
                    addressSql.AppendFormat("T0.ZipCode,");
                    addressSql.AppendFormat("T0.City,");
                    addressSql.AppendFormat("T0.State,");
                    addressSql.AppendFormat("T2.Name AS StateName,");
                    addressSql.AppendFormat("T0.Country,");
                    addressSql.AppendFormat("T1.Name AS CountryName");
                    addressSql.AppendFormat("FROM [{0}].dbo.CRD1 T0", database);
                    addressSql.AppendFormat("JOIN [{0}].dbo.OCRY T1 ON T0.Country = T1.Code", database);
                    addressSql.AppendFormat("LEFT JOIN [{0}].dbo.OCST T2 ON T0.State = T2.Code", database);
                    addressSql.AppendFormat("LEFT JOIN [{0}].dbo.OCRD T3 ON T0.CardCode = T3.CardCode", database);
                    addressSql.AppendFormat("WHERE T0.CardCode = @CardCode");
                    addressSql.AppendFormat("AND ");
                    addressSql.AppendFormat("( ");
                    addressSql.AppendFormat("T0.AdresType = 'B' AND T0.Address = T3.BillToDef ");
                    addressSql.AppendFormat("OR  ");
                    addressSql.AppendFormat("T0.AdresType = 'S' AND T0.Address = T3.ShipToDef ");
                    addressSql.AppendFormat(") ");

                    var addressCommand = new DataLayerCommand(addressSql.ToString());
                    // The CardCode comes from the current outer row, so the address query runs
                    // once per returned row; the same partner is queried again for each of its
                    // matched contacts.
                    addressCommand.AddParameter("@CardCode", cardCode);

                    using (var addressReader = dataLayer.GetRecords(addressCommand))
                    {
                        foreach (IDataLayerReaderRow addressRow in addressReader.Rows)
                        {
                            var adresType = addressRow.GetValueAsString("AdresType");
                            AddressType addressType;
                            switch (adresType)
                            {
                                case "B":
                                    addressType = AddressType.Bill;
                                    break;
                                case "S":
                                    addressType = AddressType.Ship;
                                    break;
                                default:
                                    // Only 'B' or 'S' can arrive here, because the WHERE clause
                                    // allows no other AdresType.
                                    throw new ArgumentException();
                            }

                            var address = addressRow.GetValueAsString("Address");
                            var street = addressRow.GetValueAsString("Street");
                            var zipCode = addressRow.GetValueAsString("ZipCode");
                            var city = addressRow.GetValueAsString("City");
                            var state = addressRow.GetValueAsString("State");
                            var stateName = addressRow.GetValueAsString("StateName");
                            var country = addressRow.GetValueAsString("Country");
                            var countryName = addressRow.GetValueAsString("CountryName");

                            addresses.Add(new Address(addressType, address, street, zipCode, city, state, stateName, country, countryName));
                        }
                    }

                    // The set of document kinds depends on the card type. Leads get sales
                    // quotations, orders, opportunities and activities. Customers also get
                    // invoices and service calls. Suppliers get purchase quotations, orders,
                    // invoices and activities.
                    Dictionary<ObjectType, int> matchDocuments;

                    // Unreachable for other values, since the switch on cardType above has already
                    // thrown for anything but C, L and S.
                    switch (cardType.ToUpperInvariant())
                    {
                        case "L":
                            matchDocuments = new Dictionary<ObjectType, int>
                            {
                                {ObjectType.SalesQuotation, row.GetValueAsInteger("OpenSalesQuotation")},
                                {ObjectType.SalesOrder, row.GetValueAsInteger("OpenSalesOrder")},
                                {ObjectType.SalesOpportunity, row.GetValueAsInteger("OpenSalesOpportunity")},
                                {ObjectType.Activities, row.GetValueAsInteger("OpenActivity")}
                            };
                            break;
                        case "C":
                            matchDocuments = new Dictionary<ObjectType, int>
                            {
                                {ObjectType.SalesQuotation, row.GetValueAsInteger("OpenSalesQuotation")},
                                {ObjectType.SalesOrder, row.GetValueAsInteger("OpenSalesOrder")},
                                {ObjectType.SalesInvoice, row.GetValueAsInteger("OpenSalesInvoice")},
                                {ObjectType.SalesOpportunity, row.GetValueAsInteger("OpenSalesOpportunity")},
                                {ObjectType.Activities, row.GetValueAsInteger("OpenActivity")},
                                {ObjectType.ServiceCall, row.GetValueAsInteger("OpenServiceCall")}
                            };
                            break;
                        case "S":
                            matchDocuments = new Dictionary<ObjectType, int>
                            {
                                {ObjectType.PurchaseQuotation, row.GetValueAsInteger("OpenPurchaseQuotation")},
                                {ObjectType.PurchaseOrder, row.GetValueAsInteger("OpenPurchaseOrder")},
                                {ObjectType.PurchaseInvoice, row.GetValueAsInteger("OpenPurchaseInvoice")},
                                {ObjectType.Activities, row.GetValueAsInteger("OpenActivity")}
                            };
                            break;
                        default:
                            throw new Exception("Unknown CardType: " + cardType);
                    }

                    // The report count depends only on the API key and database, yet it is fetched
                    // again for every row.
                    var enableCustomIndicatorButton = UniversalFunctionSqlReportController.GetAvailableSqlReportsCount(apiKey, databaseModel.Database) != 0;

                    // Each query row becomes one match, so a partner joined to two contacts adds
                    // two matches that differ only in their contact person.
                    result.Add(new BusinessPartnerMatch(databaseModel.Database, MatchType.BusinessPartner, cardCode, cardName, businessPartnerType, groupName, intrntSite, email, balance, balanceFc, currency, bpContactNumbers, addresses, new ContactPerson(contactPersonCode, contactPersonName, gender, contactPersonSalutation, contactPersonPosition, contactPersonNumbers, bpContactUdfValues, contactPersonLinkedInId, contactEmail), matchDocuments, emailTracked, myEmailTracked, bpUdfValues, slpCode, remarks, federalTaxId, enableCustomIndicatorButton));
                }
            }

        }
    }
}
