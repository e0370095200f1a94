/*
 * Hosts DiService on a local named pipe so that other processes on the same machine can call the
 * IDiService contract. OpenAll builds the address from localhost and the service name and hands it
 * to OpenHost. OpenHost sets up the binding and its size limits, timeouts and reader quotas, plus
 * the metadata and debug behaviors. All endpoints and behaviors are added before host.Open() is
 * called.
 */
using System.ServiceModel;
using System.ServiceModel.Description;
using ServerComponent.Shared.Control;
using ServerComponent.Shared.Interface;
using System;
using System.ServiceModel.Channels;
using System.Xml;

namespace ServerComponent.Worker.DiApi
{
    public class ServiceManager
    {
        public void OpenAll()
        {
            var adr = @"localhost";
            OpenHost(typeof(DiService), typeof(IDiService), string.Format(@"{0}/CRMForOutlookDiService", adr));

            Console.WriteLine(@"Pipe binding online!");
        }

        /// <summary>
        /// Setup service host.
        /// </summary>
        private void OpenHost(Type type, Type implementedContract, string binding)
        {
            // The service type is passed rather than an instance, so WCF creates the DiService
            // objects itself.
            var host = new ServiceHost(type);

            // Messages and buffers are capped at 20,000,000 bytes. Streamed transfer and
            // five-minute send and receive timeouts apply to every call on this endpoint.
            var netTcpBinding = new NetNamedPipeBinding(NetNamedPipeSecurityMode.None)
            {
                MaxReceivedMessageSize = 20000000,
                MaxBufferSize = 20000000,
                MaxBufferPoolSize = 20000000,
                TransferMode = TransferMode.Streamed,
                SendTimeout = TimeSpan.FromMinutes(5),
                ReceiveTimeout = TimeSpan.FromMinutes(5),

            };

            // Reader quotas are raised to Int32.MaxValue so long strings, such as JSON payloads,
            // are limited only by the 20,000,000-byte message size.
            var wcfReaderQuotas = new XmlDictionaryReaderQuotas();
            wcfReaderQuotas.MaxStringContentLength = Int32.MaxValue;
            wcfReaderQuotas.MaxArrayLength = Int32.MaxValue;
            wcfReaderQuotas.MaxBytesPerRead = Int32.MaxValue;
            wcfReaderQuotas.MaxDepth = Int32.MaxValue;
            wcfReaderQuotas.MaxNameTableCharCount = Int32.MaxValue;
            netTcpBinding.ReaderQuotas = wcfReaderQuotas;

            var endPoint = host.AddServiceEndpoint(implementedContract, netTcpBinding, @"net.pipe://" + binding);
            endPoint.Name = @"PIPE";

            // An existing behavior is reused because the Behaviors collection is keyed by type,
            // and adding a second ServiceMetadataBehavior would throw.
            var metaBehavior = host.Description.Behaviors.Find<ServiceMetadataBehavior>();

            if (metaBehavior == null)
            {
                metaBehavior = new ServiceMetadataBehavior();

                // You should `metadataBehavior.HttpGetUrl= "http://YourDomain/YourService/mex"`. 
                // Here since we will not use SvcutilEx or any other tool, I am not specifying any mex url.
                host.Description.Behaviors.Add(metaBehavior);
            }

            var debugBehavior = host.Description.Behaviors.Find<ServiceDebugBehavior>();

            if (debugBehavior == null)
            {
                debugBehavior = new ServiceDebugBehavior();
                host.Description.Behaviors.Add(debugBehavior);
            }

            // Exception details go to clients inside faults, including for exceptions that
            // DiService does not convert itself.
            debugBehavior.IncludeExceptionDetailInFaults = true;

            host.Open();
        }
    }
}
