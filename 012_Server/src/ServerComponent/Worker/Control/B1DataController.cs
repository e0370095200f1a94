/*
 * Reads reference data from one or more company databases named in a request and turns it into
 * response model objects. Every public method follows the same path: it builds one query with
 * SqlBuilder that has one SELECT branch per database joined by UNION ALL, puts each database name
 * into the FROM clause through EscapeIdentifier and into a DatabaseName column through
 * EscapeLiteral, runs that query through the data layer DatabaseFactoryController returns for the
 * apiKey, and maps each row by column alias into a model object. The methods share no state, so
 * each call builds its own query and result list. GetB1Companies also fetches user-defined field
 * lists for each result row through UdfController, reusing the same data layer while its reader is
 * still open.
 */
using Elderix.Utilities;
using Common.Model;
using SBO.DataAccess;
using ServerComponent.Shared.Control;
using ServerComponent.Shared.Model;
using System.Collections.Generic;
using System.Linq;

namespace ServerComponent.Worker.Control
{
    /// <summary>
    /// Stateless set of static query methods that can be called in any order. The two private
    /// helpers are the only shared code, and every public method uses both of them to place
    /// database names in the SQL text.
    /// </summary>
    public class B1DataController
    {

        /// <summary>
        /// Returns one CompanyInformation for each row of each listed database's ADM1 table. The
        /// company name and main currency come from the first row of that database's OADM table
        /// through scalar subqueries. With DataBases DB_A and DB_B the text reads SELECT ... FROM
        /// [DB_A].dbo.ADM1 T0 UNION ALL SELECT ... FROM [DB_B].dbo.ADM1 T0, and each row's
        /// DatabaseName tells which branch produced it.
        /// </summary>
        public static CompanyInformationresponse GetB1Companies(string apiKey, CompanyInformationRequest request)
        {
            // Filled in reader order and returned as is; the query has no ORDER BY, so the SQL
            // engine does not guarantee the order of rows across or within databases.
            var companyInformations = new List<CompanyInformation>();

            //Setup connection
            var factoryType = DatabaseFactoryController.GetFactoryType(apiKey);
            // The builder exists before the loop so that the isolation-level statement, added only
            // when the factory type is Postgres, comes ahead of the first SELECT branch. No other
            // method in this class checks the factory type.
            var sqlBuilderSql = new SqlBuilder();

            //Advanced sql
            if (factoryType == FactoryType.Postgres)
                sqlBuilderSql.AppendFormat("SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED");

            // The flag puts UNION ALL only between branches, never before the first one; for three
            // databases the text is SELECT, UNION ALL, SELECT, UNION ALL, SELECT. With an empty
            // DataBases list no SELECT is appended, so the command text holds at most the
            // isolation-level statement.
            var first = true;
            foreach (string database in request.DataBases) {
                if (first)
                    first = false;
            	else
                        sqlBuilderSql.AppendFormat("UNION ALL");

                sqlBuilderSql.AppendFormat("SELECT");
			    // TOP 1 keeps CompnyName and MainCurncy to one value per row even if OADM has
			    // several rows, and the same pair is repeated on every ADM1 row of that database.
			    sqlBuilderSql.AppendFormat("(SELECT TOP 1 CompnyName FROM [{0}].dbo.OADM) AS CompnyName,", EscapeIdentifier(database));
                sqlBuilderSql.AppendFormat("(SELECT TOP 1 MainCurncy FROM [{0}].dbo.OADM) AS MainCurncy,", EscapeIdentifier(database));
                // Keep each clause in its own AppendFormat call, as every method here does;
                // several fragments end without a space before the next keyword, such as AS
                // DatabaseName followed by FROM.
                sqlBuilderSql.AppendFormat("T0.Street,");
                sqlBuilderSql.AppendFormat("T0.Block,");
                sqlBuilderSql.AppendFormat("T0.Building,");
                sqlBuilderSql.AppendFormat("T0.City,");
                sqlBuilderSql.AppendFormat("T0.ZipCode,");
                sqlBuilderSql.AppendFormat("T0.County,");
                sqlBuilderSql.AppendFormat("T0.State,");
                sqlBuilderSql.AppendFormat("T0.Country,");
                // The database name is written as a quoted string literal so each row carries its
                // source database. That value is what the UDF lookups below receive, so it is read
                // back from the row rather than from the loop variable.
                sqlBuilderSql.AppendFormat("'{0}' AS DatabaseName", EscapeLiteral(database));
                // EscapeIdentifier doubles any closing bracket before the name is wrapped in
                // square brackets, so a name like My]Db is written as [My]]Db].
                sqlBuilderSql.AppendFormat("FROM [{0}].dbo.ADM1 T0", EscapeIdentifier(database));
            }

            //Access datalayer
            var dataLayer = DatabaseFactoryController.GetDataLayer(apiKey);
            // The whole UNION ALL text becomes a single command, so all listed databases are
            // queried together and their rows come back through one reader.
            var dataLayerCommand = new DataLayerCommand(sqlBuilderSql.ToString());

            // The using block disposes the reader after all rows are mapped. The UDF lookups below
            // run while it is still open and use the same dataLayer instance.
            using (var dataLayerReader = dataLayer.GetRecords(dataLayerCommand, 0))
            {
                foreach (var dataLayerReaderRow in dataLayerReader.Rows)
                {
                    // DatabaseName is read first because the seven UDF lookups below need it to
                    // choose which database to inspect.
                    var databaseName = dataLayerReaderRow.GetValueAsString("DatabaseName");

                    var companyName = dataLayerReaderRow.GetValueAsString("CompnyName");
                    var street = dataLayerReaderRow.GetValueAsString("Street");
                    var block = dataLayerReaderRow.GetValueAsString("Block");
                    var building = dataLayerReaderRow.GetValueAsString("Building");
                    var city = dataLayerReaderRow.GetValueAsString("City");
                    var zipCode = dataLayerReaderRow.GetValueAsString("ZipCode");
                    var county = dataLayerReaderRow.GetValueAsString("County");
                    var state = dataLayerReaderRow.GetValueAsString("State");
                    var country = dataLayerReaderRow.GetValueAsString("Country");
                    var mainCurrency = dataLayerReaderRow.GetValueAsString("MainCurncy");

                    // Seven UDF lookups run for each result row, one per table: OCRD, OCPR, OCLG,
                    // OSCL, OOPR, HEM1 and OINV. The Values of each result are copied into a new
                    // list. If a database returns two ADM1 rows, its lookups run twice and each
                    // CompanyInformation gets its own set of lists.
                    List<Udf> udfBusinessPartnerList = UdfController.GetUdfsForTable(dataLayer, databaseName, "OCRD").Values.ToList();
                    List<Udf> udfBusinessPartnerContactPersonList = UdfController.GetUdfsForTable(dataLayer, databaseName, "OCPR").Values.ToList();
                    List<Udf> udfActivityList = UdfController.GetUdfsForTable(dataLayer, databaseName, "OCLG").Values.ToList();
                    List<Udf> udfServiceCallList = UdfController.GetUdfsForTable(dataLayer, databaseName, "OSCL").Values.ToList();
                    List<Udf> udfSalesOpportunityList = UdfController.GetUdfsForTable(dataLayer, databaseName, "OOPR").Values.ToList();
                    List<Udf> udfEmployeeAbsenceList = UdfController.GetUdfsForTable(dataLayer, databaseName, "HEM1").Values.ToList();
                    List<Udf> udfInvoiceList = UdfController.GetUdfsForTable(dataLayer, databaseName, "OINV").Values.ToList();

                    // The argument order must match the CompanyInformation constructor. Most of
                    // the leading values are strings read by alias, so two swapped positions would
                    // still compile and would put data in the wrong fields.
                    var companyInformation = new CompanyInformation(databaseName, companyName, street, block, building, city, zipCode, county, state, country, mainCurrency, udfBusinessPartnerList, udfBusinessPartnerContactPersonList, udfActivityList, udfServiceCallList, udfSalesOpportunityList, udfEmployeeAbsenceList, udfInvoiceList);
                    companyInformations.Add(companyInformation);
                }
            }

            return new CompanyInformationresponse(companyInformations);
        }

        /// <summary>
        /// Lists each database's OUSR rows as B1User objects. USER_CODE, U_NAME and USERID are
        /// renamed to Code, Name and Id so the mapping loop can read them by those aliases.
        /// </summary>
        public static B1UsersResponse GetB1Users(string apiKey, B1UsersRequest request)
        {
            var b1Users = new List<B1User>();

            var sqlBuilderSql = new SqlBuilder();

            var first = true;
            foreach (string database in request.DataBases)
            {
                if (first)
                    first = false;
                else
                    sqlBuilderSql.AppendFormat("UNION ALL");

                // The aliases here must match the names read in the loop below, because rows are
                // read by column name and not by position.
                sqlBuilderSql.AppendFormat("SELECT T0.USER_CODE AS Code,");
			    sqlBuilderSql.AppendFormat("T0.U_NAME AS Name, ");
			    sqlBuilderSql.AppendFormat("T0.USERID AS Id,");
                sqlBuilderSql.AppendFormat("'{0}' AS DatabaseName", EscapeLiteral(database));
                sqlBuilderSql.AppendFormat("FROM [{0}].dbo.OUSR T0", EscapeIdentifier(database));
            }

            // Unlike GetB1Companies, no isolation-level statement is prepended here, whatever the
            // factory type; the command holds only the UNION ALL branches.
            var dataLayer = DatabaseFactoryController.GetDataLayer(apiKey);
            var dataLayerCommand = new DataLayerCommand(sqlBuilderSql.ToString());

            using (var dataLayerReader = dataLayer.GetRecords(dataLayerCommand, 0))
            {
                foreach (var dataLayerReaderRow in dataLayerReader.Rows)
                {
                    var code = dataLayerReaderRow.GetValueAsString("Code");
                    var name = dataLayerReaderRow.GetValueAsString("Name");
                    // Id is read as an integer and passed to B1User next to the string code and
                    // name.
                    var id = dataLayerReaderRow.GetValueAsInteger("Id");
                    var databaseName = dataLayerReaderRow.GetValueAsString("DatabaseName");

                    var b1User = new B1User(code, name, id, databaseName);
                    b1Users.Add(b1User);
                }
            }

            return new B1UsersResponse(b1Users);
        }

        public static B1EmployeesResponse GetEmployeesFromRoleId(string apiKey, B1EmployeesRequest request)
        {
            var b1Employees = new List<B1Employee>();

            var sqlBuilderSql = new SqlBuilder();

            var first = true;
            foreach (string database in request.DataBases)
            {
                if (first)
                    first = false;
                else
                    sqlBuilderSql.AppendFormat("UNION ALL");

                // The empID comes from HEM6, while the name, userId and salesPrson columns come
                // from the joined OHEM row.
                sqlBuilderSql.AppendFormat("SELECT T0.empID,");
                sqlBuilderSql.AppendFormat("T1.lastName, ");
                sqlBuilderSql.AppendFormat("T1.firstName,  ");
                sqlBuilderSql.AppendFormat("T1.userId,");
                sqlBuilderSql.AppendFormat("T1.salesPrson,");
                sqlBuilderSql.AppendFormat("'{0}' AS DatabaseName", EscapeLiteral(database));
                sqlBuilderSql.AppendFormat("FROM [{0}].dbo.HEM6 T0", EscapeIdentifier(database));
                sqlBuilderSql.AppendFormat("JOIN [{0}].dbo.OHEM T1 ON T0.empID = T1.empID", EscapeIdentifier(database));
                // Every branch refers to the same @RoleId placeholder, so the single parameter
                // added after the loop serves all of them.
                sqlBuilderSql.AppendFormat("WHERE T0.roleID = @RoleId");
            }

            var dataLayer = DatabaseFactoryController.GetDataLayer(apiKey);
            var dataLayerCommand = new DataLayerCommand(sqlBuilderSql.ToString());

            // The role id is bound as a command parameter, not written into the text. It must be
            // added before GetRecords runs, because the command is executed there.
            dataLayerCommand.AddParameter("@RoleId", request.RoleId);

            using (var dataLayerReader = dataLayer.GetRecords(dataLayerCommand, 0))
            {
                foreach (var dataLayerReaderRow in dataLayerReader.Rows)
                {
                    var id = dataLayerReaderRow.GetValueAsInteger("empID");
                    var lastName = dataLayerReaderRow.GetValueAsString("lastName");
                    var firstName = dataLayerReaderRow.GetValueAsString("firstName");
                    var userId = dataLayerReaderRow.GetValueAsInteger("userId");
                    var databaseName = dataLayerReaderRow.GetValueAsString("DatabaseName");
                    // salesPrson is read as an integer and passed to B1Employee as the sales
                    // employee code.
                    var salesEmployeeCode = dataLayerReaderRow.GetValueAsInteger("salesPrson");

                    var b1Employee = new B1Employee(id, lastName, firstName, userId, databaseName, salesEmployeeCode);
                    b1Employees.Add(b1Employee);
                }
            }

            return new B1EmployeesResponse(b1Employees);
        }

        /// <summary>
        /// Uses the same column set and mapping as GetEmployeesFromRoleId, but reads OHEM directly
        /// with no role filter. It keeps only the employees whose termDate is null, so each one
        /// appears once per database it exists in.
        /// </summary>
        public static B1EmployeesResponse GetB1Employees(string apiKey, B1EmployeesRequest request)
        {
            var b1Employees = new List<B1Employee>();

            var sqlBuilderSql = new SqlBuilder();

            var first = true;
            foreach (string database in request.DataBases)
            {
                if (first)
                    first = false;
                else
                    sqlBuilderSql.AppendFormat("UNION ALL");

                sqlBuilderSql.AppendFormat("SELECT T0.empID, ");
                sqlBuilderSql.AppendFormat("T0.lastName, ");
                sqlBuilderSql.AppendFormat("T0.firstName,  ");
                sqlBuilderSql.AppendFormat("T0.userId,  ");
                sqlBuilderSql.AppendFormat("T0.salesPrson,  ");
                sqlBuilderSql.AppendFormat("'{0}' AS DatabaseName", EscapeLiteral(database));
                sqlBuilderSql.AppendFormat("FROM [{0}].dbo.OHEM T0 ", EscapeIdentifier(database));
                // Rows with any non-null termDate are excluded; only a null value lets an employee
                // through.
                sqlBuilderSql.AppendFormat("WHERE T0.termDate IS NULL");
            }

            var dataLayer = DatabaseFactoryController.GetDataLayer(apiKey);
            var dataLayerCommand = new DataLayerCommand(sqlBuilderSql.ToString());

            using (var dataLayerReader = dataLayer.GetRecords(dataLayerCommand, 0))
            {
                foreach (var dataLayerReaderRow in dataLayerReader.Rows)
                {
                    var id = dataLayerReaderRow.GetValueAsInteger("empID");
                    var lastName = dataLayerReaderRow.GetValueAsString("lastName");
                    var firstName = dataLayerReaderRow.GetValueAsString("firstName");
                    var userId = dataLayerReaderRow.GetValueAsInteger("userId");
                    var databaseName = dataLayerReaderRow.GetValueAsString("DatabaseName");
                    var salesEmployeeCode = dataLayerReaderRow.GetValueAsInteger("salesPrson");

                    var b1Employee = new B1Employee(id, lastName, firstName, userId, databaseName, salesEmployeeCode);
                    b1Employees.Add(b1Employee);
                }
            }

            return new B1EmployeesResponse(b1Employees);
        }

        /// <summary>
        /// Returns every row of each database's OCRY table as a Country with its code, name and
        /// source database. There is no filter or deduplication, so a code present in three
        /// databases yields three Country objects.
        /// </summary>
        public static CountryResponse GetCountries(string apiKey, CountryRequest request)
        {
            var countries = new List<Country>();

            var sqlBuilderSql = new SqlBuilder();

            var first = true;
            foreach (string database in request.DataBases)
            {
                if (first)
                    first = false;
                else
                    sqlBuilderSql.AppendFormat("UNION ALL");

                sqlBuilderSql.AppendFormat("SELECT T0.Code, T0.Name, ");
                // The trailing space after DatabaseName varies between methods; it only changes
                // whitespace in the generated text.
                sqlBuilderSql.AppendFormat("'{0}' AS DatabaseName ", EscapeLiteral(database));
                sqlBuilderSql.AppendFormat("FROM [{0}].dbo.OCRY T0", EscapeIdentifier(database));
            }

            var dataLayer = DatabaseFactoryController.GetDataLayer(apiKey);
            var dataLayerCommand = new DataLayerCommand(sqlBuilderSql.ToString());

            using (var dataLayerReader = dataLayer.GetRecords(dataLayerCommand, 0))
            {
                foreach (var dataLayerReaderRow in dataLayerReader.Rows)
                {
                    var code = dataLayerReaderRow.GetValueAsString("Code");
                    var name = dataLayerReaderRow.GetValueAsString("Name");
                    var databaseName = dataLayerReaderRow.GetValueAsString("DatabaseName");

                    var country = new Country(code, name, databaseName);
                    countries.Add(country);
                }
            }

            return new CountryResponse(countries);
        }

        /// <summary>
        /// Returns the OSLP rows of each database whose Active column equals 'Y'. Any other value,
        /// including null, fails the comparison and is left out.
        /// </summary>
        public static B1SalesEmployeesResponse GetB1SalesEmployees(string apiKey, B1SalesEmployeesRequest request)
        {
            var salesEmployees = new List<B1SalesEmployee>();

            var sqlBuilderSql = new SqlBuilder();

            var first = true;
            foreach (string database in request.DataBases)
            {
                if (first)
                    first = false;
                else
                    sqlBuilderSql.AppendFormat("UNION ALL");

                sqlBuilderSql.AppendFormat("SELECT T0.SlpCode,T0.SlpName,");
                sqlBuilderSql.AppendFormat("'{0}' AS DatabaseName", EscapeLiteral(database));
                sqlBuilderSql.AppendFormat("FROM [{0}].dbo.OSLP T0", EscapeIdentifier(database));
                sqlBuilderSql.AppendFormat("WHERE T0.Active = 'Y'");
            }

            var dataLayer = DatabaseFactoryController.GetDataLayer(apiKey);
            var dataLayerCommand = new DataLayerCommand(sqlBuilderSql.ToString());

            using (var dataLayerReader = dataLayer.GetRecords(dataLayerCommand, 0))
            {
                foreach (var dataLayerReaderRow in dataLayerReader.Rows)
                {
                    // SlpCode is read as an integer code, while SlpName stays a string.
                    var code = dataLayerReaderRow.GetValueAsInteger("SlpCode");
                    var name = dataLayerReaderRow.GetValueAsString("SlpName");
                    var databaseName = dataLayerReaderRow.GetValueAsString("DatabaseName");

                    var salesEmployee = new B1SalesEmployee(code, name, databaseName);
                    salesEmployees.Add(salesEmployee);
                }
            }

            return new B1SalesEmployeesResponse(salesEmployees);
        }

        /// <summary>
        /// Returns every row of each database's OOND table as a B1Industry, with IndCode read as an
        /// integer code and IndName as its name.
        /// </summary>
        public static B1IndustriesResponse GetB1Industries(string apiKey, B1IndustriesRequest request)
        {
            var industries = new List<B1Industry>();

            var sqlBuilderSql = new SqlBuilder();

            var first = true;
            foreach (string database in request.DataBases)
            {
                if (first)
                    first = false;
                else
                    sqlBuilderSql.AppendFormat("UNION ALL");

                sqlBuilderSql.AppendFormat("SELECT T0.IndCode,T0.IndName,");
                sqlBuilderSql.AppendFormat("'{0}' AS DatabaseName", EscapeLiteral(database));
                sqlBuilderSql.AppendFormat("FROM [{0}].dbo.OOND T0", EscapeIdentifier(database));
            }

            var dataLayer = DatabaseFactoryController.GetDataLayer(apiKey);
            var dataLayerCommand = new DataLayerCommand(sqlBuilderSql.ToString());

            using (var dataLayerReader = dataLayer.GetRecords(dataLayerCommand, 0))
            {
                foreach (var dataLayerReaderRow in dataLayerReader.Rows)
                {
                    var code = dataLayerReaderRow.GetValueAsInteger("IndCode");
                    var name = dataLayerReaderRow.GetValueAsString("IndName");
                    var databaseName = dataLayerReaderRow.GetValueAsString("DatabaseName");

                    var industry = new B1Industry(code, name, databaseName);
                    industries.Add(industry);
                }
            }

            return new B1IndustriesResponse(industries);
        }

        /// <summary>
        /// Maps each database's OOST rows to B1SalesStage. Num becomes the stage code, StepId the
        /// step, Descript the name and CloPrcnt a double closing percentage, each tagged with its
        /// source database.
        /// </summary>
        public static B1SalesStageResponse GetB1SalesStages(string apiKey, B1SalesStageRequest request)
        {
            var b1SalesStages = new List<B1SalesStage>();

            var sqlBuilderSql = new SqlBuilder();

            var first = true;
            foreach (string database in request.DataBases)
            {
                if (first)
                    first = false;
                else
                    sqlBuilderSql.AppendFormat("UNION ALL");

                sqlBuilderSql.AppendFormat("SELECT T0.Descript, T0.Num, T0.StepId, T0.CloPrcnt,");
                sqlBuilderSql.AppendFormat("'{0}' AS DatabaseName", EscapeLiteral(database));
                sqlBuilderSql.AppendFormat("FROM [{0}].dbo.OOST T0", EscapeIdentifier(database));
            }

            var dataLayer = DatabaseFactoryController.GetDataLayer(apiKey);
            var dataLayerCommand = new DataLayerCommand(sqlBuilderSql.ToString());

            using (var dataLayerReader = dataLayer.GetRecords(dataLayerCommand, 0))
            {
                foreach (var dataLayerReaderRow in dataLayerReader.Rows)
                {
                    // Rows are read by column name, so the order of the SELECT list does not
                    // matter: Descript is selected first but is read third here.
                    var salesStageCode = dataLayerReaderRow.GetValueAsInteger("Num");
                    var step = dataLayerReaderRow.GetValueAsInteger("StepId");
                    var name = dataLayerReaderRow.GetValueAsString("Descript");
                    // CloPrcnt is the only value in this class read as a double; the other numeric
                    // columns are read as integers.
                    var closingPercentage = dataLayerReaderRow.GetValueAsDouble("CloPrcnt");
                    var databaseName = dataLayerReaderRow.GetValueAsString("DatabaseName");

                    var b1SalesStage = new B1SalesStage(salesStageCode, step, name, closingPercentage, databaseName);
                    b1SalesStages.Add(b1SalesStage);
                }
            }

            return new B1SalesStageResponse(b1SalesStages);
        }

        /// <summary>
        /// Returns each database's OCMT rows as B1Competitor objects, renaming CompetId, Name,
        /// ThreatLevl and Memo to CompetitorId, CompetitorName, ThreatLevel and Remarks.
        /// </summary>
        public static B1CompetitorsResponse GetB1Competitors(string apiKey, B1CompetitorsRequest request)
        {
            var b1Competitors = new List<B1Competitor>();

            var sqlBuilderSql = new SqlBuilder();

            var first = true;
            foreach (string database in request.DataBases)
            {
                if (first)
                    first = false;
                else
                    sqlBuilderSql.AppendFormat("UNION ALL");

                sqlBuilderSql.AppendFormat("SELECT ");
                // The tabs and spaces inside these fragments only align the SQL text; SQL treats
                // them as ordinary whitespace before each AS alias.
                sqlBuilderSql.AppendFormat("T0.CompetId\t\t\t\t\tAS CompetitorId, ");
                sqlBuilderSql.AppendFormat("T0.Name\t\t\t\t\t\tAS CompetitorName, ");
                sqlBuilderSql.AppendFormat("T0.ThreatLevl\t\t\t\t    AS ThreatLevel, ");
                sqlBuilderSql.AppendFormat("T0.Memo\t\t\t\t\t\tAS Remarks, ");
                sqlBuilderSql.AppendFormat("'{0}'                         AS DatabaseName", EscapeLiteral(database));
                sqlBuilderSql.AppendFormat("FROM [{0}].dbo.OCMT T0", EscapeIdentifier(database));
            }

            var dataLayer = DatabaseFactoryController.GetDataLayer(apiKey);
            var dataLayerCommand = new DataLayerCommand(sqlBuilderSql.ToString());

            using (var dataLayerReader = dataLayer.GetRecords(dataLayerCommand, 0))
            {
                foreach (var dataLayerReaderRow in dataLayerReader.Rows)
                {
                    var competitorId = dataLayerReaderRow.GetValueAsInteger("CompetitorId");
                    var competitorName = dataLayerReaderRow.GetValueAsString("CompetitorName");
                    // ThreatLevel is read as an integer, and that number is what B1Competitor
                    // receives.
                    var threatLevel = dataLayerReaderRow.GetValueAsInteger("ThreatLevel");
                    var remarks = dataLayerReaderRow.GetValueAsString("Remarks");
                    var databaseName = dataLayerReaderRow.GetValueAsString("DatabaseName");


                    var b1Competitor = new B1Competitor(competitorId, competitorName, threatLevel, remarks, databaseName);
                    b1Competitors.Add(b1Competitor);
                }
            }

            return new B1CompetitorsResponse(b1Competitors);
        }

        /// <summary>
        /// Returns each database's OOSR rows as B1InformationSource objects. The integer Num is
        /// passed as the reference detail and Descript as the description.
        /// </summary>
        public static B1InformationSourcesResponse GetB1InformationSources(string apiKey, B1InformationSourcesRequest request)
        {
            var b1InformationSources = new List<B1InformationSource>();

            var sqlBuilderSql = new SqlBuilder();

            var first = true;
            foreach (string database in request.DataBases)
            {
                if (first)
                    first = false;
                else
                    sqlBuilderSql.AppendFormat("UNION ALL");

                sqlBuilderSql.AppendFormat("SELECT T0.Num, T0.Descript, ");
                sqlBuilderSql.AppendFormat("'{0}' AS DatabaseName", EscapeLiteral(database));
                sqlBuilderSql.AppendFormat("FROM [{0}].dbo.OOSR T0", EscapeIdentifier(database));
            }

            var dataLayer = DatabaseFactoryController.GetDataLayer(apiKey);
            var dataLayerCommand = new DataLayerCommand(sqlBuilderSql.ToString());

            using (var dataLayerReader = dataLayer.GetRecords(dataLayerCommand, 0))
            {
                foreach (var dataLayerReaderRow in dataLayerReader.Rows)
                {
                    var referenceDetail = dataLayerReaderRow.GetValueAsInteger("Num");
                    var description = dataLayerReaderRow.GetValueAsString("Descript");
                    var databaseName = dataLayerReaderRow.GetValueAsString("DatabaseName");

                    var b1InformationSource = new B1InformationSource(referenceDetail, description, databaseName);
                    b1InformationSources.Add(b1InformationSource);
                }
            }

            return new B1InformationSourcesResponse(b1InformationSources);
        }

        /// <summary>
        /// Returns each database's OOIN rows as B1InterestRange objects. The integer Num is passed
        /// as the first constructor argument, named interestRate here, and Descript as the
        /// description.
        /// </summary>
        public static B1InterestRangesResponse GetB1InterestRanges(string apiKey, B1InterestRangesRequest request)
        {
            var b1InterestRanges = new List<B1InterestRange>();

            var sqlBuilderSql = new SqlBuilder();

            var first = true;
            foreach (string database in request.DataBases)
            {
                if (first)
                    first = false;
                else
                    sqlBuilderSql.AppendFormat("UNION ALL");

                sqlBuilderSql.AppendFormat("SELECT T0.Num, T0.Descript,");
                sqlBuilderSql.AppendFormat("'{0}' AS DatabaseName", EscapeLiteral(database));
                sqlBuilderSql.AppendFormat("FROM [{0}].dbo.OOIN T0", EscapeIdentifier(database));
            }

            var dataLayer = DatabaseFactoryController.GetDataLayer(apiKey);
            var dataLayerCommand = new DataLayerCommand(sqlBuilderSql.ToString());

            using (var dataLayerReader = dataLayer.GetRecords(dataLayerCommand, 0))
            {
                foreach (var dataLayerReaderRow in dataLayerReader.Rows)
                {
                    var interestRate = dataLayerReaderRow.GetValueAsInteger("Num");
                    var description = dataLayerReaderRow.GetValueAsString("Descript");
                    var databaseName = dataLayerReaderRow.GetValueAsString("DatabaseName");

                    var b1InterestRange = new B1InterestRange(interestRate, description, databaseName);
                    b1InterestRanges.Add(b1InterestRange);
                }
            }

            return new B1InterestRangesResponse(b1InterestRanges);
        }

        /// <summary>
        /// Returns each database's OCRN rows as Currency objects, with CurrCode and CurrName
        /// renamed to CurrencyCode and CurrencyName in the SQL so the loop reads those aliases.
        /// </summary>
        public static CurrenciesResponse GetCurrencies(string apiKey, CurrenciesRequest request)
        {
            var currencies = new List<Currency>();

            var sqlBuilderSql = new SqlBuilder();

            var first = true;
            foreach (string database in request.DataBases)
            {
                if (first)
                    first = false;
                else
                    sqlBuilderSql.AppendFormat("UNION ALL");

                sqlBuilderSql.AppendFormat("SELECT T0.CurrCode AS CurrencyCode, T0.CurrName AS CurrencyName,");
                sqlBuilderSql.AppendFormat("'{0}' AS DatabaseName", EscapeLiteral(database));
                sqlBuilderSql.AppendFormat("FROM [{0}].dbo.OCRN T0", EscapeIdentifier(database));
            }

            var dataLayer = DatabaseFactoryController.GetDataLayer(apiKey);
            var dataLayerCommand = new DataLayerCommand(sqlBuilderSql.ToString());

            using (var dataLayerReader = dataLayer.GetRecords(dataLayerCommand, 0))
            {
                foreach (var dataLayerReaderRow in dataLayerReader.Rows)
                {
                    var currencyCode = dataLayerReaderRow.GetValueAsString("CurrencyCode");
                    var currencyName = dataLayerReaderRow.GetValueAsString("CurrencyName");
                    var databaseName = dataLayerReaderRow.GetValueAsString("DatabaseName");

                    var currency = new Currency(currencyCode, currencyName, databaseName);
                    currencies.Add(currency);
                }
            }

            return new CurrenciesResponse(currencies);
        }

        /// <summary>
        /// Returns each database's OCRG rows as BpGroup objects. The integer GroupCode and the
        /// GroupName are copied directly, and the one-letter GroupType is translated into a
        /// BusinessPartnerType.
        /// </summary>
        public static BpGroupsResponse GetBpGroups(string apiKey, BpGroupsRequest request)
        {
            var groups = new List<BpGroup>();

            var sqlBuilderSql = new SqlBuilder();

            var first = true;
            foreach (string database in request.DataBases)
            {
                if (first)
                    first = false;
                else
                    sqlBuilderSql.AppendFormat("UNION ALL");

                sqlBuilderSql.AppendFormat("SELECT T0.GroupCode, T0.GroupName, T0.GroupType,");
                sqlBuilderSql.AppendFormat("'{0}' AS DatabaseName", EscapeLiteral(database));
                sqlBuilderSql.AppendFormat("FROM [{0}].dbo.OCRG T0", EscapeIdentifier(database));
            }

            var dataLayer = DatabaseFactoryController.GetDataLayer(apiKey);
            var dataLayerCommand = new DataLayerCommand(sqlBuilderSql.ToString());

            using (var dataLayerReader = dataLayer.GetRecords(dataLayerCommand, 0))
            {
                foreach (var dataLayerReaderRow in dataLayerReader.Rows)
                {
                    var code = dataLayerReaderRow.GetValueAsInteger("GroupCode");
                    var name = dataLayerReaderRow.GetValueAsString("GroupName");
                    var bpTypeStr = dataLayerReaderRow.GetValueAsString("GroupType");
                    // Client is set before the switch, so a GroupType other than C or S, including
                    // null or empty, still maps to Client. The string comparison is exact, so a
                    // lowercase c or s also falls back to Client.
                    var bpType = BusinessPartnerType.Client;
                    switch (bpTypeStr)
                    {
                        case "C":
                            bpType = BusinessPartnerType.Client;
                            break;
                        case "S":
                            bpType = BusinessPartnerType.Supplier;
                            break;
                    }
                    var databaseName = dataLayerReaderRow.GetValueAsString("DatabaseName");

                    var group = new BpGroup(code, name, bpType, databaseName);
                    groups.Add(group);
                }
            }

            return new BpGroupsResponse(groups);
        }

        /// <summary>
        /// Returns each database's OCST rows as State objects. Each row carries its own Country
        /// value next to its code and name, so the same code can appear under different countries.
        /// </summary>
        public static StatesResponse GetStates(string apiKey, StatesRequest request)
        {
            var states = new List<State>();

            var sqlBuilderSql = new SqlBuilder();

            var first = true;
            foreach (string database in request.DataBases)
            {
                if (first)
                    first = false;
                else
                    sqlBuilderSql.AppendFormat("UNION ALL");

                sqlBuilderSql.AppendFormat("SELECT T0.Code,T0.Country, T0.Name, ");
                sqlBuilderSql.AppendFormat("'{0}' AS DatabaseName ", EscapeLiteral(database));
                sqlBuilderSql.AppendFormat("FROM [{0}].dbo.OCST T0", EscapeIdentifier(database));
            }

            var dataLayer = DatabaseFactoryController.GetDataLayer(apiKey);
            var dataLayerCommand = new DataLayerCommand(sqlBuilderSql.ToString());

            using (var dataLayerReader = dataLayer.GetRecords(dataLayerCommand, 0))
            {
                foreach (var dataLayerReaderRow in dataLayerReader.Rows)
                {
                    var code = dataLayerReaderRow.GetValueAsString("Code");
                    var name = dataLayerReaderRow.GetValueAsString("Name");
                    var country = dataLayerReaderRow.GetValueAsString("Country");
                    var databaseName = dataLayerReaderRow.GetValueAsString("DatabaseName");
                    
                    // The constructor takes country before name. Values are passed by variable, so
                    // the order of columns in the SELECT does not affect this call.
                    var state = new State(code, country, name, databaseName);
                    states.Add(state);
                }
            }

            return new StatesResponse(states);
        }

        /// <summary>
        /// Returns the distinct non-empty HEM1 reason values found for employees whose OHEM
        /// termDate is null, one list entry per reason and database.
        /// </summary>
        public static AbsenceReasonsResponse GetAbsenceReasons(string apiKey, AbsenceReasonsRequest request)
        {
            var absenceReasons = new List<AbsenceReason>();

            var sqlBuilderSql = new SqlBuilder();

            var first = true;
            foreach (string database in request.DataBases)
            {
                if (first)
                    first = false;
                else
                    sqlBuilderSql.AppendFormat("UNION ALL");

                // DISTINCT applies to the whole selected row, but DatabaseName is constant within
                // a branch, so each branch yields each reason once. UNION ALL then keeps repeats
                // across databases: a reason Sick found in DB_A and DB_B gives two AbsenceReason
                // objects.
                sqlBuilderSql.AppendFormat("SELECT Distinct(T0.reason) AS Reason,");
                sqlBuilderSql.AppendFormat("'{0}' AS DatabaseName ", EscapeLiteral(database));
                // The format string uses {0} twice, so the same escaped name fills both the HEM1
                // and the OHEM reference.
                sqlBuilderSql.AppendFormat("FROM [{0}].dbo.HEM1 T0 JOIN [{0}].dbo.OHEM T1 ON T0.empID = T1.empID ", EscapeIdentifier(database));
                // ISNULL(T0.reason, '') <> '' drops both null and empty reasons in one test, and
                // T1.termDate IS NULL keeps only reasons of employees with no termDate.
                sqlBuilderSql.AppendFormat("WHERE T1.termDate IS NULL AND ISNULL(T0.reason, '') <> ''");
            }

            var dataLayer = DatabaseFactoryController.GetDataLayer(apiKey);
            var dataLayerCommand = new DataLayerCommand(sqlBuilderSql.ToString());

            using (var dataLayerReader = dataLayer.GetRecords(dataLayerCommand, 0))
            {
                foreach (var dataLayerReaderRow in dataLayerReader.Rows)
                {
                    var absenceReason = dataLayerReaderRow.GetValueAsString("Reason");
                    // AbsenceReason takes the database name first and the reason second, the
                    // reverse of the other model constructors here, which take the database name
                    // last.
                    AbsenceReason reason = new AbsenceReason(dataLayerReaderRow.GetValueAsString("DatabaseName"), absenceReason);
                    absenceReasons.Add(reason);
                }
            }

            return new AbsenceReasonsResponse(absenceReasons);
        }

        /// <summary>
        /// Doubles every closing bracket so the name can sit inside the square brackets the callers
        /// add. For example Sales]2 becomes Sales]]2 and is written as [Sales]]2]. No other
        /// character is changed, and a null name is returned as null.
        /// </summary>
        private static string EscapeIdentifier(string database)
        {
            return database == null ? null : database.Replace("]", "]]");
        }

        /// <summary>
        /// Doubles every single quote so the name can sit inside the quoted literal the callers
        /// add. For example Sales'Test becomes Sales''Test, and the literal 'Sales''Test' reads
        /// back as Sales'Test in the DatabaseName column. A null name is returned as null.
        /// </summary>
        private static string EscapeLiteral(string database)
        {
            return database == null ? null : database.Replace("'", "''");
        }
    }
}
