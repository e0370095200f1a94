/*
 * Business partner selection row keyed by a string code, with name, type, balance, currency and
 * default contact person code.
 */
namespace Common.Model
{
    public class ChooseFromListBusinessPartner : ChooseFromList<string>
    {
        public string Currency { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public decimal Balance { get; set; }
        /// <summary>
        /// This property is get-only, so the code is fixed once the constructor has run.
        /// </summary>
        public int DefaultContactPersonCode { get; }

        public ChooseFromListBusinessPartner(string primaryKey, string name, string type, decimal balance, int defaultContactPersonCode, string currency) : base(primaryKey)
        {
            Name = name;
            Type = type;
            Balance = balance;
            DefaultContactPersonCode = defaultContactPersonCode;
            Currency = currency;
        }
    }
}
