/*
 * Answers a feature request by first resolving who is asking. It finds the login entry whose
 * database and API key match the header, then loads that user's identification object. Each
 * requested feature is then dispatched to its own handler, which fetches data and wraps it in a
 * FeatureResponse tagged with the feature's enum value. Each response is passed through CallBack
 * to the server's HandleFeatureResponse as soon as it is ready. One request can therefore produce
 * several separate responses, or none. Handlers get their data either from static controllers
 * keyed by API key and database, or from the data layer instance the caller passed in.
 */
using System.Linq;
using Common.Interfaces.Model;
using Common.Model;
using Connector.Web.Shared.Model;
using SBO.DataAccess;
using ServerComponent.Shared.Control;
using ServerComponent.Shared.Model;
using ServerComponent.Worker.Model;

namespace ServerComponent.Worker.Control
{
    /// <summary>
    /// Holds no state of its own. Every input arrives as a parameter, and every result leaves
    /// through the ServerDataController it is given.
    /// </summary>
    public static class FeatureController
    {

        /// <summary>
        /// Returns nothing; results arrive at the server one by one, in the order the features are
        /// listed. It returns silently, sending no response, if the database or API key is blank,
        /// if LoginInformation is null, or if no entry matches.
        /// </summary>
        public static void RequestFeatures(ServerDataController server, RequestWrapper requestWrapper, HeaderPacket request, FeatureRequest featureRequest, IDataLayerInstance instance)
        {
            var database = featureRequest.DatabaseToWorkWith;
            var apiKey = request.ApiKey;
            if (string.IsNullOrWhiteSpace(database) || string.IsNullOrWhiteSpace(apiKey))
            {
                return;
            }
            var loginInformationList = request.LoginInformation;
            if (loginInformationList == null)
            {
                return;
            }
            LoginInformation loginInformation = null;
            // The loop does not stop at the first match, so with duplicate entries for the same
            // database and API key the last one wins. Both comparisons are exact and
            // case-sensitive.
            foreach (var info in loginInformationList)
            {
                if (info.Database == database && info.ApiKey == apiKey)
                {
                    loginInformation = info;
                }
            }
            if (loginInformation == null)
            {
                return;
            }
            var username = loginInformation.Username;
            // The identification is resolved once here and shared by every feature handler below.
            var userIdentificationObject =
                new UserIdentificationController(instance).GetUserIdentificationObject(database, username);
            
            // This is the only check that throws instead of returning quietly. The ServerException
            // carries the username in its message, a fixed code and the database name.
            if (userIdentificationObject == null)
            {
                throw new ServerException("Could not find useridentification for user " + username + ". Please check that user is properly bound to Employee (and sales employee in SAP Business One)", "BOYX_03", featureRequest.DatabaseToWorkWith);
            }


            // The enum values are produced lazily from Features. A null Features list makes Select
            // throw before any response is sent.
            var features = featureRequest.Features.Select(feature => feature.FeatureAsEnum);
            // Each handler sends its response as soon as its data is fetched. If one feature
            // throws, that feature and all later ones get no response, while earlier ones have
            // already been delivered.
            foreach (var feature in features)
            {
                // Enum values without a matching case fall through the switch and get no response
                // at all.
                switch (feature)
                {
                    case FeatureAsEnum.MY_OPEN_OPPORTUNITIES:
                        GetMyOpenSalesOpportunities(server, requestWrapper, request, apiKey, database, userIdentificationObject, feature);
                        break;
                    case FeatureAsEnum.MY_OPEN_QUOTATIONS:
                        GetMyOpenSalesQuotations(server, requestWrapper, request, apiKey, database, userIdentificationObject, feature);
                        break;
                    case FeatureAsEnum.MY_OPEN_SALES_ORDERS:
                        GetMyOpenSalesOrders(server, requestWrapper, request, apiKey, database, userIdentificationObject, feature);
                        break;
                    case FeatureAsEnum.MY_OPEN_SALES_INVOICE:
                        GetMyOpenSalesInvoices(server, requestWrapper, request, apiKey, database, userIdentificationObject, feature);
                        break;
                    case FeatureAsEnum.MY_OPEN_PURCHASE_QUOTATIONS:
                        GetMyOpenPurchaseQuotations(server, requestWrapper, request, apiKey, database, userIdentificationObject, feature);
                        break;
                    case FeatureAsEnum.MY_OPEN_PURCHASE_ORDERS:
                        GetMyOpenPurchaseOrders(server, requestWrapper, request, apiKey, database, userIdentificationObject, feature);
                        break;
                    case FeatureAsEnum.MY_OPEN_PURCHASE_INVOICE:
                        GetMyOpenPurchaseInvoices(server, requestWrapper, request, apiKey, database, userIdentificationObject, feature);
                        break;
                    case FeatureAsEnum.MY_OPEN_ACTIVITIES:
                        // Activities and service calls receive the caller's data layer instance
                        // instead of the API key.
                        GetMyOpenActivities(server, requestWrapper, request, database, userIdentificationObject, feature, instance);
                        break;
                    case FeatureAsEnum.MY_OPEN_SERVICE_CALLS:
                        GetMyOpenServiceCalls(server, requestWrapper, request, database, userIdentificationObject, feature, instance);
                        break;
                    case FeatureAsEnum.ABSENCE_OVERVIEW:
                        // The whole feature request is passed along here because the absence
                        // handler treats it as a single-database request.
                        GetAbsenceOverview(server, requestWrapper, request, apiKey, feature, featureRequest);
                        break;
                    case FeatureAsEnum.TODO_ITEMS:
                        GetTodoItems(server, requestWrapper, request, apiKey, database, userIdentificationObject, feature, featureRequest);
                        break;
                    // Both KPI values share one handler, and the enum value is the only argument
                    // that differs between them.
                    case FeatureAsEnum.KPI_SALES:
                    case FeatureAsEnum.KPI_PURCHASE:
                        GetSalesOrPurchaseKpi(server, requestWrapper, request, apiKey, database, userIdentificationObject, feature);
                        break;
                }
            }
        }

        /// <summary>
        /// The handlers below share one shape: fetch data for the feature, tag it with the
        /// feature's enum value in a FeatureResponse, and hand it to CallBack.
        /// </summary>
        private static void GetSalesOrPurchaseKpi(ServerDataController server, RequestWrapper requestWrapper, HeaderPacket request, 
            string apiKey, string database, UserIdentificationObject userIdentificationObject, FeatureAsEnum featureAsEnum)
        {
            // The feature's enum value goes straight to MyPerformanceDataController, so choosing
            // between sales and purchase data happens there.
            var performanceData =
                MyPerformanceDataController.PerformanceRequest(apiKey, database, userIdentificationObject, featureAsEnum);
            var featureResponse = new FeatureResponse(featureAsEnum, performanceData);
            CallBack(server, requestWrapper, request, featureResponse);
        }

        private static void GetTodoItems(ServerDataController server, RequestWrapper requestWrapper, HeaderPacket request,
            string apiKey, string database, UserIdentificationObject userIdentificationObject, FeatureAsEnum featureAsEnum, FeatureRequest featureRequest)
        {
            var openObjects =
                MyDataTodoItemsRequestController.GetMyDataTodoItems(apiKey, database, userIdentificationObject, featureRequest.TodoItemSettings.ToDate, featureRequest.Filter);
            var featureResponse = new FeatureResponse(featureAsEnum, openObjects);
            CallBack(server, requestWrapper, request, featureResponse);
        }

        /// <summary>
        /// Unlike the other handlers, this one uses neither the user identification nor the
        /// caller's data layer. It opens a data layer from the API key via
        /// DatabaseFactoryController and hands the request to GetAbsenceController.
        /// </summary>
        private static void GetAbsenceOverview(ServerDataController server, RequestWrapper requestWrapper, HeaderPacket header, string apiKey, FeatureAsEnum featureAsEnum, ISingleDatabaseRequest request)
        {
            var getAbsenceController = new GetAbsenceController(DatabaseFactoryController.GetDataLayer(apiKey));
            var absenceInformationResponse = getAbsenceController.Get(header, request);

            // Only the response's Values are sent, not the response object itself.
            var featureResponse = new FeatureResponse(featureAsEnum, absenceInformationResponse.Values);
            CallBack(server, requestWrapper, header, featureResponse);
        }

        private static void GetMyOpenServiceCalls(ServerDataController server, RequestWrapper requestWrapper, HeaderPacket request,
            string database, UserIdentificationObject userIdentificationObject, FeatureAsEnum featureAsEnum, IDataLayerInstance instance)
        {

            // Service calls and activities use the caller's data layer directly. The database and
            // user identification are wrapped in a MyOpenObjectsRequest, and the header travels
            // alongside it.
            var controller = new GetMyOpenServiceCallsController(instance);
            var request2 = new MyOpenObjectsRequest(database, userIdentificationObject);
            var myOpenObjects = controller.Get(request, request2);
            
            var featureResponse = new FeatureResponse(featureAsEnum, myOpenObjects);
            CallBack(server, requestWrapper, request, featureResponse);
        }

        private static void GetMyOpenActivities(ServerDataController server, RequestWrapper requestWrapper, HeaderPacket request,
            string database, UserIdentificationObject userIdentificationObject, FeatureAsEnum featureAsEnum, IDataLayerInstance instance)
        {
            var controller = new GetMyOpenActivities(instance);
            var request2 = new MyOpenObjectsRequest(database, userIdentificationObject);
            var myOpenObjects = controller.Get(request, request2);

            var featureResponse = new FeatureResponse(featureAsEnum, myOpenObjects);
            CallBack(server, requestWrapper, request, featureResponse);
        }

        /// <summary>
        /// The three purchase handlers differ only in the numeric code and table name they pass to
        /// GetMyOpenPurchaseDocuments. Both values are fixed here, not taken from the request.
        /// </summary>
        private static void GetMyOpenPurchaseInvoices(ServerDataController server, RequestWrapper requestWrapper, HeaderPacket request, string apiKey, string database, UserIdentificationObject userIdentificationObject,  FeatureAsEnum featureAsEnum)
        {
            var myOpenObjects =
                PurchaseController.GetMyOpenPurchaseDocuments(apiKey, database, userIdentificationObject, 18, "OPCH");
            var featureResponse = new FeatureResponse(featureAsEnum, myOpenObjects);
            CallBack(server, requestWrapper, request, featureResponse);
        }

        private static void GetMyOpenPurchaseOrders(ServerDataController server, RequestWrapper requestWrapper, HeaderPacket request, string apiKey, string database, UserIdentificationObject userIdentificationObject,  FeatureAsEnum featureAsEnum)
        {
            var myOpenObjects =
                PurchaseController.GetMyOpenPurchaseDocuments(apiKey, database, userIdentificationObject, 22, "OPOR");
            var featureResponse = new FeatureResponse(featureAsEnum, myOpenObjects);
            CallBack(server, requestWrapper, request, featureResponse);
        }

        private static void GetMyOpenPurchaseQuotations(ServerDataController server, RequestWrapper requestWrapper, HeaderPacket request, string apiKey, string database, UserIdentificationObject userIdentificationObject, FeatureAsEnum featureAsEnum)
        {
            var myOpenObjects =
                PurchaseController.GetMyOpenPurchaseDocuments(apiKey, database, userIdentificationObject, 540000006, "OPQT");
            var featureResponse = new FeatureResponse(featureAsEnum, myOpenObjects);
            CallBack(server, requestWrapper, request, featureResponse);
        }

        /// <summary>
        /// The three sales handlers follow the same pattern as the purchase ones, with their own
        /// code and table name passed to SalesController.
        /// </summary>
        private static void GetMyOpenSalesInvoices(ServerDataController server, RequestWrapper requestWrapper, HeaderPacket request, string apiKey, string database, UserIdentificationObject userIdentificationObject,
            FeatureAsEnum featureAsEnum)
        {
            var myOpenObjects =
                SalesController.GetMyOpenSalesDocuments(apiKey, database, userIdentificationObject, 13, "OINV");
            var featureResponse = new FeatureResponse(featureAsEnum, myOpenObjects);
            CallBack(server, requestWrapper, request, featureResponse);
        }

        private static void GetMyOpenSalesOrders( ServerDataController server, RequestWrapper requestWrapper, HeaderPacket request, string apiKey, string database, UserIdentificationObject userIdentificationObject, FeatureAsEnum featureAsEnum)
        {
            var myOpenObjects =
               SalesController.GetMyOpenSalesDocuments(apiKey, database, userIdentificationObject, 17, "ORDR");
             var featureResponse = new FeatureResponse(featureAsEnum, myOpenObjects);
             CallBack(server, requestWrapper, request, featureResponse);
        }

        private static void GetMyOpenSalesQuotations(ServerDataController server, RequestWrapper requestWrapper, HeaderPacket request, string apiKey, string database, UserIdentificationObject userIdentificationObject, FeatureAsEnum featureAsEnum)
        {
            var myOpenObjects =
                SalesController.GetMyOpenSalesDocuments(apiKey, database, userIdentificationObject, 23, "OQUT");
            var featureResponse = new FeatureResponse(featureAsEnum, myOpenObjects);
            CallBack(server, requestWrapper, request, featureResponse);
        }

        private static void GetMyOpenSalesOpportunities(ServerDataController server, RequestWrapper requestWrapper, HeaderPacket request, string apiKey, string database,
            UserIdentificationObject userIdentificationObject, FeatureAsEnum featureAsEnum)
        {

            // Opportunities use a dedicated controller call that takes no code or table name.
            var myOpenObjects = SalesOpportunityController.GetMyOpenSalesOpportunities(apiKey, database, userIdentificationObject);
            var featureResponse = new FeatureResponse(featureAsEnum, myOpenObjects);
            CallBack(server, requestWrapper, request, featureResponse);
        }

        /// <summary>
        /// The single exit point for results. Each handler above calls it once, after its data is
        /// ready, passing the original wrapper and header so the server can tie the response to its
        /// request.
        /// </summary>
        private static void CallBack(ServerDataController server, RequestWrapper requestWrapper, HeaderPacket request, FeatureResponse featureResponse)
        {
            server.HandleFeatureResponse(requestWrapper, request, featureResponse);
        }

    }
}
