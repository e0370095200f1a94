/*
 * Identifies one contact person by integer primary key in a named database. Both constructors end
 * with TransferType set to GetContactPerson, because the keyed one chains to the parameterless
 * one.
 */
using Common.Interfaces.Model;

namespace Common.Model {
    public class ContactPersonRequest : IContactPersonRequest {
        public TransferDataType TransferType { get; set; }
        public string DatabaseToWorkWith { get; set; }
        public int PrimaryKey { get; set; }

        public ContactPersonRequest(string database, int primaryKey) : this() {
            DatabaseToWorkWith = database;
            PrimaryKey = primaryKey;
        }

        public ContactPersonRequest() {
            TransferType = TransferDataType.GetContactPerson;
        }
    }
}
