/*
 * Pairs a request for activity valid values from a list of databases with the response carrying
 * those values back. Every constructor of both classes tags the message as ActivityValidValues.
 */
using System.Collections.Generic;

namespace Common.Model
{
    public class ActivityValidValuesResponse : IDataResponse
    {
        /// <summary>
        /// Runs this() first so the tag is set, then stores the caller's list as given.
        /// </summary>
        public ActivityValidValuesResponse(List<ActivityValidValues> activityValidValues) : this()
        {
            this.ActivityValidValues = activityValidValues;
        }

        public ActivityValidValuesResponse()
        {
            this.TransferType = TransferDataType.ActivityValidValues;
        }

        public List<ActivityValidValues> ActivityValidValues { get; set; }
        public TransferDataType TransferType { get; set; }
    }

    public class ActivityValidValuesRequest : IDatabaseRequest
    {
        /// <summary>
        /// The parameterless constructor leaves DatabasesToGetDataFrom null; this overload supplies
        /// it.
        /// </summary>
        public ActivityValidValuesRequest(List<string> databasesToGetDataFrom) : this()
        {
            this.DatabasesToGetDataFrom = databasesToGetDataFrom;
        }

        public ActivityValidValuesRequest()
        {
            this.TransferType = TransferDataType.ActivityValidValues;
        }

        public TransferDataType TransferType { get; set; }
        public List<string> DatabasesToGetDataFrom { get; set; }
    }
}
