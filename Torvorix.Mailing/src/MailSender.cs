/*
 * Sends one HTML message per call to all given recipients, with the SMTP host, port, SSL flag,
 * sender and optional login read from the stored settings.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Mail;
using Torvorix.Mailing.Configuration;

namespace Torvorix.Mailing
{
    /// <summary>
    /// Sends HTML e-mails through the SMTP server of the stored SMTP settings.
    /// </summary>
    public class MailSender
    {
        private readonly SmtpSettingsConfigurationManager _configurationManager;

        public MailSender(SmtpSettingsConfigurationManager configurationManager)
        {
            _configurationManager = configurationManager;
        }

        public void Send(IEnumerable<string> recipients, string subject, string html)
        {
            // Settings are loaded on every call, so a change to them applies to the next message
            // without a restart.
            var settings = _configurationManager.Load<SmtpSettings>();
            using (var message = new MailMessage { From = new MailAddress(settings.SenderAddress), Subject = subject, Body = html, IsBodyHtml = true })
            using (var client = new SmtpClient(settings.Host, settings.Port) { EnableSsl = settings.EnableSsl })
            {
                // All recipients go into the To line of a single message; with none, the message
                // has no To address.
                foreach (var recipient in recipients)
                {
                    message.To.Add(recipient);
                }

                // With an empty or null user name, the client sends no credentials.
                if (!string.IsNullOrEmpty(settings.Username))
                {
                    client.Credentials = new NetworkCredential(settings.Username, settings.Password);
                }

                // Sending is synchronous and SMTP failures propagate to the caller; the message
                // and the client are disposed either way.
                client.Send(message);
            }
        }
    }
}
