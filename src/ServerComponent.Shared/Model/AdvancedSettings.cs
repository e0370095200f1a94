namespace ServerComponent.Shared.Model
{
    public class AdvancedSettings
    {
        /// <summary>The port of the local-LAN self host.</summary>
        public int HosterPort { get; set; } = 8733;
        /// <summary>
        /// Independent of ForceServerSentEvents; nothing here stops both from being true.
        /// </summary>
        public bool ForceWebSockets { get; set; }
        public bool ForceServerSentEvents { get; set; }
        public bool DisableLocalLan { get; set; }
    }
}
