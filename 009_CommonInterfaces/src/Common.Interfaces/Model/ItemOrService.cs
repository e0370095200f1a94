/*
 * Tells items from services; 0, the default, has no name here.
 */
namespace Common.Interfaces.Model
{
    public enum ItemOrService
    {
        Item = 1,
        Service = 2
    }
}
