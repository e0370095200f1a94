/*
 * Refresh targets: ContextRibbon (1), MyData (2) and CrmfoForm (3).
 */
namespace Common.Model
{
    public enum Refresh
    {
        ContextRibbon = 1,
        MyData,
        CrmfoForm
    }
}
