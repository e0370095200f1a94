/*
 * Tests the read and tracking jobs that need no DI worker: each request is sent with
 * ServerRequests.Send and its typed reply read with ServerRequests.Read. Tracking tests add rows
 * under a new random GUID and read them back through Tracked, which lists every tracked email of a
 * card code. This keeps them apart from the seeded GUID-ORDER and GUID-PRICES rows and from rows
 * left by earlier runs. The remaining tests read seeded partners, contacts, company data and pick
 * lists and assert fixed values. The constructor registers the HANA subscription before each test
 * and Dispose releases it after.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Backend.Tests.Shared;
using Common.Interfaces.Model;
using Common.Model;
using Common.Model.DataExplorer;
using Connector.Web.Shared.Model;
using ServerComponent.Shared.Control;
using Xunit;

namespace Backend.Tests.Server
{
    // Tracking emails, identifying a sender, reading business partners and contacts, company data and pick lists
    // (seed rows in stubs/hana/02_sbodemous.sql, 03_documents.sql and 05_partners.sql).
    [Collection("Subscription file")]
    public class PartnerJobsTests : IDisposable
    {
        private const string Database = "SBODEMOUS";
        /// <summary>
        /// Requests that take several databases get this one-entry list, so replies holding one
        /// entry per database are read with Single.
        /// </summary>
        private static readonly List<string> Databases = new List<string> { Database };
        private readonly TestSubscriptions _subscriptions = new TestSubscriptions();

        public PartnerJobsTests()
        {
            // Runs once per test, since xUnit builds a new instance for each test.
            SubscriptionController.AddOrUpdateSubscriptionAndSave(TestSubscriptions.ApiKey, TestSubscriptions.HanaSubscription());
        }

        public void Dispose()
        {
            _subscriptions.Dispose();
        }

        /// <summary>
        /// The list holds seeded rows and rows added by any test, so callers always pick their own
        /// row by EmailId or a fixed seeded GUID.
        /// </summary>
        private static List<AllTrackedResponse> Tracked(string cardCode)
        {
            return ServerRequests.Read<List<AllTrackedResponse>>(ServerRequests.Send(TransferDataType.AllTrackedRequest, new AllTrackedRequest(cardCode, null, Database)));
        }

        [Fact]
        public void ASentEmailIsTrackedForItsBusinessPartnerWithTheLinkedObject()
        {
            // Names database, card code C23900 and contact code 3, and links a sales opportunity
            // numbered "5".
            var request = new TrackingRequest("jim@oec.example", Database, Guid.NewGuid().ToString(), new DateTime(2024, 6, 3, 8, 15, 0), "C23900", 3,
                "jacob.stone@parameter.example", "Quote request", "Please quote.", ObjectType.SalesOpportunity, "5", null);

            var response = ServerRequests.Send(TransferDataType.SentSingleEmailRequest, request);

            // The reply echoes the request's GUID.
            Assert.Equal(request.EmailGuid, ServerRequests.Read<TrackingReponse>(response).EmailGuid);
            // Single asserts that exactly one tracked row carries this GUID.
            var tracked = Tracked("C23900").Single(x => x.EmailId == request.EmailGuid);
            Assert.Equal("Quote request", tracked.Subject);
            Assert.Equal(3, tracked.ContactCode);
            Assert.Equal("5", tracked.LinkedObjectNumber);
        }

        [Fact]
        public void ALateTrackedEmailWithoutDatabaseFindsItsBusinessPartnerByTheContactsEmail()
        {
            // No database, no card code and contact code 0: only the contact's email is there to
            // find where the email belongs.
            var request = new TrackingRequest("jim@oec.example", null, Guid.NewGuid().ToString(), new DateTime(2024, 6, 4), null, 0,
                "ann.miller@acme.example", "Delivery", "It has arrived.", null);

            // Late tracking takes a list of tracking requests in one LateTrackingRequest.
            var response = ServerRequests.Send(TransferDataType.LateTrackingRequest, new LateTrackingRequest(new List<ITrackingRequest> { request }));

            Assert.Equal(request.EmailGuid, ServerRequests.Read<TrackingReponse>(response).EmailGuid);
            // The row is filed under V10000 with contact code 4, the contact whose email matched.
            Assert.Equal(4, Tracked("V10000").Single(x => x.EmailId == request.EmailGuid).ContactCode);

            // With the business partner given, the database is still found by the contact's email.
            var withPartner = new TrackingRequest("jim@oec.example", null, Guid.NewGuid().ToString(), new DateTime(2024, 6, 4), "V10000", 0,
                "ann.miller@acme.example", "Invoice", "It is attached.", null);
            // The reply is not read; the row itself is checked through Tracked.
            ServerRequests.Send(TransferDataType.LateTrackingRequest, new LateTrackingRequest(new List<ITrackingRequest> { withPartner }));
            // Contact code 4 is filled in even though the request gave 0.
            Assert.Equal(4, Tracked("V10000").Single(x => x.EmailId == withPartner.EmailGuid).ContactCode);
        }

        [Fact]
        public void TheTrackedEmailsOfABusinessPartnerAreListedAndOnesBodyIsRead()
        {
            var tracked = Tracked("C20000");

            // Seeded row with a linked object: the creator is given as the employee's name.
            var linked = tracked.Single(x => x.EmailId == "GUID-ORDER");
            Assert.Equal("Jim Boswick", linked.CreatedBy);
            Assert.Equal("1", linked.LinkedObjectNumber);
            var unlinked = tracked.Single(x => x.EmailId == "GUID-PRICES");
            Assert.Equal("sales@oec.example", unlinked.CreatedBy);
            // Without a linked object the number is an empty string, not null, and the creator is
            // the sender's address.
            Assert.Equal(string.Empty, unlinked.LinkedObjectNumber);
            // The list carries no body; it is read separately by the tracked row's Code.
            var body = ServerRequests.Send(TransferDataType.SingleTrackingDataRequest, new SingleTrackingDataRequest(unlinked.Code, Database));
            Assert.Equal("The price list is attached.", ServerRequests.Read<SingleTrackingDataResponse>(body).Body);
        }

        [Fact]
        public void UntrackingRemovesOneTrackedEmailOrEveryTrackOfAnEmail()
        {
            var guid = Guid.NewGuid().ToString();
            // The same GUID is tracked twice, for contacts 1 and 2, giving two rows that share one
            // EmailId.
            foreach (var contactCode in new[] { 1, 2 })
            {
                var request = new TrackingRequest("jim@oec.example", Database, guid, new DateTime(2024, 6, 5), "L10000", contactCode, "hello@leadprospects.example", "Intro", "Hello.", null);
                ServerRequests.Read<TrackingReponse>(ServerRequests.Send(TransferDataType.SentSingleEmailRequest, request));
            }

            // Single untrack removes one row by its Code; First picks either of the two.
            var one = ServerRequests.Send(TransferDataType.UnTrackEmailRequest, new UnTrackingRequest(Database, Tracked("L10000").First(x => x.EmailId == guid).Code));

            Assert.True(ServerRequests.Read<UntrackingResponse>(one).Status);
            // Exactly one of the two rows must remain.
            Assert.Single(Tracked("L10000"), x => x.EmailId == guid);
            // Untrack-all works by GUID, so it removes the remaining row.
            var all = ServerRequests.Send(TransferDataType.UnTrackEmailRequestAll, new UnTrackAllRequest(Database, guid));
            Assert.True(ServerRequests.Read<UntrackAllResponse>(all).Status);
            Assert.DoesNotContain(Tracked("L10000"), x => x.EmailId == guid);
        }

        [Fact]
        public void ASendersEmailIdentifiesTheBusinessPartnerAndContact()
        {
            // All twelve filter flags are on, so the match carries every part the filter offers,
            // contacts included.
            var filter = new InformationRequestFilter(true, true, true, true, true, true, true, true, true, true, true, true);
            // Searches by email with GUID-ORDER as the email id. The sender's address belongs to a
            // contact of C20000.
            var request = new BusinessPartnerMatchRequest(Databases, false, SearchType.Email, "Bill.Levine@normthompson.example", "GUID-ORDER", null, null, filter);

            var response = ServerRequests.Send(TransferDataType.BusinessPartnerMatchRequest, request);

            var match = ServerRequests.Read<BusinessPartnerMatchResponse>(response).Matches.Single();
            Assert.Equal("C20000", match.Code);
            Assert.Equal("Customers", match.Group);
            Assert.Equal("Bill Levine", match.DefaultContactPerson.Name);
            // The sequence comparison is order-sensitive, so the contacts must arrive in this
            // order.
            Assert.Equal(new[] { "Bill Levine", "Mary Cole" }, match.ContactPersons.Select(x => x.Name));
            Assert.Equal(1, match.MyTrackingCount);

            // A keyword that several partners match: each gets a contact person of its own.
            var keyword = new BusinessPartnerMatchRequest(Databases, false, SearchType.Keyword, "example", "GUID-NONE", null, null, filter);
            var matches = ServerRequests.Read<BusinessPartnerMatchResponse>(ServerRequests.Send(TransferDataType.BusinessPartnerMatchRequest, keyword)).Matches;
            // The two matches must not share one default contact: each partner's default is its
            // own contact.
            Assert.Equal("Bill Levine", matches.Single(x => x.Code == "C20000").DefaultContactPerson.Name);
            Assert.Equal("Jacob Stone", matches.Single(x => x.Code == "C23900").DefaultContactPerson.Name);
        }

        [Fact]
        public void ABusinessPartnerIsReadWithContactsAndAddressesAndANewOneGetsTheLocalCurrency()
        {
            var response = ServerRequests.Send(TransferDataType.BusinessPartnerInformationRequest, new BusinessPartnerInformationRequest(Database, "C20000"));

            var partner = ServerRequests.Read<BusinessPartnerInformationResponse>(response).BusinessPartnerTransportObject;
            Assert.Equal("Norm Thompson", partner.CardName);
            Assert.Equal(1, partner.ContactCode);
            // Contact codes are sorted before comparing, so the reply's order does not matter
            // here.
            Assert.Equal(new[] { 1, 2, 5 }, partner.Contacts.Select(x => x.ContactCode).OrderBy(x => x));
            // Addresses are cast to Address to read Name and compared sorted by name.
            Assert.Equal(new[] { "Bill to", "Ship to" }, partner.Address.Cast<Address>().Select(x => x.Name).OrderBy(x => x));
            // The types the sender's identification reads for the same rows, which the worker's address switch takes.
            Assert.Equal(new[] { (int)AddressType.BillTo, (int)AddressType.ShipTo }, partner.Address.OrderBy(x => x.Name).Select(x => (int)x.Type));
            // A template with only the database set; the worker fills in the defaults of a new
            // partner.
            var template = new BusinessPartnerTransportObject { Database = Database };
            var created = ServerRequests.Read<GetNewBusinessPartnerResponse>(ServerRequests.Send(TransferDataType.GetNewBusinessPartnerRequest, new GetNewBusinessPartnerRequest(template)));
            // A new partner gets the company's local currency, "$".
            Assert.Equal("$", created.TransportObject.Currency);
            // The salesperson code comes back as -1.
            Assert.Equal(-1, created.TransportObject.SalespersonCode);
        }

        [Fact]
        public void ContactPersonsAreListedAndReadAndANewOneGetsItsBusinessPartner()
        {
            var list = ServerRequests.Send(TransferDataType.BpContactsInformationRequest, new BpContactsInformationRequest(Database, "C20000"));
            var single = ServerRequests.Send(TransferDataType.ContactPersonRequest, new ContactPersonRequest(Database, 3));
            var template = new ContactPersonTransportObject { Database = Database, CardCode = "C23900" };
            // All four requests are sent before any assertion, so one failing read does not hide
            // the others' replies.
            var created = ServerRequests.Send(TransferDataType.GetNewContactPersonRequest, new GetNewContactPersonRequest(template));

            // The contacts are cast to ContactInformation to read Name, and their order must
            // match.
            Assert.Equal(new[] { "Bill Levine", "Mary Cole" }, ServerRequests.Read<ContactInformationResponse>(list).Contacts.Cast<ContactInformation>().Select(x => x.Name));
            // Contact code 3 belongs to C23900.
            var contact = (ContactPersonTransportObject)ServerRequests.Read<ContactPersonResponse>(single).ContactPersonTransportObject;
            Assert.Equal("Jacob Stone", contact.ContactName);
            Assert.Equal("C23900", contact.CardCode);
            // The template gave only CardCode; the reply fills in the whole business partner.
            Assert.Equal("Parameter Technology", ServerRequests.Read<GetNewContactPersonResponse>(created).TransportObject.BusinessPartner.CardName);
        }

        [Fact]
        public void CompanyDataAndMasterDataListsAreRead()
        {
            var company = ServerRequests.Send(TransferDataType.CompanyInfoAndValidValuesRequest, new CompanyInfoAndValidValuesRequest(Databases));
            var partners = ServerRequests.Send(TransferDataType.BusinessPartnerValidValuesRequest, new BusinessPartnerValidValuesRequest(Databases));
            var employees = ServerRequests.Send(TransferDataType.EmployeeListRequest, new B1EmployeesRequest(Databases));

            // One database was requested, so one entry is expected.
            var info = ServerRequests.Read<CompanyInfoAndValidValuesResponse>(company).CompanyInfoAndValidValueses.Single();
            Assert.Equal("OEC Computers US", info.CompanyName);
            Assert.Equal("/B1_SHF/Attachments/", info.AttachmentPath);
            Assert.Contains(info.Currencies, x => x.Code == "EUR");
            // The rate is compared as an exact decimal.
            Assert.Contains(info.TaxCodes, x => x.Code == "NY" && x.Rate == 8.875m);
            var region = info.BusinessPartnerUdfs.Single(x => x.Alias == "BOY_REGION");
            // The UDF's valid values are keyed by code and compared sorted.
            Assert.Equal(new[] { "N", "S", "W" }, region.ValidValues.Keys.OrderBy(x => x));
            var values = ServerRequests.Read<BusinessPartnerValidValuesResponse>(partners).BusinesPartnerValidValues.Single();
            Assert.Contains(values.BusinessPartnerGroups, x => x.Name == "Customers");
            // Properties are cast to KeyNameValidValue to read the numeric Key.
            Assert.Contains(values.BusinessPartnerProperties.Cast<KeyNameValidValue>(), x => x.Key == 1 && x.Name == "Key account");
            var jim = ServerRequests.Read<B1EmployeesResponse>(employees).Employees.Single(x => x.Id == 1);
            Assert.Equal("Boswick", jim.LastName);
            // The employee's Roles must be exactly the single value -2.
            Assert.Equal(new[] { -2 }, jim.Roles);
        }

        [Fact]
        public void PickListsFindBusinessPartnersAndActivities()
        {
            // Only C20000 among the business partners must match the search text "norm".
            var partners = ServerRequests.Send(TransferDataType.ChooseFromListRequest, new ChooseFromListRequest(Database, "norm", new ChooseFromListBusinessPartnerParameter(true, false, false)));
            // Open activities within a one-month window; the opportunity request below uses the
            // following month.
            var explorer = new DataExplorerListRequest(DataExplorerListType.Activities, Database, new DateTime(2024, 5, 1), new DateTime(2024, 5, 31), null, StatusEnum.OnlyOpened, null);
            var activities = ServerRequests.Send(TransferDataType.DataExplorerPickListRequest, explorer);
            var opportunities = ServerRequests.Send(TransferDataType.DataExplorerPickListRequest,
                new DataExplorerListRequest(DataExplorerListType.Opportunities, Database, new DateTime(2024, 6, 1), new DateTime(2024, 6, 30), null, StatusEnum.OnlyOpened, null));
            // An empty search text lists documents of the given type; each of the two document
            // lists must hold exactly one document.
            var creditMemos = ServerRequests.Send(TransferDataType.ChooseFromListRequest, new ChooseFromListRequest(Database, "", new ChooseFromListDocumentParameter(DocumentObjectType.SalesCreditMemo, false)));
            var purchaseQuotations = ServerRequests.Send(TransferDataType.ChooseFromListRequest, new ChooseFromListRequest(Database, "", new ChooseFromListDocumentParameter(DocumentObjectType.PurchaseQuotation, false)));

            var partner = ServerRequests.Read<ChooseFromListResponse>(partners).BusinessPartners.Single();
            Assert.Equal("C20000", partner.PrimaryKey);
            Assert.Equal(1, partner.DefaultContactPersonCode);
            // The activity is picked by its number, since the window may hold other activities.
            var meeting = ServerRequests.Read<DataExplorerListResponse>(activities).ActivityData.Single(x => x.Number == 2);
            Assert.Equal("Jim Boswick", meeting.HandledBy);
            Assert.Equal(new DateTime(2024, 5, 10, 9, 0, 0), meeting.StartDateAndTime);
            var opportunity = ServerRequests.Read<DataExplorerListResponse>(opportunities).OpportunityData.Single();
            Assert.Equal("Printer upgrade", opportunity.Name);
            Assert.Equal("Jim Boswick", opportunity.LastSalesEmployee);
            // DocNum identifies the one seeded document of each type.
            Assert.Equal(401, ServerRequests.Read<ChooseFromListResponse>(creditMemos).Documents.Single().DocNum);
            Assert.Equal(491, ServerRequests.Read<ChooseFromListResponse>(purchaseQuotations).Documents.Single().DocNum);
        }
    }
}
