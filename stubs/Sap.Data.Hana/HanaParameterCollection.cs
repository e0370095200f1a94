// Stand-in for SAP's HANA ADO.NET provider (Sap.Data.Hana), over PostgreSQL: only the members that
// SBO.DataAccess calls.
using System.Collections.Generic;

namespace Sap.Data.Hana
{
    public sealed class HanaParameterCollection
    {
        private readonly List<HanaParameter> _parameters = new List<HanaParameter>();

        public int Count => _parameters.Count;

        public HanaParameter this[int index] => _parameters[index];

        public HanaParameter Add(HanaParameter parameter)
        {
            _parameters.Add(parameter);
            return parameter;
        }
    }
}
