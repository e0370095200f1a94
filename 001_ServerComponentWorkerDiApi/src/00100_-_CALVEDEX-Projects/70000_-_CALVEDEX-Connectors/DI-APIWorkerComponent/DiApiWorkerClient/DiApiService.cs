/*
 * Exposes the DI API worker's operations as a WCF service: each method passes the connection and
 * its JSON payload to the static DiInstanceController and returns that controller's result
 * unchanged. Exceptions are turned into typed faults, so they reach the WCF client as
 * FaultException<T> with structured detail. A DiConnectionException becomes a DiConnectionFault
 * carrying its error code and the target database. In TestConnection and RecreateMetadata a
 * MetadataExecption becomes a MetadataFault, and any other exception becomes a DiApiWorkerFault
 * with error code "-1". The class keeps no state of its own; readiness, metadata and subscriptions
 * all live in static controllers.
 */
using System;
using System.ServiceModel;

using ServerComponent.Shared.Control;
using ServerComponent.Shared.Interface;
using ServerComponent.Shared.Model;
using ServerComponent.Shared.Model.Faults;
using ServerComponent.Worker.DiApi.Control;
using ServerComponent.Worker.DiApi.Model;

using Common.Model;
using Common.Interfaces.Model;

namespace ServerComponent.Worker.DiApi
{
    /// <summary>
    /// Holds no fields, so how many instances WCF creates for the IDiService contract opened by
    /// ServiceManager does not change any result.
    /// </summary>
    internal class DiService : IDiService
    {
        /// <summary>
        /// Test linking between wcf server and client
        /// </summary>
        /// <returns></returns>
        public string Ping()
        {
            // The fixed reply lets a client check the pipe link without touching SAP; the console
            // line shows each ping when the worker runs in a console.
            Console.WriteLine(@"Got pinged");
            return @"Online";
        }
        public bool IsReadyForDiCalls()
        {
            // Returns whatever DiSetupController holds at call time. Program opens the service
            // host before it calls TestDiConnections, so a poll can arrive while that test is
            // still running.
            return DiSetupController.IsReadyForDiCalls;
        }

        public void CreateLink(SapConnectionInformation connection, string jsonObject)
        {
            // The DiConnectionException catch must stay above the general Exception catch, because
            // C# rejects a specific catch placed after one that already covers it. Every method
            // below repeats this layout.
            try
            {
                DiInstanceController.CreateLink(connection, jsonObject);
            }
            catch (DiConnectionException diCon)
            {
                // The reason text is the method name plus the exception's ToString, so it includes
                // the type, message and stack trace. The fault detail repeats the message and
                // stack trace in separate fields and adds diCon.ErrorCode and connection.Database.
                throw new FaultException<DiConnectionFault>(
                    new DiConnectionFault(diCon.Message, diCon.StackTrace, diCon.ErrorCode, connection.Database), "CreateLink: " + diCon);
            }
            catch (Exception ex)
            {
                // Any exception other than DiConnectionException lands here with the literal error
                // code "-1". Its original type survives only in the reason text.
                throw new FaultException<DiApiWorkerFault>(
                    new DiApiWorkerFault(ex.Message, ex.StackTrace, @"-1", connection.Database), "CreateLink: " + ex);
            }
        }

        public void UpdateContactPerson(SapConnectionInformation connection, string jsonObject)
        {
            try
            {
                DiInstanceController.UpdateContactPerson(connection, jsonObject);
            }
            catch (DiConnectionException diCon)
            {
                throw new FaultException<DiConnectionFault>(
                    new DiConnectionFault(diCon.Message, diCon.StackTrace, diCon.ErrorCode, connection.Database), "UpdateContactPerson: " + diCon);
            }
            catch (Exception ex)
            {
                throw new FaultException<DiApiWorkerFault>(
                    new DiApiWorkerFault(ex.Message, ex.StackTrace, @"-1", connection.Database), "UpdateContactPerson: " + ex);
            }
        }

        public void NewContactPerson(SapConnectionInformation connection, string jsonObject)
        {
            try
            {
                DiInstanceController.NewContactPerson(connection, jsonObject);
            }
            catch (DiConnectionException diCon)
            {
                throw new FaultException<DiConnectionFault>(
                    new DiConnectionFault(diCon.Message, diCon.StackTrace, diCon.ErrorCode, connection.Database), "NewContactPerson: " + diCon);
            }
            catch (Exception ex)
            {
                throw new FaultException<DiApiWorkerFault>(
                    new DiApiWorkerFault(ex.Message, ex.StackTrace, @"-1", connection.Database), "NewContactPerson: " + ex);
            }
        }

        public void UpdateBusinessPartner(SapConnectionInformation connection, string jsonObject)
        {
            try
            {
                DiInstanceController.UpdateBusinessPartner(connection, jsonObject);
            }
            catch (DiConnectionException diCon)
            {
                throw new FaultException<DiConnectionFault>(
                    new DiConnectionFault(diCon.Message, diCon.StackTrace, diCon.ErrorCode, connection.Database), "UpdateBusinessPartner: " + diCon);
            }
            catch (Exception ex)
            {
                throw new FaultException<DiApiWorkerFault>(
                    new DiApiWorkerFault(ex.Message, ex.StackTrace, @"-1", connection.Database), "UpdateBusinessPartner: " + ex);
            }
        }

        public string AddBusinessPartner(SapConnectionInformation connection, string jsonObject)
        {
            try
            {
                // The controller's string result is returned as is; on failure no value is
                // returned and a fault is thrown instead.
                return DiInstanceController.AddBusinessPartner(connection, jsonObject);
            }
            catch (DiConnectionException diCon)
            {
                throw new FaultException<DiConnectionFault>(
                    new DiConnectionFault(diCon.Message, diCon.StackTrace, diCon.ErrorCode, connection.Database), "AddBusinessPartner: " + diCon);
            }
            catch (Exception ex)
            {
                throw new FaultException<DiApiWorkerFault>(
                    new DiApiWorkerFault(ex.Message, ex.StackTrace, @"-1", connection.Database), "AddBusinessPartner: " + ex);
            }
        }
        public void UpdateUdf(SapConnectionInformation connection, string jsonObject)
        {
            try
            {
                DiInstanceController.UpdateUdf(connection, jsonObject);
            }
            catch (DiConnectionException diCon)
            {
                throw new FaultException<DiConnectionFault>(
                    new DiConnectionFault(diCon.Message, diCon.StackTrace, diCon.ErrorCode, connection.Database), "UpdateUDF: " + diCon);
            }
            catch (Exception ex)
            {
                throw new FaultException<DiApiWorkerFault>(
                    new DiApiWorkerFault(ex.Message, ex.StackTrace, @"-1", connection.Database), "UpdateUDF: " + ex);
            }
        }

        public string CreateActivity(SapConnectionInformation connection, string jsonObject)
        {
            try
            {
                // Forwards to the controller method AddNewActivity, whose name differs from this
                // operation's.
                return DiInstanceController.AddNewActivity(connection, jsonObject);
            }
            catch (DiConnectionException diCon)
            {
                // Unlike most methods here, the reason is a fixed text rather than the exception's
                // ToString, so the stack trace travels only in the fault detail.
                throw new FaultException<DiConnectionFault>(
                    new DiConnectionFault(diCon.Message, diCon.StackTrace, diCon.ErrorCode, connection.Database), @"SAP DI-API Connect failed (wrong username/password?)");
            }
            catch (Exception ex)
            {
                // No reason text is passed, so WCF's default reason is used; message, stack trace
                // and database still travel in the DiApiWorkerFault.
                throw new FaultException<DiApiWorkerFault>(
                    new DiApiWorkerFault(ex.Message, ex.StackTrace, @"-1", connection.Database));
            }
        }

        public void UpdateActivity(SapConnectionInformation connection, string jsonObject)
        {
            try
            {
                DiInstanceController.UpdateActivity(connection, jsonObject);
            }
            catch (DiConnectionException diCon)
            {
                throw new FaultException<DiConnectionFault>(
                    new DiConnectionFault(diCon.Message, diCon.StackTrace, diCon.ErrorCode, connection.Database), "UpdateActivity: " + diCon);
            }
            catch (Exception ex)
            {
                throw new FaultException<DiApiWorkerFault>(
                    new DiApiWorkerFault(ex.Message, ex.StackTrace, "-1", connection.Database), "UpdateActivity: " + ex);
            }
        }

        public string NumberingSeriesForBpTypeAsValidValues(SapConnectionInformation connection, string jsonObject)
        {
            try
            {
                // Returns the controller's string unchanged.
                return DiInstanceController.NumberingSeriesForBpTypeAsValidValues(connection, jsonObject);
            }
            catch (DiConnectionException diCon)
            {
                throw new FaultException<DiConnectionFault>(
                    new DiConnectionFault(diCon.Message, diCon.StackTrace, diCon.ErrorCode, connection.Database), "NumberingSeriesForBpTypeAsValidValues: " + diCon);
            }
            catch (Exception ex)
            {
                throw new FaultException<DiApiWorkerFault>(
                    new DiApiWorkerFault(ex.Message, ex.StackTrace, "-1", connection.Database), "NumberingSeriesForBpTypeAsValidValues: " + ex);
            }
        }

        public void AddNewAbsenceRegistration(SapConnectionInformation connection, string jsonObject)
        {
            try
            {
                DiInstanceController.AddNewAbsenceRegistration(connection, jsonObject);
            }
            catch (DiConnectionException diCon)
            {
                throw new FaultException<DiConnectionFault>(
                    new DiConnectionFault(diCon.Message, diCon.StackTrace, diCon.ErrorCode, connection.Database), "AddNewAbsenceRegistration: " + diCon);
            }
            catch (Exception ex)
            {
                throw new FaultException<DiApiWorkerFault>(
                    new DiApiWorkerFault(ex.Message, ex.StackTrace, "-1", connection.Database), "AddNewAbsenceRegistration: " + ex);
            }
        }

        public void UpdateAbsenceRegistration(SapConnectionInformation connection, string jsonObject)
        {
            try
            {
                DiInstanceController.UpdateAbsenceRegistration(connection, jsonObject);
            }
            catch (DiConnectionException diCon)
            {
                throw new FaultException<DiConnectionFault>(
                    new DiConnectionFault(diCon.Message, diCon.StackTrace, diCon.ErrorCode, connection.Database), "UpdateAbsenceRegistration: " + diCon);
            }
            catch (Exception ex)
            {
                throw new FaultException<DiApiWorkerFault>(
                    new DiApiWorkerFault(ex.Message, ex.StackTrace, "-1", connection.Database), "UpdateAbsenceRegistration: " + ex);
            }
        }

        /// <summary>
        /// Testing connection to specific sap credentials
        /// </summary>
        /// <param name="connection"></param>
        public void TestConnection(SapConnectionInformation connection)
        {
            try
            {
                DiInstanceController.TestConnection(connection);
            }
            catch (DiConnectionException diCon)
            {
                throw new FaultException<DiConnectionFault>(
                    new DiConnectionFault(diCon.Message, diCon.StackTrace, diCon.ErrorCode, connection.Database), "TestConnection: " + diCon);
            }
            catch (MetadataExecption me)
            {
                // Only this method and RecreateMetadata map MetadataExecption; in the other
                // methods it falls through to the general catch as a DiApiWorkerFault with code
                // "-1". The MetadataFault carries the exception's own ErrorCode and its
                // MetadataObject instead of the database name.
                throw new FaultException<MetadataFault>(
                    new MetadataFault(me.Message, me.StackTrace, me.ErrorCode, me.MetadataObject), "TestConnection: " + me);
            }
            catch (Exception ex)
            {
                throw new FaultException<DiApiWorkerFault>(
                    new DiApiWorkerFault(ex.Message, ex.StackTrace, @"-1", connection.Database), "TestConnection: " + ex);
            }
        }


        public void RecreateMetadata()
        {
            try
            {
                // The verified-metadata record is emptied before the loop, so it starts empty for
                // this run.
                MetadataController.DbVerifiedMetadataFor.Clear();
                // Subscriptions are processed one after another. If one verification throws, the
                // loop stops, the remaining subscriptions are not processed, and the exception
                // becomes a fault below.
                foreach (var sap in SubscriptionController.GetSubscriptionCollection().Values)
                    MetadataController.VerifyDatabaseMetadata(sap);
            }
            catch (MetadataExecption me)
            {
                // No reason text is passed here, so the client gets WCF's default reason.
                throw new FaultException<MetadataFault>(
                    new MetadataFault(me.Message, me.StackTrace, me.ErrorCode, me.MetadataObject));
            }
            catch (Exception ex)
            {
                throw new FaultException<DiApiWorkerFault>(
                    new DiApiWorkerFault(ex.Message, ex.StackTrace, @"-1", @""));
            }
        }

        #region DiApiCalls

        /// <summary>
        /// Takes the LocalRepresentation of a DiApi Object in Json form
        /// and passes it to the DiInstanceController method matching the transfer data type.
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="transferDataType"></param>
        /// <param name="jsonObject"></param>
        public DiApiCallResult CallDiApi(SapConnectionInformation connection, TransferDataType transferDataType, string jsonObject)
        {
            try
            {
                // Each case returns the controller's DiApiCallResult directly, so no case falls
                // through to the next.
                switch (transferDataType)
                {
                    // add update activity date and time call
                    case TransferDataType.UpdateActivityDateAndTime:
                        return DiInstanceController.UpdateActivityDateAndTime(connection, jsonObject);

                    // add new sales opportunity call
                    case TransferDataType.AddNewSalesOpportunity:
                        return DiInstanceController.AddNewSalesOpportunity(connection, jsonObject);

                    // add update sales opportunity call
                    case TransferDataType.UpdateSalesOpportunity:
                        return DiInstanceController.UpdateSalesOpportunity(connection, jsonObject);

                    // add document call
                    case TransferDataType.AddDocument:
                        return DiInstanceController.AddDocument(connection, jsonObject);

                    // update document call
                    case TransferDataType.UpdateDocument:
                        return DiInstanceController.UpdateDocument(connection, jsonObject);

                    // get special price call
                    case TransferDataType.GetSpecialPrice:
                        return DiInstanceController.GetSpecialPrice(connection, jsonObject);

                    // delete activity call
                    case TransferDataType.DeleteActivity:
                        return DiInstanceController.DeleteActivity(connection, jsonObject);

                    // add new service call
                    case TransferDataType.AddNewServiceCall:
                        return DiInstanceController.AddNewServiceCall(connection, jsonObject);

                    // update service call
                    case TransferDataType.UpdateServiceCall:
                        return DiInstanceController.UpdateServiceCall(connection, jsonObject);

                    // settings call: the bitness of the DI API worker, no database access
                    case TransferDataType.SettingsRequest:
                        // For example, a 64-bit worker process answers 64 and a 32-bit one answers
                        // 32, without reading the connection or the JSON.
                        return new DiApiCallResult(Environment.Is64BitProcess ? 64 : 32);

                    default:
                        // An unlisted TransferDataType is thrown here and caught by the general
                        // catch below. It reaches the client as a DiApiWorkerFault with code "-1"
                        // and the parameter name transferDataType in its message.
                        throw new ArgumentOutOfRangeException(nameof(transferDataType));
                }
            }
            catch (DiConnectionException diCon)
            {
                // Uses the same fixed reason text as CreateActivity, whichever case raised the
                // connection error.
                throw new FaultException<DiConnectionFault>(
                    new DiConnectionFault(diCon.Message, diCon.StackTrace, diCon.ErrorCode, connection.Database), @"SAP DI-API Connect failed (wrong username/password?)");
            }
            catch (Exception ex)
            {
                throw new FaultException<DiApiWorkerFault>(
                    new DiApiWorkerFault(ex.Message, ex.StackTrace, "-1", connection.Database), "CallDiAPi: " + ex);
            }
        }

        #endregion DiApiCalls
    }
}
