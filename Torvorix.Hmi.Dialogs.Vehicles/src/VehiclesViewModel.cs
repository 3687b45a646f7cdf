/*
 * Lists Vehicle records; it adds only the row type to ListViewModelBase and passes the message
 * bridge on.
 */
using Torvorix.Backend.DataAccess.Model;
using Torvorix.Hmi.Core;
using Torvorix.Hmi.Core.Communication;

namespace Torvorix.Hmi.Dialogs.Vehicles.ViewModels
{
    public class VehiclesViewModel : ListViewModelBase<Vehicle>
    {
        public VehiclesViewModel(IFrontendMessageBridge messageBridge) : base(messageBridge)
        {
        }
    }
}
