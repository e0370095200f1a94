/*
 * Defines the worker's WCF service contract. It covers a Ping, per-entity operations for links,
 * contacts, business partners, UDFs, activities, numbering series and absence registrations, a
 * connection test, metadata recreation, a general CallDiApi dispatch and a readiness check. Most
 * operations receive SAP connection information together with a JSON payload string. Their
 * declared faults are DiConnectionFault and DiApiWorkerFault, with MetadataFault added on
 * TestConnection and RecreateMetadata; Ping and IsReadyForDiCalls declare no faults.
 */
using System.ServiceModel;
using Common.Model;
using ServerComponent.Shared.Model;
using ServerComponent.Shared.Model.Faults;

namespace ServerComponent.Worker.DiApi
{
    /// <summary>
    /// ServiceContract together with OperationContract on each member makes these operations
    /// callable by WCF clients.
    /// </summary>
    [ServiceContract]
    public interface IDiService
    {
        // When updating the service interface always remember to update the Client as well!

        [OperationContract]
        string Ping();

        /// <summary>
        /// Each FaultContract lets the service send that fault type to the client as a typed
        /// FaultException.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(DiConnectionFault))]
        [FaultContract(typeof(DiApiWorkerFault))]
        void CreateLink(SapConnectionInformation connection, string jsonObject);

        [OperationContract]
        [FaultContract(typeof(DiConnectionFault))]
        [FaultContract(typeof(DiApiWorkerFault))]
        void UpdateContactPerson(SapConnectionInformation connection, string jsonObject);

        [OperationContract]
        [FaultContract(typeof(DiConnectionFault))]
        [FaultContract(typeof(DiApiWorkerFault))]
        void NewContactPerson(SapConnectionInformation connection, string jsonObject);

        [OperationContract]
        [FaultContract(typeof(DiConnectionFault))]
        [FaultContract(typeof(DiApiWorkerFault))]
        void UpdateBusinessPartner(SapConnectionInformation connection, string jsonObject);

        [OperationContract]
        [FaultContract(typeof(DiConnectionFault))]
        [FaultContract(typeof(DiApiWorkerFault))]
        string AddBusinessPartner(SapConnectionInformation connection, string jsonObject);

        [OperationContract]
        [FaultContract(typeof(DiConnectionFault))]
        [FaultContract(typeof(DiApiWorkerFault))]
        void UpdateUdf(SapConnectionInformation connection, string jsonObject);

        [OperationContract]
        [FaultContract(typeof(DiConnectionFault))]
        [FaultContract(typeof(DiApiWorkerFault))]
        string CreateActivity(SapConnectionInformation connection, string jsonObject);

        [OperationContract]
        [FaultContract(typeof(DiConnectionFault))]
        [FaultContract(typeof(DiApiWorkerFault))]
        void UpdateActivity(SapConnectionInformation connection, string jsonObject);

        [OperationContract]
        [FaultContract(typeof(DiConnectionFault))]
        [FaultContract(typeof(DiApiWorkerFault))]
        string NumberingSeriesForBpTypeAsValidValues(SapConnectionInformation connection, string jsonObject);

        [OperationContract]
        [FaultContract(typeof(DiConnectionFault))]
        [FaultContract(typeof(DiApiWorkerFault))]
        void AddNewAbsenceRegistration(SapConnectionInformation connection, string jsonObject);

        [OperationContract]
        [FaultContract(typeof(DiConnectionFault))]
        [FaultContract(typeof(DiApiWorkerFault))]
        void UpdateAbsenceRegistration(SapConnectionInformation connection, string jsonObject);

        /// <summary>
        /// Takes only connection information, with no JSON payload.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(DiConnectionFault))]
        [FaultContract(typeof(MetadataFault))]
        [FaultContract(typeof(DiApiWorkerFault))]
        void TestConnection(SapConnectionInformation connection);

        /// <summary>
        /// Takes no connection or payload argument, unlike the other operations that reach SAP.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(DiConnectionFault))]
        [FaultContract(typeof(MetadataFault))]
        [FaultContract(typeof(DiApiWorkerFault))]
        void RecreateMetadata();

        /// <summary>
        /// This function is much more flexible than the legacy functions AddDocument and UpdateUdf.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(DiConnectionFault))]
        [FaultContract(typeof(DiApiWorkerFault))]
        DiApiCallResult CallDiApi(SapConnectionInformation connection, Common.Model.TransferDataType transferDataType, string jsonObject);


        /// <summary>
        /// Returns a plain boolean and declares no fault contract.
        /// </summary>
        [OperationContract]
        bool IsReadyForDiCalls();
    }
}
