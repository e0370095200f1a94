/*
 * Identifies a selected activity user as either a user or an employee, with a packed string form
 * that has a one-letter prefix.
 */
using Common.Interfaces.Model;

namespace Common.Model
{
    public class SelectedActivityUserTypeAndId : ISelectedActivityUserTypeAndId
    {
        public SelectedActivityUserTypeAndId(UserType userType, int id)
        {
            UserType = userType;
            Id = id;
        }

        public SelectedActivityUserTypeAndId()
        {
        }

        public UserType UserType { get; set; }

        public int Id { get; set; }

        /// <summary>
        /// The getter yields "U" or "E" plus Id, e.g. Employee 12 gives "E12"; unknown types fall
        /// back to "U". The setter reverses this: "E12" sets Employee and 12, and any other first
        /// letter sets User. An empty or null value, or a non-numeric tail, makes Substring or
        /// int.Parse throw before anything is assigned.
        /// </summary>
        public string UniqueId
        {
            get
            {
                switch (UserType)
                {
                    case UserType.User:
                        return string.Format("U{0}", Id);
                    case UserType.Employee:
                        return string.Format("E{0}", Id);
                    default:
                        return string.Format("U{0}", Id);
                }
            }
            set
            {
                Id = int.Parse(value.Substring(1));
                UserType = value.Substring(0, 1) == "E" ? UserType.Employee : UserType.User;
            }
        }
    }
}
