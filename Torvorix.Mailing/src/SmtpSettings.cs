namespace Torvorix.Mailing
{
    /// <summary>
    /// The SMTP server that e-mails are sent through, and the sender's address.
    /// </summary>
    public class SmtpSettings
    {
        public string Host { get; set; }

        public int Port { get; set; } = 25;

        public string Username { get; set; }

        public string Password { get; set; }

        public bool EnableSsl { get; set; }

        public string SenderAddress { get; set; }
    }
}
