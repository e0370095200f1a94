using System;
using B1Outlook.Shared.Model.Shared;

namespace B1Outlook.Shared.Model.Request.Objects
{
    /// <summary>
    /// Represents a request containing a document.
    /// </summary>
    public class HandleDocumentRequest
    {
        /// <summary>
        /// Gets the database.
        /// </summary>
        public string Database { get; set; }

        /// <summary>
        /// Gets the type of transfer data.
        /// </summary>
        public TransferDataType TransferDataType { get; set; }

        /// <summary>
        /// Gets the document transport object.
        /// </summary>
        public DocumentTransportObject DocumentTransportObject { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="HandleDocumentRequest" /> class.
        /// </summary>
        /// <param name="database">The data base.</param>
        /// <param name="transferDataType">Type of the transfer data.</param>
        /// <param name="documentTransportObject">The document transport object.</param>
        public HandleDocumentRequest(string database, TransferDataType transferDataType, DocumentTransportObject documentTransportObject)
        {
            // The database name, transfer type and document object are stored unchanged. The
            // document transport object is kept by reference, not copied.
            Database = database;
            TransferDataType = transferDataType;
            DocumentTransportObject = documentTransportObject;
        }

        #region Constructor/Destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="HandleDocumentRequest"/> class.
        /// </summary>
        public HandleDocumentRequest()
        {
        }

        #endregion
    }
}
