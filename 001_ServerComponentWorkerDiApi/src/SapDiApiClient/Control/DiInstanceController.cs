/*
 * Routes every DI request from the worker service to a cached DiConnection chosen by the caller's
 * connection information. It also keeps the worker process itself in shape. Each public operation
 * calls GetInstance, which picks one of two lookup paths from the server version stored by
 * SetDiVersion. For versions 900000 through 902003, connections are shared per database and that
 * path never evicts. Otherwise they are kept per database, username and password, with at most six
 * cached. The Instances list is shared static state guarded by Locker and by locking the list
 * itself, while StartTimer and SetProcessSize are called once after startup checks succeed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using Elderix.Logging;
using B1Connector.Di.Control;
using B1Connector.Interface.Interface;
using B1Connector.Interface.Model;

namespace B1Connector.DiApiWorkerClient.Control
{
    public static class DiInstanceController
    {
        /// <summary>
        /// Win32 call used by SetProcessSize; passing -1 for both sizes asks Windows to trim the
        /// process working set as far as it can.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "SetProcessWorkingSetSize")]
        private static extern int SetProcessWorkingSetSize(IntPtr process, int minimumWorkingSetSize, int maximumWorkingSetSize);

        /// <summary>
        /// Server version stored by SetDiVersion. It stays 0 until then, and 0 counts as new
        /// enough, so GetInstance uses the per-user path before any version is set. It is one value
        /// for the whole process, so with several subscriptions the last one set decides the path
        /// for all.
        /// </summary>
        private static int _diVersion;
        /// <summary>
        /// Held in a static field so the timer stays referenced, and keeps firing, for the life of
        /// the process.
        /// </summary>
        private static Timer _restartTimer;
        public static void SetDiVersion(int version)
        {
            _diVersion = version;
            // Only logs which lookup mode applies; GetInstance reads _diVersion again on every
            // call to choose its branch.
            if (IsDiVersionToOldToSupportPersonalInstance())
            {
                Log.WriteDefaultLogEntry("Current version of SAP does not support individual DI connections");
                return;
            }
            Log.WriteDefaultLogEntry("Current version of SAP does supports individual DI connections");
        }

        /// <summary>
        /// Kept in creation order: new connections are appended, so index 0 is the earliest created
        /// still cached. A cache hit does not move an entry.
        /// </summary>
        private static readonly List<DiConnection> Instances = new List<DiConnection>();
        private static readonly object Locker = new object();
        /// <summary>
        /// Cap for the per-user path only; GetNewInstanceWithoutClosing appends without checking
        /// it.
        /// </summary>
        private const int MaxDiInstancesToCache = 6;

        /// <summary>
        /// Each pass-through operation in this class resolves a connection with GetInstance and
        /// then hands the raw request string to it. Resolving may open a new DI connection or close
        /// the oldest cached one.
        /// </summary>
        public static void CreateLink(ISapConnectionInformation connectionInformation, string request)
        {
            GetInstance(connectionInformation).CreateLink(request);
        }

        public static void UpdateContactPerson(ISapConnectionInformation connectionInformation, string request)
        {
            GetInstance(connectionInformation).UpdateContactPerson(request);
        }
        public static void NewContactPerson(ISapConnectionInformation connectionInformation, string request)
        {
            GetInstance(connectionInformation).AddContact(request);
        }

        public static void UpdateBusinessPartner(ISapConnectionInformation connectionInformation, string request)
        {
            GetInstance(connectionInformation).UpdateBusinessPartner(request);
        }

        internal static void UserDefinedTablesAdd(ISapConnectionInformation connectionInformation, string tableName, string tableDescription, TableType tableType)
        {
            GetInstance(connectionInformation).UserDefinedTablesAdd(tableName, tableDescription, tableType);
        }

        public static void UserDefinedFieldsAdd(ISapConnectionInformation connectionInformation, string tableUid, string fieldUid, string description, int size, FieldTypes type, 
            FieldSubTypes subType, string defaultValue, bool mandatory, string linkedTable)
        {
            GetInstance(connectionInformation).UserDefinedFieldsAdd(tableUid, fieldUid, description, size, type, subType, defaultValue, mandatory, linkedTable);
        }

        public static string AddBusinessPartner(ISapConnectionInformation connectionInformation, string request)
        {
            return GetInstance(connectionInformation).AddBusinessPartner(request);
        }

        public static void UpdateUdf(ISapConnectionInformation connectionInformation, string request)
        {
            GetInstance(connectionInformation).UpdateUdf(request);
        }

        public static string AddNewServiceCall(ISapConnectionInformation connectionInformation, string request)
        {
            return GetInstance(connectionInformation).CreateNewServiceCall(request);
        }

        public static string AddNewActivity(ISapConnectionInformation connectionInformation, string request)
        {
            return GetInstance(connectionInformation).CreateActivity(request);
        }

        public static void UpdateActivity(ISapConnectionInformation connectionInformation, string request)
        {
            GetInstance(connectionInformation).UpdateActivity(request);
        }

        public static void UpdateServiceCall(ISapConnectionInformation connectionInformation, string request)
        {
            GetInstance(connectionInformation).UpdateServiceCall(request);
        }

        public static string AddNewSalesOpportunity(ISapConnectionInformation connectionInformation, string request)
        {
            return GetInstance(connectionInformation).CreateNewSalesOpportunity(request);
        }

        public static string NumberingSeriesForBpTypeAsValidValues(ISapConnectionInformation connectionInformation, string request)
        {
            return GetInstance(connectionInformation).NumberingSeriesForBpTypeAsValidValues(request);
        }

        public static string UpdateSalesOpportunity(ISapConnectionInformation connectionInformation, string request)
        {
            return GetInstance(connectionInformation).UpdateSalesOpportunity(request);
        }

        public static void AddNewAbsenceRegistration(ISapConnectionInformation connectionInformation, string absenceInformation)
        {
            GetInstance(connectionInformation).AddNewAbsenceRegistration(absenceInformation);
        }

        public static void UpdateAbsenceRegistration(ISapConnectionInformation connectionInformation, string absenceInformation)
        {
            GetInstance(connectionInformation).UpdateAbsenceRegistration(absenceInformation);
        }

        /// <summary>
        /// On versions 900000 to 902003 this returns without touching any connection. Otherwise it
        /// finds or creates the per-user connection and passes it the same settings through
        /// SwitchToNewConnection.
        /// </summary>
        public static void TestConnection(ISapConnectionInformation connectionInformation)
        {
            if (IsDiVersionToOldToSupportPersonalInstance()) return;
            GetInstance(connectionInformation).SwitchToNewConnection(connectionInformation);
        }

        /// <summary>
        /// Due to some memory leaks we need to restart the client after some time
        /// </summary>
        public static void StartTimer()
        {
            // Both due time and period are 24 hours, so the first callback fires a day after
            // StartTimer and then once a day.
            var daysToRun = TimeSpan.FromHours(24);
            _restartTimer = new Timer(KillSelfAndRestart, null, daysToRun, daysToRun);
        }

        /// <summary>
        /// Ends the whole process with exit code 2 from a timer thread. Nothing in this code starts
        /// a new process, and the catch only logs if Exit throws.
        /// </summary>
        private static void KillSelfAndRestart(object state)
        {
            try
            {
                Log.WriteDefaultLogEntry("Killing self to avoid memory leaks in the DI-API...");
                Environment.Exit(2);
            }
            catch (Exception exception)
            {
                Log.WriteDefaultLogEntry("Error reloading killing self: " + exception);
            }
        }

        internal static void SetProcessSize()
        {
            // The P/Invoke target exists only on the Windows NT family, so other platforms skip
            // the trim.
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                SetProcessWorkingSetSize(Process.GetCurrentProcess().Handle, -1, -1);
        }

        #region Instance setup and caching

        /// <summary>
        /// Constructs the connection outside the list lock and locks only to append it. Both
        /// callers already hold Locker, so two creations cannot interleave.
        /// </summary>
        private static DiConnection CreateInstance(ISapConnectionInformation diConnectionSettings)
        {
            var diInstance = new DiConnection(diConnectionSettings);
            lock (Instances)
            {
                Instances.Add(diInstance);
            }
            return diInstance;
        }

        public static DiConnection GetInstance(ISapConnectionInformation connectionInformation)
        {
            // Example: version 902003 goes to the shared per-database path, while 902004 and
            // 880000 go to the per-user path.
            if (IsDiVersionToOldToSupportPersonalInstance())
            {
                return GetNewInstanceWithoutClosing(connectionInformation);
            }
            return GetPersonalDiInstance(connectionInformation);
        }

        private static bool IsDiVersionToOldToSupportPersonalInstance()
        {
            // Anything below 900000, including the unset value 0, is treated as supporting
            // personal instances.
            if (_diVersion < 900000) return false;

            //Version 902003 and earlier handles instances differently (not in a known way) 
            return _diVersion <= 902003;
        }

        private static DiConnection GetPersonalDiInstance(ISapConnectionInformation connectionInformation)
        {
            // Locker is held across lookup, eviction and creation, so two callers with the same
            // login cannot both miss and create duplicates. Instances is locked too because
            // CreateInstance locks it on its own.
            lock (Locker)
            {
                lock (Instances)
                {
                    foreach (DiConnection instance in Instances)
                    {
                        ISapConnectionInformation instanceConnection = instance.DiConnectionSettings;
                        // A connection is reused only when database, username and password all
                        // match with ordinal string equality; any other combination gets its own
                        // connection.
                        if (instanceConnection.Database == connectionInformation.Database &&
                            instanceConnection.Username == connectionInformation.Username &&
                            instanceConnection.Password == connectionInformation.Password)
                        {
                            return instance;
                        }
                    }
                }
                // Example: with six cached and a seventh distinct login, the entry at index 0 is
                // closed and removed, then the new one is appended, leaving six.
                if (Instances.Count >= MaxDiInstancesToCache)
                {
                    lock (Instances)
                    {
                        DiConnection oldestInstance = Instances[0];
                        // Closed before removal so the evicted DI connection is not left open once
                        // the list drops it. If Close throws, the entry stays and the exception
                        // reaches the caller.
                        oldestInstance.Close();
                        Instances.Remove(oldestInstance);
                    }
                }
                return CreateInstance(connectionInformation);
            }
        }

        private static DiConnection GetNewInstanceWithoutClosing(ISapConnectionInformation connectionInformation)
        {
            lock (Locker)
            {
                lock (Instances)
                {
                    foreach (DiConnection instance in Instances)
                    {
                        // Matches on database alone, so any user asking for the same database gets
                        // the first connection created for it, with that connection's credentials.
                        if (instance.DiConnectionSettings.Database == connectionInformation.Database)
                        {
                            return instance;
                        }
                    }
                }

                // No cap on this path: one connection per distinct database accumulates.
                return CreateInstance(connectionInformation);
            }
        }
        #endregion
    }
}
