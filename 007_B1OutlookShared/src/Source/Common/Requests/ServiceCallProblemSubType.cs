/*
 * Names one service-call problem subtype by numeric id and the database it belongs to. A
 * parameterless constructor allows serializers to create it empty.
 */
namespace Common.Model
{
    public class ServiceCallProblemSubType
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string Database { get; set; }

        public ServiceCallProblemSubType(int id, string name, string database) : this()
        {
            Id = id;
            Name = name;
            Database = database;
        }

        public ServiceCallProblemSubType()
        {
        }
    }
}
