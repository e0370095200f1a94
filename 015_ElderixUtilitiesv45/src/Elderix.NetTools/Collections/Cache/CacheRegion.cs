/*
 * Names the cache regions that callers can use to keep groups of entries apart.
 */
namespace Elderix.Utilities.v45.Cache {
	public enum CacheRegion {
		RemoteData,
		LocalData,
		BusinessPartnerMatch,
		OpenObject,
		Timeline,
		TrackedResponse,
		PerformanceDataResponse,
		MailChimpListWithGroups,
		MailChimpConfiguration,
		MailChimpSubscriberInterestSelections
	}
}
