namespace ServerComponent.Shared.Model
{
    /// <summary>
    /// Where exception emails go; without an SMTP server none are sent.
    /// </summary>
    public class EmailSettings
    {
        public string SmtpServer { get; set; }
        public int Port { get; set; } = 25;
        public bool EnableSsl { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string From { get; set; }
        public string To { get; set; }
    }
}
