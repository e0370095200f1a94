/*
 * Holds one tracked-email record as a plain data carrier. The full constructor copies each of its
 * fourteen arguments into the matching property. The empty constructor leaves every property at
 * its default so a serializer can fill them afterwards. Unlike the request types beside it, it has
 * no TransferType and sets no value of its own.
 */
using System;
using Common.Interfaces.Model;

namespace Common.Model
{
  public class AllTrackedResponse
  {
    #region Public Properties

    public string Code { get; set; }

    public string EmailId { get; set; }

    public string UserEMail { get; set; }
    
    public string CreatedBy { get; set; }

    public string Database { get; set; }

    /// <summary>
    /// TrackedDate and Recieved are separate DateTime values; after the empty constructor both stay
    /// at DateTime.MinValue until they are assigned.
    /// </summary>
    public DateTime TrackedDate { get; set; }

    public DateTime Recieved { get; set; }

    public string BpCode { get; set; }

    /// <summary>
    /// ContactCode is an int, so a record without a contact reads as 0 rather than null.
    /// </summary>
    public int ContactCode { get; set; }

    public string ContactEmail { get; set; }

    public string Subject { get; set; }

    public ObjectType LinkedObjectType { get; set; }

    public string LinkedObjectPrimaryKey { get; set; }

    public string LinkedObjectNumber { get; set; }
    #endregion

    #region Constructor
    
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="code"></param>
    /// <param name="emailId"></param>
    /// <param name="userEMail"></param>
    /// <param name="createdBy"></param>
    /// <param name="database"></param>
    /// <param name="trackedDate"></param>
    /// <param name="recieved"></param>
    /// <param name="bpCode"></param>
    /// <param name="contactCode"></param>
    /// <param name="contactEmail"></param>
    /// <param name="subject"></param>
    /// <param name="linkedObjectType"></param>
    /// <param name="linkedObjectPrimaryKey"></param>
    /// <param name="linkedObjectNumber"></param>
    public AllTrackedResponse(string code, string emailId, string userEMail, string createdBy, string database, DateTime trackedDate, DateTime recieved, string bpCode, int contactCode, string contactEmail, string subject, ObjectType linkedObjectType, string linkedObjectPrimaryKey, string linkedObjectNumber)
    {
      // Arguments are stored exactly as given, with no null or range check, so a null string stays
      // null.
      Code = code;
      EmailId = emailId;
      UserEMail = userEMail;
      CreatedBy = createdBy;
      Database = database;
      TrackedDate = trackedDate;
      Recieved = recieved;
      BpCode = bpCode;
      ContactCode = contactCode;
      ContactEmail = contactEmail;
      Subject = subject;
      LinkedObjectType = linkedObjectType;
      LinkedObjectPrimaryKey = linkedObjectPrimaryKey;
      LinkedObjectNumber = linkedObjectNumber;
    }

    /// <summary>
    /// Constructor meant to be used by the serialization
    /// </summary>
    public AllTrackedResponse()
    {
    }
    #endregion
  }
}
