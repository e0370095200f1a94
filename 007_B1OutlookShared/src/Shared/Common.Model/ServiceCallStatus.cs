/*
 * Holds one service call status as an id, a display name and the database it belongs to.
 * Everything can be set through the constructor or afterwards.
 */
namespace Common.Model
{
    public class ServiceCallStatus
    {
        public int StatusId { get; set; }
        public string StatusName { get; set; }
        public string Database { get; set; }

        public ServiceCallStatus(int statusId, string statusName, string database)
        {
            StatusId = statusId;
            StatusName = statusName;
            Database = database;
        }

        public ServiceCallStatus()
        {
        }
    }
}
