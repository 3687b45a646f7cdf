using Caliburn.Micro;

namespace Torvorix.Hmi.Dialogs.Cargoes.ViewModels
{
    /// <summary>
    /// A screen of the shell that has no content yet.
    /// </summary>
    public class CargoesViewModel : Screen
    {
    }
}
