/*
 * Names a Refresh value together with a Guid string and another identifier string; the empty
 * constructor leaves all three unset.
 */
namespace Common.Model
{
    public class WindowToRefresh
    {
        public Refresh Refresh { get; set; }
        public string Guid { get; set; }
        public string OtherIdentifier { get; set; }

        public WindowToRefresh(Refresh refresh, string guid, string otherIdentifier)
        {
            Refresh = refresh;
            Guid = guid;
            OtherIdentifier = otherIdentifier;
        }

        public WindowToRefresh()
        {
        }
    }
}
