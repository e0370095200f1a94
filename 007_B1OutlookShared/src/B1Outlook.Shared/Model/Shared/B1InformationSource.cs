/*
 * Holds one information source of a database, its id and its description, as a B1Data result.
 */
using B1Outlook.Shared.Model.Response.Objects;

namespace B1Outlook.Shared.Model.Shared
{
    public class B1InformationSource : B1Data
    {
        public int InformationSourceId { get; set; }
        public string InformationSourceDescription { get; set; }
        public string DataBase { get; set; }

        public B1InformationSource(int informationSourceId, string informationSourceDescription, string dataBase)
        {
            InformationSourceId = informationSourceId;
            InformationSourceDescription = informationSourceDescription;
            DataBase = dataBase;
        }
        
        /// <summary>
        /// Leaves the description and the database null and the id at 0.
        /// </summary>
        public B1InformationSource() 
        {
        }
    }
}
