/*
 * Feature categories whose values step by ten, from 10 up to 100.
 */
namespace B1Outlook.Shared.Model.Shared
{
    public enum FeatureType
    {
        GeneralFeature = 10,
        SalesFeature = 20,
        PurchaseFeature = 30,
        ServiceAndActivity = 40,
        FinanceFeature = 50,
        CeoFeature = 60,
        HumanResourcesFeature = 70,
        IntegrationFeature = 80,
        CreationFeature = 90,
        ReportingFeature = 100,
    }
}
