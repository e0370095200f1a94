/*
 * Names a list of databases to read from, plus a transfer type chosen by the caller. The
 * parameterless constructor leaves both at their defaults: a null list and the enum's default
 * value.
 */
using System.Collections.Generic;
using Common.Interfaces.Model;

namespace Common.Model
{
    public class BaseDatabaseRequest : IDatabaseRequest
    {
        public List<string> DatabasesToGetDataFrom { get; set; }
        public TransferDataType TransferType { get; set; }

        public BaseDatabaseRequest(List<string> databasesToGetDataFrom, TransferDataType transferDataType) : this()
        {
            DatabasesToGetDataFrom = databasesToGetDataFrom;
            TransferType = transferDataType;
        }

        public BaseDatabaseRequest()
        {
        }
    }
}
