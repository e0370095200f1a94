namespace ServerComponent.Worker.Elderix.DiService
{
    using System;
    using System.ServiceModel;
    using System.Xml;
    using Common.Model;
    using ServerComponent.Shared.Model;

    /// <summary>
    /// The WCF client of the DI API worker's IDiService, with the worker's binding (named pipe, no security,
    /// streamed) in code. Each call takes a fresh channel from the factory, so a call that failed while the
    /// worker was starting does not leave the client faulted.
    /// </summary>
    public class DiServiceClient : ClientBase<IDiService>
    {
        public const string Address = "net.pipe://localhost/CRMForOutlookDiService";

        public DiServiceClient()
            : base(CreateBinding(), new EndpointAddress(Address))
        {
        }

        private static NetNamedPipeBinding CreateBinding()
        {
            return new NetNamedPipeBinding(NetNamedPipeSecurityMode.None)
            {
                MaxReceivedMessageSize = 20000000,
                MaxBufferSize = 20000000,
                MaxBufferPoolSize = 20000000,
                TransferMode = TransferMode.Streamed,
                SendTimeout = TimeSpan.FromMinutes(5),
                ReceiveTimeout = TimeSpan.FromMinutes(5),
                ReaderQuotas = new XmlDictionaryReaderQuotas
                {
                    MaxStringContentLength = int.MaxValue,
                    MaxArrayLength = int.MaxValue,
                    MaxBytesPerRead = int.MaxValue,
                    MaxDepth = int.MaxValue,
                    MaxNameTableCharCount = int.MaxValue
                }
            };
        }

        private T Call<T>(Func<IDiService, T> call)
        {
            var channel = ChannelFactory.CreateChannel();
            var communicationObject = (ICommunicationObject)channel;
            try
            {
                var result = call(channel);
                communicationObject.Close();
                return result;
            }
            finally
            {
                if (communicationObject.State != CommunicationState.Closed)
                {
                    communicationObject.Abort();
                }
            }
        }

        private void Call(Action<IDiService> call)
        {
            Call(channel =>
            {
                call(channel);
                return true;
            });
        }

        public string Ping() => Call(c => c.Ping());

        public bool IsReadyForDiCalls() => Call(c => c.IsReadyForDiCalls());

        public void CreateLink(SapConnectionInformation connection, string jsonObject) => Call(c => c.CreateLink(connection, jsonObject));

        public void UpdateContactPerson(SapConnectionInformation connection, string jsonObject) => Call(c => c.UpdateContactPerson(connection, jsonObject));

        public void NewContactPerson(SapConnectionInformation connection, string jsonObject) => Call(c => c.NewContactPerson(connection, jsonObject));

        public void UpdateBusinessPartner(SapConnectionInformation connection, string jsonObject) => Call(c => c.UpdateBusinessPartner(connection, jsonObject));

        public string AddBusinessPartner(SapConnectionInformation connection, string jsonObject) => Call(c => c.AddBusinessPartner(connection, jsonObject));

        public void UpdateUdf(SapConnectionInformation connection, string jsonObject) => Call(c => c.UpdateUdf(connection, jsonObject));

        public string CreateActivity(SapConnectionInformation connection, string jsonObject) => Call(c => c.CreateActivity(connection, jsonObject));

        public void UpdateActivity(SapConnectionInformation connection, string jsonObject) => Call(c => c.UpdateActivity(connection, jsonObject));

        public string NumberingSeriesForBpTypeAsValidValues(SapConnectionInformation connection, string jsonObject) => Call(c => c.NumberingSeriesForBpTypeAsValidValues(connection, jsonObject));

        public void AddNewAbsenceRegistration(SapConnectionInformation connection, string jsonObject) => Call(c => c.AddNewAbsenceRegistration(connection, jsonObject));

        public void UpdateAbsenceRegistration(SapConnectionInformation connection, string jsonObject) => Call(c => c.UpdateAbsenceRegistration(connection, jsonObject));

        public void TestConnection(SapConnectionInformation connection) => Call(c => c.TestConnection(connection));

        public void RecreateMetadata() => Call(c => c.RecreateMetadata());

        public DiApiCallResult CallDiApi(SapConnectionInformation connection, TransferDataType transferDataType, string jsonObject) => Call(c => c.CallDiApi(connection, transferDataType, jsonObject));
    }
}
