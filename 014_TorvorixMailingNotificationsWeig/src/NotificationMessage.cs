namespace Torvorix.Mailing.Notifications
{
    /// <summary>
    /// An e-mail notice: Generate builds it, then Subject and GetRawHtmlString give it.
    /// </summary>
    public abstract class NotificationMessage
    {
        public abstract void Generate();

        public abstract string GetRawHtmlString();

        public abstract string Subject { get; }
    }
}
