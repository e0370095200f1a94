using System.CodeDom.Compiler;
using System.ServiceModel;
using System.Threading.Tasks;
using B1Connector.Interface.Model;


namespace B1Outlook.Server.Elderix.DiService
{
    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [ServiceContract(ConfigurationName = "Elderix.DiService.IDiService")]
    public interface IDiService
    {
        [OperationContract(Action = "http://tempuri.org/IDiService/Ping", ReplyAction = "http://tempuri.org/IDiService/PingResponse")]
        string Ping();


        [OperationContract(Action = "http://tempuri.org/IDiService/Ping", ReplyAction = "http://tempuri.org/IDiService/PingResponse")]
        Task<string> PingAsync();


        [OperationContract(Action = "http://tempuri.org/IDiService/IsReadyForDiCalls", ReplyAction = "http://tempuri.org/IDiService/IsReadyForDiCallsResponse")]
        bool IsReadyForDiCalls();


        [OperationContract(Action = "http://tempuri.org/IDiService/IsReadyForDiCalls", ReplyAction = "http://tempuri.org/IDiService/IsReadyForDiCallsResponse")]
        Task<bool> IsReadyForDiCallsAsync();


        [OperationContract(Action = "http://tempuri.org/IDiService/CreateLink", ReplyAction = "http://tempuri.org/IDiService/CreateLinkResponse")]
        void CreateLink(SapConnectionInformation connection, string jsonObject);


        [OperationContract(Action = "http://tempuri.org/IDiService/CreateLink", ReplyAction = "http://tempuri.org/IDiService/CreateLinkResponse")]
        Task CreateLinkAsync(SapConnectionInformation connection, string jsonObject);


        [OperationContract(Action = "http://tempuri.org/IDiService/UpdateContactPerson", ReplyAction = "http://tempuri.org/IDiService/UpdateContactPersonResponse")]
        void UpdateContactPerson(SapConnectionInformation connection, string jsonObject);


        [OperationContract(Action = "http://tempuri.org/IDiService/UpdateContactPerson", ReplyAction = "http://tempuri.org/IDiService/UpdateContactPersonResponse")]
        Task UpdateContactPersonAsync(SapConnectionInformation connection, string jsonObject);


        [OperationContract(Action = "http://tempuri.org/IDiService/NewContactPerson", ReplyAction = "http://tempuri.org/IDiService/NewContactPersonResponse")]
        void NewContactPerson(SapConnectionInformation connection, string jsonObject);


        [OperationContract(Action = "http://tempuri.org/IDiService/NewContactPerson", ReplyAction = "http://tempuri.org/IDiService/NewContactPersonResponse")]
        Task NewContactPersonAsync(SapConnectionInformation connection, string jsonObject);


        [OperationContract(Action = "http://tempuri.org/IDiService/UpdateBusinessPartner", ReplyAction = "http://tempuri.org/IDiService/UpdateBusinessPartnerResponse")]
        void UpdateBusinessPartner(SapConnectionInformation connection, string jsonObject);


        [OperationContract(Action = "http://tempuri.org/IDiService/UpdateBusinessPartner", ReplyAction = "http://tempuri.org/IDiService/UpdateBusinessPartnerResponse")]
        Task UpdateBusinessPartnerAsync(SapConnectionInformation connection, string jsonObject);


        [OperationContract(Action = "http://tempuri.org/IDiService/AddBusinessPartner", ReplyAction = "http://tempuri.org/IDiService/AddBusinessPartnerResponse")]
        string AddBusinessPartner(SapConnectionInformation connection, string jsonObject);


        [OperationContract(Action = "http://tempuri.org/IDiService/AddBusinessPartner", ReplyAction = "http://tempuri.org/IDiService/AddBusinessPartnerResponse")]
        Task<string> AddBusinessPartnerAsync(SapConnectionInformation connection, string jsonObject);

        [OperationContract(Action = "http://tempuri.org/IDiService/UpdateUdf",
            ReplyAction = "http://tempuri.org/IDiService/UpdateUdfResponse")]
        void UpdateUdf(SapConnectionInformation connection, string jsonObject);

        [OperationContract(Action = "http://tempuri.org/IDiService/UpdateUdf",
            ReplyAction = "http://tempuri.org/IDiService/UpdateUdfResponse")]
        Task UpdateUdfAsync(SapConnectionInformation connection, string jsonObject);

        [OperationContract(Action = "http://tempuri.org/IDiService/CreateNewServiceCall", ReplyAction = "http://tempuri.org/IDiService/CreateNewServiceCallResponse")]
        string CreateNewServiceCall(SapConnectionInformation connection, string jsonObject);


        [OperationContract(Action = "http://tempuri.org/IDiService/CreateNewServiceCall", ReplyAction = "http://tempuri.org/IDiService/CreateNewServiceCallResponse")]
        Task<string> CreateNewServiceCallAsync(SapConnectionInformation connection, string jsonObject);


        [OperationContract(Action = "http://tempuri.org/IDiService/CreateActivity", ReplyAction = "http://tempuri.org/IDiService/CreateActivityResponse")]
        string CreateActivity(SapConnectionInformation connection, string jsonObject);


        [OperationContract(Action = "http://tempuri.org/IDiService/CreateActivity", ReplyAction = "http://tempuri.org/IDiService/CreateActivityResponse")]
        Task<string> CreateActivityAsync(SapConnectionInformation connection, string jsonObject);


        [OperationContract(Action = "http://tempuri.org/IDiService/UpdateActivity", ReplyAction = "http://tempuri.org/IDiService/UpdateActivityResponse")]
        void UpdateActivity(SapConnectionInformation connection, string jsonObject);


        [OperationContract(Action = "http://tempuri.org/IDiService/UpdateActivity", ReplyAction = "http://tempuri.org/IDiService/UpdateActivityResponse")]
        Task UpdateActivityAsync(SapConnectionInformation connection, string jsonObject);


        [OperationContract(Action = "http://tempuri.org/IDiService/UpdateServiceCall", ReplyAction = "http://tempuri.org/IDiService/UpdateServiceCallResponse")]
        void UpdateServiceCall(SapConnectionInformation connection, string jsonObject);


        [OperationContract(Action = "http://tempuri.org/IDiService/UpdateServiceCall", ReplyAction = "http://tempuri.org/IDiService/UpdateServiceCallResponse")]
        Task UpdateServiceCallAsync(SapConnectionInformation connection, string jsonObject);


        [OperationContract(Action = "http://tempuri.org/IDiService/CreateNewSalesOpportunity", ReplyAction = "http://tempuri.org/IDiService/CreateNewSalesOpportunityResponse")]
        string CreateNewSalesOpportunity(SapConnectionInformation connection, string jsonObject);


        [OperationContract(Action = "http://tempuri.org/IDiService/CreateNewSalesOpportunity", ReplyAction = "http://tempuri.org/IDiService/CreateNewSalesOpportunityResponse")]
        Task<string> CreateNewSalesOpportunityAsync(SapConnectionInformation connection, string jsonObject);


        [OperationContract(Action = "http://tempuri.org/IDiService/UpdateSalesOpportunity", ReplyAction = "http://tempuri.org/IDiService/UpdateSalesOpportunityResponse")]
        string UpdateSalesOpportunity(SapConnectionInformation connection, string jsonObject);


        [OperationContract(Action = "http://tempuri.org/IDiService/UpdateSalesOpportunity", ReplyAction = "http://tempuri.org/IDiService/UpdateSalesOpportunityResponse")]
        Task<string> UpdateSalesOpportunityAsync(SapConnectionInformation connection, string jsonObject);


        [OperationContract(Action = "http://tempuri.org/IDiService/NumberingSeriesForBpTypeAsValidValues", ReplyAction = "http://tempuri.org/IDiService/NumberingSeriesForBpTypeAsValidValuesResponse")]
        string NumberingSeriesForBpTypeAsValidValues(SapConnectionInformation connection, string jsonObject);


        [OperationContract(Action = "http://tempuri.org/IDiService/NumberingSeriesForBpTypeAsValidValues", ReplyAction = "http://tempuri.org/IDiService/NumberingSeriesForBpTypeAsValidValuesResponse")]
        Task<string> NumberingSeriesForBpTypeAsValidValuesAsync(SapConnectionInformation connection, string jsonObject);


        [OperationContract(Action = "http://tempuri.org/IDiService/AddNewAbsenceRegistration", ReplyAction = "http://tempuri.org/IDiService/AddNewAbsenceRegistrationResponse")]
        void AddNewAbsenceRegistration(SapConnectionInformation connection, string jsonObject);


        [OperationContract(Action = "http://tempuri.org/IDiService/AddNewAbsenceRegistration", ReplyAction = "http://tempuri.org/IDiService/AddNewAbsenceRegistrationResponse")]
        Task AddNewAbsenceRegistrationAsync(SapConnectionInformation connection, string jsonObject);


        [OperationContract(Action = "http://tempuri.org/IDiService/UpdateAbsenceRegistration", ReplyAction = "http://tempuri.org/IDiService/UpdateAbsenceRegistrationResponse")]
        void UpdateAbsenceRegistration(SapConnectionInformation connection, string jsonObject);


        [OperationContract(Action = "http://tempuri.org/IDiService/UpdateAbsenceRegistration", ReplyAction = "http://tempuri.org/IDiService/UpdateAbsenceRegistrationResponse")]
        Task UpdateAbsenceRegistrationAsync(SapConnectionInformation connection, string jsonObject);


        [OperationContract(Action = "http://tempuri.org/IDiService/TestConnection", ReplyAction = "http://tempuri.org/IDiService/TestConnectionResponse")]
        void TestConnection(SapConnectionInformation connectionInformation);


        [OperationContract(Action = "http://tempuri.org/IDiService/TestConnection", ReplyAction = "http://tempuri.org/IDiService/TestConnectionResponse")]
        Task TestConnectionAsync(SapConnectionInformation connectionInformation);
    }
}
