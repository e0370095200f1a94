/*
 * Returns lists of custom fields grouped by integer key. The converter creates each list element
 * as a UdfEx when the JSON is read back. The tag is UdfsRequest.
 */
using System.Collections.Generic;
using Elderix.Utilities.Serialization;
using Common.Interfaces.Model;
using Newtonsoft.Json;

namespace Common.Model
{
    public class UdfsResponseEx : IDataResponse
    {
        public TransferDataType TransferType { get; set; }

        [JsonConverter(typeof(ConcreteTypeConverter<IUdfEx, UdfEx>))]
        public Dictionary<int, List<IUdfEx>> Udfs { get; set; }

        public UdfsResponseEx(Dictionary<int, List<IUdfEx>> udfs) : this()
        {
            Udfs = udfs;
        }

        public UdfsResponseEx()
        {
            TransferType = TransferDataType.UdfsRequest;
        }
    }
}
