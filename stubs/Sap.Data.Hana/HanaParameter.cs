// Stand-in for SAP's HANA ADO.NET provider (Sap.Data.Hana), over PostgreSQL: only the members that
// SBO.DataAccess calls.
namespace Sap.Data.Hana
{
    /// <summary>A value for one "?" of a HanaCommand, in the order of the "?"s.</summary>
    public sealed class HanaParameter
    {
        public HanaParameter()
        {
        }

        public HanaParameter(string parameterName, object value)
        {
            ParameterName = parameterName;
            Value = value;
        }

        public string ParameterName { get; set; }

        public object Value { get; set; }
    }
}
