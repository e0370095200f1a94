/*
 * Runs the document-side DI API jobs against one worker process that the class shares through its
 * fixture. Service calls, sales opportunities and documents are added and then updated under the
 * code the add returned. Special prices are asked for one partner on a fixed day. Get sends a
 * typed request and reads its typed reply, and SpecialPrice wraps Get for partner C20000. Each
 * test gets a new instance, so the HANA subscription is saved before each test and _subscriptions
 * is disposed after it.
 */
using System;
using System.Collections.Generic;
using Backend.Tests.Shared;
using Backend.Tests.Worker;
using Common.Interfaces.Model;
using Common.Model;
using Connector.Web.Shared.Model;
using ServerComponent.Shared.Control;
using Xunit;

namespace Backend.Tests.Server
{
    // Service calls, sales opportunities and documents written through the DI API worker (SAPbobsCOM stand-in, which
    // holds only what this class's worker process added), and special prices asked of it (prices, warehouses and tax
    // group from stubs/hana/09_documents_di.sql).
    [Collection("Subscription file")]
    public class DocumentDiJobsTests : IClassFixture<DiApiWorkerTests.RunningWorker>, IDisposable
    {
        private const string Database = "SBODEMOUS";
        private readonly TestSubscriptions _subscriptions = new TestSubscriptions();

        public DocumentDiJobsTests()
        {
            SubscriptionController.AddOrUpdateSubscriptionAndSave(TestSubscriptions.ApiKey, TestSubscriptions.HanaSubscription());
        }

        public void Dispose()
        {
            _subscriptions.Dispose();
        }

        /// <summary>
        /// Sends one request of the given transfer type and reads the reply as T, in a single call.
        /// </summary>
        private static T Get<T>(TransferDataType type, object request)
        {
            return ServerRequests.Read<T>(ServerRequests.Send(type, request));
        }

        /// <summary>
        /// Every special-price request uses partner C20000 and the same day, so only the item code
        /// and the quantity vary.
        /// </summary>
        private static SpecialPricesResponse SpecialPrice(string itemCode, decimal quantity)
        {
            return Get<SpecialPricesResponse>(TransferDataType.GetSpecialPricesRequest, new SpecialPricesRequest(Database, "C20000", itemCode, quantity, new DateTime(2024, 6, 3)));
        }

        /// <summary>
        /// An id of 0 is passed for a service call that is to be added, and an update passes the id
        /// the add returned.
        /// </summary>
        private static ServiceCallTransportObject ServiceCall(int id, string subject)
        {
            return new ServiceCallTransportObject { Database = Database, ServiceCallCallId = id, CardCode = "C20000", ContactCode = 1, Subject = subject, StartDate = new DateTime(2024, 6, 3) };
        }

        [Fact]
        public void ANewServiceCallGetsItsNumberFromTheWorker()
        {
            var added = Get<NewServiceCallResponse>(TransferDataType.NewServiceCallRequest, new NewServiceCallRequest(Database, ServiceCall(0, "Printer jams")));

            Assert.True(int.Parse(added.Code) > 0, "new service call: " + added.Code);
            Assert.Equal(ObjectType.ServiceCall, added.ObjectType);
        }

        [Fact]
        public void AServiceCallIsUpdatedUnderTheNumberItWasAddedWith()
        {
            var code = Get<NewServiceCallResponse>(TransferDataType.NewServiceCallRequest, new NewServiceCallRequest(Database, ServiceCall(0, "Toner low"))).Code;

            // The code from the add is parsed back into the id, so the update names the same call
            // and its reply must echo that code.
            var updated = Get<UpdateServiceCallResponse>(TransferDataType.UpdateServiceCallRequest,
                new UpdateServiceCallRequest(Database, ServiceCall(int.Parse(code), "Toner replaced")));

            Assert.Equal(code, updated.Code);
        }

        [Fact]
        public void UpdatingAServiceCallTheCompanyDoesNotHoldGivesTheWorkersReason()
        {
            // No test adds a call with id 999, so the worker's not-found message comes back as the
            // error text.
            var response = ServerRequests.Send(TransferDataType.UpdateServiceCallRequest, new UpdateServiceCallRequest(Database, ServiceCall(999, "Nothing")));

            Assert.Equal(ResponseStatus.Error, response.ResponseStatus);
            Assert.Contains("Service call with Id: 999 was not found", response.ErrorMessage);
        }

        [Fact]
        public void ASalesOpportunityIsAddedAndGetsANewStage()
        {
            var opportunity = new SalesOpportunityTransportObject { Database = Database, CardCode = "C20000", OpportunityName = "Fleet deal", StartDate = new DateTime(2024, 6, 3), PredictedClosingDate = new DateTime(2024, 7, 1) };
            // This is the only stage when the opportunity is added.
            opportunity.Stages.Add(new SalesOpportunityLine { StageId = 1, StartDate = new DateTime(2024, 6, 3), ClosingDate = new DateTime(2024, 7, 1), TotalPredictedSalesLocal = 1000 });

            var added = Get<NewSalesOpportunityResponse>(TransferDataType.AddSalesOpportunityRequest, new AddSalesOpportunityRequest(Database, opportunity));
            // As the client sends it back: the stage read from the company is pre-existing, the new one is not.
            opportunity.PrimaryKey = int.Parse(added.Code);
            ((SalesOpportunityLine)opportunity.Stages[0]).PreExistingLine = 1;
            // The second stage gets LineNumber 1 and no PreExistingLine, so the update adds it
            // next to the first.
            opportunity.Stages.Add(new SalesOpportunityLine { StageId = 2, LineNumber = 1, StartDate = new DateTime(2024, 6, 10), ClosingDate = new DateTime(2024, 7, 1), TotalPredictedSalesLocal = 1500 });
            var updated = Get<UpdateSalesOpportunityResponse>(TransferDataType.UpdateSalesOpportunityRequest, new UpdateSalesOpportunityRequest(Database, opportunity));

            Assert.True(opportunity.PrimaryKey > 0, "new opportunity: " + added.Code);
            Assert.Equal("Fleet deal", added.SalesOpportunityTransportObject.OpportunityName);
            Assert.Equal(added.Code, updated.Code);
        }

        [Fact]
        public void AQuotationIsAddedThenUpdated()
        {
            var quotation = SapDocument.CreateNewObject(Database, ObjectType.SalesQuotation, "C20000");
            quotation.ItemOrService = ItemOrService.Item;
            quotation.CurrencySource = CurrencySource.Document;
            quotation.Lines.Add(new SapDocumentLine { ItemCode = "A00001", Quantity = 2, UnitPrice = 400, Udfs = new List<IUdfEx>() });

            var added = Get<Response>(TransferDataType.AddDocumentRequest, new AddDocumentRequest(Database, quotation));
            // DocEntry and DocNum come from the add's reply, so the update names the same
            // quotation.
            quotation.DocEntry = int.Parse(added.Code);
            quotation.DocNum = int.Parse(added.DisplayCode);
            quotation.Remarks = "Two more printers";
            // The first line is marked existing before a second line is added, and the new line
            // shares the first line's Udfs list.
            quotation.Lines[0].ExistingLine = true;
            quotation.Lines.Add(new SapDocumentLine { ItemCode = "A00002", Quantity = 1, UnitPrice = 300, Udfs = quotation.Lines[0].Udfs });
            var updated = Get<Response>(TransferDataType.UpdateDocumentRequest, new UpdateDocumentRequest(Database, quotation));

            // The first quotation this worker adds follows the company's own (DocEntry 1 and 2); the company database
            // holds no number for it (the DI stand-in keeps it in memory), so it takes none of another document.
            Assert.Equal("3", added.Code);
            Assert.Equal("0", added.DisplayCode);
            Assert.Equal(ObjectType.SalesQuotation, added.ObjectType);
            Assert.Equal("3", updated.Code);
            Assert.Equal("0", updated.DisplayCode);
        }

        [Fact]
        public void ASpecialPriceIsThePriceListPriceWithThePartnersDiscount()
        {
            var response = SpecialPrice("A00002", 2);

            // Two of item A00002 cost 600 without discount, so one costs 300. The partner's 10 %
            // discount then gives 300 × 0.9 = 270 per unit.
            Assert.Equal(600, response.SpecialPrice.FullPriceForAllQuantityWithoutDiscount);
            Assert.Equal(10, response.SpecialPrice.DiscountPercentage);
            Assert.Equal(270, response.SpecialPrice.UnitPriceAfterDiscount);
            Assert.Equal("$", response.SpecialPrice.Currency);
            Assert.Equal("02", response.DefaultWarehouse);
            Assert.Equal("O1", response.DefaultTaxCode);
        }

        [Fact]
        public void AnItemWithoutAWarehouseOfItsOwnTakesTheCompanysDefault()
        {
            // Item A00001 has no warehouse of its own, so the company default "01" is returned.
            // One unit comes to 400, the same unit price the quotation test uses.
            var response = SpecialPrice("A00001", 1);

            Assert.Equal("01", response.DefaultWarehouse);
            Assert.Equal(400, response.SpecialPrice.UnitPriceAfterDiscount);
        }
    }
}
