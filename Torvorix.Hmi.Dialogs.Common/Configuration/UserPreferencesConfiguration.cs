using Torvorix.Configuration;
using Torvorix.Hmi.Dialogs.Common.Enum;

namespace Torvorix.Hmi.Dialogs.Common.Configuration
{
    public class UserPreferencesConfiguration
    {
        public UnitType UnitType { get; set; }
    }

    public class UserPreferencesConfigurationManager : ProgramDataConfigurationManager
    {
        public UserPreferencesConfigurationManager(string domainName, string appName) : base(domainName, appName)
        {
        }

        protected override string ConfigFileName => "UserPreferences.xml";

        public UserPreferencesConfiguration Load() => Load<UserPreferencesConfiguration>() ?? new UserPreferencesConfiguration();
    }
}
