/*
 * Names one service-call queue by string id within a database. It has only the full constructor,
 * with no parameterless one.
 */
namespace Common.Model
{
    public class ServiceCallQueue
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Database { get; set; }

        public ServiceCallQueue(string id, string name, string database)
        {
            Id = id;
            Name = name;
            Database = database;
        }
    }
}
