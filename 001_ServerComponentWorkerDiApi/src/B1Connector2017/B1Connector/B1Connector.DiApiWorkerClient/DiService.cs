/*
 * Declares the WCF service contract through which callers ask the worker to perform SAP Business
 * One data operations. Besides the Ping, IsReadyForDiCalls and TestConnection operations, each
 * operation takes the target connection details and a JSON string that carries the request data.
 * Operations that return a string send a value back to the caller; void ones return nothing. Only
 * members marked [OperationContract] are exposed by WCF, so a new operation needs both the method
 * and the attribute.
 */
using System.ServiceModel;
using B1Connector.Interface.Model;

namespace B1Connector.DiApiWorkerClient
{
    [ServiceContract]
    public interface IDiService
    {
        /// <summary>
        /// Returns a string without needing connection details, so a caller can use it to check
        /// that the service answers.
        /// </summary>
        [OperationContract]
        string Ping();

        [OperationContract]
        bool IsReadyForDiCalls();

        [OperationContract]
        void CreateLink(SapConnectionInformation connection, string jsonObject);

        [OperationContract]
        void UpdateContactPerson(SapConnectionInformation connection, string jsonObject);

        [OperationContract]
        void NewContactPerson(SapConnectionInformation connection, string jsonObject);

        [OperationContract]
        void UpdateBusinessPartner(SapConnectionInformation connection, string jsonObject);

        [OperationContract]
        string AddBusinessPartner(SapConnectionInformation connection, string jsonObject);

        [OperationContract]
        void UpdateUdf(SapConnectionInformation connection, string jsonObject);

        [OperationContract]
        string CreateNewServiceCall(SapConnectionInformation connection, string jsonObject);
        
        [OperationContract]
        string CreateActivity(SapConnectionInformation connection, string jsonObject);

        [OperationContract]
        void UpdateActivity(SapConnectionInformation connection, string jsonObject);

        [OperationContract]
        void UpdateServiceCall(SapConnectionInformation connection, string jsonObject);

        [OperationContract]
        string CreateNewSalesOpportunity(SapConnectionInformation connection, string jsonObject);

        [OperationContract]
        string UpdateSalesOpportunity(SapConnectionInformation connection, string jsonObject);

        /// <summary>
        /// Unlike the other operations that take a JSON payload, this one returns data to the
        /// caller as a string.
        /// </summary>
        [OperationContract]
        string NumberingSeriesForBpTypeAsValidValues(SapConnectionInformation connection, string jsonObject);

        [OperationContract]
        void AddNewAbsenceRegistration(SapConnectionInformation connection, string jsonObject);

        [OperationContract]
        void UpdateAbsenceRegistration(SapConnectionInformation connection, string jsonObject);

        /// <summary>
        /// Takes only the connection details and returns nothing. Any failure reaches the caller
        /// only as a fault from the call.
        /// </summary>
        [OperationContract]
        void TestConnection(SapConnectionInformation connectionInformation);
    }
}
