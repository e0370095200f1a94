/*
 * Generates synthetic records sized by the request, with no data access.
 */
using System.Collections.Generic;
using Common.Model;
using ServerComponent.Worker.Model;
using Connector.Web.Shared.Model;

namespace ServerComponent.Worker.Control
{
    public class TestDataController : IDataGetController<TestDataRequest, TestDataResponse>
    {
        public TestDataResponse Get(HeaderPacket header, TestDataRequest request)
        {
            var result = new List<TestData>();
            // Only the count of databases is used: 2 databases, 3 records and 5 chars give six
            // items named Database0 or Database1, each holding "XXXXX".
            for (int databaseTotal = 0; databaseTotal < request.DatabasesToGetDataFrom.Count; databaseTotal++)
            {
                for (int i = 0; i < request.NumberOfRecordsToReturn; i++)
                {
                    result.Add(new TestData("Database" + databaseTotal, string.Empty.PadLeft(request.NumberOfCharsInReturnRecord, 'X')));
                }
            }
            return new TestDataResponse(result);
        }



    }
}
