/*
 * Describes one user-defined field update: the field's alias and type, the new value and the
 * partner and contact it applies to, in one database.
 */
using B1Outlook.Shared.Model.Shared;

namespace B1Outlook.Shared.Model.Request.Objects {
    public class UdfUpdateRequest {
        public string DataBase { get; set; }
        /// <summary>
        /// Typed as object, so it can hold a value of any type, null included.
        /// </summary>
        public object Value { get; set; }
        public string CardCode { get; set; }
        public int ContactPersonCode { get; set; }
        public UdfType Type { get; set; }
        public string Alias { get; set; }

        /// <summary>
        /// Takes the value last, after alias, even though Value is declared second; each argument
        /// is stored unchanged.
        /// </summary>
        public UdfUpdateRequest (string dataBase, string cardCode, int contactPersonCode, UdfType type, string alias, object value) {
            DataBase = dataBase;
            CardCode = cardCode;
            ContactPersonCode = contactPersonCode;
            Type = type;
            Alias = alias;
            Value = value;
        }

        public UdfUpdateRequest() {}
    }
}
