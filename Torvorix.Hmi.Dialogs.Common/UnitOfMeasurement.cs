/*
 * Turns stored weights in kilograms into display text in the unit chosen in the user preferences.
 * UnitTypeService rereads UserPreferences.xml on every CurrentUnit read. UnitOfMeasurement asks it
 * each time its text is read, so a changed preference shows on the next display.
 */
using System.Globalization;
using Torvorix.Hmi.Dialogs.Common.Configuration;
using Torvorix.Hmi.Dialogs.Common.Enum;
using Torvorix.Localization;

namespace Torvorix.Hmi.Dialogs.Common
{
    public interface IUnitTypeService
    {
        UnitType CurrentUnit { get; }

        string GetLocalizedCurrentUnit();
    }

    /// <summary>
    /// Gives the unit chosen in the user preferences.
    /// </summary>
    public class UnitTypeService : IUnitTypeService
    {
        private readonly UserPreferencesConfigurationManager _configurationManager;

        public UnitTypeService(UserPreferencesConfigurationManager configurationManager)
        {
            _configurationManager = configurationManager;
        }

        public UnitType CurrentUnit => _configurationManager.Load().UnitType;

        public string GetLocalizedCurrentUnit() => new LocalizedEnum(CurrentUnit).LocalizedEnumValue;
    }

    /// <summary>
    /// A weight in kilograms shown in the current unit; empty for none.
    /// </summary>
    public class UnitOfMeasurement
    {
        private readonly IUnitTypeService _unitTypeService;

        /// <summary>
        /// Leaves Value and the service null, so the display text is empty.
        /// </summary>
        public UnitOfMeasurement()
        {
        }

        public UnitOfMeasurement(decimal? value, IUnitTypeService unitTypeService)
        {
            Value = value;
            _unitTypeService = unitTypeService;
        }

        public decimal? Value { get; }

        public string DisplayValueUnitless
        {
            get
            {
                if (Value == null)
                {
                    return string.Empty;
                }

                // Without a service the value shows in kilograms. For tonnes the value is divided
                // by 1000 and shown with three decimals, so 12345 kg shows as 12.345 with the
                // culture's separator. Kilograms are rounded to whole numbers, so 12345.6 shows as
                // 12346.
                return _unitTypeService?.CurrentUnit == UnitType.Tonne
                    ? (Value.Value / 1000).ToString("0.000", CultureInfo.CurrentCulture)
                    : Value.Value.ToString("0", CultureInfo.CurrentCulture);
            }
        }
    }
}
