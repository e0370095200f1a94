/*
 * Reads business-partner figures, timelines, open items, sales opportunities and documents through
 * the server's HANA path and checks them against fixed seed rows. Get sends one typed request,
 * with a login list where the job needs a user, and reads the typed reply. Each test gets a fresh
 * instance that saves the HANA subscription first and disposes _subscriptions afterwards. Timeline
 * and open-item entries are turned into "type:number" strings from the numeric ObjectType, so a
 * single sequence assertion checks both which rows come back and their order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Backend.Tests.Shared;
using Common.Model;
using Connector.Web.Shared.Model;
using ServerComponent.Shared.Control;
using Xunit;

namespace Backend.Tests.Server
{
    // Business-partner KPIs, timeline and open items, sales opportunities and documents read through the HANA path
    // (rows of stubs/hana/03_documents.sql).
    [Collection("Subscription file")]
    public class DocumentJobsTests : IDisposable
    {
        private const string Database = "SBODEMOUS";
        private readonly TestSubscriptions _subscriptions = new TestSubscriptions();

        public DocumentJobsTests()
        {
            SubscriptionController.AddOrUpdateSubscriptionAndSave(TestSubscriptions.ApiKey, TestSubscriptions.HanaSubscription());
        }

        public void Dispose()
        {
            _subscriptions.Dispose();
        }

        /// <summary>
        /// When the caller gives no login list, null is passed on to Send.
        /// </summary>
        private static T Get<T>(TransferDataType type, object request, List<LoginInformation> login = null)
        {
            return ServerRequests.Read<T>(ServerRequests.Send(type, request, login));
        }

        [Fact]
        public void BusinessPartnerKpisAndTimeline()
        {
            // Only the statistics and top-sales permissions are granted, matching the year
            // figures, top items and won opportunities asserted below.
            var permissions = new List<Permissions> { new Permissions(Permission.PerformanceDataStats), new Permissions(Permission.PerformanceDataTopSales) };
            var kpis = Get<PerformanceDataResponse>(TransferDataType.PerformanceDataRequest,
                new PerformanceDataRequest(BusinessPartnerType.Customer, "C20000", Database, permissions));
            // The eleven positional flags choose which kinds of entries the timeline holds; the
            // supplier test further down passes a different set.
            var filter = new TimelineRequestFilter(true, true, false, false, false, true, false, true, false, true, false);
            var timeline = Get<TimelineResponse>(TransferDataType.TimelineRequestV2, new TimelineRequest("C20000", BusinessPartnerType.Customer, Database, filter));

            // Invoices of this year net of tax, less the credit note; the cancelled invoice does not count.
            Assert.Equal(1400, kpis.YearToDate);
            Assert.Equal(200, kpis.LastYearToDate);
            // Each top item's description holds its item code on the first line, so splitting on
            // '\n' and taking the first part gives the code. A00002 ranks first with 900.
            Assert.Equal(new[] { "A00002", "A00001" }, kpis.TopItems.Select(x => x.ItemDescription.Split('\n')[0]));
            Assert.Equal(900, kpis.TopItems[0].Amount);
            Assert.Equal(1, kpis.NumberOfSalesOpportunitiesWon);
            var entries = timeline.TimelineResponses.Select(x => (int)x.ObjectType + ":" + x.Number).ToList();
            // Entries of type 13 are left out of the ordered comparison and only counted, so their
            // positions among the others are not fixed. The remaining six entries must come in
            // exactly this order.
            Assert.Equal(new[] { "24:601", "23:101", "191:1", "97:1", "23:102", "97:2" }, entries.Where(x => !x.StartsWith("13:")));
            Assert.Equal(4, entries.Count(x => x.StartsWith("13:")));
            Assert.Equal("Manager", timeline.TimelineResponses[0].CreatedBy);
        }

        [Fact]
        public void OpenItemsListOnlyWhatIsOpen()
        {
            // Nine positional flags choose the kinds of open items. The result keeps the server's
            // order, which the sequence below fixes.
            var filter = new OpenObjectRequestFilter(true, true, false, true, false, true, false, true, false);
            var open = Get<OpenObjectResponse>(TransferDataType.OpenObject, new OpenObjectRequest(Database, "C20000", BusinessPartnerType.Customer, null, filter)).OpenObjects;

            Assert.Equal(new[] { "97:1", "23:101", "17:201", "13:301", "191:1" }, open.Select(x => (int)x.Type + ":" + x.Number));
            // The first open item, 97:1, shows its stage with the closing percentage in brackets,
            // and the second, 23:101, carries the amount 1080.
            Assert.Equal("Proposal (60%)", open[0].Status);
            Assert.Equal(1080, open[1].Amount);
        }

        [Fact]
        public void ASalesOpportunityIsReadWithItsStagesAndDocument()
        {
            var opportunity = (SalesOpportunityTransportObject)Get<ExistingSalesOpportunityResponse>(TransferDataType.ExistingSalesOpportunityRequest,
                new ExistingSalesOpportunityRequest(Database, 1)).SalesOpportunityTransportObject;
            var fresh = (SalesOpportunityTransportObject)Get<GetOpportunityResponse>(TransferDataType.GetNewOpportunityRequest,
                new GetNewOpportunityRequest(new SalesOpportunityTransportObject { Database = Database, CardCode = "C20000" })).TransportObject;
            var document = Get<GetOpportunityDocumentInfoResponse>(TransferDataType.GetOpportunityDocumentInfoRequest,
                new GetOpportunityDocumentInfoRequest(ObjectType.SalesQuotation, 1, Database));

            Assert.Equal("Printer upgrade", opportunity.OpportunityName);
            Assert.Equal(StatusType.InProgress, opportunity.Status);
            // The stages come back as the two SAP holds plus an empty line with StageId 0 for the
            // client to fill.
            Assert.Equal(new[] { 1, 2, 0 }, opportunity.Stages.Cast<SalesOpportunityLine>().Select(x => x.StageId));
            // The stages SAP holds come back marked existing (an update adds only the others); the empty last line is new.
            Assert.Equal(new[] { 1, 1, 0 }, opportunity.Stages.Cast<SalesOpportunityLine>().Select(x => x.PreExistingLine));
            Assert.Equal(101, opportunity.Stages.Cast<SalesOpportunityLine>().ElementAt(1).DocumentNumber);
            Assert.True(((SalesOpportunityInterestRangeEntry)opportunity.B1InterestRanges[0]).IsPrimaryInterest);
            Assert.Equal("Norm Thompson", fresh.CardName);
            // A new opportunity starts with one stage, StageId 1, and a closing percentage of 10.
            Assert.Equal(1, fresh.Stages.Cast<SalesOpportunityLine>().Single().StageId);
            Assert.Equal(10, fresh.ClosingPercentage);
            // The document info for quotation 1 gives 1000 before VAT and a gross profit of 400,
            // both in local currency.
            Assert.Equal(1000, document.TotalBeforeVatLocal);
            Assert.Equal(400, document.GrossProfitLocal);
        }

        [Fact]
        public void OpportunityLookupListsHoldOnlySalesStages()
        {
            var values = Get<OpportunityValidValuesResponse>(TransferDataType.OpportunityValidValuesRequest,
                new OpportunityValidValuesRequest(new List<string> { Database })).OpportunityValidValues.Single();

            Assert.Equal("Acme Printers", values.Competitors.Single().CompetitorName);
            Assert.Equal(new[] { "Lead", "Proposal", "Negotiation" }, values.Stages.Select(x => x.Description));
            Assert.Contains(values.InformationSources, x => x.InformationSourceDescription == "Trade show");
            Assert.Contains(values.InterestRanges, x => x.Name == "Scanners");
            Assert.Contains(values.Industries, x => x.Name == "Retail");
        }

        [Fact]
        public void DocumentsAddressesAndRatesAreRead()
        {
            var document = Get<GetDocumentResponse>(TransferDataType.GetDocumentRequest, new GetDocumentRequest(ObjectType.SalesQuotation, 1, Database)).TransportObject;
            var login = new List<LoginInformation> { new LoginInformation("manager", "secret", Database, TestSubscriptions.ApiKey) };
            // Only this request takes the login list. The new order comes back with the partner's
            // name, contact 1, owner 1 and the ship-to address coded "Ship to".
            var fresh = Get<GetDocumentResponse>(TransferDataType.GetNewDocumentRequest, new GetNewDocumentRequest(ObjectType.SalesOrders, "C20000", Database), login).TransportObject;
            var addresses = Get<GetDocumentAddressResponse>(TransferDataType.GetDocumentAddressRequest, new GetDocumentAddressRequest(Database, "C20000", DocumentAddressType.BillTo)).Addresses;
            var rate = Get<CurrencyRatesResponse>(TransferDataType.CurrencyRatesRequest, new CurrencyRatesRequest(Database, "EUR", new DateTime(2024, 5, 2)));
            var exchangeRate = Get<ExchangeRateResponse>(TransferDataType.ExchangeRateRequest, new ExchangeRateRequest(Database, new DateTime(2024, 5, 3), "EUR"));

            Assert.Equal(101, document.DocNum);
            Assert.Equal("PO-4711", document.ReferenceNumber);
            Assert.Equal("5 Dock Street", ((DocumentAddress)document.ShipToAddress).Street);
            // The third line has no item code, so document lines without an item are read as well.
            Assert.Equal(new[] { "A00001", "A00002", null }, document.Lines.Select(x => ((SapDocumentLine)x).ItemCode));
            Assert.Equal(100, ((SapDocumentLine)document.Lines[0]).InStock);
            Assert.Equal("Norm Thompson", fresh.CardName);
            Assert.Equal(1, fresh.ContactPersonCode);
            Assert.Equal(1, fresh.EmployeeOwnerId);
            Assert.Equal("Ship to", ((DocumentAddress)fresh.ShipToAddress).Code);
            Assert.Equal("3 Pickwick Road", addresses.Single().Street);
            // CurrencyRatesRequest and ExchangeRateRequest take their arguments in different
            // orders and are asked for different days, and each returns its own rate.
            Assert.Equal(1.08m, rate.Rate);
            Assert.Equal(1.09m, exchangeRate.Rate);
        }

        [Fact]
        public void ADocumentThatIsNotThereComesBackAsAnError()
        {
            // Sales order 99 is not among the seed rows, so the reply is an error whose message
            // quotes that number.
            var response = ServerRequests.Send(TransferDataType.GetDocumentRequest, new GetDocumentRequest(ObjectType.SalesOrders, 99, Database));

            Assert.Equal(ResponseStatus.Error, response.ResponseStatus);
            Assert.Contains("'99' was not found", response.ErrorMessage);
        }

        [Fact]
        public void ASupplierTimelineShowsPurchaseDocumentsAndPayments()
        {
            // For supplier V10000 the filter switches on other kinds of entries, and the reply
            // holds exactly these three entries in this order.
            var filter = new TimelineRequestFilter(true, true, true, true, true, true, true, false, false, true, true);
            var timeline = Get<TimelineResponse>(TransferDataType.TimelineRequestV2, new TimelineRequest("V10000", BusinessPartnerType.Supplier, Database, filter));

            Assert.Equal(new[] { "46:701", "22:501", "540000006:491" }, timeline.TimelineResponses.Select(x => (int)x.ObjectType + ":" + x.Number));
        }
    }
}
