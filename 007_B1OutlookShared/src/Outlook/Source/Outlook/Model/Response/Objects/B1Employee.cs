/*
 * Holds one employee's ids, name parts, DataBase and SlpCode as settable properties, and exposes a
 * FullName computed from them.
 */
namespace B1Outlook.Shared.Model.Response.Objects
{
    public class B1Employee : B1Data
    {
        public int EmpId { get; set; }

        public string LastName { get; set; }

        public string FirstName { get; set; }

        public int UserId { get; set; }

        public string DataBase { get; set; }

        public int SlpCode { get; set; }

        /// <summary>
        /// Built on every read as LastName, a space, then FirstName: "Last" and "First" give "Last
        /// First". A null part becomes empty, so a missing LastName yields a leading space.
        /// </summary>
        public string FullName => this.LastName + " " + this.FirstName;

        public B1Employee(int empId, string lastName, string firstName, int userId, string database, int slpCode)
        {
            this.EmpId = empId;
            this.LastName = lastName;
            this.FirstName = firstName;
            this.UserId = userId;
            this.DataBase = database;
            this.SlpCode = slpCode;
        }
        public B1Employee()
        {
        }
    }
}
