/*
 * Named property with an untyped value and a type tag that defaults to String; nothing here checks
 * that the value fits the tag.
 */
using Common.Interfaces.Model;

namespace Common.Model
{
    public class CalendarProperty : ICalendarProperty
    {
        public string Name { get; set; }
        public object Value { get; set; }
        public UserPropertyType Type { get; set; }

        public CalendarProperty(string name, object value, UserPropertyType type = UserPropertyType.String)
        {
            Name = name;
            Value = value;
            Type = type;
        }
    }
}
