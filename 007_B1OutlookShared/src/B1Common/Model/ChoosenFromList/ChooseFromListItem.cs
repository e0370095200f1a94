/*
 * Item selection row keyed by a string code, holding the item name and the on-hand quantity as a
 * decimal.
 */
namespace Common.Model
{
    public class ChooseFromListItem : ChooseFromList<string>
    {
        public string Name { get; set; }
        public decimal OnHand { get; set; }

        public ChooseFromListItem(string primaryKey, string name, decimal onHand) : base(primaryKey)
        {
            Name = name;
            OnHand = onHand;
        }
    }
}
