/*
 * Nested constant names for B1 tables and their user fields, so code refers to table and column
 * names in one place.
 */
namespace B1Outlook.Shared
{
    public struct Tables
    {
        public struct ContactPerson
        {
            public const string Uid = "OCPR";
            public struct Fields
            {
                /// <summary>
                /// LinkedInId is a field on the ContactPerson table, not on Tracking.
                /// </summary>
                public const string LinkedInId = "BOY_F3_LINKEDIN";
            }
        }
        public struct Tracking
        {
            public const string Uid = "BOY_F3_TRACK";
            /// <summary>
            /// One field name for each TrackingRequest property except Database; for example,
            /// TrackingRequest.BpCode is stored under BOY_BPCODE.
            /// </summary>
            public struct Fields
            {
                public const string UserEmail = "BOY_USEREMAIL";
                public const string EmailGuid = "BOY_EMAILGUID";
                public const string TrackedDate = "BOY_TRACKEDDATE";
                public const string Recieved = "BOY_RECIEVED";
                public const string BpCode = "BOY_BPCODE";
                public const string ContactCode = "BOY_CONTCODE";
                public const string ContactEmail = "BOY_CONTEMAIL";
                public const string Subject = "BOY_SUBJECT";
                public const string EmailBody = "BOY_BODY";
                public const string LinkedObjectType = "BOY_LINKEDOJBT";
                public const string LinkedObjectPrimaryKey = "BOY_LINKEDKEY";
            }
        }
    }
}
