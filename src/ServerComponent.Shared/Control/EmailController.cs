/*
 * Sends exception reports by SMTP, using the settings cached by EmailSettingsController. When no
 * server or recipient is set, it writes a warning to the log instead. A failed send is logged as
 * an error rather than thrown back to the caller.
 */
using System;
using System.Net;
using System.Net.Mail;
using Elderix.Logging;

namespace ServerComponent.Shared.Control
{
    /// <summary>
    /// Mails exceptions to the address in the email settings; without an SMTP server it only logs them.
    /// </summary>
    public static class EmailController
    {
        public static void SendExceptionEmail(Exception exception)
        {
            SendExceptionEmail(exception.ToString());
        }

        public static void SendExceptionEmail(string message)
        {
            var settings = EmailSettingsController.GetSettings();
            if (string.IsNullOrWhiteSpace(settings.SmtpServer) || string.IsNullOrWhiteSpace(settings.To))
            {
                Log.WriteDefaultLogEntry("No exception email sent (no SMTP server set): " + message, LogEntryType.Warning);
                return;
            }
            try
            {
                using (var client = new SmtpClient(settings.SmtpServer, settings.Port) { EnableSsl = settings.EnableSsl })
                {
                    // Credentials are set only when a user name is given; otherwise none are set
                    // on the client.
                    if (!string.IsNullOrEmpty(settings.Username))
                    {
                        client.Credentials = new NetworkCredential(settings.Username, settings.Password);
                    }
                    // Without a From address, the recipient doubles as the sender.
                    client.Send(settings.From ?? settings.To, settings.To, "CRM for Outlook server: exception on " + Environment.MachineName, message);
                }
            }
            catch (Exception ex)
            {
                Log.WriteDefaultLogEntry("Could not send exception email: " + ex.Message, LogEntryType.Error);
            }
        }
    }
}
