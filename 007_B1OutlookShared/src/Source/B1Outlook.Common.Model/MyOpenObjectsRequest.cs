/*
 * Asks one database for the open objects of the user described by the identification object. The
 * constructor chains to the parameterless one, which sets TransferType to GetMyOpenObjects. The
 * interface-typed identification property carries no converter attribute.
 */
using Common.Interfaces.Model;

namespace Common.Model
{
    public class MyOpenObjectsRequest : IMyOpenObjectsRequest
    {
        public TransferDataType TransferType { get; set; }
        public string DatabaseToWorkWith { get; set; }
        public IUserIdentificationObject UserIdentificationObject { get; set; }
        
        public MyOpenObjectsRequest(string database, IUserIdentificationObject userIdentificationObject) : this()
        {
            DatabaseToWorkWith = database;
            UserIdentificationObject = userIdentificationObject;
        }

        public MyOpenObjectsRequest()
        {
            TransferType = TransferDataType.GetMyOpenObjects;
        }
    }
}
