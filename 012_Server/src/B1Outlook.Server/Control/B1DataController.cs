/*
 * Reads reference data from one or more company databases picked by the caller and returns it as
 * typed response objects. Each public method follows the same path. It builds a single SQL text by
 * joining one SELECT per requested database with UNION ALL, and tags every branch with that
 * database's name as a literal column. It then gets a data layer for the API key, runs the text
 * once and maps each returned row to a model object. Database names go into the SQL only through
 * the two private escape helpers: one for bracketed identifiers, one for quoted literals. The
 * methods share no state between calls.
 */
using System.Collections.Generic;
using System.Linq;
using B1Connector.Shared.Control;
using B1Outlook.Shared.Model.Request.Objects;
using B1Outlook.Shared.Model.Response.Objects;
using B1Outlook.Shared.Model.Shared;
using Elderix.Utilities;
using SBO.DataAccess;

namespace B1Outlook.Server.Control
{
    /// <summary>
    /// Stateless holder of static query methods. Every method depends only on its arguments and on
    /// what DatabaseFactoryController returns for the given API key.
    /// </summary>
    public class B1DataController
    {
        /// <summary>
        /// Builds one company record per row from the ADM1 table of each requested database. It
        /// adds the company name and main currency from OADM, then loads user-defined field lists
        /// for seven tables. Each record carries the DatabaseName column, so rows can be traced
        /// back to their source even though all databases are read in one query.
        /// </summary>
        public static CompanyInformationresponse GetB1Companies(string apiKey, CompanyInformationRequest request)
        {
            var companies = new List<CompanyInformation>();

            // The factory type is looked up only to decide whether the isolation-level statement
            // is added in front of the SELECTs.
            var facType = DatabaseFactoryController.GetFactoryType(apiKey);

            var sqlBuilder = new SqlBuilder();

            // This statement is added once, before any UNION branch, so it applies to the whole
            // combined query rather than to one database.
            if (facType == B1Connector.Interface.Model.FactoryType.HANA) sqlBuilder.AppendFormat(
                "SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED");
            // The isFirst flag puts UNION ALL between branches but not before the first one. With
            // databases A, B and C the text becomes SELECT…A, UNION ALL, SELECT…B, UNION ALL,
            // SELECT…C. An empty DataBases list adds no branch, so the command text holds at most
            // the isolation-level statement.
            var isFirst = true;
            foreach (var db in request.DataBases)
            {
                if (isFirst)
                    isFirst = false;
                else
                    sqlBuilder.AppendFormat("UNION ALL");

                sqlBuilder.AppendFormat("SELECT");
                // TOP 1 scalar subqueries put the company name on every ADM1 row of that database,
                // so the name repeats if ADM1 has several rows. The database name is
                // doubled-bracket escaped so that it stays one identifier inside [ ].
                sqlBuilder.AppendFormat("(SELECT TOP 1 CompnyName FROM [{0}].dbo.OADM) AS CompnyName,", EscapeIdentifier(db));
                sqlBuilder.AppendFormat("(SELECT TOP 1 MainCurncy FROM [{0}].dbo.OADM) AS MainCurncy,", EscapeIdentifier(db));
                sqlBuilder.AppendFormat("T0.Street,");
                sqlBuilder.AppendFormat("T0.Block,");
                sqlBuilder.AppendFormat("T0.Building,");
                sqlBuilder.AppendFormat("T0.City,");
                sqlBuilder.AppendFormat("T0.ZipCode,");
                sqlBuilder.AppendFormat("T0.County,");
                sqlBuilder.AppendFormat("T0.State,");
                sqlBuilder.AppendFormat("T0.Country,");
                // The same database name is written a second time as a string literal, with single
                // quotes doubled. This gives each row a DatabaseName value to read back, because
                // UNION ALL otherwise loses which branch a row came from.
                sqlBuilder.AppendFormat("'{0}' AS DatabaseName", EscapeLiteral(db));
                sqlBuilder.AppendFormat("FROM [{0}].dbo.ADM1 T0", EscapeIdentifier(db));
            }

            // The finished text is only read once all branches are appended. Any parameter must be
            // added to the command after this point.
            var sql = sqlBuilder.ToString();

            var dataLayer = DatabaseFactoryController.GetDataLayer(apiKey);
            var command = new DataLayerCommand(sql);

            // The reader is disposed when the using block ends, including when a row mapping or a
            // UDF lookup throws part-way through.
            using (var dataReader = dataLayer.GetRecords(command))
                foreach (IDataLayerReaderRow row in dataReader.Rows)
                {
                    // Columns are read by their SELECT alias or column name. Renaming an alias in
                    // the query without changing the matching string here breaks the mapping.
                    var databaseName = row.GetValueAsString("DatabaseName");
                    var compnyName = row.GetValueAsString("CompnyName");
                    var street = row.GetValueAsString("Street");
                    var block = row.GetValueAsString("Block");
                    var building = row.GetValueAsString("Building");
                    var city = row.GetValueAsString("City");
                    var zipCode = row.GetValueAsString("ZipCode");
                    var county = row.GetValueAsString("County");
                    var state = row.GetValueAsString("State");
                    var country = row.GetValueAsString("Country");
                    var currency = row.GetValueAsString("MainCurncy");

                    // Runs a UDF lookup for each of seven tables on the same data layer while the
                    // outer reader is still open. That makes seven extra calls per company row,
                    // always against the database named in that row. Only the dictionary values
                    // are kept, as a list.
                    var customerUdFs = UdfController.GetUdfsForTable(dataLayer, databaseName, "OCRD").Values.ToList();
                    var contactPersonUdFs = UdfController.GetUdfsForTable(dataLayer, databaseName, "OCPR").Values.ToList();
                    var activityUdFs = UdfController.GetUdfsForTable(dataLayer, databaseName, "OCLG").Values.ToList();
                    var serviceCallUdFs = UdfController.GetUdfsForTable(dataLayer, databaseName, "OSCL").Values.ToList();
                    var salesOpportunityUdFs = UdfController.GetUdfsForTable(dataLayer, databaseName, "OOPR").Values.ToList();
                    var absenceUdFs = UdfController.GetUdfsForTable(dataLayer, databaseName, "HEM1").Values.ToList();
                    var invoiceUdFs = UdfController.GetUdfsForTable(dataLayer, databaseName, "OINV").Values.ToList();

                    // The constructor takes eighteen positional arguments, so their order must
                    // match the CompanyInformation signature exactly.
                    var company = new CompanyInformation(databaseName, compnyName, street, block, building, city, zipCode, county, state, country, currency, customerUdFs, contactPersonUdFs, activityUdFs, serviceCallUdFs, salesOpportunityUdFs, absenceUdFs, invoiceUdFs);

                    companies.Add(company);
                }

            // The list stays in reader order. UNION ALL keeps duplicates, so the same company can
            // appear once per matching ADM1 row.
            return new CompanyInformationresponse(companies);
        }

        /// <summary>
        /// Lists the users from OUSR of every requested database as code, name, numeric id and
        /// database name. It has no filter, so every row of each table is returned.
        /// </summary>
        public static B1UsersResponse GetB1Users(string apiKey, B1UsersRequest request)
        {
            var users = new List<B1User>();

            var sqlBuilder = new SqlBuilder();

            var isFirst = true;
            foreach (var db in request.DataBases)
            {
                if (isFirst)
                    isFirst = false;
                else
                    sqlBuilder.AppendFormat("UNION ALL");
                // Aliases Code, Name and Id are the names read back below. Changing them here
                // requires the same change in the row mapping.
                sqlBuilder.AppendFormat("SELECT T0.USER_CODE AS Code,");
                sqlBuilder.AppendFormat("T0.U_NAME AS Name, ");
                sqlBuilder.AppendFormat("T0.USERID AS Id,");
                // Same literal tagging as in the other methods: a database named O'X is written as
                // 'O''X', which the database reads back as O'X.
                sqlBuilder.AppendFormat("'{0}' AS DatabaseName", EscapeLiteral(db));
                sqlBuilder.AppendFormat("FROM [{0}].dbo.OUSR T0", EscapeIdentifier(db));
            }


            var sql = sqlBuilder.ToString();

            var dataLayer = DatabaseFactoryController.GetDataLayer(apiKey);
            var command = new DataLayerCommand(sql);

            using (var dataReader = dataLayer.GetRecords(command))
                foreach (IDataLayerReaderRow row in dataReader.Rows)
                {
                    var code = row.GetValueAsString("Code");
                    var name = row.GetValueAsString("Name");
                    // USERID is read as an integer. The other three values are read as strings.
                    var id = row.GetValueAsInteger("Id");
                    var databaseName = row.GetValueAsString("DatabaseName");

                    var user = new B1User(code, name, id, databaseName);

                    users.Add(user);

                }
            // Rows from all databases are returned in one flat list. Callers group them by
            // DatabaseName if needed.
            return new B1UsersResponse(users);
        }

        /// <summary>
        /// Returns the employees that hold a given role, by joining HEM6 to OHEM on empID in each
        /// database and filtering on the role id. Unlike GetB1Employees it does not exclude rows
        /// with a termDate.
        /// </summary>
        public static B1EmployeesResponse GetEmployeesFromRoleId(string apiKey, B1EmployeesRequest request)
        {

            var employees = new List<B1Employee>();

            var sqlBuilder = new SqlBuilder();

            var isFirst = true;
            foreach (var db in request.DataBases)
            {
                if (isFirst)
                    isFirst = false;
                else
                    sqlBuilder.AppendFormat("UNION ALL");
                // empID comes from HEM6 (T0) and the name and user fields come from OHEM (T1). The
                // join makes both refer to the same employee.
                sqlBuilder.AppendFormat("SELECT T0.empID,");
                sqlBuilder.AppendFormat("T1.lastName, ");
                sqlBuilder.AppendFormat("T1.firstName,  ");
                sqlBuilder.AppendFormat("T1.userId,");
                sqlBuilder.AppendFormat("T1.salesPrson,");
                sqlBuilder.AppendFormat("'{0}' AS DatabaseName", EscapeLiteral(db));
                // The escaped name is used twice per branch, once for HEM6 and once for OHEM, so
                // both tables are read from the same database.
                sqlBuilder.AppendFormat("FROM [{0}].dbo.HEM6 T0", EscapeIdentifier(db));
                sqlBuilder.AppendFormat("JOIN [{0}].dbo.OHEM T1 ON T0.empID = T1.empID", EscapeIdentifier(db));
                // Every UNION branch refers to the same @RoleId placeholder. One parameter
                // therefore filters all databases alike: with RoleId 3 and two databases, both
                // WHERE clauses compare against 3.
                sqlBuilder.AppendFormat("WHERE T0.roleID = @RoleId");
            }
            var sql = sqlBuilder.ToString();

            var dataLayer = DatabaseFactoryController.GetDataLayer(apiKey);
            var command = new DataLayerCommand(sql);
            // The parameter is bound once after the text is built, and it covers every occurrence
            // of @RoleId in the combined query.
            command.AddParameter("@RoleId", request.RoleId);
            using (var dataReader = dataLayer.GetRecords(command))
                foreach (IDataLayerReaderRow row in dataReader.Rows)
                {
                    var id = row.GetValueAsInteger("empID");
                    var lastName = row.GetValueAsString("lastName");
                    var firstName = row.GetValueAsString("firstName");
                    var userId = row.GetValueAsInteger("userId");
                    var databaseName = row.GetValueAsString("DatabaseName");
                    // salesPrson is read as an integer into userName and passed as the last
                    // constructor argument.
                    var userName = row.GetValueAsInteger("salesPrson");

                    var employee = new B1Employee(id, lastName, firstName, userId, databaseName, userName);

                    employees.Add(employee);

                }

            return new B1EmployeesResponse(employees);
        }

        /// <summary>
        /// Lists every employee in OHEM of each requested database whose termDate is null. The row
        /// mapping is identical to GetEmployeesFromRoleId, so both return the same B1Employee
        /// shape.
        /// </summary>
        public static B1EmployeesResponse GetB1Employees(string apiKey, B1EmployeesRequest request)
        {
            var employees = new List<B1Employee>();

            var sqlBuilder = new SqlBuilder();

            var isFirst = true;
            foreach (var db in request.DataBases)
            {
                if (isFirst)
                    isFirst = false;
                else
                    sqlBuilder.AppendFormat("UNION ALL");
                sqlBuilder.AppendFormat("SELECT T0.empID, ");
                sqlBuilder.AppendFormat("T0.lastName, ");
                sqlBuilder.AppendFormat("T0.firstName,  ");
                sqlBuilder.AppendFormat("T0.userId,  ");
                sqlBuilder.AppendFormat("T0.salesPrson,  ");
                sqlBuilder.AppendFormat("'{0}' AS DatabaseName", EscapeLiteral(db));
                sqlBuilder.AppendFormat("FROM [{0}].dbo.OHEM T0 ", EscapeIdentifier(db));
                // Only rows with no termination date pass. An employee with any termDate value is
                // left out, whether that date is past or future.
                sqlBuilder.AppendFormat("WHERE T0.termDate IS NULL");
            }


            var sql = sqlBuilder.ToString();

            var dataLayer = DatabaseFactoryController.GetDataLayer(apiKey);
            var command = new DataLayerCommand(sql);

            using (var dataReader = dataLayer.GetRecords(command))
                foreach (IDataLayerReaderRow row in dataReader.Rows)
                {
                    var id = row.GetValueAsInteger("empID");
                    var lastName = row.GetValueAsString("lastName");
                    var firstName = row.GetValueAsString("firstName");
                    var userId = row.GetValueAsInteger("userId");
                    var databaseName = row.GetValueAsString("DatabaseName");
                    var userName = row.GetValueAsInteger("salesPrson");

                    var employee = new B1Employee(id, lastName, firstName, userId, databaseName, userName);

                    employees.Add(employee);
                }

            return new B1EmployeesResponse(employees);
        }

        /// <summary>
        /// Returns the OCRY country code and name for each requested database. The same code can
        /// appear once per database, each tagged with its own DatabaseName.
        /// </summary>
        public static CountryResponse GetCountries(string apiKey, CountryRequest request)
        {
            var countries = new List<Country>();

            var sqlBuilder = new SqlBuilder();
            var isFirst = true;
            foreach (var db in request.DataBases)
            {
                if (isFirst)
                    isFirst = false;
                else
                    sqlBuilder.AppendFormat("UNION ALL");

                // Code and Name are read back under these same column names in the loop below.
                sqlBuilder.AppendFormat("SELECT T0.Code, T0.Name, ");
                sqlBuilder.AppendFormat("'{0}' AS DatabaseName ", EscapeLiteral(db));
                sqlBuilder.AppendFormat("FROM [{0}].dbo.OCRY T0", EscapeIdentifier(db));
            }


            var sql = sqlBuilder.ToString();

            var dataLayer = DatabaseFactoryController.GetDataLayer(apiKey);
            var command = new DataLayerCommand(sql);
            using (var dataReader = dataLayer.GetRecords(command))
                foreach (IDataLayerReaderRow row in dataReader.Rows)
                {
                    var code = row.GetValueAsString("Code");
                    var name = row.GetValueAsString("Name");
                    var databaseName = row.GetValueAsString("DatabaseName");

                    var country = new Country(code, name, databaseName);

                    countries.Add(country);

                }
            return new CountryResponse(countries);
        }

        /// <summary>
        /// Returns the OSLP sales employees marked active in each requested database, as numeric
        /// code, name and database name.
        /// </summary>
        public static B1SalesEmployeesResponse GetB1SalesEmployees(string apiKey, B1SalesEmployeesRequest request)
        {
            var salesEmployees = new List<B1SalesEmployee>();

            var sqlBuilder = new SqlBuilder();
            var isFirst = true;
            foreach (var db in request.DataBases)
            {
                if (isFirst)
                    isFirst = false;
                else
                    sqlBuilder.AppendFormat("UNION ALL");
                sqlBuilder.AppendFormat("SELECT T0.SlpCode,T0.SlpName,");
                sqlBuilder.AppendFormat("'{0}' AS DatabaseName", EscapeLiteral(db));
                sqlBuilder.AppendFormat("FROM [{0}].dbo.OSLP T0", EscapeIdentifier(db));
                // Only rows whose Active column equals 'Y' are returned. Any other value,
                // including null, is excluded.
                sqlBuilder.AppendFormat("WHERE T0.Active = 'Y'");

            }
            var sql = sqlBuilder.ToString();

            var dataLayer = DatabaseFactoryController.GetDataLayer(apiKey);
            var command = new DataLayerCommand(sql);
            using (var dataReader = dataLayer.GetRecords(command))
                foreach (IDataLayerReaderRow row in dataReader.Rows)
                {
                    // SlpCode is read as an integer id and SlpName as the display name.
                    var id = row.GetValueAsInteger("SlpCode");
                    var name = row.GetValueAsString("SlpName");
                    var databaseName = row.GetValueAsString("DatabaseName");

                    var salesEmployee = new B1SalesEmployee(id, name, databaseName);

                    salesEmployees.Add(salesEmployee);

                }

            return new B1SalesEmployeesResponse(salesEmployees);


        }

        /// <summary>
        /// Returns every OOND row (IndCode, IndName) of each requested database as an industry with
        /// numeric id, name and database name.
        /// </summary>
        public static B1IndustriesResponse GetB1Industries(string apiKey, B1IndustriesRequest request)
        {
            var industries = new List<B1Industry>();

            var sqlBuilder = new SqlBuilder();
            var isFirst = true;
            foreach (var db in request.DataBases)
            {
                if (isFirst)
                    isFirst = false;
                else
                    sqlBuilder.AppendFormat("UNION ALL");
                sqlBuilder.AppendFormat("SELECT T0.IndCode,T0.IndName,");
                sqlBuilder.AppendFormat("'{0}' AS DatabaseName", EscapeLiteral(db));
                sqlBuilder.AppendFormat("FROM [{0}].dbo.OOND T0", EscapeIdentifier(db));
            }


            var sql = sqlBuilder.ToString();

            var dataLayer = DatabaseFactoryController.GetDataLayer(apiKey);
            var command = new DataLayerCommand(sql);
            using (var dataReader = dataLayer.GetRecords(command))
                foreach (IDataLayerReaderRow row in dataReader.Rows)
                {
                    var id = row.GetValueAsInteger("IndCode");
                    var name = row.GetValueAsString("IndName");
                    var databaseName = row.GetValueAsString("DatabaseName");

                    var industry = new B1Industry(id, name, databaseName);

                    industries.Add(industry);

                }

            return new B1IndustriesResponse(industries);
        }

        /// <summary>
        /// Returns the OOST sales stages of each requested database with number, step id,
        /// description and CloPrcnt.
        /// </summary>
        public static B1SalesStageResponse GetB1SalesStages(string apiKey, B1SalesStageRequest request)
        {
            var salesStages = new List<B1SalesStage>();

            var sqlBuilder = new SqlBuilder();
            var isFirst = true;
            foreach (var db in request.DataBases)
            {
                if (isFirst)
                    isFirst = false;
                else
                    sqlBuilder.AppendFormat("UNION ALL");
                // The query selects four columns, and the loop reads Num as id, StepId, Descript
                // as the name and CloPrcnt as a double.
                sqlBuilder.AppendFormat("SELECT T0.Descript, T0.Num, T0.StepId, T0.CloPrcnt,");
                sqlBuilder.AppendFormat("'{0}' AS DatabaseName", EscapeLiteral(db));
                sqlBuilder.AppendFormat("FROM [{0}].dbo.OOST T0", EscapeIdentifier(db));
            }


            var sql = sqlBuilder.ToString();

            var dataLayer = DatabaseFactoryController.GetDataLayer(apiKey);
            var command = new DataLayerCommand(sql);

            using (var dataReader = dataLayer.GetRecords(command))
                foreach (IDataLayerReaderRow row in dataReader.Rows)
                {
                    var id = row.GetValueAsInteger("Num");
                    var stepId = row.GetValueAsInteger("StepId");
                    var name = row.GetValueAsString("Descript");
                    // CloPrcnt is read as a double and passed through unchanged as the
                    // probability. No scaling is applied.
                    var probability = row.GetValueAsDouble("CloPrcnt");
                    var databaseName = row.GetValueAsString("DatabaseName");

                    var salesStage = new B1SalesStage(id, stepId, name, probability, databaseName);

                    salesStages.Add(salesStage);

                }

            return new B1SalesStageResponse(salesStages);
        }

        /// <summary>
        /// Returns the OCMT competitors of each requested database. Each record has id, name,
        /// threat level, memo and database name.
        /// </summary>
        public static B1CompetitorsResponse GetB1Competitors(string apiKey, B1CompetitorsRequest request)
        {
            var competitors = new List<B1Competitor>();

            var sqlBuilder = new SqlBuilder();
            var isFirst = true;
            foreach (var db in request.DataBases)
            {
                if (isFirst)
                    isFirst = false;
                else
                    sqlBuilder.AppendFormat("UNION ALL");
                sqlBuilder.AppendFormat("SELECT ");
                // Source columns are renamed (CompetId to CompetitorId, ThreatLevl to ThreatLevel,
                // Memo to Remarks). The loop reads only the new alias names.
                sqlBuilder.AppendFormat("T0.CompetId					AS CompetitorId, ");
                sqlBuilder.AppendFormat("T0.Name						AS CompetitorName, ");
                sqlBuilder.AppendFormat("T0.ThreatLevl				    AS ThreatLevel, ");
                sqlBuilder.AppendFormat("T0.Memo						AS Remarks, ");
                // DatabaseName is escaped as a literal like in every other method. The whitespace
                // inside these strings does not change the columns selected.
                sqlBuilder.AppendFormat("'{0}'                         AS DatabaseName", EscapeLiteral(db));
                sqlBuilder.AppendFormat("FROM [{0}].dbo.OCMT T0", EscapeIdentifier(db));
            }

            var sql = sqlBuilder.ToString();

            var dataLayer = DatabaseFactoryController.GetDataLayer(apiKey);
            var command = new DataLayerCommand(sql);
            using (var dataReader = dataLayer.GetRecords(command))
                foreach (IDataLayerReaderRow row in dataReader.Rows)
                {
                    var competitorId = row.GetValueAsInteger("CompetitorId");
                    var competitorName = row.GetValueAsString("CompetitorName");
                    // ThreatLevel is read as an integer, so the constructor gets a number rather
                    // than a text code.
                    var threatLevel = row.GetValueAsInteger("ThreatLevel");
                    var remarks = row.GetValueAsString("Remarks");
                    var databaseName = row.GetValueAsString("DatabaseName");

                    var competitor = new B1Competitor(competitorId, competitorName, threatLevel, remarks, databaseName);

                    competitors.Add(competitor);

                }

            return new B1CompetitorsResponse(competitors);
        }

        /// <summary>
        /// Returns the OOSR information sources (Num, Descript) of each requested database, as id,
        /// name and database name.
        /// </summary>
        public static B1InformationSourcesResponse GetB1InformationSources(string apiKey, B1InformationSourcesRequest request)
        {
            var infoSources = new List<B1InformationSource>();

            var sqlBuilder = new SqlBuilder();
            var isFirst = true;
            foreach (var db in request.DataBases)
            {
                if (isFirst)
                    isFirst = false;
                else
                    sqlBuilder.AppendFormat("UNION ALL");
                // Num becomes the numeric id and Descript the name in the B1InformationSource
                // built below.
                sqlBuilder.AppendFormat("SELECT T0.Num, T0.Descript, ");
                sqlBuilder.AppendFormat("'{0}' AS DatabaseName", EscapeLiteral(db));
                sqlBuilder.AppendFormat("FROM [{0}].dbo.OOSR T0", EscapeIdentifier(db));
            }


            var sql = sqlBuilder.ToString();

            var dataLayer = DatabaseFactoryController.GetDataLayer(apiKey);
            var command = new DataLayerCommand(sql);

            using (var dataReader = dataLayer.GetRecords(command))
                foreach (IDataLayerReaderRow row in dataReader.Rows)
                {
                    var id = row.GetValueAsInteger("Num");
                    var name = row.GetValueAsString("Descript");
                    var databaseName = row.GetValueAsString("DatabaseName");

                    var infoSource = new B1InformationSource(id, name, databaseName);

                    infoSources.Add(infoSource);

                }

            return new B1InformationSourcesResponse(infoSources);
        }

        /// <summary>
        /// Returns the OOIN interest ranges (Num, Descript) of each requested database. It uses the
        /// same shape and mapping as GetB1InformationSources.
        /// </summary>
        public static B1InterestRangesResponse GetB1InterestRanges(string apiKey, B1InterestRangesRequest request)
        {
            var intRanges = new List<B1InterestRange>();

            var sqlBuilder = new SqlBuilder();
            var isFirst = true;
            foreach (var db in request.DataBases)
            {
                if (isFirst)
                    isFirst = false;
                else
                    sqlBuilder.AppendFormat("UNION ALL");
                sqlBuilder.AppendFormat("SELECT T0.Num, T0.Descript,");
                sqlBuilder.AppendFormat("'{0}' AS DatabaseName", EscapeLiteral(db));
                sqlBuilder.AppendFormat("FROM [{0}].dbo.OOIN T0", EscapeIdentifier(db));
            }


            var sql = sqlBuilder.ToString();

            var dataLayer = DatabaseFactoryController.GetDataLayer(apiKey);
            var command = new DataLayerCommand(sql);

            using (var dataReader = dataLayer.GetRecords(command))
                foreach (IDataLayerReaderRow row in dataReader.Rows)
                {
                    var id = row.GetValueAsInteger("Num");
                    var name = row.GetValueAsString("Descript");
                    var databaseName = row.GetValueAsString("DatabaseName");

                    var intRange = new B1InterestRange(id, name, databaseName);

                    intRanges.Add(intRange);

                }

            return new B1InterestRangesResponse(intRanges);


        }

        /// <summary>
        /// Returns the OCRN currencies of each requested database, as currency code, name and
        /// database name.
        /// </summary>
        public static CurrenciesResponse GetCurrencies(string apiKey, CurrenciesRequest request)
        {
            var currencies = new List<Currency>();

            var sqlBuilder = new SqlBuilder();
            var isFirst = true;
            foreach (var db in request.DataBases)
            {
                if (isFirst)
                    isFirst = false;
                else
                    sqlBuilder.AppendFormat("UNION ALL");
                // CurrCode and CurrName are aliased to CurrencyCode and CurrencyName, and the loop
                // reads them under those aliases.
                sqlBuilder.AppendFormat("SELECT T0.CurrCode AS CurrencyCode, T0.CurrName AS CurrencyName,");
                sqlBuilder.AppendFormat("'{0}' AS DatabaseName", EscapeLiteral(db));
                sqlBuilder.AppendFormat("FROM [{0}].dbo.OCRN T0", EscapeIdentifier(db));
            }


            var sql = sqlBuilder.ToString();

            var dataLayer = DatabaseFactoryController.GetDataLayer(apiKey);
            var command = new DataLayerCommand(sql);
            using (var dataReader = dataLayer.GetRecords(command))
                foreach (IDataLayerReaderRow row in dataReader.Rows)
                {
                    var currencyCode = row.GetValueAsString("CurrencyCode");
                    var currencyName = row.GetValueAsString("CurrencyName");
                    var databaseName = row.GetValueAsString("DatabaseName");

                    var currency = new Currency(currencyCode, currencyName, databaseName);

                    currencies.Add(currency);

                }

            return new CurrenciesResponse(currencies);
        }

        /// <summary>
        /// Returns the OCRG business partner groups of each requested database. The one-letter
        /// GroupType is turned into a BusinessPartnerType value.
        /// </summary>
        public static BpGroupsResponse GetBpGroups(string apiKey, BpGroupsRequest request)
        {
            var groups = new List<BpGroup>();

            var sqlBuilder = new SqlBuilder();
            var isFirst = true;
            foreach (var db in request.DataBases)
            {
                if (isFirst)
                    isFirst = false;
                else
                    sqlBuilder.AppendFormat("UNION ALL");
                sqlBuilder.AppendFormat("SELECT T0.GroupCode, T0.GroupName, T0.GroupType,");
                sqlBuilder.AppendFormat("'{0}' AS DatabaseName", EscapeLiteral(db));
                sqlBuilder.AppendFormat("FROM [{0}].dbo.OCRG T0", EscapeIdentifier(db));
            }

            var sql = sqlBuilder.ToString();

            var dataLayer = DatabaseFactoryController.GetDataLayer(apiKey);
            var command = new DataLayerCommand(sql);
            using (var dataReader = dataLayer.GetRecords(command))
                foreach (IDataLayerReaderRow row in dataReader.Rows)
                {
                    var id = row.GetValueAsInteger("GroupCode");
                    var name = row.GetValueAsString("GroupName");
                    var type = row.GetValueAsString("GroupType");
                    // Customer is the default, so any GroupType other than "S" ends up as
                    // Customer. That includes "C", an empty value and any unknown letter.
                    var toSend = BusinessPartnerType.Customer;
                    // The match is exact and case-sensitive. "S" maps to Vendor, while "s" falls
                    // through and stays Customer.
                    switch (type)
                    {
                        case "C":
                            toSend = BusinessPartnerType.Customer;
                            break;
                        case "S":
                            toSend = BusinessPartnerType.Vendor;
                            break;
                    }
                    var databaseName = row.GetValueAsString("DatabaseName");

                    var bpGroup = new BpGroup(id, name, toSend, databaseName);

                    groups.Add(bpGroup);

                }

            return new BpGroupsResponse(groups);
        }

        /// <summary>
        /// Returns the OCST states of each requested database with code, country code, name and
        /// database name.
        /// </summary>
        public static StatesResponse GetStates(string apiKey, StatesRequest request)
        {
            var states = new List<State>();

            var sqlBuilder = new SqlBuilder();
            var isFirst = true;
            foreach (var db in request.DataBases)
            {
                if (isFirst)
                    isFirst = false;
                else
                    sqlBuilder.AppendFormat("UNION ALL");

                sqlBuilder.AppendFormat("SELECT T0.Code,T0.Country, T0.Name, ");
                sqlBuilder.AppendFormat("'{0}' AS DatabaseName ", EscapeLiteral(db));
                sqlBuilder.AppendFormat("FROM [{0}].dbo.OCST T0", EscapeIdentifier(db));
            }

            var sql = sqlBuilder.ToString();

            var dataLayer = DatabaseFactoryController.GetDataLayer(apiKey);
            var command = new DataLayerCommand(sql);
            using (var dataReader = dataLayer.GetRecords(command))
                foreach (IDataLayerReaderRow row in dataReader.Rows)
                {
                    var code = row.GetValueAsString("Code");
                    var name = row.GetValueAsString("Name");
                    var country = row.GetValueAsString("Country");
                    var databaseName = row.GetValueAsString("DatabaseName");

                    // The constructor order is code, country, name, database name, which differs
                    // from the order the values are read above.
                    var state = new State(code, country, name, databaseName);

                    states.Add(state);

                }
            return new StatesResponse(states);
        }

        /// <summary>
        /// Returns the absence reasons in use in each requested database. It collects the distinct
        /// HEM1 reason texts, taken only from employees in OHEM with no termDate.
        /// </summary>
        public static AbsenceReasonsResponse GetAbsenceReasons(string apiKey, AbsenceReasonsRequest request)
        {
            var absenceReasons = new List<AbsenceReason>();

            var sqlBuilder = new SqlBuilder();
            var isFirst = true;
            foreach (var db in request.DataBases)
            {
                if (isFirst)
                    isFirst = false;
                else
                    sqlBuilder.AppendFormat("UNION ALL");

                // DISTINCT removes duplicates within one database's branch only. Because the
                // branches are joined with UNION ALL, the reason "Sick" found in two databases
                // comes back as two rows with different DatabaseName values.
                sqlBuilder.AppendFormat("SELECT Distinct(T0.reason) AS Reason,");
                sqlBuilder.AppendFormat("'{0}' AS DatabaseName ", EscapeLiteral(db));
                // The {0} placeholder appears twice in one format string, so both HEM1 and OHEM
                // take the same escaped database name.
                sqlBuilder.AppendFormat("FROM [{0}].dbo.HEM1 T0 JOIN [{0}].dbo.OHEM T1 ON T0.empID = T1.empID ", EscapeIdentifier(db));
                // Rows with a null or empty reason are dropped by comparing ISNULL(reason, '') to
                // ''. A reason is also dropped when the linked employee has a termDate.
                sqlBuilder.AppendFormat("WHERE T1.termDate IS NULL AND ISNULL(T0.reason, '') <> ''");
            }

            var sql = sqlBuilder.ToString();

            var dataLayer = DatabaseFactoryController.GetDataLayer(apiKey);
            var command = new DataLayerCommand(sql);
            using (var dataReader = dataLayer.GetRecords(command))
                foreach (IDataLayerReaderRow row in dataReader.Rows)
                {
                    var absReason = row.GetValueAsString("Reason");

                    // DatabaseName is read inline and passed first, before the reason text.
                    var absenceReason = new AbsenceReason(row.GetValueAsString("DatabaseName"), absReason);

                    absenceReasons.Add(absenceReason);
                }
            return new AbsenceReasonsResponse(absenceReasons);
        }

        /// <summary>
        /// Prepares a database name for use between square brackets in the SQL text.
        /// </summary>
        private static string EscapeIdentifier(string db)
        {
            // Doubles each closing bracket, so "A]B" becomes "A]]B" and reads back as the single
            // name A]B inside [ ]. A null name becomes an empty string instead of throwing.
            return (db ?? string.Empty).Replace("]", "]]");
        }

        /// <summary>
        /// Prepares a database name for use inside single quotes as a string literal in the SQL
        /// text.
        /// </summary>
        private static string EscapeLiteral(string db)
        {
            // Doubles each single quote, so "O'X" becomes "O''X" and the literal reads back as
            // O'X. As in EscapeIdentifier, a null name becomes an empty string.
            return (db ?? string.Empty).Replace("'", "''");
        }
    }
}
