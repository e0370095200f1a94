/*
 * Selection filter with three flags that choose which partner kinds to include. The includeLeads
 * argument is stored in the property named Lead.
 */
namespace Common.Model
{
    public class ChooseFromListBusinessPartnerParameter
    {
        public bool IncludeCustomers { get; set; }
        public bool IncludeSuppliers { get; set; }
        public bool Lead { get; set; }

        public ChooseFromListBusinessPartnerParameter(bool includeCustomers, bool includeSuppliers, bool includeLeads)
        {
            IncludeCustomers = includeCustomers;
            IncludeSuppliers = includeSuppliers;
            Lead = includeLeads;
        }
    }
}
