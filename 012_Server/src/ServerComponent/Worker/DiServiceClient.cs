namespace ServerComponent.Worker.Elderix.DiService
{
    using System;
    using System.IO;
    using System.ServiceModel;
    using System.Threading.Tasks;
    using System.Xml;
    using Common.Model;
    using ServerComponent.Shared.Model;

    /// <summary>
    /// The WCF client of the DI API worker's IDiService, with the worker's binding (named pipe, no security,
    /// streamed) in code. Each call takes a fresh channel from a fresh factory, so a call that failed while the
    /// worker was starting does not leave the client faulted.
    /// </summary>
    public class DiServiceClient : ClientBase<IDiService>
    {
        public const string Address = "net.pipe://localhost/CRMForOutlookDiService";

        // The DI API takes one call at a time; under Mono a second connection to the worker's pipe meanwhile is reset.
        private static readonly object OneCallAtATime = new object();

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
                OpenTimeout = TimeSpan.FromSeconds(10),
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

        private T Call<T>(Func<IDiService, T> call, bool withinOpenTimeout = false)
        {
            lock (OneCallAtATime)
            {
                try
                {
                    return CallOnce(call, withinOpenTimeout);
                }
                catch (IOException exception) when (exception.StackTrace.Contains("CreateClient"))
                {
                    // Under Mono the worker's pipe now and then resets a new connection before it has read the
                    // request (in the connection's preamble): the request did not reach the worker, so send it again.
                    return CallOnce(call, withinOpenTimeout);
                }
            }
        }

        private T CallOnce<T>(Func<IDiService, T> call, bool withinOpenTimeout)
        {
            // A factory per call: under Mono, aborting a channel also disposes its factory.
            var factory = new ChannelFactory<IDiService>(Endpoint.Binding, Endpoint.Address);
            var channel = factory.CreateChannel();
            var communicationObject = (ICommunicationObject)channel;
            try
            {
                T result;
                if (withinOpenTimeout)
                {
                    // Mono's pipe client waits for the pipe without a time limit.
                    var task = Task.Run(() => call(channel));
                    if (Task.WaitAny(new Task[] { task }, Endpoint.Binding.OpenTimeout) < 0)
                    {
                        communicationObject.Abort();
                        factory.Abort();
                        throw new EndpointNotFoundException("No DI worker answered on " + Address);
                    }

                    result = task.GetAwaiter().GetResult();
                }
                else
                {
                    result = call(channel);
                }

                return result;
            }
            finally
            {
                // Closed, not aborted, also after a fault: under Mono an aborted pipe can reset the worker's next one.
                Release(communicationObject);
                Release(factory);
            }
        }

        private static void Release(ICommunicationObject communicationObject)
        {
            try
            {
                if (communicationObject.State == CommunicationState.Opened)
                {
                    communicationObject.Close();
                    return;
                }
            }
            catch (CommunicationException)
            {
            }
            catch (TimeoutException)
            {
            }

            communicationObject.Abort();
        }

        private void Call(Action<IDiService> call)
        {
            Call(channel =>
            {
                call(channel);
                return true;
            });
        }

        public string Ping() => Call(c => c.Ping(), true);

        public bool IsReadyForDiCalls() => Call(c => c.IsReadyForDiCalls(), true);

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
