/*
 * Holds a code and name pair tagged with its database, used by CompanyInfoAndValidValues for
 * countries, currencies and warehouses.
 */
namespace Common.Model
{
    public class CodeNameValidValue
    {
        public CodeNameValidValue(string code, string name, string database) : this()
        {
            Code = code;
            Name = name;
            Database = database;
        }

        public CodeNameValidValue() { }

        public string Code { get; set; }
        public string Name { get; set; }
        public string Database { get; set; }
    }
}
