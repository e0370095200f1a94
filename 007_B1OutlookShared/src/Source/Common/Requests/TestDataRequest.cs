/*
 * Asks several databases for test data. The two integers set how many records to return and how
 * many characters each one holds; the tag is TestData.
 */
using System.Collections.Generic;
using Common.Interfaces.Model;

namespace Common.Model
{
    public class TestDataRequest : IDatabaseRequest
    {
        public TransferDataType TransferType { get; set; }
        public List<string> DatabasesToGetDataFrom { get; set; }
        public int NumberOfRecordsToReturn { get; set; }
        public int NumberOfCharsInReturnRecord { get; set; }

        public TestDataRequest(List<string> databasesToGetDataFrom, int numberOfRecordsToReturn, int numberOfCharsInReturnRecord) : this()
        {
            DatabasesToGetDataFrom = databasesToGetDataFrom;
            NumberOfRecordsToReturn = numberOfRecordsToReturn;
            NumberOfCharsInReturnRecord = numberOfCharsInReturnRecord;
        }

        public TestDataRequest()
        {
            TransferType = TransferDataType.TestData;
        }
    }
}
