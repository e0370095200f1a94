/*
 * Pairs a RequestType with one database name; the parameterless constructor leaves Type at 0,
 * which matches no named RequestType member.
 */
namespace Common.Model
{
    public class InformationRequestDetails
    {
        public RequestType Type { get; set; }

        public string DataBase { get; set; }

        public InformationRequestDetails(RequestType type, string dataBase)
        {
            Type = type;
            DataBase = dataBase;
        }

        public InformationRequestDetails()
        {   
        }
    }
}
