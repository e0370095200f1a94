namespace Common.Model
{
    public enum SearchType
    {
        Email = 1,
        Keyword,
        ExactMatch = 3,
        ContainsMatch = 4,
        ActivityB1ClientSearch = 5,
        BusinessPartnerB1ClientSearch = 6,
        B1SearchForObject = 7,
    }
}
