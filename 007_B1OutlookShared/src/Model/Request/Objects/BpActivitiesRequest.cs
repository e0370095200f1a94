/*
 * Identifies one business partner by card code and database, for an activities request; both
 * strings are stored unchecked.
 */
namespace B1Outlook.Shared.Model.Request.Objects {
    public class BpActivitiesRequest {
        public string CardCode { get; set; }
        public string DataBase { get; set; }

        public BpActivitiesRequest(string cardCode, string dataBase)
        {
            CardCode = cardCode;
            DataBase = dataBase;
        }

        public BpActivitiesRequest() {}
    }
}
