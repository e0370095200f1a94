/*
 * Turns a raw B1 error text into a message for the user, chosen by the kind of request that
 * failed. GetErrorAsString maps each new/update pair of TransferDataType values to one private
 * translator. Each translator scans the error text for known fragments in a fixed order and
 * returns the first matching TranslationShared resource or literal. If nothing matches, it returns
 * the unknown-error text with the raw error appended in brackets.
 */
using B1Outlook.Shared.IXVONIX;
using B1Outlook.Shared.Model;
using B1Outlook.Shared.Model.Shared;

namespace B1Outlook.Shared.Control
{
    public static class SharedErrorCodesController
    {
        /// <summary>
        /// Request types outside the five listed pairs fall through the switch and get
        /// string.Empty; for example, TrackingRequest yields an empty string. An empty result
        /// therefore means no translator applies.
        /// </summary>
        public static string GetErrorAsString(B1Error b1Error, TransferDataType transferDataType)
        {
            var errorAsString = string.Empty;
            // The new and update cases for the same object share one translator, so both produce
            // identical messages for the same B1 error.
            switch (transferDataType)
            {
                case TransferDataType.NewSalesOpportunityRequest:
                case TransferDataType.UpdateSalesOpportunityRequest:
                    errorAsString = GetSalesOpportunityError(b1Error);
                    break;
                case TransferDataType.NewBusinessPartnerRequest:
                case TransferDataType.BpUpdateRequest:
                    errorAsString = GetBusinessPartnerError(b1Error);
                    break;
                case TransferDataType.NewActivityRequest:
                case TransferDataType.UpdateActivityRequest:
                    errorAsString = GetActivityError(b1Error);
                    break;
                case TransferDataType.NewContactRequest:
                case TransferDataType.ContactUpdateRequest:
                    errorAsString = GetContactPersonError(b1Error);
                    break;
                case TransferDataType.NewAbsenceRegistrationRequest:
                case TransferDataType.UpdateAbsenceRegistrationRequest:
                    errorAsString = GetAbsenseError(b1Error);
                    break;
            }
            return errorAsString;
        }

        /// <summary>
        /// Absence errors are passed through unchanged, with no matching; a null Error comes back
        /// as null.
        /// </summary>
        private static string GetAbsenseError(B1Error b1Error)
        {
            var outlookError = b1Error.Error;
            return outlookError;
        }
        /// <summary>
        /// Error must be non-null here, since Contains is called on it directly.
        /// </summary>
        private static string GetContactPersonError(B1Error b1Error)
        {
            var outlookError = b1Error.Error;
            string translated;
            // Checks run top to bottom and the first substring hit wins. Contains matches
            // ordinally and case-sensitively, so each fragment must match B1's text exactly,
            // including the quotes.
            if (outlookError.Contains("'This entry already exists in the following tables (ODBC -2035)'"))
                translated = TranslationShared.AContactWithThisNameAlreadyExists;
            else if (outlookError.Contains("Value too long in property 'Title' of 'ContactEmployee'"))
                translated = "Please limit imported title to 10 characters";
            else if (outlookError.Contains("Value too long in property 'Name' of 'ContactEmployee'"))
                translated = "Please limit imported name to c characters";
            else if (outlookError.Contains("Value too long in property 'LastName' of 'ContactEmployee'"))
                translated = "Please limit imported name to c characters";
            else if (outlookError.Contains("Value too long in property 'Address' of 'ContactEmployee' "))
                translated = "Please limit imported name to c characters";
            else
                translated = TranslationShared.UnknownErrorFromB1PleaseCheckTheLog +" [" + b1Error.Error + "]";
            return translated;
        }
        private static string GetActivityError(B1Error b1Error)
        {
            var outlookError = b1Error.Error;
            string translated;
            // Both fragments include two spaces before the bracketed field marker, and that
            // spacing must match the incoming text.
            if (outlookError.Contains("End date cannot be prior to start date  [OCLG.endDate]"))
                translated = TranslationShared.EndDateCannotBePriorToStartDate;
            else if (outlookError.Contains("Duration does not match start/end time  [OCLG.Duration]"))
                translated = TranslationShared.EndTimeCannotBeEarlierThanStartTime;
            else
                translated = TranslationShared.UnknownErrorFromB1PleaseCheckTheLog + " [" + b1Error.Error + "]";
            // Example: an activity error reading X that matches neither fragment returns the
            // unknown-error resource text followed by " [X]".
            return translated;
        }
        private static string GetSalesOpportunityError(B1Error b1Error)
        {
            var outlookError = b1Error.Error;
            string translated;
            // The numeric codes match as plain substrings anywhere in the text, so any error
            // holding these digits maps here even if a later fragment also appears.
            if (outlookError.Contains("10000692"))
                translated = TranslationShared.OnStagesTabStartDateMustBeLaterThanOrEqualToStartDateInGeneralArea;
            else if (outlookError.Contains("10000693"))
                translated = TranslationShared.PleaseAddAmountInThePotentialAmountColumn;
            else if (outlookError.Contains("Date deviates from permissible range  [OPR1.CloseDate]"))
                translated = TranslationShared.PleaseCheckClosingDatesForErrors;
            else if (outlookError.Contains("Date deviates from permissible range  [OPR1.OpenDate]"))
                translated = TranslationShared.PleaseCheckStartDatesForErrors;
            else if (outlookError.Contains("Index was out of range. Must be non-negative and less than the size of the collection."))
                translated = TranslationShared.PleaseAddAStage;
            else
                translated = TranslationShared.UnknownErrorFromB1PleaseCheckTheLog + " [" + b1Error.Error + "]";
            return translated;
        }
        private static string GetBusinessPartnerError(B1Error b1Error)
        {
            var outlookError = b1Error.Error;
            string translated;
            // "[OCRD.State1]" is tested before the 'State' length message, so an error containing
            // both gets the state text.
            if (outlookError.Contains("[OCRD.State1]"))
                translated = "Can not link state";
            else if (outlookError.Contains("Value too long in property 'State'"))
                translated = TranslationShared.CanNotFindCountry;
            else if (outlookError.Contains("Journal entries linked to card"))
                translated = TranslationShared.CanNotChangeBpTypeJournalEntriesLinkedToCard;
            else if (outlookError.Contains("1320000140 - Business partner code"))
                translated = TranslationShared.BusinessPartnerCodeAlreadyExists;
            else if (outlookError.Contains("Code undefined  [OCRD.CardCode]"))
                translated = TranslationShared.BusinessPartnerCodeNotDefined;
            else if (outlookError.Contains("Service Calls are linked to the business partner"))
                translated = TranslationShared.CanNotChangeBpTypeServiceCallsAreLinkedToTheBusinessPartner;
            else
                translated = TranslationShared.UnknownErrorFromB1PleaseCheckTheLog + " [" + b1Error.Error + "]";
            return translated;
        }
    }
}
