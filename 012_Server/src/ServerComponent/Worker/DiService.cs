namespace ServerComponent.Worker.Elderix.DiService {
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="Elderix.DiService.IDiService")]
    public interface IDiService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDiService/Ping", ReplyAction="http://tempuri.org/IDiService/PingResponse")]
        string Ping();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDiService/Ping", ReplyAction="http://tempuri.org/IDiService/PingResponse")]
        System.Threading.Tasks.Task<string> PingAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDiService/IsReadyForDiCalls", ReplyAction="http://tempuri.org/IDiService/IsReadyForDiCallsResponse")]
        bool IsReadyForDiCalls();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDiService/IsReadyForDiCalls", ReplyAction="http://tempuri.org/IDiService/IsReadyForDiCallsResponse")]
        System.Threading.Tasks.Task<bool> IsReadyForDiCallsAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDiService/CreateLink", ReplyAction="http://tempuri.org/IDiService/CreateLinkResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(ServerComponent.Shared.Model.Faults.DiConnectionFault), Action="http://tempuri.org/IDiService/CreateLinkDiConnectionFaultFault", Name="DiConnectionFault", Namespace="http://schemas.datacontract.org/2004/07/ServerComponent.Shared.Model.Fa" +
            "ults")]
        [System.ServiceModel.FaultContractAttribute(typeof(ServerComponent.Shared.Model.Faults.DiApiWorkerFault), Action="http://tempuri.org/IDiService/CreateLinkDiApiWorkerFaultFault", Name="DiApiWorkerFault", Namespace="http://schemas.datacontract.org/2004/07/ServerComponent.Shared.Model.Fa" +
            "ults")]
        void CreateLink(ServerComponent.Shared.Model.SapConnectionInformation connection, string jsonObject);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDiService/CreateLink", ReplyAction="http://tempuri.org/IDiService/CreateLinkResponse")]
        System.Threading.Tasks.Task CreateLinkAsync(ServerComponent.Shared.Model.SapConnectionInformation connection, string jsonObject);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDiService/UpdateContactPerson", ReplyAction="http://tempuri.org/IDiService/UpdateContactPersonResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(ServerComponent.Shared.Model.Faults.DiConnectionFault), Action="http://tempuri.org/IDiService/UpdateContactPersonDiConnectionFaultFault", Name="DiConnectionFault", Namespace="http://schemas.datacontract.org/2004/07/ServerComponent.Shared.Model.Fa" +
            "ults")]
        [System.ServiceModel.FaultContractAttribute(typeof(ServerComponent.Shared.Model.Faults.DiApiWorkerFault), Action="http://tempuri.org/IDiService/UpdateContactPersonDiApiWorkerFaultFault", Name="DiApiWorkerFault", Namespace="http://schemas.datacontract.org/2004/07/ServerComponent.Sh" +
            "ared.Model.Faults")]
        void UpdateContactPerson(ServerComponent.Shared.Model.SapConnectionInformation connection, string jsonObject);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDiService/UpdateContactPerson", ReplyAction="http://tempuri.org/IDiService/UpdateContactPersonResponse")]
        System.Threading.Tasks.Task UpdateContactPersonAsync(ServerComponent.Shared.Model.SapConnectionInformation connection, string jsonObject);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDiService/NewContactPerson", ReplyAction="http://tempuri.org/IDiService/NewContactPersonResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(ServerComponent.Shared.Model.Faults.DiConnectionFault), Action="http://tempuri.org/IDiService/NewContactPersonDiConnectionFaultFault", Name="DiConnectionFault", Namespace="http://schemas.datacontract.org/2004/07/ServerComponent.Shared.Model.F" +
            "aults")]
        [System.ServiceModel.FaultContractAttribute(typeof(ServerComponent.Shared.Model.Faults.DiApiWorkerFault), Action="http://tempuri.org/IDiService/NewContactPersonDiApiWorkerFaultFault", Name="DiApiWorkerFault", Namespace="http://schemas.datacontract.org/2004/07/ServerComponent.Sha" +
            "red.Model.Faults")]
        void NewContactPerson(ServerComponent.Shared.Model.SapConnectionInformation connection, string jsonObject);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDiService/NewContactPerson", ReplyAction="http://tempuri.org/IDiService/NewContactPersonResponse")]
        System.Threading.Tasks.Task NewContactPersonAsync(ServerComponent.Shared.Model.SapConnectionInformation connection, string jsonObject);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDiService/UpdateBusinessPartner", ReplyAction="http://tempuri.org/IDiService/UpdateBusinessPartnerResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(ServerComponent.Shared.Model.Faults.DiConnectionFault), Action="http://tempuri.org/IDiService/UpdateBusinessPartnerDiConnectionFaultFault", Name="DiConnectionFault", Namespace="http://schemas.datacontract.org/2004/07/ServerComponent.Sh" +
            "ared.Model.Faults")]
        [System.ServiceModel.FaultContractAttribute(typeof(ServerComponent.Shared.Model.Faults.DiApiWorkerFault), Action="http://tempuri.org/IDiService/UpdateBusinessPartnerDiApiWorkerFaultFault", Name="DiApiWorkerFault", Namespace="http://schemas.datacontract.org/2004/07/ServerCompone" +
            "nt.Shared.Model.Faults")]
        void UpdateBusinessPartner(ServerComponent.Shared.Model.SapConnectionInformation connection, string jsonObject);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDiService/UpdateBusinessPartner", ReplyAction="http://tempuri.org/IDiService/UpdateBusinessPartnerResponse")]
        System.Threading.Tasks.Task UpdateBusinessPartnerAsync(ServerComponent.Shared.Model.SapConnectionInformation connection, string jsonObject);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDiService/AddBusinessPartner", ReplyAction="http://tempuri.org/IDiService/AddBusinessPartnerResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(ServerComponent.Shared.Model.Faults.DiConnectionFault), Action="http://tempuri.org/IDiService/AddBusinessPartnerDiConnectionFaultFault", Name="DiConnectionFault", Namespace="http://schemas.datacontract.org/2004/07/ServerComponent.Sh" +
            "ared.Model.Faults")]
        [System.ServiceModel.FaultContractAttribute(typeof(ServerComponent.Shared.Model.Faults.DiApiWorkerFault), Action="http://tempuri.org/IDiService/AddBusinessPartnerDiApiWorkerFaultFault", Name="DiApiWorkerFault", Namespace="http://schemas.datacontract.org/2004/07/ServerCompone" +
            "nt.Shared.Model.Faults")]
        string AddBusinessPartner(ServerComponent.Shared.Model.SapConnectionInformation connection, string jsonObject);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDiService/AddBusinessPartner", ReplyAction="http://tempuri.org/IDiService/AddBusinessPartnerResponse")]
        System.Threading.Tasks.Task<string> AddBusinessPartnerAsync(ServerComponent.Shared.Model.SapConnectionInformation connection, string jsonObject);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDiService/UpdateUdf", ReplyAction="http://tempuri.org/IDiService/UpdateUdfResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(ServerComponent.Shared.Model.Faults.DiConnectionFault), Action="http://tempuri.org/IDiService/UpdateUdfDiConnectionFaultFault", Name="DiConnectionFault", Namespace="http://schemas.datacontract.org/2004/07/ServerComponent.Shar" +
            "ed.Model.Faults")]
        [System.ServiceModel.FaultContractAttribute(typeof(ServerComponent.Shared.Model.Faults.DiApiWorkerFault), Action="http://tempuri.org/IDiService/UpdateUdfDiApiWorkerFaultFault", Name="DiApiWorkerFault", Namespace="http://schemas.datacontract.org/2004/07/ServerComponent.Share" +
            "d.Model.Faults")]
        void UpdateUdf(ServerComponent.Shared.Model.SapConnectionInformation connection, string jsonObject);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDiService/UpdateUdf", ReplyAction="http://tempuri.org/IDiService/UpdateUdfResponse")]
        System.Threading.Tasks.Task UpdateUdfAsync(ServerComponent.Shared.Model.SapConnectionInformation connection, string jsonObject);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDiService/CreateActivity", ReplyAction="http://tempuri.org/IDiService/CreateActivityResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(ServerComponent.Shared.Model.Faults.DiConnectionFault), Action="http://tempuri.org/IDiService/CreateActivityDiConnectionFaultFault", Name="DiConnectionFault", Namespace="http://schemas.datacontract.org/2004/07/ServerCompone" +
            "nt.Shared.Model.Faults")]
        [System.ServiceModel.FaultContractAttribute(typeof(ServerComponent.Shared.Model.Faults.DiApiWorkerFault), Action="http://tempuri.org/IDiService/CreateActivityDiApiWorkerFaultFault", Name="DiApiWorkerFault", Namespace="http://schemas.datacontract.org/2004/07/ServerComponent.S" +
            "hared.Model.Faults")]
        string CreateActivity(ServerComponent.Shared.Model.SapConnectionInformation connection, string jsonObject);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDiService/CreateActivity", ReplyAction="http://tempuri.org/IDiService/CreateActivityResponse")]
        System.Threading.Tasks.Task<string> CreateActivityAsync(ServerComponent.Shared.Model.SapConnectionInformation connection, string jsonObject);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDiService/UpdateActivity", ReplyAction="http://tempuri.org/IDiService/UpdateActivityResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(ServerComponent.Shared.Model.Faults.DiConnectionFault), Action="http://tempuri.org/IDiService/UpdateActivityDiConnectionFaultFault", Name="DiConnectionFault", Namespace="http://schemas.datacontract.org/2004/07/ServerCompone" +
            "nt.Shared.Model.Faults")]
        [System.ServiceModel.FaultContractAttribute(typeof(ServerComponent.Shared.Model.Faults.DiApiWorkerFault), Action="http://tempuri.org/IDiService/UpdateActivityDiApiWorkerFaultFault", Name="DiApiWorkerFault", Namespace="http://schemas.datacontract.org/2004/07/ServerComponent.S" +
            "hared.Model.Faults")]
        void UpdateActivity(ServerComponent.Shared.Model.SapConnectionInformation connection, string jsonObject);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDiService/UpdateActivity", ReplyAction="http://tempuri.org/IDiService/UpdateActivityResponse")]
        System.Threading.Tasks.Task UpdateActivityAsync(ServerComponent.Shared.Model.SapConnectionInformation connection, string jsonObject);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDiService/NumberingSeriesForBpTypeAsValidValues", ReplyAction="http://tempuri.org/IDiService/NumberingSeriesForBpTypeAsValidValuesResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(ServerComponent.Shared.Model.Faults.DiConnectionFault), Action="http://tempuri.org/IDiService/NumberingSeriesForBpTypeAsValidValuesDiConnectionFaultF" +
            "ault", Name="DiConnectionFault", Namespace="http://schemas.datacontract.org/2004/07/ServerComponent.Shared.Model.Faults")]
        [System.ServiceModel.FaultContractAttribute(typeof(ServerComponent.Shared.Model.Faults.DiApiWorkerFault), Action="http://tempuri.org/IDiService/NumberingSeriesForBpTypeAsValidValuesDiApiWorkerFaul" +
            "tFault", Name="DiApiWorkerFault", Namespace="http://schemas.datacontract.org/2004/07/ServerComponent.Shared.Model.Faults")]
        string NumberingSeriesForBpTypeAsValidValues(ServerComponent.Shared.Model.SapConnectionInformation connection, string jsonObject);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDiService/NumberingSeriesForBpTypeAsValidValues", ReplyAction="http://tempuri.org/IDiService/NumberingSeriesForBpTypeAsValidValuesResponse")]
        System.Threading.Tasks.Task<string> NumberingSeriesForBpTypeAsValidValuesAsync(ServerComponent.Shared.Model.SapConnectionInformation connection, string jsonObject);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDiService/AddNewAbsenceRegistration", ReplyAction="http://tempuri.org/IDiService/AddNewAbsenceRegistrationResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(ServerComponent.Shared.Model.Faults.DiConnectionFault), Action="http://tempuri.org/IDiService/AddNewAbsenceRegistrationDiConnectionFaultFault", Name="DiConnectionFault", Namespace="http://schemas.datacontract.org/2004/07/ServerCompone" +
            "nt.Shared.Model.Faults")]
        [System.ServiceModel.FaultContractAttribute(typeof(ServerComponent.Shared.Model.Faults.DiApiWorkerFault), Action="http://tempuri.org/IDiService/AddNewAbsenceRegistrationDiApiWorkerFaultFault", Name="DiApiWorkerFault", Namespace="http://schemas.datacontract.org/2004/07/ServerComponent.S" +
            "hared.Model.Faults")]
        void AddNewAbsenceRegistration(ServerComponent.Shared.Model.SapConnectionInformation connection, string jsonObject);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDiService/AddNewAbsenceRegistration", ReplyAction="http://tempuri.org/IDiService/AddNewAbsenceRegistrationResponse")]
        System.Threading.Tasks.Task AddNewAbsenceRegistrationAsync(ServerComponent.Shared.Model.SapConnectionInformation connection, string jsonObject);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDiService/UpdateAbsenceRegistration", ReplyAction="http://tempuri.org/IDiService/UpdateAbsenceRegistrationResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(ServerComponent.Shared.Model.Faults.DiConnectionFault), Action="http://tempuri.org/IDiService/UpdateAbsenceRegistrationDiConnectionFaultFault", Name="DiConnectionFault", Namespace="http://schemas.datacontract.org/2004/07/ServerCompone" +
            "nt.Shared.Model.Faults")]
        [System.ServiceModel.FaultContractAttribute(typeof(ServerComponent.Shared.Model.Faults.DiApiWorkerFault), Action="http://tempuri.org/IDiService/UpdateAbsenceRegistrationDiApiWorkerFaultFault", Name="DiApiWorkerFault", Namespace="http://schemas.datacontract.org/2004/07/ServerComponent.S" +
            "hared.Model.Faults")]
        void UpdateAbsenceRegistration(ServerComponent.Shared.Model.SapConnectionInformation connection, string jsonObject);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDiService/UpdateAbsenceRegistration", ReplyAction="http://tempuri.org/IDiService/UpdateAbsenceRegistrationResponse")]
        System.Threading.Tasks.Task UpdateAbsenceRegistrationAsync(ServerComponent.Shared.Model.SapConnectionInformation connection, string jsonObject);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDiService/TestConnection", ReplyAction="http://tempuri.org/IDiService/TestConnectionResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(ServerComponent.Shared.Model.Faults.DiConnectionFault), Action="http://tempuri.org/IDiService/TestConnectionDiConnectionFaultFault", Name="DiConnectionFault", Namespace="http://schemas.datacontract.org/2004/07/ServerComponent" +
            ".Shared.Model.Faults")]
        [System.ServiceModel.FaultContractAttribute(typeof(ServerComponent.Shared.Model.Faults.MetadataFault), Action="http://tempuri.org/IDiService/TestConnectionMetadataFaultFault", Name="MetadataFault", Namespace="http://schemas.datacontract.org/2004/07/ServerComponent.Shar" +
            "ed.Model.Faults")]
        [System.ServiceModel.FaultContractAttribute(typeof(ServerComponent.Shared.Model.Faults.DiApiWorkerFault), Action="http://tempuri.org/IDiService/TestConnectionDiApiWorkerFaultFault", Name="DiApiWorkerFault", Namespace="http://schemas.datacontract.org/2004/07/ServerComponent.Share" +
            "d.Model.Faults")]
        void TestConnection(ServerComponent.Shared.Model.SapConnectionInformation connection);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDiService/TestConnection", ReplyAction="http://tempuri.org/IDiService/TestConnectionResponse")]
        System.Threading.Tasks.Task TestConnectionAsync(ServerComponent.Shared.Model.SapConnectionInformation connection);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDiService/RecreateMetadata", ReplyAction="http://tempuri.org/IDiService/RecreateMetadataResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(ServerComponent.Shared.Model.Faults.DiConnectionFault), Action="http://tempuri.org/IDiService/RecreateMetadataDiConnectionFaultFault", Name="DiConnectionFault", Namespace="http://schemas.datacontract.org/2004/07/ServerC" +
            "omponent.Shared.Model.Faults")]
        [System.ServiceModel.FaultContractAttribute(typeof(ServerComponent.Shared.Model.Faults.MetadataFault), Action="http://tempuri.org/IDiService/RecreateMetadataMetadataFaultFault", Name="MetadataFault", Namespace="http://schemas.datacontract.org/2004/07/ServerComponent.Sh" +
            "ared.Model.Faults")]
        [System.ServiceModel.FaultContractAttribute(typeof(ServerComponent.Shared.Model.Faults.DiApiWorkerFault), Action="http://tempuri.org/IDiService/RecreateMetadataDiApiWorkerFaultFault", Name="DiApiWorkerFault", Namespace="http://schemas.datacontract.org/2004/07/ServerCompon" +
            "ent.Shared.Model.Faults")]
        void RecreateMetadata();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDiService/RecreateMetadata", ReplyAction="http://tempuri.org/IDiService/RecreateMetadataResponse")]
        System.Threading.Tasks.Task RecreateMetadataAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDiService/CallDiApi", ReplyAction="http://tempuri.org/IDiService/CallDiApiResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(ServerComponent.Shared.Model.Faults.DiConnectionFault), Action="http://tempuri.org/IDiService/CallDiApiDiConnectionFaultFault", Name="DiConnectionFault", Namespace="http://schemas.datacontract.org/2004/07/ServerC" +
            "omponent.Shared.Model.Faults")]
        [System.ServiceModel.FaultContractAttribute(typeof(ServerComponent.Shared.Model.Faults.DiApiWorkerFault), Action="http://tempuri.org/IDiService/CallDiApiDiApiWorkerFaultFault", Name="DiApiWorkerFault", Namespace="http://schemas.datacontract.org/2004/07/ServerComponent.Sh" +
            "ared.Model.Faults")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ServerComponent.Shared.Model.SapConnectionInformation))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ServerComponent.Shared.Model.FactoryType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ServerComponent.Shared.Model.Faults.DiConnectionFault))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ServerComponent.Shared.Model.Faults.DiApiWorkerFault))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ServerComponent.Shared.Model.Faults.MetadataFault))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Common.Model.TransferDataType))]
        Common.Model.DiApiCallResult CallDiApi(ServerComponent.Shared.Model.SapConnectionInformation connection, Common.Model.TransferDataType transferDataType, string jsonObject);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDiService/CallDiApi", ReplyAction="http://tempuri.org/IDiService/CallDiApiResponse")]
        System.Threading.Tasks.Task<Common.Model.DiApiCallResult> CallDiApiAsync(ServerComponent.Shared.Model.SapConnectionInformation connection, Common.Model.TransferDataType transferDataType, string jsonObject);
    }
}
