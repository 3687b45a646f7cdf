using System;
using System.Globalization;

namespace Torvorix.Localization
{
    /// <summary>
    /// A date and time as the current culture writes it; empty for none.
    /// </summary>
    public class LocalizedDate
    {
        public LocalizedDate(DateTime? date)
        {
            Date = date;
        }

        public DateTime? Date { get; }

        public string LocalizedDateValue => Date?.ToString("g", CultureInfo.CurrentCulture) ?? string.Empty;
    }
}
