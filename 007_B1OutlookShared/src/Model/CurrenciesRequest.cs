/*
 * Carries only a list of database names, and neither constructor sets a transfer type.
 */
using System.Collections.Generic;

namespace Common.Model {
    public class CurrenciesRequest {
        public List<string> DataBases { get; set; }

        public CurrenciesRequest(List<string> dataBases) : this() {
            DataBases = dataBases;
        }

        public CurrenciesRequest() {
        }
    }
}
