/*
 * Pairs a service call type's numeric id and name with the database it was read from; the empty
 * constructor leaves all three unset.
 */
namespace Common.Model
{
    public class ServiceCallCallType
    {
        public int CallTypeId { get; set; }
        public string CallTypeName { get; set; }
        public string Database { get; set; }

        public ServiceCallCallType(int callTypeId, string callTypeName, string database)
        {
            CallTypeId = callTypeId;
            CallTypeName = callTypeName;
            Database = database;
        }

        public ServiceCallCallType()
        {
        }
    }
}
