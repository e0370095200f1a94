namespace B1Outlook.Shared.IXVONIX {
    /// <summary>
    ///   En indtastet, stærkt indtastet ressourceklasse til opslag af lokaliserede strenge osv.
    /// </summary>
    // StronglyTypedResourceBuilder genererede automatisk denne klasse
    // ved hjælp af et værktøj som StronglyTypedResourceBuilder.
    // For at tilføje eller fjerne et medlem, skal du redigere .ResX-filen
    // og derefter genkøre ResGen med /str-indstillingen, eller genopbygge dit VS-projekt.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class TranslationShared {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal TranslationShared() {
        }
        
        /// <summary>
        ///   Returnerer den cachelagrede ResourceManager-instans, der bruges af denne klasse.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("B1Outlook.Shared.IXVONIX.TranslationShared", typeof(TranslationShared).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Tilsidesætter den aktuelle trådes CurrentUICulture-egenskab for alle
        ///   ressourceopslag ved hjælp af denne stærkt indtastede ressourceklasse.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner A contact with this name already exists.
        /// </summary>
        public static string AContactWithThisNameAlreadyExists {
            get {
                return ResourceManager.GetString("AContactWithThisNameAlreadyExists", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Business partner code already exists. Please update the CardCode.
        /// </summary>
        public static string BusinessPartnerCodeAlreadyExists {
            get {
                return ResourceManager.GetString("BusinessPartnerCodeAlreadyExists", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Business partner code is not defined. Please update the CardCode.
        /// </summary>
        public static string BusinessPartnerCodeNotDefined {
            get {
                return ResourceManager.GetString("BusinessPartnerCodeNotDefined", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Campaign.
        /// </summary>
        public static string Campaign {
            get {
                return ResourceManager.GetString("Campaign", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Can not change business partner type as journal entries are linked to the card. Remove the deposit or inspect the Journal Entry Detail.
        /// </summary>
        public static string CanNotChangeBpTypeJournalEntriesLinkedToCard {
            get {
                return ResourceManager.GetString("CanNotChangeBpTypeJournalEntriesLinkedToCard", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Can not change business partner type as service calls are linked to the business partner.
        /// </summary>
        public static string CanNotChangeBpTypeServiceCallsAreLinkedToTheBusinessPartner {
            get {
                return ResourceManager.GetString("CanNotChangeBpTypeServiceCallsAreLinkedToTheBusinessPartner", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Country must be chosen as it cannot be found automatically. Please select it manually under [Addresses]..
        /// </summary>
        public static string CanNotFindCountry {
            get {
                return ResourceManager.GetString("CanNotFindCountry", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner State cannot be linked, because invalid country. Please select it manually under [Addresses].
        /// </summary>
        public static string CanNotLinkState {
            get {
                return ResourceManager.GetString("CanNotLinkState", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Click To Add.
        /// </summary>
        public static string ClickToAdd {
            get {
                return ResourceManager.GetString("ClickToAdd", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Customer.
        /// </summary>
        public static string Customer {
            get {
                return ResourceManager.GetString("Customer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner End can not be prior to start..
        /// </summary>
        public static string EndDateCannotBePriorToStartDate {
            get {
                return ResourceManager.GetString("EndDateCannotBePriorToStartDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner End time cannot be earlier than start time..
        /// </summary>
        public static string EndTimeCannotBeEarlierThanStartTime {
            get {
                return ResourceManager.GetString("EndTimeCannotBeEarlierThanStartTime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Lead.
        /// </summary>
        public static string Lead {
            get {
                return ResourceManager.GetString("Lead", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Meeting.
        /// </summary>
        public static string Meeting {
            get {
                return ResourceManager.GetString("Meeting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Mobile.
        /// </summary>
        public static string Mobile {
            get {
                return ResourceManager.GetString("Mobile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Note.
        /// </summary>
        public static string Note {
            get {
                return ResourceManager.GetString("Note", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner On the Stages tab, the Start date must be later than or equal to the Start date in the general area..
        /// </summary>
        public static string OnStagesTabStartDateMustBeLaterThanOrEqualToStartDateInGeneralArea {
            get {
                return ResourceManager.GetString("OnStagesTabStartDateMustBeLaterThanOrEqualToStartDateInGeneralArea", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Other.
        /// </summary>
        public static string Other {
            get {
                return ResourceManager.GetString("Other", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Phone Call.
        /// </summary>
        public static string PhoneCall {
            get {
                return ResourceManager.GetString("PhoneCall", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Please add amount in the Potential amount column on stages tab..
        /// </summary>
        public static string PleaseAddAmountInThePotentialAmountColumn {
            get {
                return ResourceManager.GetString("PleaseAddAmountInThePotentialAmountColumn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Please add a stage under the stages tab. This cannot be done via CrmFo..
        /// </summary>
        public static string PleaseAddAStage {
            get {
                return ResourceManager.GetString("PleaseAddAStage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Please solve all errors in the Closing date column. Go to the Stages tab for details..
        /// </summary>
        public static string PleaseCheckClosingDatesForErrors {
            get {
                return ResourceManager.GetString("PleaseCheckClosingDatesForErrors", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Please solve all errors in the Start date column. Go to the Stages tab for details..
        /// </summary>
        public static string PleaseCheckStartDatesForErrors {
            get {
                return ResourceManager.GetString("PleaseCheckStartDatesForErrors", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Supplier.
        /// </summary>
        public static string Supplier {
            get {
                return ResourceManager.GetString("Supplier", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Task.
        /// </summary>
        public static string Task {
            get {
                return ResourceManager.GetString("Task", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Phone 1.
        /// </summary>
        public static string Tel1 {
            get {
                return ResourceManager.GetString("Tel1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Phone 2.
        /// </summary>
        public static string Tel2 {
            get {
                return ResourceManager.GetString("Tel2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng, der ligner Unknown Error from B1. Please check the log..
        /// </summary>
        public static string UnknownErrorFromB1PleaseCheckTheLog {
            get {
                return ResourceManager.GetString("UnknownErrorFromB1PleaseCheckTheLog", resourceCulture);
            }
        }
    }
}
