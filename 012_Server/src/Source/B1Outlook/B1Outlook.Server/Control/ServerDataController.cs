/*
 * Dispatches text messages arriving at the server. A message starting with SERVER_SUBSCRIBE
 * reports the outcome of the server's own subscription. Anything else is parsed as a JSON
 * HeaderPacket whose inner request wrapper names a TransferDataType. Each type is routed to a
 * controller, mostly through SendResultToClient, which deserializes the typed request, runs the
 * controller, and wraps the result or failure in a ResponseWrapper. Every reply becomes an
 * outgoing HeaderPacket through FillPacketInformation and is handed to the HandleResult callback
 * given at construction. Write operations clear the shared caches first, so the cached timeline,
 * top tracking and open object reads are rebuilt afterwards.
 */
using System;
using System.Collections.Generic;
using System.Net.Mime;
using System.Threading.Tasks;
using B1Connector.Interface.Model;
using B1Outlook.Server.Control;
using B1Outlook.Server.Control.CacheControllers;
using B1Outlook.Shared;
using B1Outlook.Shared.Model;
using B1Outlook.Shared.Model.Request.Objects;
using B1Outlook.Shared.Model.Response.Objects;
using Connector.Web.Shared.Control;
using Connector.Web.Shared.Model;
using Newtonsoft.Json;

namespace B1Outlook.Server
{
    /// <summary>
    /// Holds no state besides the two readonly values set in the constructor. The caches and
    /// controllers it uses are reached through their type names, so they are static and are shared
    /// by every instance of this class.
    /// </summary>
    public class ServerDataController
    {
        /// <summary>
        /// Receives every outgoing packet, whether success or error. For the request types wrapped
        /// in Task.Run it is invoked from thread pool threads, so the callback has to cope with
        /// concurrent calls.
        /// </summary>
        public readonly Action<HeaderPacket> HandleResult;
        /// <summary>
        /// Copied into every reply packet by FillPacketInformation.
        /// </summary>
        public readonly string ProductName;


        /// <summary>
        /// Neither argument is checked. A null handleResult fails only when the first reply is
        /// sent, and subscribe messages send no reply.
        /// </summary>
        public ServerDataController(Action<HeaderPacket> handleResult, string productName)
        {
            HandleResult = handleResult;
            ProductName = productName;
        }

        /// <summary>
        /// Handles one message on the calling thread, except for the cases that wrap their work in
        /// Task.Run; those return before the reply is sent. A packet whose Data is null, or whose
        /// type matches no case, gets no reply at all. Exceptions from the subscribe path or from
        /// parsing the outer packet are not caught here and reach the caller.
        /// </summary>
        public void HandleDataReceived(string data)
        {
            // The prefix check comes before any JSON parsing because a subscribe message is not a
            // HeaderPacket. StartsWith(string) with no comparison argument is case-sensitive and
            // culture-sensitive.
            if (data.StartsWith("SERVER_SUBSCRIBE"))
            {
                HandleCloudSubscribe(data);
                return;
            }

            // If data is the JSON literal null, packet is null and the following Data check throws
            // a NullReferenceException.
            var packet = JsonConvert.DeserializeObject<HeaderPacket>(data);
            if (packet.Data != null)
            {
                // The wrapper is used here for its type and, in a few cases, passed on to a
                // handler. SendResultToClient reads it again from the packet itself.
                var request = ResponseController.GetRequestWrapperFromHeaderPacket(packet);
                // The type is stored as a number in the wrapper and cast here. A number with no
                // matching case falls through, because the switch has no default.
                switch ((TransferDataType)request.TransferDataType)
                {
                    case TransferDataType.ServerVersionRequest:
                        HandleVersionRequest(request, packet);
                        break;
                    case TransferDataType.SetActivityAsClosed:
                        // Cleared on the receiving thread before the tracking write, so cached
                        // reads are rebuilt after it instead of being served from before it.
                        CacheController.ClearCaches();
                        SendResultToClient(packet, TransferDataType.SetActivityAsClosed, (TrackingRequest clientRequest) =>
                        {
                            TrackingRequestController.Track(packet, clientRequest);
                            // The reply carries the request's email guid, which ties it to the
                            // email that was tracked.
                            return new TrackingReponse(clientRequest.EmailGuid);
                        });
                        break;
                    case TransferDataType.ContactInformationRequest:
                        // The lambda's parameter type chooses T, so the request body is
                        // deserialized as InformationRequest. The API key comes from the outer
                        // packet, not from the request body.
                        SendResultToClient(packet, TransferDataType.ContactInformationRequest, (InformationRequest clientRequest) =>
                        {
                            return MatchRequestController.InformationRequest(packet.ApiKey, clientRequest);
                        });
                        break;
                    case TransferDataType.OpenObjectRequest:
                        // Goes through the cached path in HandleOpenObjectRequest.
                        // OpenObjectRequest1 below calls the same controller directly on every
                        // request.
                        HandleOpenObjectRequest(packet);
                        break;
                    case TransferDataType.ClientDataAssemblyAvailableRequest:
                        // Arguments are passed packet first, then wrapper, the reverse of the
                        // other two-argument handlers.
                        HandleUserDatabaseInformationRequest(packet, request);
                        break;
                    case TransferDataType.BpLinkRequest:
                        CacheController.ClearCaches();
                        // Runs on the thread pool, so HandleDataReceived returns without waiting
                        // for the link. The caches are cleared before the task starts, and the
                        // reply is sent from the pool thread once the controller finishes.
                        // Controller failures inside become error replies through
                        // SendResultToClient.
                        Task.Run(() =>
                        {
                            // The request body is a JSON array, deserialized into a list of
                            // BpLinkRequest.
                            SendResultToClient(packet, TransferDataType.BpLinkRequest, (List<BpLinkRequest> clientRequest) =>
                            {
                                // LinkBps receives the whole packet rather than only the API key,
                                // as most write handlers here do.
                                return BpLinkController.LinkBps(packet, clientRequest);
                            });
                        });
                        break;
                    case TransferDataType.TopTrackingRequest:
                        // Served from the top tracking cache when an entry exists; see
                        // HandleTopTrackingRequest.
                        HandleTopTrackingRequest(packet);
                        break;
                    case TransferDataType.AllTrackedRquest:
                        SendResultToClient(packet, TransferDataType.AllTrackedRquest, (AllTrackedRequest clientRequest) =>
                        {
                            return TrackingRequestController.GetAllTracking(packet.ApiKey, clientRequest);
                        });
                        break;
                    case TransferDataType.Untrack:
                        // Both untrack cases clear the caches first, so a cached top tracking
                        // result cannot outlive the removed tracking.
                        CacheController.ClearCaches();
                        SendResultToClient(packet, TransferDataType.Untrack, (UnTrackingRequest clientRequest) =>
                        {
                            return TrackingRequestController.HandleUntrackingRequest(packet.ApiKey, clientRequest);
                        });
                        break;
                    case TransferDataType.UntrackAll:
                        CacheController.ClearCaches();
                        SendResultToClient(packet, TransferDataType.UntrackAll, (UnTrackAllRequest clientRequest) =>
                        {
                            return TrackingRequestController.HandleUntrackAllRequest(packet.ApiKey, clientRequest);
                        });
                        break;
                    case TransferDataType.TimelineRequest:
                        // Served from the timeline cache when an entry exists; see
                        // HandleTimelineRequest.
                        HandleTimelineRequest(packet);
                        break;
                    case TransferDataType.ContactUpdateRequest:
                        CacheController.ClearCaches();
                        // Same background pattern as the business partner link: caches cleared
                        // now, reply sent later from the pool thread.
                        Task.Run(() =>
                        {
                            SendResultToClient(packet, TransferDataType.ContactUpdateRequest, (ContactUpdateRequest clientRequest) =>
                            {
                                return ContactController.UpdateContact(packet, clientRequest);
                            });
                        });
                        break;
                    case TransferDataType.BpUpdateRequest:
                        CacheController.ClearCaches();
                        // Background write: the caches are cleared before the task is queued.
                        Task.Run(() =>
                        {
                            SendResultToClient(packet, TransferDataType.BpUpdateRequest, (BpUpdateRequest clientRequest) =>
                            {
                                return BusinessPartnerController.BpUpdateController(packet, clientRequest);
                            });
                        });
                        break;
                    case TransferDataType.PerformanceDataRequest:
                        SendResultToClient(packet, TransferDataType.PerformanceDataRequest, (PerformanceDataRequest clientRequest) =>
                        {
                            KeyWordController.GetKeywordFromDatabaseAndCardCodeAndPermissionList(clientRequest.Database, clientRequest.CardCode, clientRequest.Permissions);
                            return PerformanceDataController.PerformanceRequest(packet.ApiKey, clientRequest);
                        });
                        break;
                    case TransferDataType.AddNewServiceCallRequest:
                        // Background write like the contact and business partner updates. The
                        // service call is added on a pool thread.
                        CacheController.ClearCaches();
                        Task.Run(() =>
                        {
                            SendResultToClient(packet, TransferDataType.AddNewServiceCallRequest, (NewServiceCallRequest clientRequest) =>
                            {
                                return ServiceCallController.AddNewServiceCall(packet, clientRequest);
                            });
                        });
                        break;
                    case TransferDataType.ActivityTypesRequest:
                        SendResultToClient(packet, TransferDataType.ActivityTypesRequest, (ActivityTypesRequest clientRequest) =>
                        {
                            return ActivityController.GetActivityTypes(packet.ApiKey, clientRequest);
                        });
                        break;
                    case TransferDataType.ActivitySubjectsRequest:
                        SendResultToClient(packet, TransferDataType.ActivitySubjectsRequest, (ActivitySubjectsRequest clientRequest) =>
                        {
                            return ActivityController.GetActivitySubjects(packet.ApiKey, clientRequest);
                        });
                        break;
                    case TransferDataType.B1UsersRequest:
                        SendResultToClient(packet, TransferDataType.B1UsersRequest, (B1UsersRequest clientRequest) =>
                        {
                            return B1DataController.GetB1Users(packet.ApiKey, clientRequest);
                        });
                        break;
                    case TransferDataType.B1EmployeesRequest:
                        SendResultToClient(packet, TransferDataType.B1EmployeesRequest, (B1EmployeesRequest clientRequest) =>
                        {
                            return B1DataController.GetB1Employees(packet.ApiKey, clientRequest);
                        });
                        break;
                    case TransferDataType.NewActivityRequest:
                    case TransferDataType.PostNoteRequest:
                        CacheController.ClearCaches();
                        Task.Run(() =>
                        {
                            SendResultToClient(packet, TransferDataType.NewActivityRequest, (NewActivityRequest clientRequest) =>
                            {
                                return ActivityController.AddNewActivity(packet, clientRequest);
                            });
                        });
                        break;
                    case TransferDataType.LateTrackingRequest:
                        CacheController.ClearCaches();
                        // The caches are cleared before HandleNewLateTrackingRequest, which
                        // answers each tracked email separately.
                        HandleNewLateTrackingRequest(request, packet);
                        break;
                    case TransferDataType.LinkedInIdRequest:
                        SendResultToClient(packet, TransferDataType.LinkedInIdRequest, (LinkedInIdRequest clientRequest) =>
                        {
                            // The update returns nothing that is used. The client gets an empty
                            // LinkedInResponse, or an error reply if the update throws.
                            LinkedInIdController.UpdateContactWithLinkedInId(packet, clientRequest);
                            return new LinkedInResponse();
                        });
                        break;
                    case TransferDataType.SingleTrackingDataRequest:
                        SendResultToClient(packet, TransferDataType.SingleTrackingDataRequest, (SingleTrackingDataRequest clientRequest) =>
                        {
                            return TrackingRequestController.GetSingleTrackingData(packet.ApiKey, clientRequest);
                        });
                        break;
                    case TransferDataType.AllContactPerBpRequest:
                        SendResultToClient(packet, TransferDataType.AllContactPerBpRequest, (BpContactsInformationRequest clientRequest) =>
                        {
                            return ContactController.GetAllContactsFromBusinessPartner(packet.ApiKey, clientRequest);
                        });
                        break;
                    case TransferDataType.OpenObjectRequest1:
                        // The uncached counterpart of OpenObjectRequest: same controller call,
                        // answered with the OpenObjectRequest1 type.
                        SendResultToClient(packet, TransferDataType.OpenObjectRequest1, (OpenObjectRequest clientRequest) =>
                        {
                            return OpenObjectRequestController.GetOpenObjects(packet.ApiKey, clientRequest);
                        });
                        break;
                    case TransferDataType.CountriesRequest:
                        SendResultToClient(packet, TransferDataType.CountriesRequest, (CountryRequest clientRequest) =>
                        {
                            return B1DataController.GetCountries(packet.ApiKey, clientRequest);
                        });
                        break;
                    case TransferDataType.ServiceCallOriginsRequest:
                        SendResultToClient(packet, TransferDataType.ServiceCallOriginsRequest, (ServiceCallOriginsRequest clientRequest) =>
                        {
                            return ServiceCallController.GetServiceCallOrigins(packet.ApiKey, clientRequest);
                        });
                        break;
                    case TransferDataType.ServiceCallProblemTypesRequest:
                        SendResultToClient(packet, TransferDataType.ServiceCallProblemTypesRequest, (ServiceCallProblemTypesRequest clientRequest) =>
                        {
                            return ServiceCallController.GetServiceCallProblemTypes(packet.ApiKey, clientRequest);
                        });
                        break;
                    case TransferDataType.ServiceCallCallTypesRequest:
                        SendResultToClient(packet, TransferDataType.ServiceCallCallTypesRequest, (ServiceCallCallTypesRequest clientRequest) =>
                        {
                            return ServiceCallController.GetServiceCallCallTypes(packet.ApiKey, clientRequest);
                        });
                        break;
                    case TransferDataType.TestUserInformationRequest:
                        // The same background pattern written as one expression. The validation
                        // receives the whole packet as well as the deserialized request.
                        Task.Run(() => SendResultToClient(packet, TransferDataType.TestUserInformationRequest, (TestUserInformationRequest clientRequest) => TestUserInformation.ValidateUserInformation(packet, clientRequest)));
                        break;
                    case TransferDataType.SalesEmployeesRequest:
                        SendResultToClient(packet, TransferDataType.SalesEmployeesRequest, (B1SalesEmployeesRequest clientRequest) =>
                        {
                            return B1DataController.GetB1SalesEmployees(packet.ApiKey, clientRequest);
                        });
                        break;
                    case TransferDataType.InterestRangesRequest:
                        SendResultToClient(packet, TransferDataType.InterestRangesRequest, (B1InterestRangesRequest clientRequest) =>
                        {
                            return B1DataController.GetB1InterestRanges(packet.ApiKey, clientRequest);
                        });
                        break;
                    case TransferDataType.B1IndustriesRequest:
                        SendResultToClient(packet, TransferDataType.B1IndustriesRequest, (B1IndustriesRequest clientRequest) =>
                        {
                            return B1DataController.GetB1Industries(packet.ApiKey, clientRequest);
                        });
                        break;
                    case TransferDataType.SalesStageRequest:
                        SendResultToClient(packet, TransferDataType.SalesStageRequest, (B1SalesStageRequest clientRequest) =>
                        {
                            return B1DataController.GetB1SalesStages(packet.ApiKey, clientRequest);
                        });
                        break;
                    case TransferDataType.NewSalesOpportunityRequest:
                        // Unlike the background writes above, this write and the ones after it run
                        // on the receiving thread. HandleDataReceived waits for the controller
                        // before returning.
                        CacheController.ClearCaches();
                        SendResultToClient(packet, TransferDataType.NewSalesOpportunityRequest, (HandleSalesOpportunityRequest clientRequest) =>
                        {
                            return SalesOpportunityController.AddNewSalesOpportunity(packet, clientRequest);
                        });
                        break;
                    case TransferDataType.CompanyInformationRequest:
                        SendResultToClient(packet, TransferDataType.CompanyInformationRequest, (CompanyInformationRequest clientRequest) =>
                        {
                            return B1DataController.GetB1Companies(packet.ApiKey, clientRequest);
                        });
                        break;
                    case TransferDataType.UdfUpdateRequest:
                        CacheController.ClearCaches();
                        HandleUdfUpdateRequest(packet);
                        break;
                    case TransferDataType.UdfValidValuesRequest:
                        SendResultToClient(packet, TransferDataType.UdfValidValuesRequest, (UdfRelatedTableValidValuesRequest clientRequest) =>
                        {
                            return UdfController.GetValidValuesFromRelatedTable(packet.ApiKey, clientRequest);
                        });
                        break;
                    case TransferDataType.MailChimpConfigurationRequest:
                        SendResultToClient(packet, TransferDataType.MailChimpConfigurationRequest, (MailChimpConfigurationRequest clientRequest) =>
                        {
                            return MailChimpController.GetMailChimpConfiguration(packet.ApiKey, clientRequest);
                        });
                        break;
                    case TransferDataType.ExistingActivityRequest:
                        SendResultToClient(packet, TransferDataType.ExistingActivityRequest, (ExistingActivityRequest clientRequest) =>
                        {
                            return ActivityController.GetExistingActivity(packet.ApiKey, clientRequest);
                        });
                        break;
                    case TransferDataType.UpdateActivityRequest:
                        CacheController.ClearCaches();
                        SendResultToClient(packet, TransferDataType.UpdateActivityRequest, (UpdateActivityRequest clientRequest) =>
                        {
                            return ActivityController.UpdateActivity(packet, clientRequest);
                        });
                        break;
                    case TransferDataType.NewBusinessPartnerRequest:
                        CacheController.ClearCaches();
                        SendResultToClient(packet, TransferDataType.NewBusinessPartnerRequest, (NewBusinessPartnerRequest clientRequest) =>
                        {
                            return BusinessPartnerController.AddNewBusinessPartner(packet, clientRequest);
                        });
                        break;
                    case TransferDataType.NumberingSeriesRequest:
                        SendResultToClient(packet, TransferDataType.NumberingSeriesRequest, (NumberingSeriesRequest clientRequest) =>
                        {
                            return NumberingSeriesController.NumberingSeriesForBpTypeAsValidValues(packet, clientRequest);
                        });
                        break;
                    case TransferDataType.NumberingSeriesNextNumberRequest:
                        SendResultToClient(packet, TransferDataType.NumberingSeriesNextNumberRequest, (NumberingSeriesNextNumberRequest clientRequest) =>
                        {
                            return NumberingSeriesController.GetSeries(packet, clientRequest);
                        });
                        break;
                    case TransferDataType.CurrenciesRequest:
                        SendResultToClient(packet, TransferDataType.CurrenciesRequest, (CurrenciesRequest clientRequest) =>
                        {
                            return B1DataController.GetCurrencies(packet.ApiKey, clientRequest);
                        });
                        break;
                    case TransferDataType.BpGroupsRequest:
                        SendResultToClient(packet, TransferDataType.BpGroupsRequest, (BpGroupsRequest clientRequest) =>
                        {
                            return B1DataController.GetBpGroups(packet.ApiKey, clientRequest);
                        });
                        break;
                    case TransferDataType.StatesRequest:
                        SendResultToClient(packet, TransferDataType.StatesRequest, (StatesRequest clientRequest) =>
                        {
                            return B1DataController.GetStates(packet.ApiKey, clientRequest);
                        });
                        break;
                    case TransferDataType.FeatureRequest:
                        // Feature requests go through HandleFeatureRequest and
                        // HandleFeatureResponse, which use HandleExceptionOld for errors rather
                        // than SendResultToClient.
                        HandleFeatureRequest(request, packet);
                        break;
                    case TransferDataType.SearchRequest:
                        SendResultToClient(packet, TransferDataType.SearchRequest, (SearchRequest clientRequest) =>
                        {
                            return ObjectSearchController.SearchForObject(packet, clientRequest);
                        });
                        break;
                    case TransferDataType.AbsenceRegistrationRequest:
                        SendResultToClient(packet, TransferDataType.AbsenceRegistrationRequest, (AbsenceAddUpdateRequest clientRequest) =>
                        {
                            return EmployeeController.NewAbsenceRegistration(packet, clientRequest);
                        });
                        break;
                    case TransferDataType.AbsenceUpdateRequest:
                        SendResultToClient(packet, TransferDataType.AbsenceUpdateRequest, (AbsenceAddUpdateRequest clientRequest) =>
                        {
                            return EmployeeController.UpdateAbsenceRegistration(packet, clientRequest);
                        });
                        break;
                    case TransferDataType.AbsenceReasonsRequest:
                        SendResultToClient(packet, TransferDataType.AbsenceReasonsRequest, (AbsenceReasonsRequest clientRequest) =>
                        {
                            return B1DataController.GetAbsenceReasons(packet.ApiKey, clientRequest);
                        });
                        break;
                    case TransferDataType.AddDocumentRequest:
                    case TransferDataType.UpdateDocumentRequest:
                    case TransferDataType.GetDocumentRequest:
                        SendResultToClient(packet, TransferDataType.AddDocumentRequest, (HandleDocumentRequest clientRequest) =>
                        {
                            return DocumentController.GetDocument(packet.ApiKey, clientRequest);
                        });
                        break;
                    case TransferDataType.ExistingServiceCallRequest:
                        SendResultToClient(packet, TransferDataType.ExistingServiceCallRequest, (ExistingServiceCallRequest clientRequest) =>
                        {
                            return ServiceCallController.GetExistingServiceCall(packet.ApiKey, clientRequest);
                        });
                        break;
                    case TransferDataType.SingleServiceCallUpdateRequest:
                        SendResultToClient(packet, TransferDataType.SingleServiceCallUpdateRequest, (UpdateServiceCallRequest clientRequest) =>
                        {
                            return ServiceCallController.UpdateServiceCall(packet, clientRequest);
                        });
                        break;
                    case TransferDataType.ServiceCallStatusRequest:
                        SendResultToClient(packet, TransferDataType.ServiceCallStatusRequest, (ServiceCallStatusesRequest clientRequest) =>
                        {
                            return ServiceCallController.GetServiceCallStatuses(packet.ApiKey, clientRequest);
                        });
                        break;
                    case TransferDataType.B1EmployeesFromRoleRequest:
                        SendResultToClient(packet, TransferDataType.B1EmployeesFromRoleRequest, (B1EmployeesRequest clientRequest) =>
                        {
                            return B1DataController.GetEmployeesFromRoleId(packet.ApiKey, clientRequest);
                        });
                        break;
                    case TransferDataType.SolutionsRequest:
                        SendResultToClient(packet, TransferDataType.SolutionsRequest, (ServiceCallSolutionsRequest clientRequest) =>
                        {
                            return ServiceCallController.GetServiceCallSolutionsForCache(packet.ApiKey, clientRequest);
                        });
                        break;
                    case TransferDataType.UniversalFunctionSqlReportAvailableRequest:
                        SendResultToClient(packet, TransferDataType.UniversalFunctionSqlReportAvailableRequest, (UniversalFunctionSqlReportAvailableRequest clientRequest) =>
                        {
                            return UniversalFunctionSqlReportController.GetAvailableSqlReports(packet.ApiKey, clientRequest);
                        });
                        break;
                    case TransferDataType.UniversalFunctionSqlReportRequest:
                        SendResultToClient(packet, TransferDataType.UniversalFunctionSqlReportRequest, (UniversalFunctionSqlReportRequest clientRequest) =>
                        {
                            return UniversalFunctionSqlReportController.GetSqlReportData(packet.ApiKey, clientRequest);
                        });
                        break;
                    case TransferDataType.ContactSourceRequest:
                        SendResultToClient(packet, TransferDataType.ContactSourceRequest, (B1InformationSourcesRequest clientRequest) =>
                        {
                            return B1DataController.GetB1InformationSources(packet.ApiKey, clientRequest);
                        });
                        break;
                    case TransferDataType.CompetitorRequest:
                        SendResultToClient(packet, TransferDataType.CompetitorRequest, (B1CompetitorsRequest clientRequest) =>
                        {
                            return B1DataController.GetB1Competitors(packet.ApiKey, clientRequest);
                        });
                        break;
                    case TransferDataType.ExistingSalesOpportunityRequest:
                        SendResultToClient(packet, TransferDataType.ExistingSalesOpportunityRequest, (ExistingSalesOpportunityRequest clientRequest) =>
                        {
                            return SalesOpportunityController.GetExistingSalesOpportunity(packet.ApiKey, clientRequest);
                        });
                        break;
                    case TransferDataType.UpdateSalesOpportunityRequest:
                        SendResultToClient(packet, TransferDataType.UpdateSalesOpportunityRequest, (HandleSalesOpportunityRequest clientRequest) =>
                        {
                            return SalesOpportunityController.UpdateSalesOpportunity(packet, clientRequest);
                        });
                        break;
                    case TransferDataType.BusinessPartnerInformationRequest:
                        CacheController.ClearCaches();
                        SendResultToClient(packet, TransferDataType.BusinessPartnerInformationRequest, (BusinessPartnerInformationRequest clientRequest) =>
                        {
                            return BusinessPartnerController.GetBusinessPartnerInformation(packet.ApiKey, clientRequest);
                        });
                        break;
                    case TransferDataType.ContactPersonRequest:
                        CacheController.ClearCaches();
                        SendResultToClient(packet, TransferDataType.ContactPersonRequest, (ContactPersonRequest clientRequest) =>
                        {
                            return ContactController.GetContactPersonDetails(packet.ApiKey, clientRequest);
                        });
                        break;
                    case TransferDataType.NewContactPersonRequest:
                        CacheController.ClearCaches();
                        SendResultToClient(packet, TransferDataType.NewContactPersonRequest, (NewContactRequest clientRequest) =>
                        {
                            return ContactController.NewContact(packet, clientRequest);
                        });
                        break;
                }
            }
        }

        /// <summary>
        /// Static because it uses no instance state. Replace removes every occurrence of the
        /// prefix, not only the leading one, and the rest is parsed as ResponseSubscribeAsServer.
        /// The two known statuses are only written to the console and the default log, and no reply
        /// is sent. Any other status throws ArgumentOutOfRangeException, which passes through
        /// HandleDataReceived to its caller.
        /// </summary>
        private static void HandleCloudSubscribe(string data)
        {
            var responseCloudSubscribe = JsonConvert.DeserializeObject<ResponseSubscribeAsServer>(data.Replace("SERVER_SUBSCRIBE", string.Empty));
            switch (responseCloudSubscribe.ServerResponseStatus)
            {
                case ServerResponseStatus.Subscribed:
                    // The literal 51 here matches the one in HandleVersionRequest and
                    // FillPacketInformation, so all three have to change together.
                    Console.WriteLine("Subscribed as Server. Server Version: " + 51);
                    Elderix.Logging.Log.WriteDefaultLogEntry("Subscribed as Server. Server Version: " + 51);
                    break;
                case ServerResponseStatus.Error:
                    Console.WriteLine("Could not subscribe as server: " + responseCloudSubscribe.Error);
                    Elderix.Logging.Log.WriteDefaultLogEntry("Could not subscribe as server: " + responseCloudSubscribe.Error);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Deserializes the FeatureRequest and passes this instance, the wrapper and the packet to
        /// FeatureController. These are the values HandleFeatureResponse takes to send the answer.
        /// Only exceptions thrown while RequestFeatures runs on this thread are caught here and
        /// answered through HandleExceptionOld.
        /// </summary>
        private void HandleFeatureRequest(RequestWrapper requestWrapper, HeaderPacket request)
        {
            try
            {
                var featureRequest = JsonConvert.DeserializeObject<FeatureRequest>(requestWrapper.RequestObject);
                FeatureController.RequestFeatures(this, requestWrapper, request, featureRequest);
            }
            catch (Exception e)
            {
                HandleExceptionOld(requestWrapper, request, (int)TransferDataType.FeatureRequest, e);
            }
        }

        /// <summary>
        /// Internal so that code outside this class holding this instance can send the feature
        /// answer. The reply is tagged FeatureRequest and echoes the request's unique id, like the
        /// success replies of SendResultToClient.
        /// </summary>
        internal void HandleFeatureResponse(RequestWrapper requestWrapper, HeaderPacket request, FeatureResponse featureResponse)
        {
            try
            {
                // Serialization happens inside the try, so a failure there still produces an error
                // reply tagged FeatureRequest.
                var response = JsonConvert.SerializeObject(featureResponse);

                var result = new ResponseWrapper((int)TransferDataType.FeatureRequest,
                    ResponseStatus.Success, String.Empty, String.Empty, String.Empty, response, requestWrapper.UniqueId);

                HandleResult(FillPacketInformation(request, result));
            }
            catch (Exception e)
            {
                HandleExceptionOld(requestWrapper, request, (int)TransferDataType.FeatureRequest, e);
            }
        }

        /// <summary>
        /// The body is a JSON array of TrackingRequest, and each item is tracked and answered on
        /// its own, so three items give three success packets. If the second item throws, the first
        /// stays tracked and answered, the third is skipped, and one error reply is sent. An empty
        /// array sends nothing. A JSON null makes foreach throw, which produces an error reply.
        /// </summary>
        private void HandleNewLateTrackingRequest(RequestWrapper requestWrapper, HeaderPacket request)
        {
            try
            {
                var trackingRequests = JsonConvert.DeserializeObject<List<TrackingRequest>>(requestWrapper.RequestObject);
                foreach (var trackingRequest in trackingRequests)
                {
                    TrackingRequestController.Track(request, trackingRequest);
                    var response = JsonConvert.SerializeObject(new TrackingReponse(trackingRequest.EmailGuid));

                    // The last argument here is the item's contact email, where the other replies
                    // pass the wrapper's unique id.
                    var result = new ResponseWrapper((int)TransferDataType.LateTrackingRequest,
                        ResponseStatus.Success, String.Empty, String.Empty, String.Empty, response, trackingRequest.ContactEmail);

                    // Sent inside the loop, so the client can receive some success replies before
                    // a later item fails.
                    HandleResult(FillPacketInformation(request, result));
                }
            }
            catch (Exception e)
            {
                HandleExceptionOld(requestWrapper, request, (int)TransferDataType.LateTrackingRequest, e);
            }
        }

        /// <summary>
        /// Clears the caches and then runs the UDF update on the thread pool, like the other
        /// background writes. The reply comes from the pool thread.
        /// </summary>
        private void HandleUdfUpdateRequest(HeaderPacket request)
        {
            CacheController.ClearCaches();
            Task.Run(() =>
            {
                SendResultToClient(request, TransferDataType.UdfUpdateRequest, (UdfUpdateRequest clientRequest) =>
                {
                    return UdfController.UdfUpdateController(request, clientRequest);
                });
            });
        }

        /// <summary>
        /// Serves timeline responses from a cache keyed on database, card code and filter text.
        /// Example: two requests arrive with the same database, card code and filter. The first
        /// misses, calls TimelineController and stores the result; the second returns that stored
        /// object, until a write request clears the caches. A null Filter throws on ToString and
        /// becomes an error reply through SendResultToClient.
        /// </summary>
        private void HandleTimelineRequest(HeaderPacket request)
        {
            SendResultToClient(request, TransferDataType.TimelineRequest, (TimelineRequest clientRequest) =>
            {
                // The filter text is part of the key, so the same card code with a different
                // filter gets its own entry.
                var key = KeyWordController.GetKeywordFromDatabaseAndCardCodeAndFilter(clientRequest.Database, clientRequest.CardCode, clientRequest.Filter.ToString());

                object timelineResponse;
                var timelineResponseFromCache = CacheController.GetTimelineResponses(key);
                // Null from the cache means a miss.
                if (timelineResponseFromCache != null)
                {
                    timelineResponse = timelineResponseFromCache;
                }
                else
                {
                    timelineResponse = TimelineController.GetTimelineRespons(request.ApiKey, clientRequest);
                    // The entry is stamped with local time from DateTime.Now along with the
                    // response.
                    CacheController.AddTimeLineResponseToCache(key, new Model.CacheResult<object>(DateTime.Now, timelineResponse));
                }
                return timelineResponse;
            });
        }

        /// <summary>
        /// Uses the same cache pattern as the timeline, but the key is only database and card code,
        /// with no filter. A miss calls GetTop10Trackings, and the result is stored and read
        /// through the all tracked cache methods.
        /// </summary>
        private void HandleTopTrackingRequest(HeaderPacket request)
        {
            SendResultToClient(request, TransferDataType.TopTrackingRequest, (AllTrackedRequest clientRequest) =>
            {
                var key = KeyWordController.GetKeywordFromDatabaseAndCardCode(clientRequest.Database, clientRequest.CardCode);

                object topTrackingResponse;
                var topTrackedFromCache = CacheController.GetAllTrackedResponses(key);
                if (topTrackedFromCache != null)
                {
                    topTrackingResponse = topTrackedFromCache;
                }
                else
                {
                    topTrackingResponse = TrackingRequestController.GetTop10Trackings(request.ApiKey, clientRequest);
                    CacheController.AddAllTrackedResponseToCache(key, new Model.CacheResult<object>(DateTime.Now, topTrackingResponse));
                }
                return topTrackingResponse;
            });
        }

        /// <summary>
        /// Always answers Success with VersionResponse(51) and the request's unique id. There is no
        /// try block, so a failure in FillPacketInformation or HandleResult reaches the caller of
        /// HandleDataReceived.
        /// </summary>
        private void HandleVersionRequest(RequestWrapper requestWrapper, HeaderPacket request)
        {
            var response = JsonConvert.SerializeObject(new VersionResponse(51));

            var result = new ResponseWrapper((int)TransferDataType.ServerVersionRequest,
                ResponseStatus.Success, String.Empty, String.Empty, String.Empty, response, requestWrapper.UniqueId);

            HandleResult(FillPacketInformation(request, result));
        }

        /// <summary>
        /// Still reached from the ClientDataAssemblyAvailableRequest case. It serializes the
        /// database information for the packet's API key and answers Success, or sends an error
        /// through HandleExceptionOld.
        /// </summary>
        [Obsolete("Replaced by new cache system")]
        private void HandleUserDatabaseInformationRequest(HeaderPacket request, RequestWrapper requestWrapper)
        {
            try
            {
                // Reads the database information on every call; nothing is cached on this path.
                var response = JsonConvert.SerializeObject(DatabaseInfoRequestController.GetInfoFromDatabases(request.ApiKey));

                var result = new ResponseWrapper((int)TransferDataType.ClientDataAssemblyAvailableRequest,
                    ResponseStatus.Success, String.Empty, String.Empty, String.Empty, response, requestWrapper.UniqueId);

                HandleResult(FillPacketInformation(request, result));
            }
            catch (Exception e)
            {
                HandleExceptionOld(requestWrapper, request, (int)TransferDataType.ClientDataAssemblyAvailableRequest, e);
            }
        }

        /// <summary>
        /// Cached like the timeline, keyed on database, card code and filter text.
        /// OpenObjectRequest1 reaches the same controller call without this cache.
        /// </summary>
        private void HandleOpenObjectRequest(HeaderPacket request)
        {
            SendResultToClient(request, TransferDataType.OpenObjectRequest, (OpenObjectRequest clientRequest) =>
            {
                var key = KeyWordController.GetKeywordFromDatabaseAndCardCodeAndFilter(clientRequest.Database, clientRequest.CardCode, clientRequest.Filter.ToString());

                object openObjectsResponse;
                var openObjectsFromCache = CacheController.GetOpenObjects(key);
                if (openObjectsFromCache != null)
                {
                    openObjectsResponse = openObjectsFromCache;
                }
                else
                {
                    openObjectsResponse = OpenObjectRequestController.GetOpenObjects(request.ApiKey, clientRequest);
                    CacheController.AddOpenObjectsToCache(key, new Model.CacheResult<object>(DateTime.Now, openObjectsResponse));
                }
                return openObjectsResponse;
            });
        }

        /// <summary>
        /// Builds the packet that goes back to the sender: the same API key, client connection id
        /// and user information as the incoming packet, plus version 51, this instance's product
        /// name, the reply wrapper and an empty login list.
        /// </summary>
        private HeaderPacket FillPacketInformation(HeaderPacket headerPacket, ResponseWrapper request)
        {
            return
                RequestController.GetServerResponse(headerPacket.ApiKey,
                    51,
                    ProductName,
                    headerPacket.ClientConnectionId,
                    headerPacket.UserInformation, request, new List<LoginInformation>());
        }

        /// <summary>
        /// The shared path for most cases. It reads the wrapper from the packet again, deserializes
        /// its RequestObject as T, runs action, serializes whatever action returns, and sends a
        /// Success wrapper tagged with dataType and the request's unique id. The wrapper lookup is
        /// outside the try, so a failure there produces no reply and propagates to the caller or,
        /// in background cases, ends the task.
        /// </summary>
        private void SendResultToClient<T>(HeaderPacket headerPacket, TransferDataType dataType, Func<T, object> action)
        {
            var request = ResponseController.GetRequestWrapperFromHeaderPacket(headerPacket);
            try
            {
                string response;
                // A JSON null body passes null to action when T is a reference type, so the
                // controller sees a null request.
                var clientRequest = JsonConvert.DeserializeObject<T>(request.RequestObject);
                response = JsonConvert.SerializeObject(action(clientRequest));

                HandleResult(FillPacketInformation(headerPacket,
                    new ResponseWrapper((int)dataType, ResponseStatus.Success,
                        String.Empty, String.Empty, String.Empty, response, request.UniqueId)));
            }
            catch (Exception e)
            {
                // A ServerException supplies its description, error code and database. Any other
                // exception is sent as its full ToString text with an empty code and database.
                // Both branches echo the original request object and unique id, which pairs the
                // error with its request.
                if (e is ServerException exception)
                {
                    var errorResponse = new ResponseWrapper((int)dataType, ResponseStatus.Error, exception.Description,
                        exception.ErrorCode, exception.Database, request.RequestObject, request.UniqueId);
                    HandleResult(FillPacketInformation(headerPacket, errorResponse));
                }
                else
                {
                    var errorResponse = new ResponseWrapper((int)dataType, ResponseStatus.Error, e.ToString(),
                        String.Empty, String.Empty, request.RequestObject, request.UniqueId);
                    HandleResult(FillPacketInformation(headerPacket, errorResponse));
                }
            }
        }

        /// <summary>
        /// The error path for the handlers that do not go through SendResultToClient. Here a
        /// ServerException is reported by its full ToString text rather than its Description. Only
        /// the error code and database differ between the two branches.
        /// </summary>
        private void HandleExceptionOld(RequestWrapper requestWrapper, HeaderPacket request, int transferDataType, Exception exception)
        {
            ResponseWrapper errorResponse;
            var serverException = exception as ServerException;
            if (serverException != null)
            {
                errorResponse = new ResponseWrapper(transferDataType, ResponseStatus.Error, exception.ToString(),
                    serverException.ErrorCode, serverException.Database, requestWrapper.RequestObject, requestWrapper.UniqueId);
            }
            else
            {
                errorResponse = new ResponseWrapper(transferDataType, ResponseStatus.Error, exception.ToString(),
                    String.Empty, String.Empty, requestWrapper.RequestObject, requestWrapper.UniqueId);
            }
            HandleResult(FillPacketInformation(request, errorResponse));
        }
    }
}
