/*
 * Numbers every kind of message exchanged between the add-in and the server. Early members have
 * explicit values; most later ones take theirs from position, one more than the member before.
 * SharedErrorCodesController switches on the new/update pairs of this enum to pick an error
 * translator.
 */
using B1Outlook.Shared.Model.Request.Objects;

namespace B1Outlook.Shared.Model
{
	public enum TransferDataType
	{
		InformationRequest = 1,
		/// <summary>
		/// Replaced by OpenObjectRequestEx
		/// </summary>
		[System.Obsolete("Replaced by OpenObjectRequestEx")]
		OpenObjectRequest = 2,
		/// <summary>
		/// Replaced by new cache system
		/// </summary>
		[System.Obsolete("Replaced by new cache system")]
		UserDatabaseInformationRequest = 3,
		BpLinkPossibilitiesRequest = 4,
		BpLinkRequest = 5,
        VersionRequest = 6,
        TrackingRequest = 7,
		/// <summary>
		/// Replaced by TopTrackingRequestEx
		/// </summary>
		[System.Obsolete("Replaced by TopTrackingRequestEx")]
		TopTrackingRequest = 8,
        AllTrackingRequest = 9,
        UnTrackingRequest = 10,
		/// <summary>
		/// Replaced by TimelineRequestEx
		/// </summary>
		[System.Obsolete("Replaced by TimelineRequestEx")]
		TimelineRequest = 11,
        BpUpdateRequest = 12,
        ContactUpdateRequest = 13,
		/// <summary>
		/// Replaced by PerformanceDataRequestEx
		/// </summary>
		[System.Obsolete("Replaced by PerformanceDataRequestEx")]
		PerformanceDataRequest= 14,
        ActivitySubjectsRequest = 15,
        ActivityTypesRequest = 16,
        B1UsersRequest = 17,
        B1EmployeesRequest = 18,
        NewActivityRequest = 19,
        NewServiceCallRequest = 20,
        UnTrackAllRequest = 21,
        /// <summary>
        /// Implicit numbering starts here: LateTrackingRequest is 22 and LinkedInIdRequest is 23,
        /// up to CountryRequest at 28.
        /// </summary>
        LateTrackingRequest,
        LinkedInIdRequest,
        SingleTrackingDataRequest,
        ContactInformationRequest,
        SearchOpenObjectRequest,
        SearchAllTrackingRequest,
        CountryRequest,
        /// <summary>
        /// Pinned to 30, so 29 belongs to no member and implicit numbering resumes at 31.
        /// </summary>
        ServiceCallOriginsRequest = 30,
        ServiceCallProblemTypesRequest,
        ServiceCallCallTypesRequest,
        TestUserInformationRequest,
        B1SalesEmployeesRequest,
        B1InterestRangesRequest,
        B1IndustriesRequest,
        B1SalesStageRequest,
        NewSalesOpportunityRequest,
        UpdateSalesOpportunityRequest,
		/// <summary>
		/// Replaced by ObjectSearch
		/// </summary>
		[System.Obsolete("Replaced by ObjectSearch")]
		BpActivitiesRequest,
        /// <summary>
        /// Value 41, right after BpActivitiesRequest at 40; removing that obsolete member would
        /// shift this one down to 40.
        /// </summary>
        NewActivityRequestToForm,
		/// <summary>
		/// Replaced by ObjectSearch
		/// </summary>
		[System.Obsolete("Replaced by ObjectSearch")]
		BpDocumentsRequest,
        CompanyInformationRequest,
        OpenObjectRequestEx,
        TopTrackingRequestEx,
        TimelineRequestEx,
        PerformanceDataRequestEx,
        UdfUpdateRequest,
        UdfRelatedTableValidValues,
        MailChimpConfigurationRequest,
        ExistingActivityRequest,
        UpdateActivityRequest,
        NewBusinessPartnerRequest,
        NumberingSeriesRequest,
        NumberingSeriesNextNumberRequest,
        CurrenciesRequest,
        BpGroupsRequest,
        StatesRequest,
        FeatureRequest,
        ObjectSearchRequest,
        AbsenceInformationRequest,
        NewAbsenceRegistrationRequest,
        UpdateAbsenceRegistrationRequest,
        AbsenceReasonsRequest,
		/// <summary>
		/// ServerSetupRequest keeps value 65 even though it is marked obsolete; deleting it would
		/// renumber every later member.
		/// </summary>
		[System.Obsolete("Was intended for usage but never implemented")]
		ServerSetupRequest,
        ReadDocumentRequest,
        CreateDocumentRequest,
        UpdateDocumentRequest,
        ExistingServiceCallRequest,
        UpdateServiceCallRequest,
        ServiceCallStatusesRequest,
        B1EmployeesTechnicians,
        ServiceCallSolutionsRequest,
        UniversalFunctionSqlReportAvailableRequest,
        UniversalFunctionSqlReportRequest,
        B1CompetitorsRequest,
        B1InformationSourcesRequest,
        ExistingSalesOpportunityRequest,
        BusinessPartnerInformationRequest,
        ContactPersonRequest,
        /// <summary>
        /// The last member, value 81. Appending new members after it leaves existing values
        /// unchanged, while inserting earlier shifts every member after the insertion point.
        /// </summary>
        NewContactRequest
    }
}
