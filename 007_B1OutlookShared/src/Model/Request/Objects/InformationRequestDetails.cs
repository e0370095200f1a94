using B1Outlook.Shared.Model.Shared;

namespace B1Outlook.Shared.Model.Request.Objects {
    public class InformationRequestDetails {
        // To identify whether we want a specific type of result
        public RequestType Type { get; set; }
        // Which database?
        public string DataBase { get; set; }

        public InformationRequestDetails(RequestType type, string dataBase) {
            Type = type;
            DataBase = dataBase;
        }

        /// <summary>
        /// Leaves Type at its type's default and DataBase null.
        /// </summary>
        public InformationRequestDetails() {}
    }
}
