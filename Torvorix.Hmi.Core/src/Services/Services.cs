using System.Threading.Tasks;
using Torvorix.Hmi.Dialogs.Common.Configuration;

namespace Torvorix.Hmi.Core.Services
{
    /// <summary>
    /// Opens dialogs.
    /// </summary>
    public interface IDialogService
    {
        /// <summary>
        /// Shows the view model's view as a modal dialog and gives its result.
        /// </summary>
        Task<bool?> ShowDialogAsync(object viewModel);
    }

    /// <summary>
    /// Shows progress while a long operation runs; no dialog asks it for any yet.
    /// </summary>
    public interface IAsyncProgressService
    {
    }

    public class AsyncProgressService : IAsyncProgressService
    {
    }

    /// <summary>
    /// The user's preferences and their saving.
    /// </summary>
    public interface IUserPreferencesService
    {
        UserPreferencesConfiguration Configuration { get; }

        void Save(UserPreferencesConfiguration configuration);
    }

    public class UserPreferencesService : IUserPreferencesService
    {
        private readonly UserPreferencesConfigurationManager _configurationManager;

        public UserPreferencesService(UserPreferencesConfigurationManager configurationManager)
        {
            _configurationManager = configurationManager;
        }

        public UserPreferencesConfiguration Configuration => _configurationManager.Load();

        public void Save(UserPreferencesConfiguration configuration) => _configurationManager.Save(configuration);
    }
}
