namespace ServerComponent.Shared.Model
{
    /// <summary>
    /// The content of a .sub file downloaded from the portal.
    /// </summary>
    public class SubscriptionImport
    {
        public string ApiKey { get; set; }
        public string Username { get; set; }
        public string Name { get; set; }
        public string ServerUrl { get; set; }
        public string Product { get; set; }
    }
}
