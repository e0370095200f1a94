/*
 * Returns the test payloads, one TestData per entry, under the TestData tag.
 */
using System.Collections.Generic;
using Common.Interfaces.Model;

namespace Common.Model
{
    public class TestDataResponse : IDataResponse
    {
        public TransferDataType TransferType { get; set; }
        public List<TestData> Data { get; set; }

        public TestDataResponse(List<TestData> data) : this()
        {
            Data = data;
        }

        public TestDataResponse()
        {
            TransferType = TransferDataType.TestData;
        }
    }
}
