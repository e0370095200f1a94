/*
 * Display format of a user-defined field, numbered 0 to 14. Numeric (0) is the default, so an
 * unset value reads as Numeric.
 */
namespace Common.Interfaces.Model
{
    public enum UdfStructure
    {
        Numeric = 0,
        Regular = 1,
        Address = 2,
        Telephone = 3,
        Text = 4,
        Date = 5,
        Hour = 6,
        Rate = 7,
        Amount = 8,
        Price = 9,
        Quantity = 10,
        Percents = 11,
        Measure = 12,
        Link = 13,
        Image = 14
    }
}
