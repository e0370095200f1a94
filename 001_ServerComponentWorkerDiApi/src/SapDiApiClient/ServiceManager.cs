/*
 * Hosts DiService over WCF on a local named pipe so other processes on the machine can call the DI
 * worker. OpenAll builds the address and OpenHost configures the binding, reader quotas and
 * behaviours before opening the host. Calls can arrive as soon as Open returns, which Program
 * reaches before startup checks finish.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Xml;
using B1Connector.Interface.Interface;

namespace B1Connector.DiApiWorkerClient
{
    public class ServiceManager
    {
        public void OpenAll()
        {
            var ipAddress = "localhost";

            //Initialize the named pipe host
            OpenHost(typeof(DiService), typeof(IDiService), $"{ipAddress}/CRMForOutlookDiService");


            Console.WriteLine("Pipe binding online!");
        }

        private void OpenHost(Type type, Type implementedContract, string binding)
        {
            // The host is kept only in this local; nothing here closes it, and it serves until the
            // process exits.
            var myServiceHost = new ServiceHost(type);

            //enable quite big messages
            var pipeBinding = new NetNamedPipeBinding(NetNamedPipeSecurityMode.None)
            {
                MaxReceivedMessageSize = 20000000,
                MaxBufferSize = 20000000,
                MaxBufferPoolSize = 20000000,
                TransferMode = TransferMode.Streamed,
                SendTimeout = TimeSpan.FromMinutes(5),
                ReceiveTimeout = TimeSpan.FromMinutes(5)
            };

            //enable quite big messages
            var quotas = new XmlDictionaryReaderQuotas
            {
                MaxStringContentLength = int.MaxValue,
                MaxArrayLength = int.MaxValue,
                MaxBytesPerRead = int.MaxValue,
                MaxDepth = int.MaxValue,
                MaxNameTableCharCount = int.MaxValue
            };

            // Message, buffer and pool limits are 20,000,000 bytes, with streamed transfer and
            // five-minute timeouts. These quotas raise the XML reader limits to int.MaxValue so
            // large request strings are not rejected by them.
            pipeBinding.ReaderQuotas = quotas;

            var endpoint = myServiceHost.AddServiceEndpoint(implementedContract, pipeBinding, "net.pipe://" + binding);

            endpoint.Name = "PIPE";

            // Metadata and debug behaviours are reused if the host already carries them, otherwise
            // they are added.
            ServiceMetadataBehavior metaDataBehavior = myServiceHost.Description.Behaviors.Find<ServiceMetadataBehavior>();

            if (metaDataBehavior == null)
            {
                metaDataBehavior = new ServiceMetadataBehavior();
                myServiceHost.Description.Behaviors.Add(metaDataBehavior);
            }
            ServiceDebugBehavior debugbehavior = myServiceHost.Description.Behaviors.Find<ServiceDebugBehavior>();

            if (debugbehavior == null)
            {
                debugbehavior = new ServiceDebugBehavior();
                myServiceHost.Description.Behaviors.Add(debugbehavior);
            }

            // Exception details are returned to pipe callers inside faults.
            debugbehavior.IncludeExceptionDetailInFaults = true;

            myServiceHost.Open();
        }
    }
}
