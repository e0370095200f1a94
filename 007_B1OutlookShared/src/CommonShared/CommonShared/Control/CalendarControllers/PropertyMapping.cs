/*
 * Maps one Outlook property name to one DAV property name.
 */
using Common.Interfaces.Control.CalendarControllers;

namespace Common.Control.CalendarControllers
{
    public class PropertyMapping : IPropertyMapping
    {
        public string OutlookProperty { get; set; }
        public string DavProperty     { get; set; }
    }
}
