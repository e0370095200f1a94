/*
 * Defines three transfer shapes that all carry the EmployeeValidValues transfer tag: a
 * per-database set of absence reasons, a request naming the databases to read from, and a response
 * wrapping a list of those sets. Each parameterless constructor sets TransferType, and each
 * parameterized constructor chains to it with this(). The tag is therefore set whichever
 * constructor builds the object.
 */
using System.Collections.Generic;

namespace Common.Model
{
    public class EmployeeValidValues : B1Data, IData
    {
        public string Database { get; set; }
        public List<AbsenceReason> AbsenceReasons { get; set; }

        public TransferDataType TransferType { get; set; }

        public EmployeeValidValues(string database, List<AbsenceReason> absenceReasons)
            : this()
        {
            Database = database;
            AbsenceReasons = absenceReasons;
        }

        public EmployeeValidValues()
        {
            TransferType = TransferDataType.EmployeeValidValues;
        }
    }

    public class EmployeeValidValuesRequest : IDatabaseRequest, IRequest
    {
        public TransferDataType TransferType { get; set; }
        public List<string> DatabasesToGetDataFrom { get; set; }

        public EmployeeValidValuesRequest(List<string> databasesToGetDataFrom)
            :this()
        {
            DatabasesToGetDataFrom = databasesToGetDataFrom;
        }

        public EmployeeValidValuesRequest()
        {
            TransferType = TransferDataType.EmployeeValidValues;
        }
    }


    public class EmployeeValidValuesResponse : IDataResponse
    {
        /// <summary>
        /// Null when built with the parameterless constructor, since only the other constructor
        /// fills the list; the same holds for the lists in the two classes above.
        /// </summary>
        public List<EmployeeValidValues> EmployeeValidValues { get; set; }

        public TransferDataType TransferType { get; set; }

        public EmployeeValidValuesResponse(List<EmployeeValidValues> employeeValidValues)
            : this()
        {
            EmployeeValidValues = employeeValidValues;
        }

        public EmployeeValidValuesResponse()
        {
            TransferType = TransferDataType.EmployeeValidValues;
        }
    }
}
