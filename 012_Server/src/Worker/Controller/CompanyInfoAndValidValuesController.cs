/*
 * Builds one record per requested company database, holding the company's name, currencies,
 * attachment path, address and user-defined-field lists. It then attaches that company's lookup
 * lists: users, countries, states, currencies, sales employees, payment terms, GL accounts,
 * warehouses, tax codes and the opportunity lookups. Get first runs GetHeaderInformation, which
 * queries each database in turn. It then asks each helper controller once for rows covering all
 * requested databases. Those rows carry a Database value, and Get splits them into the company
 * records whose Database is equal to it. Every helper shares the one data layer instance passed to
 * the constructor.
 */
using System.Collections.Generic;
using System.Linq;
using Elderix.Utilities;
using Common.Interfaces.Model;
using Common.Model;
using Connector.Web.Shared.Model;
using SBO.DataAccess;
using ServerComponent.Worker.Model;

namespace ServerComponent.Worker.Control
{
    /// <summary>
    /// Implements the data-get contract for this request/response pair and keeps no request data in
    /// its own fields, so consecutive Get calls for different databases do not see each other's
    /// values.
    /// </summary>
    public class CompanyInfoAndValidValuesController : IDataGetController<CompanyInfoAndValidValuesRequest, CompanyInfoAndValidValuesResponse>
    {
        /// <summary>
        /// Used directly only by GetHeaderInformation to read the company header record; the same
        /// instance is also handed to every helper below.
        /// </summary>
        private readonly IDataLayerInstance _dataLayerInstance;

        /// <summary>
        /// Supplies the SQL text builder that GetHeaderInformation appends its header query to.
        /// </summary>
        private readonly SqlHelper _sqlHelper;
        private readonly ValidValuesController _validValuesController;
        private readonly B1UserController _userController;
        private readonly StateController _stateController;
        private readonly SalesEmployeeController _salesEmployeeController;
        /// <summary>
        /// Called seven times per database in GetHeaderInformation, once for each table name, to
        /// get that table's user-defined fields.
        /// </summary>
        private readonly GetUdfControllerLegacy _udfController;
        private readonly GlAccountController _glAccountController;
        private readonly TaxController _taxController;
        private readonly OpportunityStageController _opportunityStageController;
        private readonly OpportunityInformationSourceController _opportunityInformationSourceController;
        private OpportunityIndustriesController _opportunityIndustriesController;
        private OpportunityInterstRangeController _opportunityInterstRangeController;

        /// <summary>
        /// Creates every helper up front against the same data layer instance, so Get and
        /// GetHeaderInformation read all data through one data layer.
        /// </summary>
        public CompanyInfoAndValidValuesController(IDataLayerInstance dataLayerInstance)
        {
            _dataLayerInstance = dataLayerInstance;
            _sqlHelper = new SqlHelper(dataLayerInstance);
            _validValuesController = new ValidValuesController(dataLayerInstance);
            _userController = new B1UserController(dataLayerInstance);
            _glAccountController = new GlAccountController(dataLayerInstance);
            _stateController = new StateController(dataLayerInstance);
            _salesEmployeeController = new SalesEmployeeController(dataLayerInstance);
            _udfController = new GetUdfControllerLegacy(dataLayerInstance);
            _taxController = new TaxController(dataLayerInstance);
            _opportunityStageController = new OpportunityStageController(dataLayerInstance);
            _opportunityInformationSourceController = new OpportunityInformationSourceController(dataLayerInstance);

            _opportunityIndustriesController = new OpportunityIndustriesController(dataLayerInstance);
            _opportunityInterstRangeController = new OpportunityInterstRangeController(dataLayerInstance);
        }

        /// <summary>
        /// Returns one entry per database in request.DatabasesToGetDataFrom, in that order. Each
        /// helper below is called once with the whole request rather than once per company, and the
        /// results are split up in memory afterwards.
        /// </summary>
        public CompanyInfoAndValidValuesResponse Get(HeaderPacket header, CompanyInfoAndValidValuesRequest request)
        {
            var serializedCompanies = GetHeaderInformation(header, request);
            var users = _userController.Get(header, request);
            // The valid-values helper takes a table plus key and name columns. Countries,
            // currencies and warehouses use code/name pairs, while payment terms and level of
            // interest use key/name pairs whose key is numeric, as the blank entry's 0 shows.
            var countries = _validValuesController.GetCodeNameValidValueList(request, "OCRY", "Code", "Name");
            var states = _stateController.Get(header, request);
            var currencies = _validValuesController.GetCodeNameValidValueList(request, "OCRN", "CurrCode", "CurrName");
            var salesEmployees = _salesEmployeeController.Get(header, request);
            var paymentTerms = _validValuesController.GetKeyNameValidValueList(request, "OCTG", "GroupNum", "PymntGroup");
            var glAccounts = _glAccountController.Get(header, request);
            var warehouses = _validValuesController.GetCodeNameValidValueList(request, "OWHS", "WhsCode", "WhsName");
            // Passes a fifth column, SortOrder, in addition to the key and name columns.
            var opportunityLevelOfInterests = _validValuesController.GetKeyNameValidValueList(request, "OOIR", "Num", "Descript", "SortOrder");
            var taxCodes = _taxController.Get(header, request);
            var possibleStages = _opportunityStageController.Get(header, request);
            var informationSources = _opportunityInformationSourceController.Get(header, request);
            var industries = _opportunityIndustriesController.Get(header, request);
            var interestRanges = _opportunityInterstRangeController.Get(header, request);

            // Each list is matched to a company by exact equality of Database, so a row is
            // attached only to the company whose Database equals its own. Every filter scans the
            // whole list once per company: 3 companies and 600 GL accounts mean 1,800 comparisons
            // for that list alone.
            foreach (var company in serializedCompanies)
            {
                // Users, states, sales employees, GL accounts, tax codes and the opportunity
                // lookups come back as keyed collections, so their Values are filtered; the
                // valid-value lists are filtered directly.
                company.B1Users = users.Values.Where(x => x.Database == company.Database).ToList();
                company.Countries = countries.Where(x => x.Database == company.Database).ToList();
                company.States = states.Values.Where(x => x.Database == company.Database).ToList();
                company.Currencies = currencies.Where(x => x.Database == company.Database).ToList();
                company.SalesEmployees = salesEmployees.Values.Where(x => x.Database == company.Database).ToList();
                company.PaymentTerms = paymentTerms.Where(x => x.Database == company.Database).ToList();
                company.GlAccounts = glAccounts.Values.Where(x => x.Database == company.Database).ToList();
                company.Warehouses = warehouses.Where(x => x.Database == company.Database).ToList();
                company.TaxCodes = taxCodes.Values.Where(x => x.Database == company.Database).ToList();

                // ToList makes a fresh list for this company, so appending the blank entry below
                // changes only this company's copy and not the helper's shared result.
                company.OpportunityLevelOfInterests = opportunityLevelOfInterests.Where(x => x.Database == company.Database).ToList();
                //Add blank option
                company.OpportunityLevelOfInterests.Add(new KeyNameValidValue(0, string.Empty, company.Database));

                company.OpportunityStages = possibleStages.Values.Where(x => x.Database == company.Database).ToList();
                company.OpportunityInformationSources = informationSources.Values.Where(x => x.Database == company.Database).ToList();
                company.OpportunityIndustries = industries.Values.Where(x => x.Database == company.Database).ToList();

                company.OpportunityInterestRanges = interestRanges.Values.Where(x => x.Database == company.Database).ToList();
                //Add blank option
                company.OpportunityInterestRanges.Add(new B1InterestRange(0, string.Empty, company.Database));
            }

            return new CompanyInfoAndValidValuesResponse(serializedCompanies);
        }

        /// <summary>
        /// Runs one header query per requested database and turns the returned record into a
        /// CompanyInfoAndValidValues that keeps the database name exactly as given in the request.
        /// Databases are handled one after another, each with its own query plus seven UDF lookups.
        /// </summary>
        private List<CompanyInfoAndValidValues> GetHeaderInformation(HeaderPacket header, IDatabaseRequest request)
        {
            var databaseInformations = new List<CompanyInfoAndValidValues>();

            foreach (var database in request.DatabasesToGetDataFrom)
            {
                // Doubles every closing bracket so the name stays inside the [ ] identifier
                // quoting used below: Demo]X becomes Demo]]X and is read back as the single name
                // Demo]X. The unescaped name is still used for the UDF requests and for the
                // result.
                var escapedDatabase = database?.Replace("]", "]]");
                var categoryCommand = _sqlHelper.InitializeSqlBuilder();
                categoryCommand.AppendFormat("SELECT");
                // Company name and both currencies come from the first OADM row, and the
                // attachment path comes from the first OADP row. These are scalar subqueries, so
                // each of these columns holds a single value next to the address columns of ADM1.
                categoryCommand.AppendFormat("(SELECT TOP 1 CompnyName FROM [{0}].dbo.OADM) AS CompnyName,", escapedDatabase);
                categoryCommand.AppendFormat("(SELECT TOP 1 MainCurncy FROM [{0}].dbo.OADM) AS MainCurncy,", escapedDatabase);
                categoryCommand.AppendFormat("(SELECT TOP 1 SysCurrncy FROM [{0}].dbo.OADM) AS SysCurrncy,", escapedDatabase);
                categoryCommand.AppendFormat("(SELECT TOP 1 AttachPath FROM [{0}].dbo.OADP) AS AttachPath,", escapedDatabase);
                categoryCommand.AppendFormat("T0.Street,");
                categoryCommand.AppendFormat("T0.Block,");
                categoryCommand.AppendFormat("T0.Building,");
                categoryCommand.AppendFormat("T0.City,");
                categoryCommand.AppendFormat("T0.ZipCode,");
                categoryCommand.AppendFormat("T0.County,");
                categoryCommand.AppendFormat("T0.State,");
                categoryCommand.AppendFormat("T0.Country");
                // The address columns come from ADM1 under alias T0; the scalar subqueries repeat
                // the same values on every ADM1 row.
                categoryCommand.AppendFormat("FROM [{0}].dbo.ADM1 T0", escapedDatabase);

                var categoryDataLayerCommand = new DataLayerCommand(categoryCommand.ToString());

                // The record is disposed when the block ends, after all its values have been read
                // and the UDF lists fetched.
                using (var categoriesRecord = _dataLayerInstance.GetRecord(categoryDataLayerCommand))
                {
                    // The company name from OADM becomes the display name, while database keeps
                    // the request's database name.
                    var databaseName = categoriesRecord.GetValueAsString("CompnyName");
                    var mainCurrency = categoriesRecord.GetValueAsString("MainCurncy");
                    var systemCurrency = categoriesRecord.GetValueAsString("SysCurrncy");
                    var attachPath = categoriesRecord.GetValueAsString("AttachPath");
                    var street = categoriesRecord.GetValueAsString("Street");
                    var block = categoriesRecord.GetValueAsString("Block");
                    var building = categoriesRecord.GetValueAsString("Building");
                    var city = categoriesRecord.GetValueAsString("City");
                    var zipCode = categoriesRecord.GetValueAsString("ZipCode");
                    var county = categoriesRecord.GetValueAsString("County");
                    var state = categoriesRecord.GetValueAsString("State");
                    var country = categoriesRecord.GetValueAsString("Country");
                    // Makes seven separate UDF calls per database, one per table. Each call
                    // returns a keyed collection whose values are copied into a list in the
                    // collection's enumeration order.
                    var businessPartnerUdfs = _udfController.Get(header, new UdfsRequest(database, "OCRD")).Udfs.Values.ToList();
                    var contactPersonUdfs = _udfController.Get(header, new UdfsRequest(database, "OCPR")).Udfs.Values.ToList();
                    var activityUdfs = _udfController.Get(header, new UdfsRequest(database, "OCLG")).Udfs.Values.ToList();
                    var serviceContractUdfs = _udfController.Get(header, new UdfsRequest(database, "OSCL")).Udfs.Values.ToList();
                    var opportunityUdfs = _udfController.Get(header, new UdfsRequest(database, "OOPR")).Udfs.Values.ToList();
                    var employeeUdfs = _udfController.Get(header, new UdfsRequest(database, "HEM1")).Udfs.Values.ToList();
                    var openInvoiceUdfs = _udfController.Get(header, new UdfsRequest(database, @"OINV")).Udfs.Values.ToList();
                    // The constructor's argument order matters: the address fields come before the
                    // currencies and attachment path, and the seven UDF lists follow in the order
                    // they were read above.
                    databaseInformations.Add(new CompanyInfoAndValidValues(database, databaseName, street, block, building, city, zipCode, county, state, country, mainCurrency, systemCurrency, attachPath,
                        businessPartnerUdfs, contactPersonUdfs, activityUdfs, serviceContractUdfs, opportunityUdfs, employeeUdfs, openInvoiceUdfs));
                }
            }
            return databaseInformations;
        }
    }
}
