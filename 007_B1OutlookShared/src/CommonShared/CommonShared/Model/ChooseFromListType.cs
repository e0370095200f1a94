/*
 * Kinds of choose-from-list lookup, numbered 1 to 8 from BusinessPartner to Opportunity.
 */
namespace Common.Model
{
    public enum ChooseFromListType
    {
        BusinessPartner = 1,
        Document = 2,
        Payment = 3,
        ProductionOrder = 4,
        Item = 5,
        Activity = 6,
        Project = 7,
        Opportunity = 8
    }
}
