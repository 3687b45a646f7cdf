/*
 * Holds the user's display and printing preferences and reads them from UserPreferences.xml
 * through the program-data configuration manager. Load never returns null and falls back to
 * defaults.
 */
using Torvorix.Configuration;
using Torvorix.Hmi.Dialogs.Common.Enum;

namespace Torvorix.Hmi.Dialogs.Common.Configuration
{
    /// <summary>
    /// A fresh configuration has each enum's first member, which is No for YesNo and YesNoAsk, and
    /// a zero threshold.
    /// </summary>
    public class UserPreferencesConfiguration
    {
        public UnitType UnitType { get; set; }

        public YesNo IncludeImagesOnPrintouts { get; set; }

        public YesNoAsk PrintWeighingReceiptAfterMeasurement { get; set; }

        /// <summary>
        /// The weight in kilograms from which the scale counts as loaded.
        /// </summary>
        public decimal WeighingThreshold { get; set; }

        public YesNo DoubleCopy { get; set; }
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
