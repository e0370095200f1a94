/*
 * Holds one business partner group of a database as a B1Data result: code, name and the
 * BusinessPartnerType it applies to.
 */
using B1Outlook.Shared.Model.Response.Objects;

namespace B1Outlook.Shared.Model.Shared
{
    public class BpGroup : B1Data
    {
        public int Code { get; set; }
        public string Name { get; set; }
        public BusinessPartnerType GroupType { get; set; }
        public string DataBase { get; set; }

        public BpGroup(int code, string name, BusinessPartnerType groupType, string dataBase)
        {
            Code = code;
            Name = name;
            GroupType = groupType;
            DataBase = dataBase;
        }
        
        public BpGroup()
        {
        }
    }
}
