using System.Threading.Tasks;

namespace Torvorix.Mailing.Notifications
{
    /// <summary>
    /// An e-mail notice: Generate builds it; once its task has finished, Subject and
    /// GetRawHtmlString give it.
    /// </summary>
    public abstract class NotificationMessage
    {
        public abstract Task Generate();

        public abstract string GetRawHtmlString();

        public abstract string Subject { get; }
    }
}
