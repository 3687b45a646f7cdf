using Caliburn.Micro;

namespace Torvorix.Hmi.Dialogs.Users.ViewModels
{
    /// <summary>
    /// A screen of the shell that has no content yet.
    /// </summary>
    public class UsersViewModel : Screen
    {
    }
}
