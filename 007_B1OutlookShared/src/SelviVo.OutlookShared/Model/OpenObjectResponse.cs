/*
 * Returns the open objects of one business partner, identified by database and card code, tagged
 * OpenObjects. The three-argument constructor chains to the parameterless one for the tag, and the
 * list is stored as passed.
 */
using System.Collections.Generic;
using Common.Interfaces.Model;

namespace Common.Model
{
    public class OpenObjectResponse: IResponseDatabaseCardCodeObject, IDataResponse
    {
        public string Database { get; set; }
        public string CardCode { get; set; }
        public List<OpenObject> OpenObjects { get; set; }
        public TransferDataType TransferType { get; set; }

        public OpenObjectResponse(string database, string cardCode, List<OpenObject> openObjects) : this()
        {
            Database = database;
            CardCode = cardCode;
            OpenObjects = openObjects;
        }

        public OpenObjectResponse()
        {
            TransferType = TransferDataType.OpenObjects;
        }
    }
}
