/*
 * Describes one user-defined field write for one database: the alias, the UdfType, the new value,
 * the card code and the contact person code. Both constructors tag it UdfUpdate.
 */
using Common.Interfaces.Model;

namespace Common.Model
{
    public class UdfUpdateRequest : IUdfUpdateRequest
    {
        public string DatabaseToWorkWith { get; set; }
        public string CardCode { get; set; }
        public int ContactPersonCode { get; set; }
        public UdfType Type { get; set; }
        public string Alias { get; set; }
        /// <summary>
        /// The value is typed as object, so anything fits. With default Json.NET settings it comes
        /// back as whatever the reader produced, such as a long for a whole number.
        /// </summary>
        public object Value { get; set; }
        public TransferDataType TransferType { get; set; }

        public UdfUpdateRequest(string database, string cardCode, int contactPersonCode, UdfType type, string alias, object value)
            : this()
        {
            DatabaseToWorkWith = database;
            CardCode = cardCode;
            ContactPersonCode = contactPersonCode;
            Type = type;
            Alias = alias;
            Value = value;
        }

        public UdfUpdateRequest()
        {
            TransferType = TransferDataType.UdfUpdate;
        }
    }
}
