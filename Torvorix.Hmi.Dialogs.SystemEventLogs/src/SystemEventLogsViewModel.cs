/*
 * Lists SystemEventLog records; it adds only the row type to ListViewModelBase and passes the
 * message bridge on.
 */
using Torvorix.Backend.DataAccess.Model.Logging;
using Torvorix.Hmi.Core;
using Torvorix.Hmi.Core.Communication;

namespace Torvorix.Hmi.Dialogs.SystemEventLogs.ViewModels
{
    public class SystemEventLogsViewModel : ListViewModelBase<SystemEventLog>
    {
        public SystemEventLogsViewModel(IFrontendMessageBridge messageBridge) : base(messageBridge)
        {
        }
    }
}
