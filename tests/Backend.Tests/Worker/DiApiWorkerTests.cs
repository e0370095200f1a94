using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using Backend.Tests.Shared;
using Common.Model;
using Newtonsoft.Json;
using ServerComponent.Shared.Control;
using ServerComponent.Shared.Model;
using ServerComponent.Shared.Model.Faults;
using ServerComponent.Worker.Elderix.DiService;
using Xunit;

namespace Backend.Tests.Worker
{
    /// <summary>
    /// The DI API worker (B1Connector.DiApiWorkerClient.exe) as the service runs it: a separate process started from
    /// the output folder, reached over its named pipe with the server's client (DiServiceClient), writing through the
    /// SAPbobsCOM stand-in.
    /// </summary>
    [Collection("Subscription file")]
    public class DiApiWorkerTests : IClassFixture<DiApiWorkerTests.RunningWorker>
    {
        /// <summary>
        /// Must match the database name in TestSubscriptions.HanaSubscription.
        /// </summary>
        private const string Database = "SBODEMOUS";

        [Fact]
        public void TheWorkerAnswersPingAndIsReadyForDiCalls()
        {
            Assert.Equal("Online", RunningWorker.Call(client => client.Ping()));
            Assert.True(RunningWorker.Call(client => client.IsReadyForDiCalls()));
        }

        [Fact]
        public void ACallWhoseConnectionFailsGivesTheWorkersFault()
        {
            var connection = SubscriptionController.GetConnectionInformationFromApiKeyAndDatabase(TestSubscriptions.ApiKey, Database);
            // Empty credentials make the worker's connection fail, which it reports as a
            // DiConnectionFault naming the database.
            connection.Username = string.Empty;
            connection.Password = string.Empty;
            var activity = new ActivityTransportObject { Database = Database, CardCode = "C20000", Activity = ActivityTypes.Call };

            // Call rethrows the FaultException itself, not an AggregateException, so Assert.Throws
            // matches it.
            var fault = Assert.Throws<FaultException<DiConnectionFault>>(() => RunningWorker.Call(client => client.CreateActivity(connection, Serialize(activity))));

            Assert.Equal(Database, fault.Detail.Database);
            Assert.Equal("-4008", fault.Detail.ErrorCode);
        }

        // As the server's DiApiWorkerController serializes a request for the worker.
        private static string Serialize(object request)
        {
            return JsonConvert.SerializeObject(request, new JsonSerializerSettings
            {
                TypeNameHandling = TypeNameHandling.Auto,
                PreserveReferencesHandling = PreserveReferencesHandling.All
            });
        }

        /// <summary>
        /// Writes the test subscription, starts a process named B1Connector (the worker's ProcessMonitor ends the worker
        /// when none runs) and the worker from the output folder, and waits until it is ready for DI calls. At the end it
        /// stops the B1Connector process, so the worker ends itself, and kills the worker if it has not.
        /// </summary>
        public sealed class RunningWorker : IDisposable
        {
            private const string WorkerName = "B1Connector.DiApiWorkerClient";
            /// <summary>
            /// Used both as the start-up deadline and as the limit for each call.
            /// </summary>
            private static readonly TimeSpan CallTimeout = TimeSpan.FromSeconds(90);

            /// <summary>
            /// The field initializer saves and removes the machine's subscription file before the
            /// constructor writes the test one.
            /// </summary>
            private readonly TestSubscriptions _subscriptions = new TestSubscriptions();
            /// <summary>
            /// A unique folder per fixture holds the generated B1Connector.exe and is deleted in
            /// Dispose.
            /// </summary>
            private readonly string _folder = Path.Combine(Path.GetTempPath(), "DiApiWorkerTests-" + Guid.NewGuid().ToString("N"));
            private readonly Process _service;
            private readonly Process _worker;

            public RunningWorker()
            {
                SubscriptionController.AddOrUpdateSubscriptionAndSave(TestSubscriptions.ApiKey, TestSubscriptions.HanaSubscription());
                Directory.CreateDirectory(_folder);
                try
                {
                    // Started before the worker, so a process named B1Connector already runs when
                    // the worker's ProcessMonitor looks for one.
                    _service = Process.Start(new ProcessStartInfo(WriteServiceStandIn(_folder)) { CreateNoWindow = true, UseShellExecute = false });

                    // As DiApiWorkerController starts it: the exe beside the service's own, no shell, no window.
                    var outputFolder = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ".."));
                    _worker = Process.Start(new ProcessStartInfo(Path.Combine(outputFolder, WorkerName + ".exe"))
                    {
                        CreateNoWindow = true,
                        UseShellExecute = false,
                        WindowStyle = ProcessWindowStyle.Hidden,
                    });

                    // Polls every 500 ms. It gives up once the worker has exited or 90 s have
                    // passed.
                    var deadline = DateTime.UtcNow + CallTimeout;
                    while (!IsReady())
                    {
                        if (_worker.HasExited || DateTime.UtcNow > deadline)
                        {
                            throw new InvalidOperationException("The DI API worker did not become ready (exited: " + _worker.HasExited + ")");
                        }

                        Thread.Sleep(500);
                    }
                }
                catch
                {
                    // xUnit cannot dispose a fixture whose constructor threw, so the processes and
                    // the subscription file are cleaned up here. Dispose copes with either process
                    // being null.
                    Dispose();
                    throw;
                }
            }

            /// <summary>One call on a client of its own, as a call that faulted leaves its client unusable under Mono.</summary>
            public static T Call<T>(Func<DiServiceClient, T> call)
            {
                // Task.Run lets a hung call be abandoned after the timeout. The task itself keeps
                // running.
                var task = Task.Run(() => call(new DiServiceClient()));
                // WaitAny returns -1 when the timeout passes.
                if (Task.WaitAny(new Task[] { task }, CallTimeout) < 0)
                {
                    throw new TimeoutException("The DI API worker did not answer within " + CallTimeout);
                }

                // GetResult rethrows the call's own exception, such as a FaultException,
                // unwrapped.
                return task.GetAwaiter().GetResult();
            }

            public void Dispose()
            {
                // Ending the B1Connector process first lets the worker end on its own instead of
                // being killed.
                if (_service != null && !_service.HasExited)
                {
                    _service.Kill();
                    _service.WaitForExit();
                }

                if (_worker != null)
                {
                    // The worker's ProcessMonitor ends it within about a second once no B1Connector runs.
                    if (!_worker.WaitForExit(15000))
                    {
                        _worker.Kill();
                        _worker.WaitForExit();
                    }
                }

                // Only an IOException from removing the folder is ignored. A leftover temp folder
                // does not fail the run, but other exceptions still do.
                try
                {
                    Directory.Delete(_folder, true);
                }
                catch (IOException)
                {
                }

                // Last, after both processes are gone, the earlier subscription file is restored.
                _subscriptions.Dispose();
            }

            private bool IsReady()
            {
                try
                {
                    return Call(client => client.IsReadyForDiCalls());
                }
                catch (CommunicationException)
                {
                    // Not listening yet (on Windows; under Mono the call waits for the pipe).
                    return false;
                }
            }

            // A program B1Connector.exe that only waits, standing in for the service's process.
            private static string WriteServiceStandIn(string folder)
            {
                const string FileName = "B1Connector.exe";
                // Save mode with a directory writes a real exe into the folder, so the started
                // process carries the name B1Connector.
                var assembly = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("ServiceProcessStandIn"), AssemblyBuilderAccess.Save, folder);
                var module = assembly.DefineDynamicModule("ServiceProcessStandIn", FileName);
                // Abstract and Sealed together make Program a static class.
                var program = module.DefineType("Program", TypeAttributes.Public | TypeAttributes.Abstract | TypeAttributes.Sealed);
                var main = program.DefineMethod("Main", MethodAttributes.Public | MethodAttributes.Static, typeof(void), Type.EmptyTypes);
                var il = main.GetILGenerator();
                // Sleeping with Timeout.Infinite keeps the process alive until Dispose kills it.
                il.Emit(OpCodes.Ldc_I4, Timeout.Infinite);
                il.Emit(OpCodes.Call, typeof(Thread).GetMethod(nameof(Thread.Sleep), new[] { typeof(int) }));
                il.Emit(OpCodes.Ret);
                // The type must be created before the assembly is saved. SetEntryPoint then makes
                // Main the console program's entry.
                program.CreateType();
                assembly.SetEntryPoint(main, PEFileKinds.ConsoleApplication);
                assembly.Save(FileName);
                return Path.Combine(folder, FileName);
            }
        }
    }
}
