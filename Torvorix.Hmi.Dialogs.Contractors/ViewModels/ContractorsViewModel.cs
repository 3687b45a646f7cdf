using Caliburn.Micro;

namespace Torvorix.Hmi.Dialogs.Contractors.ViewModels
{
    /// <summary>
    /// A screen of the shell that has no content yet.
    /// </summary>
    public class ContractorsViewModel : Screen
    {
    }
}
