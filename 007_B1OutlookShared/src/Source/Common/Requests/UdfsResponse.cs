/*
 * Returns custom-field definitions keyed by string, under the UdfsRequest tag.
 */
using System.Collections.Generic;
using Common.Interfaces.Model;

namespace Common.Model
{
    public class UdfsResponse : IDataResponse
    {
        public TransferDataType TransferType { get; set; }

        public Dictionary<string, Udf> Udfs { get; set; }

        public UdfsResponse(Dictionary<string, Udf> udfs) : this()
        {
            Udfs = udfs;
        }

        public UdfsResponse()
        {
            TransferType = TransferDataType.UdfsRequest;
        }
    }
}
