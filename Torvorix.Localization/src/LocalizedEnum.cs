using System;

namespace Torvorix.Localization
{
    /// <summary>
    /// An enum value with its text from the Common resources (key "Type_Value"); empty for none.
    /// </summary>
    public class LocalizedEnum
    {
        private static readonly LocalizationManager<Common.Common> Localizer = new LocalizationManager<Common.Common>();

        public LocalizedEnum()
        {
        }

        public LocalizedEnum(Enum value)
        {
            Enum = value;
        }

        public Enum Enum { get; set; }

        public string LocalizedEnumValue => Enum == null ? string.Empty : Localizer.Localize(Enum.GetType().Name + "_" + Enum);
    }
}
