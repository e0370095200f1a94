/*
 * Selection filter with a project code and name, both null until assigned.
 */
namespace Common.Model
{
    public class ChooseFromListProjectParameter
    {
        public string Code { get; set; }
        public string Name { get; set; }
    }
}
