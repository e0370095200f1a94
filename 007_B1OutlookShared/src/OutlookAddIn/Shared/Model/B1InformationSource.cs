/*
 * Plain record pairing an information source's id and description with the database it comes from;
 * the empty constructor leaves all three at their defaults.
 */
namespace Common.Model
{
    public class B1InformationSource
    {
        public int InformationSourceId { get; set; }
        public string InformationSourceDescription { get; set; }
        public string Database { get; set; }

        public B1InformationSource(int informationSourceId, string informationSourceDescription, string database)
        {
            InformationSourceId = informationSourceId;
            InformationSourceDescription = informationSourceDescription;
            Database = database;
        }

        public B1InformationSource()
        {

        }
    }
}
