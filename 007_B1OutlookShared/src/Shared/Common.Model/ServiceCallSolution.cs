/*
 * Holds one solution attached to a service call: its code, item, status number and text, and
 * subject, symptom, cause and description texts, along with the database name. Properties can be
 * set through the full constructor or one by one.
 */
using Common.Interfaces.Model;

namespace Common.Model
{
    public class ServiceCallSolution : IServiceCallSolution
    {
        public string Database { get; set; }
        public int SolutionCode { get; set; }
        public string ItemCode { get; set; }
        public string StatusDescription { get; set; }
        public int StatusNumber { get; set; }
        public string SolutionSubject { get; set; }
        public string SolutionSymptom { get; set; }
        public string Cause { get; set; }
        public string Description { get; set; }

        public ServiceCallSolution(string database, int solutionCode, string itemCode, string statusDescription, int statusNumber,
            string solutionSubject, string solutionSymptom, string cause, string description)
        {
            Database = database;
            SolutionCode = solutionCode;
            ItemCode = itemCode;
            StatusDescription = statusDescription;
            StatusNumber = statusNumber;
            SolutionSubject = solutionSubject;
            SolutionSymptom = solutionSymptom;
            Cause = cause;
            Description = description;
        }

        /// <summary>
        /// Leaves every string null and SolutionCode and StatusNumber at 0 until they are set.
        /// </summary>
        public ServiceCallSolution()
        {
        }
    }
}
