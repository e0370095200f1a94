/*
 * Creates a document in one database through the DI API worker and reports back both its new
 * primary key and its document number. After the worker call, the table for the document's object
 * type is looked up and queried by DocEntry to read the DocNum it was given.
 */
using Common.Interfaces.Model;
using Common.Mappers;
using Common.Model;
using ServerComponent.Shared.Control;
using Connector.Web.Shared.Model;
using ServerComponent.Worker.Model;
using SBO.DataAccess;

namespace ServerComponent.Worker.Control
{
    public class AddDocumentController : IDataAddController<IDocumentRequest, IResponse>
    {
        private readonly IDataLayerInstance _dataLayerInstance;

        public AddDocumentController(IDataLayerInstance dataLayerInstance)
        {
            _dataLayerInstance = dataLayerInstance;
        }

        public IResponse Add(HeaderPacket header, IDocumentRequest request)
        {

            Shared.Model.SapConnectionInformation connectionInformation = SubscriptionController.GetConnectionInformationFromRequestAndDatabase(header, request.DatabaseToWorkWith);
            DiApiCallResult diApiCallResult = DiApiWorkerController.Instance.CallDiApi(connectionInformation, request);

            // The new primary key is used as DocEntry, but DocNum must be read from the document's
            // own table, which depends on the object type.
            string table = ObjectTypeToTableHelper.GetTableFromObjectType(request.TransferObject.ObjectType);
            IDataLayerCommand documentNumberNameSql = new DataLayerCommand("SELECT DocNum FROM [" + request.DatabaseToWorkWith + "].dbo." + table + " WHERE DocEntry = @DocEntry");
            documentNumberNameSql.AddParameter("@DocEntry", diApiCallResult.GetNewPrimaryKeyAsInteger());
            int docNum = _dataLayerInstance.GetValueAsInteger(documentNumberNameSql);

            // Key, number, database and object type are returned as strings; the key text comes
            // from NewPrimaryKey, while the lookup above used its integer form.
            return new Response(diApiCallResult.NewPrimaryKey.ToString(), docNum.ToString(), request.DatabaseToWorkWith, request.TransferObject.ObjectType);
        }
    }
}
