/*
 * Pairs a service call origin's numeric id and name with its database; the empty constructor
 * leaves all three unset.
 */
namespace Common.Model
{
    public class ServiceCallOrigin
    {
        public int OriginId { get; set; }
        public string OriginName { get; set; }
        public string Database { get; set; }

        public ServiceCallOrigin(int originId, string originName, string database)
        {
            OriginId = originId;
            OriginName = originName;
            Database = database;
        }

        public ServiceCallOrigin()
        {
        }
    }
}
