/*
 * Moves attachment files between the server's attachment folder and an online attachment provider
 * chosen by API key. GetAttachment reads the file's row from table ATC1, loads the file from disk
 * and uploads it unless it is already online. DownloadAttachment fetches a file from the provider
 * and writes it into the model's attachment path. The provider, data layer and SqlHelper are set
 * only by the API-key constructor, so after the parameterless one only
 * GetAttachmentSqlForDbAndTable and DownloadAttachment called with an apiKey can be used.
 */
using Attachments;
using Elderix.Utilities;
using Common.Interfaces.Model;
using Common.Logging;
using Common.Model;
using Microsoft.Practices.ServiceLocation;
using ServerComponent.Shared.Control;
using SBO.DataAccess;
using System;
using System.IO;
using System.Threading.Tasks;

namespace ServerComponent.Worker.Control
{
    public class AttachmentsController
    {
        private readonly DataLayerInstance _dataLayerInstance;
        private readonly SqlHelper _sqlHelper;
        /// <summary>
        /// Not readonly because DownloadAttachment can fill it later from an apiKey.
        /// </summary>
        private IAttachmentProvider _provider;

        public AttachmentsController()
        {

        }

        public AttachmentsController(string apiKey)
        {
            _provider = SubscriptionController.GetAttachmentProviderInformationFromApiKey(apiKey);
            _dataLayerInstance = DatabaseFactoryController.GetDataLayer(apiKey);
            _sqlHelper = new SqlHelper(_dataLayerInstance);
        }

        public async Task<bool> GetAttachment(AttachmentRequest request)
        {
            // The file already exists online, meaning it has been downloaded by another user on this database
            // So we skip the download part.
            if (_provider.CheckIfFileExistsOnline(request.AttachmentInfo.FullFilename))
                return true;

            byte[] fileBytes = GetAttachmentFromDisk(request);
            if (fileBytes == null)
                return false;

            return await _provider.UploadFileAsync(request.AttachmentInfo.FullFilename, fileBytes);
        }

        /// <summary>
        /// Only builds SQL text and reads no fields; forceHanaSyntax switches from square-bracket
        /// to double-quote identifiers. For example, database DB1 and id 7 give SELECT * FROM
        /// [DB1].dbo.[ATC1] T0 WHERE T0.AbsEntry = 7.
        /// </summary>
        public string GetAttachmentSqlForDbAndTable(string database, string attachmentId, bool forceHanaSyntax = false, string tableAlias = "T0")
        {        
            string sql = "";
            if(forceHanaSyntax)
            {
                sql = "SELECT * FROM \"" + database + "\".dbo.\"ATC1\" " + tableAlias + " WHERE " + tableAlias + ".\"AbsEntry\" = " + attachmentId;
            }
            else
            {
                sql = "SELECT * FROM [" + database + "].dbo.[ATC1] " + tableAlias + " WHERE " + tableAlias + ".AbsEntry = " + attachmentId;
            }
            
            return sql;
        }

        /// <summary>
        /// Returns false when no provider can be resolved or the file is not online yet;
        /// AttachmentsTimer keeps such entries queued and retries them.
        /// </summary>
        public async Task<bool> DownloadAttachment(IAttachmentModel model, string apiKey = null)
        {
            if (_provider == null && apiKey != null)
                _provider = SubscriptionController.GetAttachmentProviderInformationFromApiKey(apiKey);

            // If the file can't be found online; return
            if (_provider == null || !_provider.CheckIfFileExistsOnline(model.FullFilename))
                return false;

            byte[] fileBytes = await _provider.DownloadFileAsync(model.FullFilename);
            // The file is written under its FullFilename inside AttachmentPath, replacing any
            // existing file of that name.
            File.WriteAllBytes(Path.Combine(model.AttachmentPath, model.FullFilename), fileBytes);
            return true;
        }

        /// <summary>
        /// Returns null, after logging the SQL, when no ATC1 row matches AbsEntry and Line; errors
        /// from reading the file are not caught here.
        /// </summary>
        private byte[] GetAttachmentFromDisk(AttachmentRequest request)
        {
            SqlBuilder mySelect = _sqlHelper.InitializeSqlBuilder();
            mySelect.AppendFormat("SELECT *");
            // Closing brackets in the database name are doubled so that the name stays inside the
            // bracketed identifier.
            mySelect.AppendFormat("FROM [{0}].dbo.[ATC1] T0", request.DatabaseToWorkWith?.Replace("]", "]]"));
            mySelect.AppendFormat("WHERE T0.AbsEntry = {0} AND T0.Line = {1}", request.AttachmentInfo.AbsEntry, request.AttachmentInfo.Line);

            DataLayerCommand dataLayerCommand = new DataLayerCommand(mySelect.ToString());
            using (IDataLayerRecord dataLayerRecord = _dataLayerInstance.GetRecord(dataLayerCommand))
            {
                if (!dataLayerRecord.HasRow)
                {
                    ServiceLocator.Current.GetInstance<ILogController>().LogMessage($"Failed to get attachment row. SQL used: {mySelect}", LogEntryType.Error);
                    return null;
                }

                string path = dataLayerRecord.GetValueAsString("trgtPath");
                string fileName = dataLayerRecord.GetValueAsString("FileName");
                string fileExt = dataLayerRecord.GetValueAsString("FileExt");

                // Joins the stored folder, name and extension: trgtPath C:\Att, FileName report
                // and FileExt pdf give C:\Att\report.pdf.
                byte[] fileBytes = File.ReadAllBytes(Path.Combine(path, fileName + "." + fileExt));

                return fileBytes;
            }
        }
    }
}
