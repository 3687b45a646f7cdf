using Caliburn.Micro;

namespace Torvorix.Hmi.Dialogs.Drivers.ViewModels
{
    /// <summary>
    /// A screen of the shell that has no content yet.
    /// </summary>
    public class DriversViewModel : Screen
    {
    }
}
