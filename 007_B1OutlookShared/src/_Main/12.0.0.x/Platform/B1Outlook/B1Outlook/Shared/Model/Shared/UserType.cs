/*
 * Kind of user; without XmlEnum, XmlSerializer writes member names, and values default to 0 and 1.
 */
namespace B1Outlook.Shared.Model.Shared
{
    using System.Xml.Serialization;
    public enum UserType
    {
        User,
        Employee,
    }
}
