/*
 * Holds one tax code with its name, rate, AR and AP validity flags and database name.
 */
namespace Common.Model
{
    public class TaxCode
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public decimal Rate { get; set; }
        public bool IsValidForAR { get; set; }
        public bool IsValidForAP { get; set; }
        public string Database { get; set; }

        /// <summary>
        /// Sets only the code and name. Rate stays 0, both validity flags stay false and Database
        /// stays null.
        /// </summary>
        public TaxCode(string code, string name)
        {
            Code = code;
            Name = name;
        }

        /// <summary>
        /// Chains to the two-argument constructor for code and name, then fills the rest.
        /// </summary>
        public TaxCode(string code, string name, decimal rate, bool isValidForAR, bool isValidForAP, string database)
            : this(code, name)
        {
            Rate = rate;
            IsValidForAR = isValidForAR;
            IsValidForAP = isValidForAP;
            Database = database;
        }

        public TaxCode()
        {
        }
    }
}
