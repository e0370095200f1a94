/*
 * Static gateway that hands each SAP DI API request to a cached IDiConnection chosen by its
 * connection information. Every public operation calls GetInstance and forwards the request
 * unchanged, so caching and instance choice live in one place. The DI version set through
 * SetDiVersion picks the strategy: one shared connection per database, or a personal connection
 * per database, username and password, with at most six kept and the oldest closed first.
 * StartTimer arms a daily timer that ends the process, and SetProcessSize trims the process
 * working set on Windows.
 */
namespace ServerComponent.Worker.DiApi.Control
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Timers;

    using Common.Logging;
    using Common.Model;

    using Microsoft.Practices.ServiceLocation;

    using ServerComponent.Shared.Interface;
    using ServerComponent.Shared.Model;
    using ServerComponent.Worker.DiApi.Interface;
    using ServerComponent.Worker.DiApi.Model;

    public static class DiInstanceController
    {
        /// <summary>
        /// The cap applies only to personal instances; the per-database path never removes entries.
        /// </summary>
        private const int MaxDiInstancesToCache = 6;

        /// <summary>
        /// Kept in insertion order, so First() is the oldest connection when the personal cache
        /// must evict. Every read and write is guarded by lock(Instances).
        /// </summary>
        private static readonly List<IDiConnection> Instances = new List<IDiConnection>();

        /// <summary>
        /// Held around the whole look-up-then-create sequence so two callers with the same key
        /// cannot both miss the cache and each create a connection.
        /// </summary>
        private static readonly object Locker = new object();

        /// <summary>
        /// Stays 0 until SetDiVersion runs; 0 is below 900000, so personal instances are used
        /// before that call.
        /// </summary>
        private static int _diVersion;

        private static Timer _timer;

        public static string AddBusinessPartner(ISapConnectionInformation connectionInformation, string request)
        {
            return GetInstance(connectionInformation).AddBusinessPartner(request);
        }

        public static void AddNewAbsenceRegistration(ISapConnectionInformation connectionInformation, string absenceInformation)
        {
            GetInstance(connectionInformation).AddNewAbsenceRegistration(absenceInformation);
        }

        public static string AddNewActivity(ISapConnectionInformation connectionInformation, string request)
        {
            return GetInstance(connectionInformation).CreateActivity(request);
        }

        public static DiApiCallResult AddNewSalesOpportunity(ISapConnectionInformation connectionInformation, string request)
        {
            return GetInstance(connectionInformation).CreateNewSalesOpportunity(request);
        }

        public static DiApiCallResult AddNewServiceCall(ISapConnectionInformation connectionInformation, string request)
        {
            return GetInstance(connectionInformation).CreateNewServiceCall(request);
        }

        public static void CreateLink(ISapConnectionInformation connectionInformation, string request)
        {
            GetInstance(connectionInformation).CreateLink(request);
        }

        /// <summary>
        /// The strategy is chosen on every call. Both strategies search and fill the same Instances
        /// list.
        /// </summary>
        public static IDiConnection GetInstance(ISapConnectionInformation connectionInformation)
        {
            if (IsDiVersionToOldToSupportPersonalInstance())
            {
                return GetNewInstanceWithoutClosing(connectionInformation);
            }

            return GetPersonalDiInstance(connectionInformation);
        }

        public static void NewContactPerson(ISapConnectionInformation connectionInformation, string request)
        {
            GetInstance(connectionInformation).AddContact(request);
        }

        public static string NumberingSeriesForBpTypeAsValidValues(ISapConnectionInformation connectionInformation, string request)
        {
            return GetInstance(connectionInformation).NumberingSeriesForBpTypeAsValidValues(request);
        }

        /// <summary>
        /// Startup calls this once per subscription, so the shared value is whatever the last call
        /// set; besides storing it, this only logs which strategy applies.
        /// </summary>
        public static void SetDiVersion(int version)
        {
            _diVersion = version;
            if (IsDiVersionToOldToSupportPersonalInstance())
            {
                ServiceLocator.Current.GetInstance<ILogController>().LogMessage("Current version of SAP does not support individual DI connections");
            }
            else
            {
                ServiceLocator.Current.GetInstance<ILogController>().LogMessage("Current version of SAP does supports individual DI connections");
            }
        }

        public static void StartTimer()
        {
            // System.Timers.Timer repeats by default, but the first Elapsed ends the process after
            // 24 hours; if Environment.Exit throws, the handler only logs and the timer fires
            // again a day later.
            _timer = new Timer(TimeSpan.FromHours(24).TotalMilliseconds);
            _timer.Elapsed += KillSelfAndRestart;
            _timer.Start();
        }

        public static void TestConnection(ISapConnectionInformation connectionInformation)
        {
            // Under the shared per-database strategy nothing is tested; otherwise the instance is
            // fetched or created, then told to switch to the same connection information.
            if (!IsDiVersionToOldToSupportPersonalInstance())
            {
                var instance = GetInstance(connectionInformation);
                instance.SwitchToNewConnection(connectionInformation);
            }
        }

        public static void UpdateAbsenceRegistration(ISapConnectionInformation connectionInformation, string absenceInformation)
        {
            GetInstance(connectionInformation).UpdateAbsenceRegistration(absenceInformation);
        }

        public static void UpdateActivity(ISapConnectionInformation connectionInformation, string request)
        {
            GetInstance(connectionInformation).UpdateActivity(request);
        }

        public static DiApiCallResult DeleteActivity(ISapConnectionInformation connectionInformation, string request)
        {
            return GetInstance(connectionInformation).DeleteActivity(request);
        }

        public static DiApiCallResult UpdateActivityDateAndTime(ISapConnectionInformation connectionInformation, string request)
        {
            return GetInstance(connectionInformation).UpdateActivityDateAndTime(request);
        }

        public static void UpdateBusinessPartner(ISapConnectionInformation connectionInformation, string request)
        {
            GetInstance(connectionInformation).UpdateBusinessPartner(request);
        }

        public static void UpdateContactPerson(ISapConnectionInformation connectionInformation, string request)
        {
            GetInstance(connectionInformation).UpdateContactPerson(request);
        }

        /// <summary>
        /// The instance's return value is not passed on; callers always receive
        /// DiApiCallResult.Empty.
        /// </summary>
        public static DiApiCallResult UpdateSalesOpportunity(ISapConnectionInformation connectionInformation, string request)
        {
            GetInstance(connectionInformation).UpdateSalesOpportunity(request);
            return DiApiCallResult.Empty;
        }

        /// <summary>
        /// As with UpdateSalesOpportunity, the result is always DiApiCallResult.Empty.
        /// </summary>
        public static DiApiCallResult UpdateServiceCall(ISapConnectionInformation connectionInformation, string request)
        {
            GetInstance(connectionInformation).UpdateServiceCall(request);
            return DiApiCallResult.Empty;
        }

        public static void UpdateUdf(ISapConnectionInformation connectionInformation, string request)
        {
            GetInstance(connectionInformation).UpdateUdf(request);
        }

        public static void UserDefinedFieldsAdd(
            ISapConnectionInformation connectionInformation,
            string tableUid,
            string fieldUid,
            string description,
            int size,
            FieldTypes type,
            FieldSubTypes subType,
            string defaultValue,
            bool mandatory,
            string linkedTable)
        {
            GetInstance(connectionInformation).UserDefinedFieldsAdd(tableUid, fieldUid, description, size, type, subType, defaultValue, mandatory, linkedTable);
        }

        /// <summary>
        /// Win32 call; passing -1 for both sizes asks Windows to remove as many pages as it can
        /// from the process working set.
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern int SetProcessWorkingSetSize(IntPtr process, int minimumWorkingSetSize, int maximumWorkingSetSize);

        internal static void SetProcessSize()
        {
            // The native call is made only on Windows NT platforms, where kernel32.dll exists.
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                SetProcessWorkingSetSize(Process.GetCurrentProcess().Handle, -1, -1);
            }
        }

        internal static void UserDefinedTablesAdd(ISapConnectionInformation connectionInformation, string tableName, string tableDescription, TableType tableType)
        {
            GetInstance(connectionInformation).UserDefinedTablesAdd(tableName, tableDescription, tableType);
        }

        /// <summary>
        /// The DiConnection constructor runs before anything is added, so a constructor that throws
        /// leaves the cache unchanged. Callers already hold Locker.
        /// </summary>
        private static DiConnection CreateInstance(ISapConnectionInformation diConnectionSettings)
        {
            var result = new DiConnection(diConnectionSettings);

            lock (Instances)
            {
                Instances.Add(result);
            }

            return result;
        }

        /// <summary>
        /// Matches on Database alone, so every user of a database shares one connection and its
        /// credentials. Example: requests for users A and B on database X both get the connection
        /// first created for A.
        /// </summary>
        private static IDiConnection GetNewInstanceWithoutClosing(ISapConnectionInformation connectionInformation)
        {
            lock (Locker)
            {
                lock (Instances)
                {
                    foreach (var instance in Instances)
                    {
                        if (instance.DiConnectionSettings.Database == connectionInformation.Database)
                        {
                            // Only one connection per database will be used, since it will slow a lot if we mx 2 and 2. 
                            return instance;
                        }
                    }
                }

                return CreateInstance(connectionInformation);
            }
        }

        /// <summary>
        /// Reuses a connection only when database, username and password all match, so a new user
        /// on a known database gets its own connection. Example: with six cached, a seventh
        /// distinct user closes and removes the first-added connection, then the new one is
        /// appended, leaving six.
        /// </summary>
        private static IDiConnection GetPersonalDiInstance(ISapConnectionInformation connectionInformation)
        {
            lock (Locker)
            {
                lock (Instances)
                {
                    foreach (var instance in Instances)
                    {
                        var current = instance.DiConnectionSettings;
                        if (current.Database == connectionInformation.Database && current.Username == connectionInformation.Username && current.Password == connectionInformation.Password)
                        {
                            return instance;
                        }
                    }
                }

                // If the cache is full, remove the oldest and create a new instance
                if (Instances.Count >= MaxDiInstancesToCache)
                {
                    // Close runs before removal, and the replacement is created only after the old
                    // entry is gone.
                    lock (Instances)
                    {
                        var instanceToRemove = Instances.First();
                        instanceToRemove.Close();

                        Instances.Remove(instanceToRemove);
                    }
                }

                return CreateInstance(connectionInformation);
            }
        }

        /// <summary>
        /// Returns true only for versions 900000 through 902003 inclusive: 0 or 899999 gives false,
        /// 900000 and 902003 give true, 902004 gives false.
        /// </summary>
        private static bool IsDiVersionToOldToSupportPersonalInstance()
        {
            if (_diVersion < 900000)
            {
                return false;
            }
            return _diVersion <= 902003;
        }

        /// <summary>
        /// Ends the process with exit code 2 after logging; nothing in this class starts it again.
        /// The code 2 keeps this exit distinct from the code 0 that ProcessMonitor uses.
        /// </summary>
        private static void KillSelfAndRestart(object sender, ElapsedEventArgs elapsedEventArgs)
        {
            try
            {
                var log = ServiceLocator.Current.GetInstance<ILogController>();
                log.LogMessage("Killing self to avoid memory leaks in the DI-API...");
                Environment.Exit(2);
            }
            catch (Exception exception)
            {
                var log = ServiceLocator.Current.GetInstance<ILogController>();
                log.LogMessage("Error reloading killing self: " + exception);
            }
        }

        public static DiApiCallResult AddDocument(SapConnectionInformation connectionInformation, string request)
        {
            return GetInstance(connectionInformation).AddDocument(request);
        }

        public static DiApiCallResult UpdateDocument(SapConnectionInformation connectionInformation, string request)
        {
            return GetInstance(connectionInformation).UpdateDocument(request);
        }

        public static DiApiCallResult GetSpecialPrice(SapConnectionInformation connectionInformation, string request)
        {
            return GetInstance(connectionInformation).GetSpecialPrice(request);
        }
    }
}
