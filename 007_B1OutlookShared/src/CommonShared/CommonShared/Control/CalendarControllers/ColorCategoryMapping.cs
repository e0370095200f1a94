/*
 * Pairs an HTML color string with a preferred category name.
 */
namespace Common.Control.CalendarControllers
{
    public class ColorCategoryMapping
    {
        public string HtmlColor         { get; set; }
        public string PreferredCategory { get; set; }
    }
}
