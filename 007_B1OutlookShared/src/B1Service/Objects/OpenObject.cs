using System;

namespace B1Outlook.Shared.Model.Response.Objects
{
    /// <summary>
    /// Represents an open object (such as an open sales order, an open invoice orer an open salesopportunity).
    /// </summary>
    public abstract class OpenObjectBase
    {
        #region Properties

        /// <summary>
        /// Gets or sets the object type.
        /// </summary>
        public ObjectType Type { get; set; }

        /// <summary>
        /// Gets or sets the primary key of the object.
        /// </summary>
        public int PrimaryKey { get; set; }

        /// <summary>
        /// Gets or sets the document number.
        /// </summary>
        public int Number { get; set; }

        /// <summary>
        /// Gets or sets the date of creation.
        /// </summary>
        public DateTime Date { get; set; }

        /// <summary>
        /// Gets or sets the due date of the object.
        /// </summary>
        public DateTime DueDate { get; set; }

        /// <summary>
        /// Gets or sets the amount.
        /// </summary>
        public double Amount { get; set; }

        /// <summary>
        /// Gets or sets the currency code.
        /// </summary>
        public string Currency { get; set; }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the responsible user code.
        /// </summary>
        public string Responsible { get; set; }

        /// <summary>
        /// Gets or sets the status.
        /// </summary>
        public string Status { get; set; }

        /// <summary>
        /// Gets the status description.
        /// </summary>
        public string StatusDescription
        {
            // Formats Status for display. Status holds up to three parts separated by
            // "|BOY_SPLITTER|": an activity type code, a contact type and an optional final
            // marker. For example, "M|BOY_SPLITTER|Visit" gives the Meeting translation followed
            // by " - Visit".
            get
            {
                if (!string.IsNullOrEmpty(Status))
                {
                    // Empty segments are dropped before indexing, so an empty middle part shifts
                    // the next part left. For example, "C|BOY_SPLITTER||BOY_SPLITTER|Y" yields two
                    // parts, and "Y" is shown as the contact type. A Status made only of
                    // separators yields no parts, and the result is " - ".
                    var stats = Status.Split(new[] { "|BOY_SPLITTER|" }, StringSplitOptions.RemoveEmptyEntries);
                    var type = string.Empty;
                    if (stats.Length >= 1)
                    {
                        var t = stats[0];
                        // Single-letter codes map to translated activity names. Any other first
                        // part, including a lower-case code, is shown as it stands.
                        switch (t)
                        {
                            case "C":
                                t = IXVONIX.TranslationShared.PhoneCall;
                                break;
                            case "M":
                                t = IXVONIX.TranslationShared.Meeting;
                                break;
                            case "T":
                                t = IXVONIX.TranslationShared.Task;
                                break;
                            case "E":
                                t = IXVONIX.TranslationShared.Note;
                                break;
                            case "P":
                                t = IXVONIX.TranslationShared.Campaign;
                                break;
                            case "N":
                                t = IXVONIX.TranslationShared.Other;
                                break;
                        }
                        type = t;
                    }
                    var contactType = string.Empty;
                    if (stats.Length >= 2)
                    {
                        contactType = stats[1];
                    }
                    var isFinal = string.Empty;
                    if (stats.Length >= 3)
                    {
                        isFinal = stats[2];
                    }
                    // The third part is appended only when it is present and non-empty. With a
                    // single part, the result still ends in " - ", as in the Task translation
                    // followed by " - ".
                    if (!string.IsNullOrEmpty(isFinal))
                    {
                        return type + " - " + contactType + " - " + isFinal;
                    }
                    return type + " - " + contactType;
                }
                // A null or empty Status gives an empty string rather than the separator.
                return string.Empty;
            }
        }

        #endregion
    }

    /// <summary>
    /// An open object that also carries a tracking code.
    /// </summary>
    public class OpenObject : OpenObjectBase
    {
        /// <summary>
        /// Gets or sets the tracking code.
        /// </summary>
        public string TrackingCode { get; set; }

        #region Constructor/Destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="OpenObject"/> class.
        /// </summary>
        public OpenObject()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpenObject"/> class.
        /// </summary>
        /// <param name="type">The object type.</param>
        /// <param name="primaryKey">The primary key.</param>
        /// <param name="number">The document number of the object.</param>
        /// <param name="date">The date of creation.</param>
        /// <param name="dueDate">The due date of the object.</param>
        /// <param name="amount">The amount.</param>
        /// <param name="currency">The currency code.</param>
        /// <param name="description">The description.</param>
        /// <param name="responsible">The responsible user code.</param>
        /// <param name="status">The status.</param>
        /// <param name="trackingCode">The tracking code.</param>
        public OpenObject(
                    ObjectType type,
            int primaryKey,
            int number,
            DateTime date,
            DateTime dueDate,
            double amount,
            string currency,
            string description,
            string responsible,
            string status,
            string trackingCode)
        {
            // Every argument is stored as passed. StatusDescription is recomputed from Status on
            // each read, so nothing else needs setting here.
            Type = type;
            PrimaryKey = primaryKey;
            Number = number;
            Date = date;
            DueDate = dueDate;
            Amount = amount;
            Currency = currency;
            Description = description;
            Responsible = responsible;
            Status = status;
            TrackingCode = trackingCode;
        }

        #endregion
    }

    /// <summary>
    /// An open object that also records the business partner and whether the current user is its
    /// salesperson, owner or responsible user.
    /// </summary>
    public class MyOpenObject : OpenObjectBase
    {
        /// <summary>
        /// Gets or sets the business partner card code.
        /// </summary>
        public string CardCode { get; set; }

        /// <summary>
        /// Gets or sets the business partner item name.
        /// </summary>
        public string CardName { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether you are the salesperson.
        /// </summary>
        public bool YouAreSalesPerson { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether you are the owner.
        /// </summary>
        public bool YouAreOwner { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether you are the indicated responsible user.
        /// </summary>
        public bool YouAreUser { get; set; }

        #region Constructor/Destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="MyOpenObject" /> class.
        /// </summary>
        /// <param name="type">The object type.</param>
        /// <param name="primaryKey">The primary key.</param>
        /// <param name="number">The document number of the object.</param>
        /// <param name="date">The date of creation.</param>
        /// <param name="dueDate">The due date of the object.</param>
        /// <param name="amount">The amount.</param>
        /// <param name="currency">The currency code.</param>
        /// <param name="description">The description.</param>
        /// <param name="responsible">The responsible user code.</param>
        /// <param name="status">The status.</param>
        /// <param name="cardCode">The card code.</param>
        /// <param name="cardName">Name of the card.</param>
        /// <param name="youAreSalesPerson">if set to <c>true</c> [you are sales person].</param>
        /// <param name="youAreOwner">if set to <c>true</c> [you are owner].</param>
        /// <param name="youAreUser">if set to <c>true</c> [you are user].</param>
        public MyOpenObject(
            ObjectType type,
            int primaryKey,
            int number,
            DateTime date,
            DateTime dueDate,
            double amount,
            string currency,
            string description,
            string responsible,
            string status,
            string cardCode,
            string cardName,
            bool youAreSalesPerson,
            bool youAreOwner,
            bool youAreUser)
        {
            // The three You... flags are independent and may all be true at once. None of them is
            // derived from Responsible.
            Type = type;
            PrimaryKey = primaryKey;
            Number = number;
            Date = date;
            DueDate = dueDate;
            Amount = amount;
            Currency = currency;
            Description = description;
            Responsible = responsible;
            Status = status;
            CardCode = cardCode;
            CardName = cardName;
            YouAreSalesPerson = youAreSalesPerson;
            YouAreOwner = youAreOwner;
            YouAreUser = youAreUser;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MyOpenObject" /> class.
        /// </summary>
        public MyOpenObject()
        {
        }

        #endregion
    }
}
