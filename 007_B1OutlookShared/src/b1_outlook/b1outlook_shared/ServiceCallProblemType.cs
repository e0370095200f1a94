/*
 * Pairs a service call problem type's numeric id and name with the database it came from; the
 * empty constructor leaves all three unset.
 */
namespace Common.Model
{
    public class ServiceCallProblemType
    {
        public int ProblemTypeId { get; set; }
        public string ProblemTypeName { get; set; }
        public string Database { get; set; }

        public ServiceCallProblemType(int problemTypeId, string problemTypeName, string database)
        {
            ProblemTypeId = problemTypeId;
            ProblemTypeName = problemTypeName;
            Database = database;
        }

        public ServiceCallProblemType()
        {
        }
    }
}
