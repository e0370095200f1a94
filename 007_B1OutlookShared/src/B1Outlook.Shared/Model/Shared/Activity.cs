/*
 * Member names match the TranslationShared resource keys PhoneCall through Other.
 */
namespace B1Outlook.Shared.Model.Shared
{
    /// <summary>
    /// Corrosponds with activity.cTypes
    /// </summary>
    public enum Activity
    {
        PhoneCall = 1,
        Meeting = 2,
        Task = 3,
        Note = 4,
        Campaign = 5,
        Other = 6,
    }
}
