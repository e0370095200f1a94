/*
 * Runs a client's feature request and sends back one result per requested feature. RequestFeatures
 * first resolves the caller by finding the login entry whose database and API key both match the
 * request, then looks up that user's identification object. It hands each requested feature to a
 * private helper. Each helper asks the matching data controller for its data, wraps the result in
 * a FeatureResponse tagged with the feature, and passes it to CallBack. CallBack forwards it to
 * the ServerDataController, so results go out one at a time, in request order, rather than as a
 * single combined reply.
 */
using System.Collections.Generic;
using System.Linq;
using B1Connector.Interface.Model;
using B1Connector.Shared.Control;
using B1Outlook.Server.Model;
using B1Outlook.Shared.Model.Request.Objects;
using B1Outlook.Shared.Model.Response.Objects;
using B1Outlook.Shared.Model.Shared;
using Connector.Web.Shared.Model;
using FeatureResponse = B1Outlook.Shared.Model.Response.Objects.FeatureResponse;

namespace B1Outlook.Server.Control
{
    public static class FeatureController
    {
        /// <summary>
        /// Validation failures before the user lookup end the call with no response at all. A
        /// missing user identification throws instead. Once the loop starts, every handled feature
        /// produces its own callback before the next feature is fetched.
        /// </summary>
        public static void RequestFeatures(ServerDataController server, RequestWrapper requestWrapper, HeaderPacket request, FeatureRequest featureRequest)
        {
            var dataBase = featureRequest.DataBase;
            var apiKey = request.ApiKey;

            // A blank or whitespace-only database or API key ends the request silently, and no
            // callback is sent.
            if (string.IsNullOrWhiteSpace(dataBase) || string.IsNullOrWhiteSpace(apiKey))
            {
                return;
            }

            List<LoginInformation> loginInformation = request.LoginInformation;

            // With no login list there is nothing to match the caller against, so the request is
            // dropped without a response.
            if (loginInformation == null)
            {
                return;
            }

            LoginInformation loginData = null;

            // The loop has no break, so if several entries match both database and API key, the
            // last one wins. The comparison uses string equality, so it is exact and
            // case-sensitive.
            foreach (var loginInformationObj in loginInformation)
            {
                if (loginInformationObj.Database == dataBase && loginInformationObj.ApiKey == apiKey)
                {
                    loginData = loginInformationObj;
                }
            }

            // A caller with no matching login entry also gets no response and no exception.
            if (loginData == null)
            {
                return;
            }

            var userName = loginData.Username;

            var userIdentificationObject = UserIdentificationController.GetUserIdentificationObject(apiKey, dataBase, userName);

            // Unlike the earlier checks, this one throws. The error code and the database name are
            // passed with the message so the failure can be reported back for that database.
            if (userIdentificationObject == null)
            {
                throw new ServerException(string.Format("Could not find useridentification for user {0}. Please check that user is properly bound to Employee (and sales employee in SAP Business One)", userName), "BOYX_03", featureRequest.DataBase);
            }

            // Select is deferred, so each feature is converted to its enum value as the loop below
            // reaches it.
            var features = featureRequest.Features.Select(feature => feature.FeatureAsEnum);

            // Features are handled one after another in the order requested. A feature listed
            // twice is fetched and sent twice. An exception from any data controller ends the
            // loop, so the features after it get no callback.
            foreach (var feature in features)
            {
                // Enum values with no case here are skipped without any response.
                switch (feature)
                {
                    case FeatureAsEnum.MyOpenSalesOpportunities:
                        GetMyOpenSalesOpportunities(server, requestWrapper, request, apiKey, dataBase, userIdentificationObject, feature);
                        break;
                    case FeatureAsEnum.MyOpenSalesQuotations:
                        GetMyOpenSalesQuotations(server, requestWrapper, request, apiKey, dataBase, userIdentificationObject, feature);
                        break;
                    case FeatureAsEnum.MyOpenSalesOrders:
                        GetMyOpenSalesOrders(server, requestWrapper, request, apiKey, dataBase, userIdentificationObject, feature);
                        break;
                    case FeatureAsEnum.MyOpenSalesInvoices:
                        GetMyOpenSalesInvoices(server, requestWrapper, request, apiKey, dataBase, userIdentificationObject, feature);
                        break;
                    case FeatureAsEnum.MyOpenPurchaseQuotations:
                        GetMyOpenPurchaseQuotations(server, requestWrapper, request, apiKey, dataBase, userIdentificationObject, feature);
                        break;
                    case FeatureAsEnum.MyOpenPurchaseOrders:
                        GetMyOpenPurchaseOrders(server, requestWrapper, request, apiKey, dataBase, userIdentificationObject, feature);
                        break;
                    case FeatureAsEnum.MyOpenPurchaseInvoices:
                        GetMyOpenPurchaseInvoices(server, requestWrapper, request, apiKey, dataBase, userIdentificationObject, feature);
                        break;
                    case FeatureAsEnum.MyOpenActivities:
                        GetMyOpenActivities(server, requestWrapper, request, apiKey, dataBase, userIdentificationObject, feature);
                        break;
                    case FeatureAsEnum.MyOpenServiceCalls:
                        GetMyOpenServiceCalls(server, requestWrapper, request, apiKey, dataBase, userIdentificationObject, feature);
                        break;
                    case FeatureAsEnum.MyAbsences:
                        // Absences are the only feature fetched without the user identification
                        // object; only the API key and database are passed.
                        GetAbsenceOverview(server, requestWrapper, request, apiKey, dataBase, feature);
                        break;
                    case FeatureAsEnum.MyDataTodoItems:
                        GetTodoItems(server, requestWrapper, request, apiKey, dataBase, userIdentificationObject, feature, featureRequest);
                        break;
                    case FeatureAsEnum.KpiSaleCurrentMonthToDateTotalAmount:
                    case FeatureAsEnum.KpiPurchaseCurrentMonthToDateTotalAmount:
                        // Both KPI values share one handler; the enum value itself is passed on to
                        // tell them apart.
                        GetSalesOrPurchaseKpi(server, requestWrapper, request, apiKey, dataBase, userIdentificationObject, feature);
                        break;
                }
            }
        }

        /// <summary>
        /// Used for KpiSales and KpiPurchase
        /// </summary>
        private static void GetSalesOrPurchaseKpi(ServerDataController server, RequestWrapper requestWrapper, HeaderPacket request, string apiKey, string dataBase, UserIdentificationObject userIdentificationObject, FeatureAsEnum featureAsEnum)
        {
            // The same helper serves both KPI features. The feature value is forwarded to the
            // performance controller and also tags the response, so the client can tell the sales
            // result from the purchase result.
            var myPerformanceData = MyPerformanceDataController.PerformanceRequest(apiKey, dataBase, userIdentificationObject, featureAsEnum);
            var featureResponse = new FeatureResponse(featureAsEnum, myPerformanceData);

            CallBack(server, requestWrapper, request, featureResponse);

        }

        private static void GetTodoItems(ServerDataController server, RequestWrapper requestWrapper, HeaderPacket request, string apiKey, string dataBase, UserIdentificationObject userIdentificationObject, FeatureAsEnum featureAsEnum, FeatureRequest featureRequest)
        {
            var todoItems = MyDataTodoItemsRequestController.GetMyDataTodoItems(apiKey, dataBase, userIdentificationObject, featureRequest.TodoItemSettings.ToDate, featureRequest.Filter);
            var featureResponse = new FeatureResponse(featureAsEnum, todoItems);

            CallBack(server, requestWrapper, request, featureResponse);
        }

        private static void GetAbsenceOverview(ServerDataController server, RequestWrapper requestWrapper, HeaderPacket request, string apiKey, string dataBase, FeatureAsEnum featureAsEnum)
        {
            // The lookup takes only the API key and database, so the result does not depend on
            // which user made the request.
            var absenceInformation = EmployeeController.GetAbsenceInformation(apiKey, dataBase);
            var featureResponse = new FeatureResponse(featureAsEnum, absenceInformation);

            CallBack(server, requestWrapper, request, featureResponse);
        }

        private static void GetMyOpenServiceCalls(ServerDataController server, RequestWrapper requestWrapper, HeaderPacket request, string apiKey, string dataBase, UserIdentificationObject userIdentificationObject, FeatureAsEnum featureAsEnum)
        {
            // This helper and the seven below it follow one pattern: fetch the current user's open
            // records from one controller, tag them with the feature, and send them through
            // CallBack.
            var list = ServiceCallController.GetMyOpenServiceCalls(apiKey, dataBase, userIdentificationObject);
            var featureResponse = new FeatureResponse(featureAsEnum, list);

            CallBack(server, requestWrapper, request, featureResponse);
        }

        private static void GetMyOpenActivities(ServerDataController server, RequestWrapper requestWrapper, HeaderPacket request, string apiKey, string dataBase, UserIdentificationObject userIdentificationObject, FeatureAsEnum featureAsEnum)
        {
            var list = ActivityController.GetMyOpenActivities(apiKey, dataBase, userIdentificationObject);
            var featureResponse = new FeatureResponse(featureAsEnum, list);

            CallBack(server, requestWrapper, request, featureResponse);
        }

        private static void GetMyOpenPurchaseInvoices(ServerDataController server, RequestWrapper requestWrapper, HeaderPacket request, string apiKey, string dataBase, UserIdentificationObject userIdentificationObject, FeatureAsEnum featureAsEnum)
        {
            var list = PurchaseInvoiceController.GetMyOpenPurchaseInvoices(apiKey, dataBase, userIdentificationObject);
            var featureResponse = new FeatureResponse(featureAsEnum, list);

            CallBack(server, requestWrapper, request, featureResponse);
        }

        private static void GetMyOpenPurchaseOrders(ServerDataController server, RequestWrapper requestWrapper, HeaderPacket request, string apiKey, string dataBase, UserIdentificationObject userIdentificationObject, FeatureAsEnum featureAsEnum)
        {
            var list = PurchaseOrderController.GetMyOpenPurchaseOrders(apiKey, dataBase, userIdentificationObject);
            var featureResponse = new FeatureResponse(featureAsEnum, list);

            CallBack(server, requestWrapper, request, featureResponse);
        }

        private static void GetMyOpenPurchaseQuotations(ServerDataController server, RequestWrapper requestWrapper, HeaderPacket request, string apiKey, string dataBase, UserIdentificationObject userIdentificationObject, FeatureAsEnum featureAsEnum)
        {
            var list = PurchaseQuotationController.GetMyOpenPurchaseQuotations(apiKey, dataBase, userIdentificationObject);
            var featureResponse = new FeatureResponse(featureAsEnum, list);

            CallBack(server, requestWrapper, request, featureResponse);
        }

        private static void GetMyOpenSalesInvoices(ServerDataController server, RequestWrapper requestWrapper, HeaderPacket request, string apiKey, string dataBase, UserIdentificationObject userIdentificationObject, FeatureAsEnum featureAsEnum)
        {
            var list = SalesInvoiceController.GetMyOpenSalesInvoices(apiKey, dataBase, userIdentificationObject);
            var featureResponse = new FeatureResponse(featureAsEnum, list);

            CallBack(server, requestWrapper, request, featureResponse);
        }

        private static void GetMyOpenSalesOrders(ServerDataController server, RequestWrapper requestWrapper, HeaderPacket request, string apiKey, string dataBase, UserIdentificationObject userIdentificationObject, FeatureAsEnum featureAsEnum)
        {
            var list = SalesOrderController.GetMyOpenSalesOrders(apiKey, dataBase, userIdentificationObject);
            var featureResponse = new FeatureResponse(featureAsEnum, list);

            CallBack(server, requestWrapper, request, featureResponse);
        }

        private static void GetMyOpenSalesQuotations(ServerDataController server, RequestWrapper requestWrapper, HeaderPacket request, string apiKey, string dataBase, UserIdentificationObject userIdentificationObject, FeatureAsEnum featureAsEnum)
        {
            var list = SalesQuotationController.GetMyOpenSalesQuotations(apiKey, dataBase, userIdentificationObject);
            var featureResponse = new FeatureResponse(featureAsEnum, list);

            CallBack(server, requestWrapper, request, featureResponse);
        }

        private static void GetMyOpenSalesOpportunities(ServerDataController server, RequestWrapper requestWrapper, HeaderPacket request, string apiKey, string dataBase, UserIdentificationObject userIdentificationObject, FeatureAsEnum featureAsEnum)
        {
            var list = SalesOpportunityController.GetMyOpenSalesOpportunities(apiKey, dataBase, userIdentificationObject);
            var featureResponse = new FeatureResponse(featureAsEnum, list);

            CallBack(server, requestWrapper, request, featureResponse);
        }

        /// <summary>
        /// Every helper ends here, so this is the one place each FeatureResponse is handed to the
        /// server, together with the original wrapper and header of the request it answers.
        /// </summary>
        private static void CallBack(ServerDataController server, RequestWrapper requestWrapper, HeaderPacket request, FeatureResponse featureResponse)
        {
            server.HandleFeatureResponse(requestWrapper, request, featureResponse);
        }
    }
}
