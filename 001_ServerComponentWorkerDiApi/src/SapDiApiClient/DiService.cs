/*
 * Implements the IDiService contract that ServiceManager exposes over a named pipe. Each remote
 * call becomes a static DiInstanceController call with the same connection information and JSON
 * request string. Ping and IsReadyForDiCalls let a caller tell whether the process is up and
 * whether startup checks have finished. Results and exceptions come straight back from the DI
 * layer, with no handling here.
 */
using System;
using B1Connector.DiApiWorkerClient.Control;
using B1Connector.Interface.Interface;
using B1Connector.Interface.Model;
using B1Connector.Shared.Control;

namespace B1Connector.DiApiWorkerClient
{
    internal class DiService : IDiService
    {
        /// <summary>
        /// Answers as soon as the host is open, even while startup checks are still running.
        /// </summary>
        public string Ping()
        {
            Console.WriteLine("Got pinged");
            return "Online";
        }

        /// <summary>
        /// The forwarding methods in this class do not read this flag; it only reports whether
        /// DiSetupController finished its startup sequence.
        /// </summary>
        public bool IsReadyForDiCalls()
        {
            return DiSetupController.IsReadyForDiCalls;
        }

        public void CreateLink(SapConnectionInformation connection, string jsonObject)
        {
            DiInstanceController.CreateLink(connection, jsonObject);
        }

        public void UpdateContactPerson(SapConnectionInformation connection, string jsonObject)
        {
            DiInstanceController.UpdateContactPerson(connection, jsonObject);
        }

        /// <summary>
        /// Forwards to NewContactPerson, which calls the connection's AddContact.
        /// </summary>
        public void NewContactPerson(SapConnectionInformation connection, string jsonObject)
        {
            DiInstanceController.NewContactPerson(connection, jsonObject);
        }

        public void UpdateBusinessPartner(SapConnectionInformation connection, string jsonObject)
        {
            DiInstanceController.UpdateBusinessPartner(connection, jsonObject);
        }

        public string AddBusinessPartner(SapConnectionInformation connection, string jsonObject)
        {
            return DiInstanceController.AddBusinessPartner(connection, jsonObject);
        }

        public void UpdateUdf(SapConnectionInformation connection, string jsonObject)
        {
            DiInstanceController.UpdateUdf(connection, jsonObject);
        }

        /// <summary>
        /// Names differ across layers: this reaches AddNewServiceCall. Likewise, CreateActivity and
        /// CreateNewSalesOpportunity reach the AddNew methods.
        /// </summary>
        public string CreateNewServiceCall(SapConnectionInformation connection, string jsonObject)
        {
            return DiInstanceController.AddNewServiceCall(connection, jsonObject);
        }

        public string CreateActivity(SapConnectionInformation connection, string jsonObject)
        {
            return DiInstanceController.AddNewActivity(connection, jsonObject);
        }

        public void UpdateActivity(SapConnectionInformation connection, string jsonObject)
        {
            DiInstanceController.UpdateActivity(connection, jsonObject);
        }

        public void UpdateServiceCall(SapConnectionInformation connection, string jsonObject)
        {
            DiInstanceController.UpdateServiceCall(connection, jsonObject);
        }

        public string CreateNewSalesOpportunity(SapConnectionInformation connection, string jsonObject)
        {
            return DiInstanceController.AddNewSalesOpportunity(connection, jsonObject);
        }

        public string UpdateSalesOpportunity(SapConnectionInformation connection, string jsonObject)
        {
            return DiInstanceController.UpdateSalesOpportunity(connection, jsonObject);
        }

        public string NumberingSeriesForBpTypeAsValidValues(SapConnectionInformation connection, string jsonObject)
        {
            return DiInstanceController.NumberingSeriesForBpTypeAsValidValues(connection, jsonObject);
        }

        public void AddNewAbsenceRegistration(SapConnectionInformation connection, string jsonObject)
        {
            DiInstanceController.AddNewAbsenceRegistration(connection, jsonObject);
        }

        public void UpdateAbsenceRegistration(SapConnectionInformation connection, string jsonObject)
        {
            DiInstanceController.UpdateAbsenceRegistration(connection, jsonObject);
        }

        /// <summary>
        /// Does nothing on server versions 900000 to 902003; see
        /// DiInstanceController.TestConnection.
        /// </summary>
        public void TestConnection(SapConnectionInformation connectionInformation)
        {
            DiInstanceController.TestConnection(connectionInformation);
        }
    }
}
