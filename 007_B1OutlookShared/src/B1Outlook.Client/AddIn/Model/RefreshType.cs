/*
 * Lists the three areas of the add-in that a refresh can target.
 */
namespace B1Outlook.Client.AddIn.Model
{
    public enum Refresh
    {
        ContextRibbon = 1,
        MyData = 2,
        CrmfoForm = 3,
    }
}
