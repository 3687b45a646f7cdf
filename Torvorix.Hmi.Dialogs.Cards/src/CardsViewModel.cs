/*
 * Adds nothing to ListViewModelBase except its Card item type and the message bridge it passes on.
 */
using Torvorix.Backend.DataAccess.Model;
using Torvorix.Hmi.Core;
using Torvorix.Hmi.Core.Communication;

namespace Torvorix.Hmi.Dialogs.Cards.ViewModels
{
    public class CardsViewModel : ListViewModelBase<Card>
    {
        public CardsViewModel(IFrontendMessageBridge messageBridge) : base(messageBridge)
        {
        }
    }
}
