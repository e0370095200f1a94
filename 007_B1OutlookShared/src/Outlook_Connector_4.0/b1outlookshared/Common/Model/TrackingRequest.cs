/*
 * Describes one email to be tracked against a business partner and contact in a single database,
 * together with an activity transport object. Two constructors exist: one also sets the linked
 * object's type and primary key, and the other leaves them at their defaults. Both chain to the
 * empty constructor for the TrackRequest transfer type and stamp TrackedDate themselves instead of
 * taking it as an argument.
 */
using System;
using Elderix.Utilities.Serialization;
using Common.Interfaces.Model;
using Newtonsoft.Json;

namespace Common.Model
{
  public class TrackingRequest : ITrackingRequest
  {
    #region Public Properties

    public string UserEmail { get; set; }

    public string DatabaseToWorkWith { get; set; }

    public string EmailGuid { get; set; }

    /// <summary>
    /// TrackedDate is not a constructor parameter; the full constructors set it, and after the
    /// empty constructor it stays at DateTime.MinValue until a serializer fills it.
    /// </summary>
    public DateTime TrackedDate { get; set; }

    public DateTime Recieved { get; set; }

    public string BpCode { get; set; }

    public int ContactCode { get; set; }

    public string ContactEmail { get; set; }

    public string Subject { get; set; }

    public string EmailBody { get; set; }

    /// <summary>
    /// On JSON deserialization, the converter builds an ActivityTransportObject for this
    /// interface-typed property.
    /// </summary>
    [JsonConverter(typeof(ConcreteTypeConverter<ActivityTransportObject>))]
    public IActivityTransportObject ActivityTransportObject { get; set; }

    public ObjectType LinkedObjectType { get; set; }

    public string LinkedObjectPrimaryKey { get; set; }

    public TransferDataType TransferType { get; set; }
    #endregion

    #region Constructors

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="userEmail"></param>
    /// <param name="database"></param>
    /// <param name="emailGuid"></param>
    /// <param name="recieved"></param>
    /// <param name="bpCode"></param>
    /// <param name="contactCode"></param>
    /// <param name="contactEmail"></param>
    /// <param name="subject"></param>
    /// <param name="emailBody"></param>
    /// <param name="linkedObjectType"></param>
    /// <param name="linkedObjectPrimaryKey"></param>
    /// <param name="activityTransportObject"></param>
    public TrackingRequest(string userEmail, string database, string emailGuid, DateTime recieved, string bpCode, int contactCode, string contactEmail, string subject, string emailBody, ObjectType linkedObjectType, string linkedObjectPrimaryKey, IActivityTransportObject activityTransportObject) : this()
    {
      UserEmail = userEmail;
      DatabaseToWorkWith = database;
      EmailGuid = emailGuid;
      // DateTime.Today gives the local date with the time set to midnight. A request built at
      // 15:42 stores that same day at 00:00.
      TrackedDate = DateTime.Today;
      Recieved = recieved;
      BpCode = bpCode;
      ContactCode = contactCode;
      ContactEmail = contactEmail;
      Subject = subject;
      EmailBody = emailBody;
      LinkedObjectType = linkedObjectType;
      LinkedObjectPrimaryKey = linkedObjectPrimaryKey;
      // The transport object is stored as given, and a null argument is accepted.
      ActivityTransportObject = activityTransportObject;
    }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="userEmail"></param>
    /// <param name="database"></param>
    /// <param name="emailGuid"></param>
    /// <param name="recieved"></param>
    /// <param name="bpCode"></param>
    /// <param name="contactCode"></param>
    /// <param name="contactEmail"></param>
    /// <param name="subject"></param>
    /// <param name="emailBody"></param>
    /// <param name="activityTransportObject"></param>
    public TrackingRequest(string userEmail, string database, string emailGuid, DateTime recieved, string bpCode, int contactCode, string contactEmail, string subject, string emailBody, IActivityTransportObject activityTransportObject) : this()
    {
      // This overload leaves LinkedObjectType at its enum default and LinkedObjectPrimaryKey null,
      // so the request carries no linked object.
      UserEmail = userEmail;
      DatabaseToWorkWith = database;
      EmailGuid = emailGuid;
      TrackedDate = DateTime.Today;
      Recieved = recieved;
      BpCode = bpCode;
      ContactCode = contactCode;
      ContactEmail = contactEmail;
      Subject = subject;
      EmailBody = emailBody;
      ActivityTransportObject = activityTransportObject;
    }

    /// <summary>
    /// Constructor intended to be used when serializing
    /// </summary>
    public TrackingRequest()
    {
      // Both full constructors chain here, so TransferType is set before their assignments run.
      TransferType = TransferDataType.TrackRequest;
    }
    #endregion
  }
}
