/*
 * Describes one search hit: database, object type, code and name, plus an optional line id,
 * activity and document.
 */
using B1Outlook.Shared.Model.Response.Objects;

namespace B1Outlook.Shared.Model.Shared
{
    public class ObjectSearchResult
    {
        public string Database { get; set; }
		public ObjectType ObjectType { get; set; }
		public string Code { get; set; }
        public string Name { get; set; }
        public int LineId { get; set; }
        public B1Activity B1Activity { get; set; }
        public B1Document B1Document { get; set; }

        /// <summary>
        /// Sets only the four identifying fields; LineId stays 0 and B1Activity and B1Document stay
        /// null until they are set.
        /// </summary>
        public ObjectSearchResult(string code, string database, string name, ObjectType objectType)
        {
            Code = code;
            Database = database;
            Name = name;
            ObjectType = objectType;
        }
        
        public ObjectSearchResult()
        {
        }
    }
}
