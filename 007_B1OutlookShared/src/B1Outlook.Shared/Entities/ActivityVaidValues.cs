/*
 * Pairs a request for absence reason valid values across several databases with the response that
 * returns them. Every constructor of both classes sets TransferType to AbsenceReasons, so a
 * request and its answer carry the same tag.
 */
using System.Collections.Generic;

namespace Common.Model
{
    public class AbsenceReasonValidValuesRequest : IDatabaseRequest
    {
        /// <summary>
        /// Chaining to this() sets the transfer tag before the database list is stored.
        /// </summary>
        public AbsenceReasonValidValuesRequest(List<string> databasesToGetDataFrom) : this()
        {
            this.DatabasesToGetDataFrom = databasesToGetDataFrom;
        }

        public AbsenceReasonValidValuesRequest()
        {
            this.TransferType = TransferDataType.AbsenceReasons;
        }

        public TransferDataType TransferType { get; set; }
        public List<string> DatabasesToGetDataFrom { get; set; }
    }

    public class AbsenceReasonValidValuesResponse : IDataResponse
    {
        /// <summary>
        /// The parameterless constructor leaves AbsenceReasonValidValueses null, so only this
        /// overload guarantees a list is present.
        /// </summary>
        public AbsenceReasonValidValuesResponse(List<AbsenceReasonValidValues> absenceReasonValidValueses) : this()
        {
            this.AbsenceReasonValidValueses = absenceReasonValidValueses;
        }

        public AbsenceReasonValidValuesResponse()
        {
            this.TransferType = TransferDataType.AbsenceReasons;
        }

        public List<AbsenceReasonValidValues> AbsenceReasonValidValueses { get; set; }
        public TransferDataType TransferType { get; set; }
    }
}
