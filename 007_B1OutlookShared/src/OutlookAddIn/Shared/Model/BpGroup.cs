/*
 * Plain record of a business partner group, its type and its database.
 */
using Common.Interfaces.Model;

namespace Common.Model
{
    public class BpGroup
    {
        public int Code { get; set; }
        public string Name { get; set; }
        public BusinessPartnerType GroupType { get; set; }
        public string Database { get; set; }

        /// <summary>
        /// Chains to the empty constructor, which does nothing, so only the four assignments take
        /// effect.
        /// </summary>
        public BpGroup(int code, string name, BusinessPartnerType groupType, string dataBase)
            : this()
        {
            Code = code;
            Name = name;
            GroupType = groupType;
            Database = dataBase;
        }

        public BpGroup()
        {
        }
    }
}
