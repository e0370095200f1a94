/*
 * Reports an activity update. The parameterless constructor sets TransferType to ActivityUpdate
 * and ObjectType to Activity, and the code-and-database constructor chains to it and copies the
 * code into DisplayCode.
 */
using Common.Interfaces.Model;

namespace Common.Model
{
    public class UpdateActivityResponse : IResponse
    {
        public string Code { get; set; }
        public string DisplayCode { get; set; }
        public string Database { get; set; }
        public ObjectType ObjectType { get; set; }
        public TransferDataType TransferType { get; set; }

        public UpdateActivityResponse(string code, string database)
            : this()
        {
            Code = code;
            DisplayCode = code;
            Database = database;
        }

        public UpdateActivityResponse()
        {
            TransferType = TransferDataType.ActivityUpdate;
            ObjectType = ObjectType.Activity;
        }
    }
}
