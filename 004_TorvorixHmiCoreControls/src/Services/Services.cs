using Torvorix.Hmi.Dialogs.Common.Configuration;

namespace Torvorix.Hmi.Core.Services
{
    /// <summary>
    /// Opens dialogs.
    /// </summary>
    public interface IDialogService
    {
    }

    /// <summary>
    /// Shows progress while a long operation runs.
    /// </summary>
    public interface IAsyncProgressService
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
