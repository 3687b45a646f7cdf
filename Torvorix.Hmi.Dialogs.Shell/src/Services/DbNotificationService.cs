using System;
using Torvorix.Frontend.Notifications;
using Torvorix.Hmi.Core.Communication;

namespace Torvorix.Hmi.Dialogs.Shell.Services
{
    /// <summary>
    /// Raises DbUpdated for each database update the server reports through the message bridge.
    /// </summary>
    public class DbNotificationService : IDbNotificationService
    {
        public DbNotificationService(IFrontendMessageBridge messageBridge)
        {
            messageBridge.NotificationReceived += notification =>
            {
                if (notification is DbUpdatedNotification dbUpdated)
                {
                    DbUpdated?.Invoke(dbUpdated);
                }
            };
        }

        public event Action<DbUpdatedNotification> DbUpdated;
    }
}
