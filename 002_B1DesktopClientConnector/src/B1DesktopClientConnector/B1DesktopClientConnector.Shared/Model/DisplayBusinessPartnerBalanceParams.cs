/*
 * Carries the database name and card code for a balance display request; the empty constructor
 * leaves both null until set.
 */
namespace B1ClientConnector.Shared.Model
{
    public class DisplayBusinessPartnerBalanceParams
    {
        public string DataBase { get; set; }
        public string CardCode { get; set; }

        public DisplayBusinessPartnerBalanceParams(string dataBase, string cardCode)
        {
            DataBase = dataBase;
            CardCode = cardCode;
        }

        public DisplayBusinessPartnerBalanceParams()
        {
        }
    }
}
