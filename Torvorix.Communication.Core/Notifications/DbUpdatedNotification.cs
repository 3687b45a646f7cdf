using Torvorix.Communication.Core.Messages;

namespace Torvorix.Frontend.Notifications
{
    /// <summary>
    /// Sent by the server to its partners after a database operation.
    /// </summary>
    public class DbUpdatedNotification : MessageBase
    {
    }
}
