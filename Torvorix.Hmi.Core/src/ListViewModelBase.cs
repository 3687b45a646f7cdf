/*
 * Keeps Items in step with all rows of T on the server: LoadAsync sends a ListQuery, casts the
 * answer to List<T> and replaces the collection's contents. It runs on each activation and after
 * every DbUpdatedNotification the bridge raises, whether or not the screen is active.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Caliburn.Micro;
using Torvorix.Communication.Core.Messages;
using Torvorix.Frontend.Notifications;
using Torvorix.Hmi.Core.Communication;

namespace Torvorix.Hmi.Core
{
    /// <summary>
    /// A list of all rows of the entity T from the server, loaded when shown and again whenever
    /// the server reports the database updated.
    /// </summary>
    public abstract class ListViewModelBase<T> : Screen
    {
        private readonly IFrontendMessageBridge _messageBridge;

        protected ListViewModelBase(IFrontendMessageBridge messageBridge)
        {
            _messageBridge = messageBridge;
            // Subscribed once per instance; any other notification type is ignored and causes no
            // reload.
            _messageBridge.NotificationReceived += async notification =>
            {
                if (notification is DbUpdatedNotification)
                {
                    await LoadAsync();
                }
            };
        }

        public ObservableCollectionEx<T> Items { get; } = new ObservableCollectionEx<T>();

        public async Task LoadAsync()
        {
            var rows = (List<T>)await _messageBridge.SendAsync(new ListQuery<T>());
            // Clearing before AddRange replaces the list rather than merging it, so rows deleted
            // on the server also disappear here.
            Items.Clear();
            Items.AddRange(rows);
        }

        protected override async Task OnActivatedAsync(CancellationToken cancellationToken)
        {
            await base.OnActivatedAsync(cancellationToken);
            await LoadAsync();
        }
    }
}
