/*
 * Pairs a UserType value with a description text, for example as an entry in a list.
 */
using Common.Interfaces.Model;

namespace Common.Model
{
  public class UserTypesForList
  {
    public UserType UserType { get; set; }
    public string Description { get; set; }

    public UserTypesForList(UserType userType, string description)
    {
      UserType = userType;
      Description = description;
    }

    public UserTypesForList()
    {
    }
  }
}
