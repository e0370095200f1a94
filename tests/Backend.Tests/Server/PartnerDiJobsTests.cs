/*
 * Tests the partner jobs that write through the DI API worker by sending each request with
 * ServerRequests.Send under its TransferDataType, then reading the typed reply with
 * ServerRequests.Read or checking the wrapper's status and error message. The RunningWorker
 * fixture is shared by every test in the class, so partners added by one test stay in the worker
 * for later ones. Each test therefore makes a fresh random card code rather than reusing one.
 * Before each test the constructor registers the HANA subscription under the test API key, and
 * xUnit keeps classes of the "Subscription file" collection from running in parallel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Backend.Tests.Shared;
using Backend.Tests.Worker;
using Common.Interfaces.Model;
using Common.Model;
using Connector.Web.Shared.Model;
using ServerComponent.Shared.Control;
using Xunit;

namespace Backend.Tests.Server
{
    // Business partners and contact persons written through the DI API worker (SAPbobsCOM stand-in), numbering
    // series, and the credential test (seed rows in stubs/hana/02_sbodemous.sql and 07_partners_di.sql).
    [Collection("Subscription file")]
    public class PartnerDiJobsTests : IClassFixture<DiApiWorkerTests.RunningWorker>, IDisposable
    {
        /// <summary>
        /// Every request names this company database; the fixed card codes below (C20000 read,
        /// C99999 never added) rely on its seeded rows.
        /// </summary>
        private const string Database = "SBODEMOUS";
        /// <summary>
        /// xUnit builds a new class instance per test, so this field and the constructor's
        /// registration run once per test, and Dispose releases the field after it.
        /// </summary>
        private readonly TestSubscriptions _subscriptions = new TestSubscriptions();

        public PartnerDiJobsTests()
        {
            // Registers the HANA subscription under the test API key and saves it before any
            // request is sent.
            SubscriptionController.AddOrUpdateSubscriptionAndSave(TestSubscriptions.ApiKey, TestSubscriptions.HanaSubscription());
        }

        public void Dispose()
        {
            _subscriptions.Dispose();
        }

        /// <summary>
        /// ContactCode is left at its default, which AnAddedContactPersonIsUpdated counts up from
        /// to find the worker's code.
        /// </summary>
        private static ContactPersonTransportObject Contact(string cardCode, string name, string email)
        {
            return new ContactPersonTransportObject
            {
                Database = Database, CardCode = cardCode, ContactName = name, EmailAddress = email,
                UdfUpdateRequests = new List<IUdfUpdateRequest>(),
            };
        }

        private static BusinessPartnerTransportObject Partner(string cardCode, string name)
        {
            var partner = new BusinessPartnerTransportObject
            {
                Database = Database, CardCode = cardCode, CardName = name, BpType = BusinessPartnerType.Customer,
                Email = "info@" + cardCode.ToLowerInvariant() + ".example", UdfUpdateRequests = new List<IUdfUpdateRequest>(),
            };
            // Adds the contact to the partner so that adding the partner also adds the contact.
            partner.Contacts.Add(Contact(cardCode, "Jane Doe", "jane@" + cardCode.ToLowerInvariant() + ".example"));
            return partner;
        }

        // A new business partner with its card code, added through the worker.
        private static string AddPartner(string name)
        {
            // "C" plus the first eight hex digits of a new GUID, e.g. "C3F9A01BC", is nine
            // characters long. So it never equals a six-character fixed code such as C99999, and
            // it is unlikely to hit a partner left in the shared worker by another test.
            var cardCode = "C" + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpperInvariant();
            var response = ServerRequests.Send(TransferDataType.NewBusinessPartnerRequest, new NewBusinessPartnerRequest(Partner(cardCode, name)));
            // The reply's Code must be the requested code, so the worker keeps the caller's card
            // code.
            Assert.Equal(cardCode, ServerRequests.Read<NewBusinessPartnerResponse>(response).Code);
            return cardCode;
        }

        [Fact]
        public void ANewBusinessPartnerIsAddedUnderItsCardCode()
        {
            // The first add must succeed, since AddPartner asserts the returned code.
            var cardCode = AddPartner("Northwind Traders");

            // The worker now holds it: adding the same card code again is refused with the DI API's reason.
            var again = ServerRequests.Send(TransferDataType.NewBusinessPartnerRequest, new NewBusinessPartnerRequest(Partner(cardCode, "Northwind Traders")));

            // The duplicate must fail, with the card code quoted in the DI API's message.
            Assert.Equal(ResponseStatus.Error, again.ResponseStatus);
            Assert.Contains(cardCode + "' already exists", again.ErrorMessage);
            // The template GetNewBusinessPartnerRequest answers, filled with a card code, is added as it is.
            var template = (BusinessPartnerTransportObject)ServerRequests.Read<GetNewBusinessPartnerResponse>(ServerRequests.Send(TransferDataType.GetNewBusinessPartnerRequest,
                new GetNewBusinessPartnerRequest(new BusinessPartnerTransportObject { Database = Database }))).TransportObject;
            // Appending "T" gives a code that differs from the one just added; all other fields
            // stay as the template reply filled them.
            template.CardCode = cardCode + "T";
            Assert.Equal(template.CardCode, ServerRequests.Read<NewBusinessPartnerResponse>(ServerRequests.Send(TransferDataType.NewBusinessPartnerRequest, new NewBusinessPartnerRequest(template))).Code);
        }

        [Fact]
        public void AnAddedBusinessPartnerIsUpdated()
        {
            var cardCode = AddPartner("Northwind Traders");
            // Same card code with a changed name, plus a bill-to address, so the update carries
            // both header and address changes.
            var partner = Partner(cardCode, "Northwind Traders Inc.");
            partner.Address.Add(new Address { Name = "Head office", Type = AddressType.BillTo, Street = "1 Main St", City = "Seattle", Country = "US" });

            // Partner updates travel under UpdateCompanyRequest with a BpUpdateRequest body.
            var response = ServerRequests.Send(TransferDataType.UpdateCompanyRequest, new BpUpdateRequest(partner));

            var updated = ServerRequests.Read<UpdateBusinessPartnerResponse>(response);
            Assert.Equal(cardCode, updated.Code);
            Assert.Equal(Database, updated.Database);
            // A partner as the business partner read gives it (its addresses' types, no UDFs to write) is taken by the worker unchanged.
            var read = ServerRequests.Read<BusinessPartnerInformationResponse>(ServerRequests.Send(TransferDataType.BusinessPartnerInformationRequest,
                new BusinessPartnerInformationRequest(Database, "C20000"))).BusinessPartnerTransportObject;
            // The seeded partner C20000 is read, then retargeted at the new card code, so the
            // update writes to the partner this test added rather than to the seed.
            read.CardCode = cardCode;
            read.Contacts.ForEach(x => ((ContactPersonTransportObject)x).BusinessPartner = null); // the reply's $ref back to the partner
            var again = ServerRequests.Send(TransferDataType.UpdateCompanyRequest, new BpUpdateRequest(read));
            // The worker's error message is the assertion message, so a failure shows the DI API's
            // reason.
            Assert.True(again.ResponseStatus == ResponseStatus.Success, again.ErrorMessage);
        }

        [Fact]
        public void UpdatingABusinessPartnerTheCompanyDoesNotHoldGivesTheWorkersFault()
        {
            // C99999 is never added by these tests, so the worker has no record to update.
            var response = ServerRequests.Send(TransferDataType.UpdateCompanyRequest, new BpUpdateRequest(Partner("C99999", "Nobody")));

            Assert.Equal(ResponseStatus.Error, response.ResponseStatus);
            Assert.Contains("no record was read", response.ErrorMessage);
        }

        [Fact]
        public void AnEmailContactIsLinkedToABusinessPartner()
        {
            var cardCode = AddPartner("Fabrikam");
            // The link names the partner just added, so it must succeed.
            var link = new BpLinkRequest(cardCode, Database, "John Roe", "Mr.", "Buyer", Gender.Male, "555-0101", null, "john.roe@fabrikam.example");

            // Links are sent as a list inside MultipleBpLinkRequests; the reply holds one
            // BpLinkResponse per link.
            var response = ServerRequests.Send(TransferDataType.LinkEmailAndContact, new MultipleBpLinkRequests(new List<IBpLinkRequest> { link }));

            var linked = ServerRequests.Read<List<BpLinkResponse>>(response).Single();
            // On failure the link's own Error text is shown.
            Assert.True(linked.Success, linked.Error);
            Assert.Equal(cardCode, linked.CardCode);
            Assert.Equal("john.roe@fabrikam.example", linked.Email);
        }

        [Fact]
        public void LinkingToABusinessPartnerTheCompanyDoesNotHoldIsReportedPerLink()
        {
            var link = new BpLinkRequest("C99999", Database, "John Roe", null, null, Gender.Male, null, null, "john.roe@nowhere.example");

            // The wrapper's status is not checked here; the missing partner is reported inside the
            // link's own result.
            var response = ServerRequests.Send(TransferDataType.LinkEmailAndContact, new MultipleBpLinkRequests(new List<IBpLinkRequest> { link }));

            var linked = ServerRequests.Read<List<BpLinkResponse>>(response).Single();
            Assert.False(linked.Success);
            Assert.Contains("no record was read", linked.Error);
        }

        [Fact]
        public void AContactPersonIsAddedToABusinessPartner()
        {
            var cardCode = AddPartner("Contoso");

            // The partner already has one contact from Partner, so this adds a second one to it.
            var response = ServerRequests.Send(TransferDataType.NewContactPersonRequest, new NewContactRequest(Contact(cardCode, "Max Mustermann", "max@contoso.example")));

            // Only the database is checked; the reply's code is not asserted.
            Assert.Equal(Database, ServerRequests.Read<NewContactResponse>(response).Database);
        }

        [Fact]
        public void AnAddedContactPersonIsUpdated()
        {
            var partner = Partner("C" + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpperInvariant(), "Litware");
            // Contacts are cleared so the contact added next is the partner's only one.
            partner.Contacts.Clear();
            Assert.Equal(ResponseStatus.Success, ServerRequests.Send(TransferDataType.NewBusinessPartnerRequest, new NewBusinessPartnerRequest(partner)).ResponseStatus);
            // The contact is first added without an email; the update below sets it.
            Assert.Equal(ResponseStatus.Success, ServerRequests.Send(TransferDataType.NewContactPersonRequest, new NewContactRequest(Contact(partner.CardCode, "Eva Green", null))).ResponseStatus);
            var contact = Contact(partner.CardCode, "Eva Green", "eva.green@litware.example");

            // The reply of an add carries no contact code: the partner's only contact has the worker's next
            // internal code, the first that the update finds on this partner.
            ResponseWrapper response;
            // Tries contact codes 1, 2, 3 … in turn. Each failed try must be the "not found" error
            // for that exact code, and any other error fails the test at once. Example: if the
            // worker gave the contact code 7, codes 1 to 6 fail as not found and 7 succeeds,
            // ending the loop.
            do
            {
                contact.ContactCode++;
                response = ServerRequests.Send(TransferDataType.UpdateContactPersonRequest, new ContactUpdateRequest(contact));
                Assert.True(response.ResponseStatus == ResponseStatus.Success || response.ErrorMessage.Contains("Could not find contact with id: " + contact.ContactCode), response.ErrorMessage);
            }
            while (response.ResponseStatus != ResponseStatus.Success && contact.ContactCode < 100);

            Assert.Equal(ResponseStatus.Success, response.ResponseStatus);
            // Reaching code 100 without success fails here, showing the last error.
            Assert.True(contact.ContactCode < 100, response.ErrorMessage);
            var reply = ServerRequests.Read<ContactUpdateResponse>(response);
            // The reply's Code is the contact code as text, e.g. 7 gives "7".
            Assert.Equal(contact.ContactCode.ToString(), reply.Code);
            Assert.Equal(Database, reply.Database);
        }

        [Fact]
        public void TheNextNumberOfANumberingSeriesIsRead()
        {
            // Series 2 is the business partner series that the next test lists as "Cust".
            var response = ServerRequests.Send(TransferDataType.NextNumberBasedOnNumberingSeries, new NumberingSeriesNextNumberRequest(Database, 2));

            var next = ServerRequests.Read<NumberingSeriesNextnumberResponse>(response);
            // NextAutoNumber turns the reply into the series' next number as text, which must
            // equal the seeded next number.
            Assert.Equal("C030000", next.NextAutoNumber());
        }

        [Fact]
        public void TheNumberingSeriesOfBusinessPartnersAreListed()
        {
            var response = ServerRequests.Send(TransferDataType.NumberingSeriesForBpType,
                new NumberingSeriesRequest(Database, new List<DocumentType> { DocumentType.BusinessPartner }));

            // One database was requested, so exactly one entry is expected.
            var series = ServerRequests.Read<NumberingSeriesResponse>(response).NumberingSeries.Single();
            Assert.Equal(Database, series.DataBase);
            // The default series for business partners must be series 2.
            Assert.Equal(2, series.DefaultNumberingSeriesForBpType[DocumentType.BusinessPartner]);
            Assert.Contains(series.NumberingSeries, x => x.SeriesNumber == 2 && x.SeriesName == "Cust" && !x.IsManual);
            // The DI user (manager) holds series group 2's permission in full: the worker leaves its series out.
            Assert.DoesNotContain(series.NumberingSeries, x => x.SeriesNumber == 5);
        }

        [Fact]
        public void TheCompanysDiUserPassesTheCredentialTest()
        {
            // The DI user and password of the HANA subscription's company.
            var response = ServerRequests.Send(TransferDataType.TestUserInformation, new TestUserInformationRequest("manager", "secret", Database));

            var result = ServerRequests.Read<TestUserInformationResponse>(response);
            // ToString of the reply is the assertion message, so a failure shows the whole reply.
            Assert.True(result.Sucess, result.ToString());

            // A user the company does not hold (OUSR) gets the DI API's logon error.
            var unknown = ServerRequests.Read<TestUserInformationResponse>(ServerRequests.Send(TransferDataType.TestUserInformation,
                new TestUserInformationRequest("nobody", "secret", Database)));
            Assert.False(unknown.Sucess);
            // The error code is compared as text, exactly as the DI API gives it.
            Assert.Equal("-4008", unknown.ErrorCode);
        }

        [Fact]
        public void ACredentialTestWithoutPasswordGivesTheDiApisLogonError()
        {
            // The same user with an empty password must be refused.
            var response = ServerRequests.Send(TransferDataType.TestUserInformation, new TestUserInformationRequest("manager", string.Empty, Database));

            var result = ServerRequests.Read<TestUserInformationResponse>(response);
            Assert.False(result.Sucess);
            Assert.Equal("-4008", result.ErrorCode);
            // The reply names the database the logon was tried on.
            Assert.Equal(Database, result.ErrorDatabase);
        }
}
}
