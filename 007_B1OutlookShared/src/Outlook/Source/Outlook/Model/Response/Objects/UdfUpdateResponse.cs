/*
 * Names the DataBase, CardCode and ContactPersonCode an update applies to; ContactPersonCode is 0
 * after the empty constructor.
 */
namespace B1Outlook.Shared.Model.Response.Objects
{
    public class UdfUpdateResponse
    {
        public string DataBase { get; set; }

        public string CardCode { get; set; }

        public int ContactPersonCode { get; set; }

        /// <summary>
        /// Takes dataBase before cardCode; both are strings, so a swapped call compiles.
        /// </summary>
        public UdfUpdateResponse(string dataBase, string cardCode, int contactPersonCode)
        {
            this.DataBase = dataBase;
            this.CardCode = cardCode;
            this.ContactPersonCode = contactPersonCode;
        }

        public UdfUpdateResponse()
        {
        }
    }
}
