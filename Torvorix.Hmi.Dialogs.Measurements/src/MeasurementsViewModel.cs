/*
 * Lists Measurement records; it adds only the row type to ListViewModelBase and passes the message
 * bridge on.
 */
using Torvorix.Backend.DataAccess.Model;
using Torvorix.Hmi.Core;
using Torvorix.Hmi.Core.Communication;

namespace Torvorix.Hmi.Dialogs.Measurements.ViewModels
{
    public class MeasurementsViewModel : ListViewModelBase<Measurement>
    {
        public MeasurementsViewModel(IFrontendMessageBridge messageBridge) : base(messageBridge)
        {
        }
    }
}
