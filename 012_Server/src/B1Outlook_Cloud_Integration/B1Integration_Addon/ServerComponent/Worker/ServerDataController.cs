/*
 * Routes each JSON message that arrives from the cloud connection to a request handler, and sends
 * every reply back through the HandleResult callback. HandleDataReceived takes the raw string and
 * handles a subscribe reply on its own. For anything else it deserializes a HeaderPacket, pulls
 * out the RequestWrapper and switches on its transfer type. Most types go through
 * SendResultToClient, which deserializes the typed request, runs a handler lambda, serializes the
 * result and turns each family of exceptions into an error ResponseWrapper. FillPacketInformation
 * then wraps success or error into the outgoing packet. Many write requests clear the shared
 * server cache first, and several handlers run on the thread pool, so the call returns before
 * their reply is sent.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.Threading.Tasks;
using Attachments;
using Common;
using Common.Control;
using Common.Interfaces.Model;
using Common.Logging;
using Common.Model;
using Common.Model.DataExplorer;
using Connector.Web.Shared.Control;
using Connector.Web.Shared.Model;
using Microsoft.Practices.ServiceLocation;
using Newtonsoft.Json;
using SBO.DataAccess;
using ServerComponent.Shared.Control;
using ServerComponent.Shared.Model;
using ServerComponent.Shared.Model.Faults;
using ServerComponent.Worker.Control;
using ServerComponent.Worker.Control.CacheControllers;
using ServerComponent.Worker.Control.DataExplorer;
using Elderix.Utilities;

namespace ServerComponent.Worker
{
	/// <summary>
	/// Per-instance state is the reply callback, the product name and the one-shot metadata flag.
	/// The garbage-collection timer is static, so every instance in the process shares it.
	/// </summary>
	public class ServerDataController : IServerDataController
	{
		/// <summary>
		/// Receives every outgoing packet: successes, errors, the per-item late-tracking replies
		/// and feature replies. It can be invoked from thread-pool threads when a case uses
		/// Task.Run.
		/// </summary>
		public readonly Action<HeaderPacket> HandleResult;
		/// <summary>
		/// Passed unchanged into RequestController.GetServerResponse for each reply that
		/// FillPacketInformation builds.
		/// </summary>
		public readonly string ProductName;
		/// <summary>
		/// Set to true the first time a missing-metadata error is seen, and nothing in this class
		/// sets it back to false. So each controller instance tries the metadata recreate and the
		/// retry at most once in its lifetime.
		/// </summary>
		private bool _triedToFixMetadata;

		/// <summary>
		/// Starts at DateTime.MinValue, so the first message received by any instance forces a
		/// collection. Because the field is static, the ten-second spacing is shared by every
		/// instance.
		/// </summary>
		private static DateTime _nextGcCollect = DateTime.MinValue;


		public ServerDataController(Action<HeaderPacket> handleResult, string productName)
		{
			HandleResult = handleResult;
			ProductName = productName;
		}

		/// <summary>
		/// Addresses the reply back to the sender by reusing the incoming packet's api key, client
		/// connection id and user information. It passes an empty login list and the same fixed
		/// number that HandleVersionRequest reports.
		/// </summary>
		private HeaderPacket FillPacketInformation(HeaderPacket headerPacket, ResponseWrapper request)
		{
			var serverResponse = RequestController.GetServerResponse(headerPacket.ApiKey, 151, ProductName, headerPacket.ClientConnectionId, headerPacket.UserInformation, request, new List<LoginInformation>());
			return serverResponse;
		}

		/// <summary>
		/// The attachment controller is built per call from the packet's api key. Exceptions from
		/// deserializing or from GetAttachment are not caught here; they surface to the caller,
		/// which is the Attachment case blocking on .Result.
		/// </summary>
		private async Task<AttachmentResponse> HandleAttachmentDownload(RequestWrapper requestWrapper, HeaderPacket headerPacket)
		{
			var attachmentRequest = JsonConvert.DeserializeObject<AttachmentRequest>(requestWrapper.RequestObject);

			var attachmentController = new ServerComponent.Worker.Control.AttachmentsController(headerPacket.ApiKey);
			// GetAttachment yields a bool. True maps to Success and false maps to ProviderError,
			// so a provider that simply fails still produces a normal response object rather than
			// an exception.
			var attachmentStatus = await attachmentController.GetAttachment(attachmentRequest) ? AttachmentTransferStatus.Success : AttachmentTransferStatus.ProviderError;
			

			return new AttachmentResponse(attachmentRequest.AttachmentInfo, attachmentStatus);
		}

		/// <summary>
		/// Called only for messages that start with the subscribe tag. The body after the tag is
		/// plain JSON for ResponseSubscribeAsServer rather than a HeaderPacket.
		/// </summary>
		private void HandleCloudSubscribe(string data)
		{
			// Replace removes every occurrence of the tag, not just the leading one, before the
			// rest is parsed as JSON.
			var subscribeResponse = JsonConvert.DeserializeObject<ResponseSubscribeAsServer>(data.Replace("SERVER_SUBSCRIBE", string.Empty));
			switch (subscribeResponse.ServerResponseStatus)
			{
				case ServerResponseStatus.Accepted:
					{
						Console.WriteLine("Subscribed as Server. Server Version: " + VersionController.VersionAsString);
						ServiceLocator.Current.GetInstance<ILogController>().LogMessage("Subscribed as Server. Server Version: " + VersionController.VersionAsString, LogEntryType.Info);
						break;
					}
				case ServerResponseStatus.Refused:
					{
						Console.WriteLine("Could not subscribe as server: " + subscribeResponse.Error);
						ServiceLocator.Current.GetInstance<ILogController>().LogMessage("Could not subscribe as server: " + subscribeResponse.Error, LogEntryType.Info);

						break;
					}
				// Any status other than Accepted or Refused throws here. The exception is not
				// caught in this class, so it propagates out of HandleDataReceived to whoever
				// delivered the message.
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Error path for the handlers that do not use SendResultToClient (feature, late tracking
		/// and feature-response serialization). It echoes the original request object and UniqueId
		/// so the client can match the error to its request.
		/// </summary>
		private void HandleExceptionOld(RequestWrapper requestWrapper, HeaderPacket request, int transferDataType, Exception exception)
		{
			ResponseWrapper responseObject;
			// Only ServerException carries an error code and a database name. Every other
			// exception reports empty strings for both fields.
			if (exception is ServerException)
			{
				var serverException = (ServerException)exception;
				responseObject = new ResponseWrapper(transferDataType, ResponseStatus.Error, exception.GetExceptionMessageForDisplay(), exception.GetExceptionStackTraceForDisplay(),
				                                     serverException.ErrorCode, serverException.Database, requestWrapper.RequestObject, requestWrapper.UniqueId);
			}
			else
			{
				responseObject = new ResponseWrapper(transferDataType, ResponseStatus.Error, exception.GetExceptionMessageForDisplay(), exception.GetExceptionStackTraceForDisplay(), string.Empty,
				                                     string.Empty, requestWrapper.RequestObject, requestWrapper.UniqueId);
			}

			HandleResult(FillPacketInformation(request, responseObject));
		}

		/// <summary>
		/// The deserialized FeatureRequest goes to FeatureController together with this instance,
		/// instead of a value being returned. Any reply therefore goes out through this controller;
		/// HandleFeatureResponse has the matching wrapper and header parameters.
		/// </summary>
		private void HandleFeatureRequest(RequestWrapper requestWrapper, HeaderPacket request, IDataLayerInstance dataLayerInstance)
		{
			try
			{
				var requestObject = JsonConvert.DeserializeObject<FeatureRequest>(requestWrapper.RequestObject);
				FeatureController.RequestFeatures(this, requestWrapper, request, requestObject, dataLayerInstance);
			}
			catch (Exception exception)
			{
				HandleExceptionOld(requestWrapper, request, (int)TransferDataType.FeatureRequest, exception);
			}
		}

		/// <summary>
		/// Gathers calendar items across the requested databases. For each database it finds the
		/// caller's login for that database and api key, resolves the user's identification object,
		/// and appends that database's activities for the time range and activity types. Databases
		/// with no matching login or no identification object are skipped without error.
		/// </summary>
		private BaseResponse<CalendarItem> HandleGetCalendarEntries(HeaderPacket headerPacket, CalendarRequest request, IDataLayerInstance dataLayerInstance)
		{
			var calendarItems = new List<CalendarItem>();
			foreach (var database in request.DatabasesToGetDataFrom)
			{
				var loginInformationList = headerPacket.LoginInformation;
				// A null login list returns an empty response at once, even if earlier databases
				// would have matched. If DatabasesToGetDataFrom is empty, this check never runs
				// and the response is built from the empty list at the end.
				if (loginInformationList == null)
				{
					return new BaseResponse<CalendarItem>();
				}

				LoginInformation loginInformation = null;
				// The loop does not break, so when several logins match the same database and api
				// key, the last one wins. Example: databases [A, B] with a login only for A gives
				// items from A alone.
				foreach (var userLoginInformation in loginInformationList)
				{
					if (userLoginInformation.Database == database
					 && userLoginInformation.ApiKey == headerPacket.ApiKey)
					{
						loginInformation = userLoginInformation;
					}
				}

				if (loginInformation != null)
				{
					var userName = loginInformation.Username;
					var userIdentificationObject = new UserIdentificationController(dataLayerInstance).GetUserIdentificationObject(database, userName);

					// A null identification object means the user was not found in that database,
					// and the database contributes no items.
					if (userIdentificationObject != null)
					{
						var calendarItemsInDatabase = new GetCalendarActivities(dataLayerInstance).Get(headerPacket, new CalendarActivitiesRequest(database, userIdentificationObject, request.StartingTime, request.EndingTime, request.ActivityTypesToGet));
						calendarItems.AddRange(calendarItemsInDatabase);
					}
				}
			}

			var calendarItemsResponse = new BaseResponse<CalendarItem>(calendarItems);
			return calendarItemsResponse;
		}

		/// <summary>
		/// Tracks several emails in one request and sends one success packet per email as each is
		/// tracked. If the third item throws, the first two replies have already gone out, and one
		/// error packet for the whole request follows.
		/// </summary>
		private void HandleNewLateTrackingRequest(RequestWrapper requestWrapper, HeaderPacket request, IDataLayerInstance dataLayerInstance)
		{
			try
			{
				var requestObject = JsonConvert.DeserializeObject<LateTrackingRequest>(requestWrapper.RequestObject);
				var trackingRequests = requestObject.TrackingRequests;

				// A new TrackingRequestController is created for every item, all sharing the same
				// data layer instance.
				foreach (var trackingRequest in trackingRequests)
				{
					var trackingRequestController = new TrackingRequestController(dataLayerInstance);
					trackingRequestController.Track(request, trackingRequest);

					// Send success to client
					var responseObject = JsonConvert.SerializeObject(new TrackingReponse(trackingRequest.EmailGuid));
					// The per-item reply carries the item's ContactEmail in the slot where other
					// replies put requestWrapper.UniqueId, and its body is the serialized
					// TrackingReponse for that email's guid.
					var responseWrapper = new ResponseWrapper((int)TransferDataType.LateTrackingRequest, ResponseStatus.Success, string.Empty, string.Empty, string.Empty, string.Empty, responseObject, trackingRequest.ContactEmail);
					HandleResult(FillPacketInformation(request, responseWrapper));
				}
			}
			catch (Exception exception)
			{
				// Reached from deserialization errors as well as from a failing Track call. The
				// error uses the request-level UniqueId, not a per-email value.
				HandleExceptionOld(requestWrapper, request, (int)TransferDataType.LateTrackingRequest, exception);
			}
		}

		/// <summary>
		/// Open-object data is cached for the ten-minute region under a key built from database,
		/// card code and filter text. A repeat request with the same three values is answered from
		/// cache without touching the data layer until the entry expires or ClearCaches runs.
		/// </summary>
		private void HandleOpenObjectRequest(HeaderPacket header, IDataLayerInstance dataLayerInstance)
		{
			SendResultToClient<OpenObjectRequest>(header, TransferDataType.OpenObject, clientRequest =>
			{
				// See if we have it in cache:
				var key = KeyWordController.GetKeywordFromDatabaseAndCardCodeAndFilter(clientRequest.DatabaseToWorkWith, clientRequest.CardCode, clientRequest.Filter.ToString());
				// The factory lambda runs only on a cache miss. The header captured in it belongs
				// to the request that filled the cache, so later hits return data produced for
				// that first caller.
				var data = ServerCacheController.Instance.GetOrAdd(key,
					() =>
					{
						return new OpenObjectController(dataLayerInstance).Get(header, clientRequest);
					}, CacheRegion.TenMinutes.ToString());
				return data;
			});
		}

		/// <summary>
		/// Combines the attachment provider details looked up by api key with a freshly generated
		/// primary key. The key is obtained from the DI API worker without opening a database and
		/// returned as an integer.
		/// </summary>
		private SettingsResponse HandleSettingsRequest(HeaderPacket headerPacket, BaseRequest request)
		{
			var attachmentProviderInformation = SubscriptionController.GetAttachmentProviderInformationFromApiKey(headerPacket.ApiKey);
			var attachmentIdentificationNumber = DiApiWorkerController.Instance.CallDiApiWithoutDatabaseAccess(request).GetNewPrimaryKeyAsInteger();
			return new SettingsResponse(attachmentProviderInformation, attachmentIdentificationNumber);
		}

		/// <summary>
		/// Same caching scheme as the open-object handler, keyed by database, card code and filter.
		/// Entries go in the thirty-minute region, and the builder receives the api key from the
		/// header.
		/// </summary>
		private void HandleTimelineRequest(HeaderPacket request)
		{
			SendResultToClient<TimelineRequest>(request, TransferDataType.TimelineRequestV2, clientRequest =>
			{
				var key = KeyWordController.GetKeywordFromDatabaseAndCardCodeAndFilter(clientRequest.DatabaseToWorkWith, clientRequest.CardCode, clientRequest.Filter.ToString());
				// On a miss TimelineController builds the response; on a hit the cached object is
				// serialized again for this client.
				var data = ServerCacheController.Instance.GetOrAdd(key,
					() => TimelineController.GetTimelineRespons(request.ApiKey, clientRequest), CacheRegion.ThirtyMinutes.ToString());
				return data;
			});
		}

		/// <summary>
		/// Caches are cleared before the update starts, so any later read reloads instead of
		/// showing pre-update values. The update itself runs on the thread pool, so
		/// HandleDataReceived returns before the reply is sent.
		/// </summary>
		private void HandleUdfUpdateRequest(HeaderPacket request)
		{
			ServerCacheController.ClearCaches();
			// The task is not awaited. SendResultToClient catches its own errors and replies with
			// them, so failures reach the client as error packets rather than as a faulted task.
			Task.Run(() =>
			{
				SendResultToClient<UdfUpdateRequest>(request, TransferDataType.UdfUpdateRequest,
				                                     clientRequest => new UpdateUdfController().Update(request, clientRequest));
			});
		}

		/// <summary>
		/// Replies synchronously with a VersionResponse built from a fixed number. The request body
		/// is not read; only its UniqueId is echoed back.
		/// </summary>
		private void HandleVersionRequest(RequestWrapper requestWrapper, HeaderPacket request)
		{
			var versionResponse = JsonConvert.SerializeObject(new VersionResponse(151));
			var responseWrapper = new ResponseWrapper((int)TransferDataType.ValidateVersions, ResponseStatus.Success, string.Empty, string.Empty, string.Empty, string.Empty, versionResponse, requestWrapper.UniqueId);
			HandleResult(FillPacketInformation(request, responseWrapper));
		}

		/// <summary>
		/// Wrapper for the same block-strucuture used in response on data-request from the client
		/// </summary>
		/// <param name="headerPacket"></param>
		/// <param name="dataType"> </param>
		/// <param name="action"></param>
		/// <typeparam name="T">The type of the request the client send to the server</typeparam>
		private void SendResultToClient<T>(HeaderPacket headerPacket, TransferDataType dataType, Func<T, object> action)
		{
			// Shared pipeline for typed requests. It deserializes the request into T, runs the
			// handler, and serializes the result. On success it replies with status Success. On
			// failure it replies with an error packet holding the request's UniqueId.
			// Deserialization failures land in the final generic catch like any handler error.
			var requestWrapper = ResponseController.GetRequestWrapperFromHeaderPacket(headerPacket);
			var log = ServiceLocator.Current.GetInstance<ILogController>();
			try
			{
				// A request body that does not match T throws here, and the error reply then
				// carries the raw request text back to the client.
				var r = JsonConvert.DeserializeObject<T>(requestWrapper.RequestObject);

				var result = action(r);
				// Auto type names add a $type marker wherever the runtime type differs from the
				// declared type, so the client can rebuild derived classes. Preserving all
				// references writes $id and $ref, so shared objects and cycles are emitted once.
				// The client must deserialize with compatible settings.
				var jsonSerializerSettings = new JsonSerializerSettings
				                             {
					                             TypeNameHandling = TypeNameHandling.Auto,
					                             PreserveReferencesHandling = PreserveReferencesHandling.All
				                             };
				var jsonResult = JsonConvert.SerializeObject(result, jsonSerializerSettings);

				HandleResult(FillPacketInformation(headerPacket,
				                                   new ResponseWrapper((int)dataType, ResponseStatus.Success, string.Empty, 
					                                       string.Empty, string.Empty, string.Empty, jsonResult, requestWrapper.UniqueId)));
			}
			catch (FaultException<DiApiWorkerFault> exception)
			{
				// The catch order matters: FaultException<T> derives from FaultException, so the
				// two generic fault catches must precede the plain one, and ServerException must
				// precede Exception. For a worker fault, non-fatal data from the fault is returned
				// in place of the original request when present, serialized with the same settings
				// as success results.
				var jsonSerializerSettings = new JsonSerializerSettings
				{
					TypeNameHandling = TypeNameHandling.Auto,
					PreserveReferencesHandling = PreserveReferencesHandling.All
				};
				// The data passed to this will be the hopefully original data send from the client:
				var dataToReturnToClient = exception.Detail.DataIfNotFatal == null ? requestWrapper.RequestObject : JsonConvert.SerializeObject(exception.Detail.DataIfNotFatal, jsonSerializerSettings);
				// Then we need to convert the error back to normal from the serialized version called "exceptions.Detail":
				var log1 = exception.Detail.Message + " - " + exception.Detail.StackTrace;
				// Message, stack trace, error code and database all come from the fault detail,
				// not from the FaultException itself, so the client sees the worker's own error.
				var response = new ResponseWrapper((int)dataType, ResponseStatus.Error, exception.Detail.Message, exception.Detail.StackTrace, exception.Detail.ErrorCode,
					exception.Detail.Database, dataToReturnToClient, requestWrapper.UniqueId);
				log.LogMessage(log1, LogEntryType.Error);
				HandleResult(FillPacketInformation(headerPacket, response));
			}
			catch (FaultException<DiConnectionFault> exception)
			{
				// Connection faults to the DI API worker are prefixed with a fixed marker in the
				// message so the client can tell them apart from other errors. The original
				// request object is returned unchanged.
				var log1 = exception.Detail.Error;
				var response = new ResponseWrapper((int)dataType, ResponseStatus.Error, "DI_API_CONNECTION_ERROR:" + exception.Detail.Error, exception.Detail.StackTrace, exception.Detail.ErrorCode, exception.Detail.Database, requestWrapper.RequestObject,
					requestWrapper.UniqueId);
				log.LogMessage(log1, LogEntryType.Error);
				HandleResult(FillPacketInformation(headerPacket, response));
			}
			catch (FaultException exception)
			{
				// Any other WCF fault. Its full ToString is logged, but only the message and stack
				// trace go to the client, with empty error code and database.
				var log1 = exception.ToString();
				var response = new ResponseWrapper((int)dataType, ResponseStatus.Error, exception.Message, exception.StackTrace, string.Empty, string.Empty, requestWrapper.RequestObject,
					requestWrapper.UniqueId);
				log.LogMessage(log1, LogEntryType.Error);
				HandleResult(FillPacketInformation(headerPacket, response));
			}
			catch (ServerException exception)
			{
				// ServerException is the project's own error type and carries its error code and
				// database. Handlers such as the attachment case convert file-system errors into
				// it so those fields reach the client.
				var log1 = exception.Description + exception.StackTrace;
				var response = new ResponseWrapper((int)dataType, ResponseStatus.Error, exception.Description, exception.StackTrace, exception.ErrorCode, exception.Database, requestWrapper.RequestObject,
					requestWrapper.UniqueId);
				log.LogMessage(log1, LogEntryType.Error);
				HandleResult(FillPacketInformation(headerPacket, response));
			}
			catch (Exception exception)
			{
				// Last resort for every other exception. KnownErrorController inspects the message
				// text, and when it recognises a missing database or missing metadata it puts a
				// readable explanation in front of the original message.
				var message = exception.GetExceptionMessageForDisplay();

				var knownController = new KnownErrorController();
				// The message is prepended with blank lines so the explanation stands out from the
				// technical text that follows.
				var knownErrorResult = knownController.GetKnownErrorResult(exception.Message);
				if (knownErrorResult.MissingDatabase)
				{
					message = Environment.NewLine + Environment.NewLine + "Database '" + knownErrorResult.Database + "' was not found - please check server configuration and re-run the CRMFO Server Wizard" + Environment.NewLine + Environment.NewLine +
						Environment.NewLine + message;
				}

				// The first missing-metadata error on this instance triggers a recreate attempt
				// and a full retry. Later ones only add the explanation.
				if (knownErrorResult.MissingMetadata)
				{
					if (!_triedToFixMetadata)
					{
						// The flag is set before the recreate and the retry. If the retried
						// request fails with missing metadata again, the nested call sees true and
						// replies with the explanation instead of recursing. The handler action
						// runs a second time, and the early return keeps this call from sending a
						// second reply.
						_triedToFixMetadata = true;
						try
						{
							// A failed recreate is only logged as a warning; the retry still runs
							// and reports whatever error it then gets.
							DiApiWorkerController.Instance.RecreateMetadata();
						}
						catch (Exception e)
						{
							log.LogMessage("Recreate of metadata failed: " + e, LogEntryType.Warning);
						}

						// Run the request again after the recreate attempt
						SendResultToClient(headerPacket, dataType, action);

						return;
					}

					// Reached when this instance has already used its single retry.
					message = Environment.NewLine + Environment.NewLine + "Metadata is missing in one or more databases connected to CRMFO. Please log into the server, Re-run the server-wizard and restart the CRMFO Service" + Environment.NewLine + Environment.NewLine +
						Environment.NewLine + message;
				}

				// Uses the possibly extended message but the original exception's stack trace, and
				// the original request object is echoed back.
				var response = new ResponseWrapper((int)dataType, ResponseStatus.Error, message, exception.GetExceptionStackTraceForDisplay(), string.Empty, string.Empty, requestWrapper.RequestObject,
					requestWrapper.UniqueId);
				log.LogMessage($"Error getting data from server: {exception}", LogEntryType.Error);
				HandleResult(FillPacketInformation(headerPacket, response));
			}
		}


		/// <summary>
		/// The entry-point to the server from the client is here. This method will parse a json-formatted string to identify the customer and types of requests/requests to the server.
		/// </summary>
		/// <param name="data"></param>
		public void HandleDataReceived(string data)
		{
			// Forces a full garbage collection at most once per ten-second window. Example: a
			// message at time t collects and moves the next point to t + 10 s. Messages before
			// then skip the collection, and the first one after it collects again.
			if (DateTime.Now > _nextGcCollect)
			{
				System.GC.Collect();
				_nextGcCollect = DateTime.Now.AddSeconds(10);
			}
			

			// If we have tried to subscribe and data start with the tag "SERVER_SUBSCRIBE" we know it is the response from the Cloud and does not follow the required format.
			// The Cloud was changed from sending the data as part of the packet to sending the data directly, which means other requests need to comply
			if (data.StartsWith("SERVER_SUBSCRIBE"))
			{
				// Subscribe replies are not HeaderPacket JSON, so they must be caught before the
				// deserialization below.
				HandleCloudSubscribe(data);
				return;
			}

			// Every other message must be a HeaderPacket. A packet with null Data is ignored, and
			// no reply is sent for it.
			var headerPacket = JsonConvert.DeserializeObject<HeaderPacket>(data);
			if (headerPacket.Data != null)
			{
				var requestWrapper = ResponseController.GetRequestWrapperFromHeaderPacket(headerPacket);
				// The numeric type from the wrapper is cast to the enum without range checking. A
				// value matching no case in either switch produces no reply.
				var transferDataType = (TransferDataType)requestWrapper.TransferDataType;

				// The data layer is resolved from the api key for every request, including types
				// whose handlers never use it.
				var dataLayerInstance = DatabaseFactoryController.GetDataLayer(headerPacket.ApiKey);
				// Logging happens before dispatch, so the full request body is recorded even when
				// the handler later fails.
				WriteExtendedLog(transferDataType, requestWrapper);

				// Cases either reply synchronously through SendResultToClient or a dedicated
				// handler, or start a thread-pool task and return at once. Order of replies
				// between requests is therefore not guaranteed to follow order of arrival.
				switch (transferDataType)
				{
					case TransferDataType.ValidateVersions:
						HandleVersionRequest(requestWrapper, headerPacket);
						break;
					case TransferDataType.SentSingleEmailRequest:
						{
							// Tracking a mail changes data that cached open-object and timeline
							// replies may contain, so the caches are dropped before the write.
							ServerCacheController.ClearCaches();
							SendResultToClient<TrackingRequest>(headerPacket, TransferDataType.SentSingleEmailRequest, clientRequest =>
							{
								new TrackingRequestController(dataLayerInstance).Track(headerPacket, clientRequest);
								return new TrackingReponse(clientRequest.EmailGuid);
							});
							break;
						}
					case TransferDataType.BusinessPartnerMatchRequest:
						{
							SendResultToClient<BusinessPartnerMatchRequest>(headerPacket, TransferDataType.BusinessPartnerMatchRequest,
								(clientRequest) => new BusinessPartnerMatchController(dataLayerInstance).Get(headerPacket, clientRequest));
							break;
						}

					// Open object (new CIS)
					case TransferDataType.OpenObject:
						{
							HandleOpenObjectRequest(headerPacket, dataLayerInstance);
							break;
						}
					// Link BP
					case TransferDataType.LinkEmailAndContact:
						{
							ServerCacheController.ClearCaches();
							// Linking runs on the thread pool after the cache clear; the reply
							// arrives later through HandleResult.
							Task.Run(() =>
							{
								SendResultToClient<MultipleBpLinkRequests>(headerPacket, TransferDataType.LinkEmailAndContact,
																					clientRequest => BpLinkController.LinkBps(headerPacket, clientRequest));
							});
							break;
						}
					case TransferDataType.AllTrackedRequest:
						{
							SendResultToClient<AllTrackedRequest>(headerPacket, TransferDataType.AllTrackedRequest, clientRequest => new TrackingRequestController(dataLayerInstance).GetAllTracking(clientRequest));
							break;
						}
					case TransferDataType.UnTrackEmailRequest:
						{
							ServerCacheController.ClearCaches();
							SendResultToClient<UnTrackingRequest>(headerPacket, TransferDataType.UnTrackEmailRequest, clientRequest => new TrackingRequestController(dataLayerInstance).HandleUntrackingRequest(headerPacket, clientRequest));
							break;
						}
					case TransferDataType.UnTrackEmailRequestAll:
						{
							ServerCacheController.ClearCaches();
							SendResultToClient<UnTrackAllRequest>(headerPacket, TransferDataType.UnTrackEmailRequestAll, clientRequest => new TrackingRequestController(dataLayerInstance).HandleUntrackAllRequest(clientRequest));
							break;
						}
					case TransferDataType.TimelineRequestV2:
					{
							HandleTimelineRequest(headerPacket);
							break;
						}
					case TransferDataType.UpdateContactPersonRequest:
						{
							ServerCacheController.ClearCaches();
							Task.Run(
							() =>
							{
								SendResultToClient<ContactUpdateRequest>(headerPacket, TransferDataType.UpdateContactPersonRequest,
																					clientRequest => new UpdateContactPersonController().Update(headerPacket, clientRequest));
							});
							break;
						}

					case TransferDataType.UpdateCompanyRequest:
						{
							ServerCacheController.ClearCaches();
							Task.Run(() =>
							{SendResultToClient<BpUpdateRequest>(headerPacket, TransferDataType.UpdateCompanyRequest,
																					clientRequest => new UpdateBusinessPartnerController().
																						Update(headerPacket, clientRequest));
							});
							break;
						}

					case TransferDataType.PerformanceDataRequest:
						{
							SendResultToClient<PerformanceDataRequest>(headerPacket, TransferDataType.PerformanceDataRequest, clientRequest =>
							{
								var key = KeyWordController.GetKeywordFromDatabaseAndCardCodeAndPermissionList(clientRequest.DatabaseToWorkWith, clientRequest.CardCode, clientRequest.Permissions);
								return PerformanceDataController.PerformanceRequest(headerPacket.ApiKey, clientRequest);
							});
							break;
						}

					case TransferDataType.NewServiceCallRequest:
						{
							ServerCacheController.ClearCaches();
							Task.Run(() =>
							{
								SendResultToClient<NewServiceCallRequest>(headerPacket, TransferDataType.NewServiceCallRequest, clientRequest => new AddServiceCallController().Add(headerPacket, clientRequest));
							});
							break;
						}

					case TransferDataType.NewMeetingToDoRequest:
					case TransferDataType.NewActivityRequest:
						{
							ServerCacheController.ClearCaches();
							Task.Run(() =>
							{
								SendResultToClient<NewActivityRequest>(headerPacket, TransferDataType.NewActivityRequest, clientRequest => new AddActivityController(null).Add(headerPacket, clientRequest));
							});
							break;
						}

					// Clears caches, then hands off to the handler that replies once per tracked
					// email instead of once per request.
					case TransferDataType.LateTrackingRequest:
						{
							ServerCacheController.ClearCaches();
							HandleNewLateTrackingRequest(requestWrapper, headerPacket, dataLayerInstance);
							break;
						}

					case TransferDataType.SingleTrackingDataRequest:
						{
							SendResultToClient<SingleTrackingDataRequest>(headerPacket, TransferDataType.SingleTrackingDataRequest, clientRequest => new TrackingRequestController(dataLayerInstance).GetSingleTrackingData(clientRequest));
							break;
						}

					case TransferDataType.BpContactsInformationRequest:
						{
							SendResultToClient<BpContactsInformationRequest>(headerPacket, transferDataType, clientRequest => new GetContactPersonListController(dataLayerInstance).Get(headerPacket, clientRequest));
							break;
						}

					case TransferDataType.TestUserInformation:
						{
							Task.Run(() =>
							{
								SendResultToClient<TestUserInformationRequest>(headerPacket, TransferDataType.TestUserInformation, clientRequest => TestUserInformation.ValidateUserInformation(headerPacket, clientRequest));
							});
							break;
						}
					case TransferDataType.AddSalesOpportunityRequest:
						{
							ServerCacheController.ClearCaches();
							SendResultToClient<AddSalesOpportunityRequest>(headerPacket, TransferDataType.AddSalesOpportunityRequest, clientRequest => SalesOpportunityController.AddNewSalesOpportunity(headerPacket, clientRequest));
							break;
						}
					case TransferDataType.UpdateSalesOpportunityRequest:
						{
							SendResultToClient<UpdateSalesOpportunityRequest>(headerPacket, TransferDataType.UpdateSalesOpportunityRequest,
																				clientRequest => SalesOpportunityController.UpdateSalesOpportunity(headerPacket, clientRequest));
							break;
						}
					case TransferDataType.UdfUpdateRequest:
						{
							ServerCacheController.ClearCaches();
							HandleUdfUpdateRequest(headerPacket);
							break;
						}
					case TransferDataType.UdfRelatedTableValidValuesRequest:
						{
							SendResultToClient<UdfRelatedTableValidValuesRequest>(headerPacket, TransferDataType.UdfRelatedTableValidValuesRequest,
							                                                      clientRequest => new GetUdfValidValuesFromRelatedTableController(dataLayerInstance).Get(headerPacket, clientRequest));
							break;
						}
					case TransferDataType.MailChimpConfigurationRequest:
						{
							SendResultToClient<MailChimpConfigurationRequest>(headerPacket, TransferDataType.MailChimpConfigurationRequest,
																				clientRequest => MailChimpController.GetMailChimpConfiguration(headerPacket.ApiKey, clientRequest));
							break;
						}
					case TransferDataType.ExistingActivityRequest:
						{
                            SendResultToClient<ExistingActivityRequest>(headerPacket, TransferDataType.ExistingActivityRequest, clientRequest => new GetActivityController(dataLayerInstance).Get(headerPacket, clientRequest));
                            break;
						}
					case TransferDataType.UpdateActivityRequest:
						{
							ServerCacheController.ClearCaches();
							SendResultToClient<UpdateActivityRequest>(headerPacket, TransferDataType.UpdateActivityRequest, clientRequest => new UpdateActivityController(null).Update(headerPacket, clientRequest));
							break;
						}
					case TransferDataType.CreateMeetingFromCalendarRequest:
						{
							// Forwards the whole typed request to the DI API worker for the
							// database named in it; the cache clear happens inside
							// CallDiApiWorker.
							CallDiApiWorker<UpdateDateAndTimeActivityRequest>(headerPacket, transferDataType);
							break;
						}
					case TransferDataType.NewBusinessPartnerRequest:
						{
							ServerCacheController.ClearCaches();
							SendResultToClient<NewBusinessPartnerRequest>(headerPacket, TransferDataType.NewBusinessPartnerRequest, clientRequest => new AddBusinessPartnerController().Add(headerPacket, clientRequest));
							break;
						}
					case TransferDataType.NumberingSeriesForBpType:
						{
							SendResultToClient<NumberingSeriesRequest>(headerPacket, TransferDataType.NumberingSeriesForBpType, clientRequest => NumberingSeriesController.NumberingSeriesForBpTypeAsValidValues(headerPacket, clientRequest));
							break;
						}

					case TransferDataType.NextNumberBasedOnNumberingSeries:
						{
							SendResultToClient<NumberingSeriesNextNumberRequest>(headerPacket, TransferDataType.NextNumberBasedOnNumberingSeries, clientRequest => NumberingSeriesController.GetSeries(headerPacket, clientRequest));
							break;
						}

					case TransferDataType.FeatureRequest:
						{
							HandleFeatureRequest(requestWrapper, headerPacket, dataLayerInstance);
							break;
						}

					case TransferDataType.AddAbsenceRequest:
						{
							SendResultToClient<AbsenceAddRequest>(headerPacket, transferDataType,clientRequest => new AddAbsenceController().Add(headerPacket, clientRequest));
							break;
						}

					case TransferDataType.UpdateAbsenceRequest:
						{
							SendResultToClient<AbsenceUpdateRequest>(headerPacket, transferDataType,clientRequest =>  new UpdateAbsenceController().Update(headerPacket,clientRequest));
							break;
						}
					case TransferDataType.ExistingServiceCallRequest:
						{
							SendResultToClient<ExistingServiceCallRequest>(headerPacket, TransferDataType.ExistingServiceCallRequest, clientRequest => new GetServiceCallController(dataLayerInstance).Get(headerPacket, clientRequest));
							break;
						}
					case TransferDataType.UpdateServiceCallRequest:
						{
							SendResultToClient<UpdateServiceCallRequest>(headerPacket, TransferDataType.UpdateServiceCallRequest, clientRequest => new UpdateServiceCallController().Update(headerPacket, clientRequest));
							break;
						}
					case TransferDataType.NewContactPersonRequest:
						{
							ServerCacheController.ClearCaches();
							SendResultToClient<NewContactRequest>(headerPacket, TransferDataType.NewContactPersonRequest, clientRequest => new AddContactPersonController().Add(headerPacket, clientRequest));
							break;
						}
					case TransferDataType.ServiceCallSolutionListRequest:
					{
							SendResultToClient<ServiceCallSolutionsRequest>(headerPacket, transferDataType, clientRequest => new ServiceCallSolutionsController(dataLayerInstance).Get(headerPacket, clientRequest));
							break;
						}
					case TransferDataType.UniversalFunctionSqlReportAvailableRequest:
					{
							SendResultToClient<UniversalFunctionSqlReportAvailableRequest>(headerPacket, transferDataType, clientRequest => new UniversalFunctionSqlReportController(dataLayerInstance).GetAvailableSqlReports(clientRequest));
							break;
						}

					case TransferDataType.UniversalFunctionSqlReportRequest:
					{
							SendResultToClient<UniversalFunctionSqlReportRequest>(headerPacket, transferDataType, clientRequest => new UniversalFunctionSqlReportController(dataLayerInstance).GetSqlReportData(headerPacket.ApiKey, clientRequest));
							break;
						}

					case TransferDataType.ExistingSalesOpportunityRequest:
					{
							SendResultToClient<ExistingSalesOpportunityRequest>(headerPacket, TransferDataType.ExistingSalesOpportunityRequest, clientRequest => new GetOpportunityController(dataLayerInstance).Get(headerPacket, clientRequest));
							break;
						}

					case TransferDataType.BusinessPartnerInformationRequest:
					{
							ServerCacheController.ClearCaches();
							SendResultToClient<BusinessPartnerInformationRequest>(headerPacket, TransferDataType.BusinessPartnerInformationRequest, clientRequest => new GetBusinessPartnerController(dataLayerInstance).Get(headerPacket, clientRequest));
							break;
						}
					case TransferDataType.ContactPersonRequest:
						{
							ServerCacheController.ClearCaches();
							SendResultToClient<ContactPersonRequest>(headerPacket, TransferDataType.ContactPersonRequest, clientRequest => new GetContactPersonController(dataLayerInstance).Get(headerPacket, clientRequest));
							break;
						}
					case TransferDataType.CompanyInfoAndValidValuesRequest:
					{
							SendResultToClient<CompanyInfoAndValidValuesRequest>(headerPacket, transferDataType, request => new CompanyInfoAndValidValuesController(dataLayerInstance).Get(headerPacket, request));
							break;
					}
					case TransferDataType.EmployeeListRequest:
					{
							SendResultToClient<B1EmployeesRequest>(headerPacket, transferDataType, request => new EmployeeController(dataLayerInstance).Get(headerPacket, request));
							break;
					}
					case TransferDataType.TestDataRequest:
					{
							SendResultToClient<TestDataRequest>(headerPacket, transferDataType, request => new TestDataController().Get(headerPacket, request));
							break;
					}
					case TransferDataType.BusinessPartnerValidValuesRequest:
					{
							SendResultToClient<BusinessPartnerValidValuesRequest>(headerPacket, transferDataType, request => new BusinessPartnerValidValuesController(dataLayerInstance).Get(headerPacket, request));
							break;
						}
					case TransferDataType.ActivityValidValuesRequest:
					{
							SendResultToClient<BaseDatabaseRequest>(headerPacket, transferDataType, request => new ActivityValidValuesController(dataLayerInstance).Get(headerPacket, request));
							break;
					}

					case TransferDataType.ServiceCallValidValuesRequest:
					{
							SendResultToClient<ServiceCallValidValuesRequest>(headerPacket, transferDataType, request => new ServiceCallValidValuesController(dataLayerInstance).Get(headerPacket, request));
							break;
					}
					case TransferDataType.AbsenceValidValuesRequest:
					{
							SendResultToClient<BaseDatabaseRequest>(headerPacket, transferDataType, request => new AbsenceReasonValidValuesController(dataLayerInstance).Get(headerPacket, request));
							break;
					}
					case TransferDataType.OpportunityValidValuesRequest:
					{
							SendResultToClient<OpportunityValidValuesRequest>(headerPacket, transferDataType, request => new OpportunityValidValuesController(dataLayerInstance).Get(headerPacket, request));
							break;
					}
					case TransferDataType.ExchangeRateRequest:
					{
							SendResultToClient<ExchangeRateRequest>(headerPacket, transferDataType, request => new ExchangeRateController(dataLayerInstance).Get(headerPacket, request));
							break;
					}

					case TransferDataType.Attachment:
						{
							// The download runs on the thread pool. Inside, the async download is
							// blocked on with .Result, which wraps any failure in an
							// AggregateException.
							Task.Run(() =>
							{
								SendResultToClient<AttachmentRequest>(headerPacket, transferDataType,
									clientRequest =>
									{
									AttachmentResponse attachmentResponse = null;
									try
									{
										// The lambda ignores clientRequest for the download itself
										// and re-reads the attachment request from requestWrapper.
										// clientRequest is used only for the database name in the
										// converted errors.
										attachmentResponse = HandleAttachmentDownload(requestWrapper, headerPacket).Result;
									}
										catch (AggregateException exceptions)
									{
											// Handle runs the predicate for each inner exception.
											// Throwing from the predicate sends that
											// ServerException out of Handle, and
											// SendResultToClient's ServerException catch then
											// replies with its code and database. File-not-found
											// and directory-not-found get different error codes.
											exceptions.Handle(
											ex =>
											{
												if (ex is FileNotFoundException)
												{
													throw new ServerException(ex.Message, "BOYX_04", clientRequest.DatabaseToWorkWith);
												}

												if (ex is DirectoryNotFoundException)
												{
													throw new ServerException(ex.Message, "BOYX_05", clientRequest.DatabaseToWorkWith);
												}

												// Returning false marks the inner exception as
												// unhandled, so Handle throws a new
												// AggregateException. That one reaches the generic
												// catch in SendResultToClient.
												return false;
											});
										}

									// Only reached when the download finished without throwing, so
									// a null here is never sent as a success.
									return attachmentResponse;
								});
							});
						
						break;
					}
					case TransferDataType.SettingsRequest:
						{
							SendResultToClient<BaseRequest>(headerPacket, transferDataType, request => HandleSettingsRequest(headerPacket, request));
							break;
						}
					case TransferDataType.ChooseFromListRequest:
						{
							SendResultToClient<ChooseFromListRequest>(headerPacket, transferDataType, request => new ChooseFromListController(dataLayerInstance).Get(headerPacket, request));
							break;
					}
					case TransferDataType.CalendarRequest:
					{
						// Gathers calendar items across all requested databases using the logins
						// from the packet header; see HandleGetCalendarEntries.
						SendResultToClient<CalendarRequest>(headerPacket, transferDataType, request => HandleGetCalendarEntries(headerPacket, request, dataLayerInstance));
						break;
					}
				}

				// A second, independent switch for document, data-explorer and new-object
				// requests. Its cases do not overlap the first switch, so each type is handled by
				// at most one of them. All of its cases reply synchronously.
				switch (transferDataType)
				{
						case TransferDataType.DataExplorerPickListRequest:
						{
							SendResultToClient<DataExplorerListRequest>(headerPacket, transferDataType, request => new DataExplorerListController(dataLayerInstance).Get(headerPacket, request));
							break;
						}
						case TransferDataType.GetDocumentRequest:
						{
							SendResultToClient<GetDocumentRequest>(headerPacket, transferDataType, request => new GetDocumentController(dataLayerInstance).Get(headerPacket, request));
							break;
						}
						case TransferDataType.GetNewDocumentRequest:
						{
							SendResultToClient<GetNewDocumentRequest>(headerPacket, transferDataType, request => new GetNewDocumentController(dataLayerInstance).Get(headerPacket, request));
							break;
						}
						case TransferDataType.GetNewActivityRequest:
						{
							SendResultToClient<GetNewActivityRequest>(headerPacket, transferDataType, request => new GetNewActivityController(dataLayerInstance).Get(headerPacket, request));
							break;
						}
						case TransferDataType.GetNewOpportunityRequest:
						{
							SendResultToClient<GetNewOpportunityRequest>(headerPacket, transferDataType, request => new GetNewOpportunityController(dataLayerInstance).Get(headerPacket, request));
							break;
						}
						case TransferDataType.AddDocumentRequest:
						{
							SendResultToClient<AddDocumentRequest>(headerPacket, transferDataType, request => new AddDocumentController(dataLayerInstance).Add(headerPacket, request));
							break;
						}
						case TransferDataType.UpdateDocumentRequest:
						{
							SendResultToClient<UpdateDocumentRequest>(headerPacket, transferDataType, request => new UpdateDocumentController().Update(headerPacket, request));
							break;
						}
						case TransferDataType.GetDocumentAddressRequest:
						{
							SendResultToClient<GetDocumentAddressRequest>(headerPacket, transferDataType, request => new GetDocumentAddressController(dataLayerInstance).Get(headerPacket, request));
							break;
						}
						case TransferDataType.GetSpecialPricesRequest:
						{
							SendResultToClient<SpecialPricesRequest>(headerPacket, transferDataType, request => new GetSpecialPricesController(dataLayerInstance).Get(headerPacket, request));
							break;
						}
						case TransferDataType.CurrencyRatesRequest:
						{
							SendResultToClient<CurrencyRatesRequest>(headerPacket, transferDataType, request => new GetCurrencyRatesController(dataLayerInstance).Get(headerPacket, request));
							break;
						}
						case TransferDataType.GetNewBusinessPartnerRequest:
						{
							SendResultToClient<GetNewBusinessPartnerRequest>(headerPacket, transferDataType, request => new GetNewBusinessPartnerController(dataLayerInstance).Get(headerPacket, request));
							break;
						}
						case TransferDataType.GetNewContactPersonRequest:
						{
							SendResultToClient<GetNewContactPersonRequest>(headerPacket, transferDataType, request => new GetNewContactPersonController(dataLayerInstance).Get(headerPacket, request));
							break;
						}
						case TransferDataType.GetRelatedActivitiesRequest:
						{
							SendResultToClient<RelatedActivitiesRequest>(headerPacket, transferDataType, request => new GetRelatedActivitiesController(dataLayerInstance).Get(headerPacket, request));
							break;
						}
						case TransferDataType.GetOpportunityDocumentInfoRequest:
						{
							SendResultToClient<GetOpportunityDocumentInfoRequest>(headerPacket, transferDataType, request => new GetOpportunityDocumentInfoController(dataLayerInstance).Get(headerPacket, request));
							break;
						}
					}

				}
		}

		/// <summary>
		/// Logs the full request body only while a marker file exists next to the running assembly.
		/// The check runs on every request, so creating or deleting the file switches logging on or
		/// off without a restart.
		/// </summary>
		private void WriteExtendedLog(TransferDataType transferDataType, RequestWrapper requestWrapper)
		{
			var location = Assembly.GetExecutingAssembly().Location;
			var directory = Path.GetDirectoryName(location);
			// An empty or whitespace directory, which GetDirectoryName can return, skips the check
			// instead of probing a path relative to the working directory.
			if (!string.IsNullOrWhiteSpace(directory) && File.Exists(Path.Combine(directory, "ENABLE_EXTENDED_LOGGING.txt")))
			{
				ServiceLocator.Current.GetInstance<ILogController>().LogMessage($"Extended Logging Server Data Request for Type {transferDataType}: {requestWrapper.RequestObject}", LogEntryType.Info);
			}
		}

		/// <summary>
		/// The constraint guarantees DatabaseToWorkWith, which selects the connection information,
		/// and lets the whole request object be forwarded to the DI API worker. Caches are cleared
		/// first because the worker call is treated like the other writes.
		/// </summary>
		private void CallDiApiWorker<T>(HeaderPacket headerPacket, TransferDataType transferDataType)
			where T : ISingleDatabaseRequest, IRequest
		{
			ServerCacheController.ClearCaches();
			SendResultToClient<T>(headerPacket, transferDataType, clientRequest =>
			{
				// Connection details are resolved per request from the header and the named
				// database, not once per controller.
				var connectionInformation = SubscriptionController.GetConnectionInformationFromRequestAndDatabase(headerPacket, clientRequest.DatabaseToWorkWith);
				return DiApiWorkerController.Instance.CallDiApi(connectionInformation, clientRequest);
			});
		}

		/// <summary>
		/// Wrapper for the same block-strucuture used in response on feature-request from the client
		/// </summary>
		/// <param name="requestWrapper"></param>
		/// <param name="request"></param>
		/// <param name="featureResponse"> </param>
		public void HandleFeatureResponse(RequestWrapper requestWrapper, HeaderPacket request, FeatureResponse featureResponse)
		{
			// Sends a feature result back tagged as a FeatureRequest reply with the request's
			// UniqueId. A serialization failure falls back to the older error path with the same
			// type.
			try
			{
				var result = JsonConvert.SerializeObject(featureResponse);
				// The serialized FeatureResponse becomes the body of a success wrapper with empty
				// error fields, matching the shape SendResultToClient produces.
				var response = new ResponseWrapper((int)TransferDataType.FeatureRequest, ResponseStatus.Success, string.Empty, string.Empty, string.Empty, string.Empty, result, requestWrapper.UniqueId);
				HandleResult(FillPacketInformation(request, response));
			}
			catch (Exception exception)
			{
				HandleExceptionOld(requestWrapper, request, (int)TransferDataType.FeatureRequest, exception);
			}
		}
	}
}
