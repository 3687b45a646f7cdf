using Caliburn.Micro;

namespace Torvorix.Hmi.Dialogs.DbEventLogs.ViewModels
{
    /// <summary>
    /// A screen of the shell that has no content yet.
    /// </summary>
    public class DbEventLogsViewModel : Screen
    {
    }
}
