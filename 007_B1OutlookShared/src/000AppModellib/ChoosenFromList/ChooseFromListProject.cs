/*
 * Project selection row keyed by a string; the constructor also copies that key into Code.
 */
namespace Common.Model
{
    public class ChooseFromListProject : ChooseFromList<string>
    {
        public string Code { get; set; }
        public string Name { get; set; }

        public ChooseFromListProject(string primaryKey, string name) : base(primaryKey)
        {
            Code = primaryKey;
            Name = name;
        }
    }
}
