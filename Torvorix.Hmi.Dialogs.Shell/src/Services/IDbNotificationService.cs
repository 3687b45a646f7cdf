/*
 * Declares a contract whose implementers raise DbUpdated, passing subscribers a
 * DbUpdatedNotification.
 */
using System;
using Torvorix.Frontend.Notifications;

namespace Torvorix.Hmi.Dialogs.Shell.Services
{
    public interface IDbNotificationService
    {
        event Action<DbUpdatedNotification> DbUpdated;
    }
}
