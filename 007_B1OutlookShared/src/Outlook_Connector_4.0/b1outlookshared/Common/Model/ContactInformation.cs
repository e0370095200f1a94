/*
 * Carries one contact person's details, identified by CardCode, DataBase and ContactCode. The
 * ten-argument constructor copies each argument straight into its property. The empty constructor
 * leaves the strings null, ContactCode at 0 and Gender at its enum default.
 */
using Common.Interfaces.Model;

namespace Common.Model
{
  public class ContactInformation : IContactInformation
  {
    public string CardCode { get; set; }
    public string DataBase { get; set; }
    public int ContactCode { get; set; }
    public Gender Gender { get; set; }
    public string Title { get; set; }
    public string Name { get; set; }
    public string Position { get; set; }
    public string Telephone { get; set; }
    public string Mobile { get; set; }
    public string Email { get; set; }


    /// <summary>
    /// Constructor
    /// </summary>
    public ContactInformation()
    {
    }

    /// <summary>
    /// Constructor
    /// </summary>
    public ContactInformation(string cardCode, string dataBase, int contactCode, Gender gender, string title, string name,
      string position, string telephone, string mobile, string email)
    {
      // Values are stored unchecked and unmodified, so any trimming or validation must happen
      // before construction.
      CardCode = cardCode;
      DataBase = dataBase;
      ContactCode = contactCode;
      Gender = gender;
      Title = title;
      Name = name;
      Position = position;
      Telephone = telephone;
      Mobile = mobile;
      Email = email;
    }
  }
}
