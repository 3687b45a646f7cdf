/*
 * Builds an HTML e-mail listing the weighings from a recent period, along with a matching subject.
 * Generate loads the notification settings and picks a daily, weekly or monthly window ending now.
 * It then fetches the measurements for that window and hands them to GenerateHtmlMessage, which
 * writes both outputs into fields. Callers must await Generate before reading Subject or
 * GetRawHtmlString, and a skipped run keeps the previous values.
 */
using Torvorix.Backend.DataAccess.Model;
using Torvorix.Configuration;
using Torvorix.Hmi.Dialogs.Common;
using Torvorix.Localization;
using Torvorix.Mailing.Notifications.Configuration;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace Torvorix.Mailing.Notifications.WeighingList
{
    public class WeighingListNotification : NotificationMessage
    {
        private readonly IWeighingListService _weighingListService;
        private readonly IUnitTypeService _unitTypeService;
        private readonly NotificationSettingsConfigurationManager _configurationManager;

        private string _htmlNotificationMessage = string.Empty;
        private string _subject = string.Empty;


        public WeighingListNotification(IWeighingListService weighingListService,
            IUnitTypeService unitTypeService,
            NotificationSettingsConfigurationManager configurationManager)
        {
            _weighingListService = weighingListService;
            _unitTypeService = unitTypeService;
            _configurationManager = configurationManager;
        }

        /// <summary>
        /// Subject and GetRawHtmlString give the new values once the returned task has finished.
        /// </summary>
        public override async Task Generate()
        {
            var configuration = _configurationManager.Load<NotificationSettings>();

            if (configuration == null) return;

            // The window ends at the current UTC instant but starts at UTC midnight, so a daily
            // run at 14:30 covers 38.5 hours. Any type other than weekly or monthly falls back to
            // the daily window.
            var toUtc = DateTime.UtcNow;
            var fromUtc = toUtc.AddDays(-1).Date;
            if (configuration.Type == NotificationType.WeeklyNotification) fromUtc = toUtc.AddDays(-7).Date;
            // AddMonths clamps the day, so a run on day 31 starts on the last day of a shorter
            // previous month.
            if (configuration.Type == NotificationType.MonthlyNotification) fromUtc = toUtc.AddMonths(-1).Date;

            var measurements = await _weighingListService.GetWeighingListAsync(fromUtc, toUtc);

            // A null list leaves the earlier output untouched, whereas an empty list produces the
            // no-weighings message.
            if (measurements == null) return;

            GenerateHtmlMessage(measurements, fromUtc, toUtc);
        }

        public override string GetRawHtmlString()
        {
            return _htmlNotificationMessage;
        }

        public override string Subject => _subject;

        private void GenerateHtmlMessage(List<Measurement> measurements, DateTime fromUtc, DateTime toUtc)
        {
            // Both dates are converted from UTC to the machine's local zone before formatting, and
            // the heading repeats this range text.
            _subject = "Lista ważeń z okresu: " + new LocalizedDate(fromUtc.ToLocalTime()).LocalizedDateValue + " - " + new LocalizedDate(toUtc.ToLocalTime()).LocalizedDateValue;
            var builder = new StringBuilder();
            builder.Append("<html xmlns=\"http://www.w3.org/1999/xhtml\">");
            builder.Append("<head><title></title></head><body>");

            builder.Append("<h3>Lista ważeń z okresu: " + new LocalizedDate(fromUtc.ToLocalTime()).LocalizedDateValue + " - " + new LocalizedDate(toUtc.ToLocalTime()).LocalizedDateValue + "</h3>");

            builder.Append("</br></br>");

            // With no measurements, the whole table, header included, is replaced by a short
            // message.
            if (measurements.Any())
            {
                builder.Append("<table border=\"1\">");

                builder.Append("<tr><th>Numer</th><th>Typ</th><th>Rodzaj</th><th>Data pomiaru I</th><th>Data pomiaru II</th>");
                // All three weight columns share the current unit, which is printed only in these
                // headers; the cells show unitless values.
                builder.Append("<th>Pomiar I [" + _unitTypeService.GetLocalizedCurrentUnit() + "]</th><th>Pomiar II [" + _unitTypeService.GetLocalizedCurrentUnit() + "]</th><th>Netto [" + _unitTypeService.GetLocalizedCurrentUnit() + "]</th><th>Kontrahent</th><th>Towar</th></tr>");

                foreach (var measurement in measurements)
                {
                    builder.AppendFormat("<tr><td>{0}</td><td>{1}</td><td>{2}</td><td>{3}</td><td>{4}",
                        measurement.Number, new LocalizedEnum(measurement.Type).LocalizedEnumValue, new LocalizedEnum(measurement.Class).LocalizedEnumValue,
                        new LocalizedDate(measurement.Date1Utc.ToLocalTime()).LocalizedDateValue, new LocalizedDate(measurement.Date2Utc?.ToLocalTime()).LocalizedDateValue);

                    // Weights are formatted in the current unit, and a missing contractor or cargo
                    // concatenates as null, which leaves that cell empty.
                    builder.Append("<td>" + new UnitOfMeasurement(measurement.Measurement1, _unitTypeService).DisplayValueUnitless
                        + "</td><td>" + new UnitOfMeasurement(measurement.Measurement2, _unitTypeService).DisplayValueUnitless
                        + "</td><td>" + new UnitOfMeasurement(measurement.NetWeight, _unitTypeService).DisplayValueUnitless
                        + "</td><td>" + measurement.Contractor?.Name
                        + "</td><td>" + measurement.Cargo?.Name
                        + "</td></tr>");
                }
                builder.Append("</table>");
            }
            else
            {
                builder.Append("<h5>Brak ważeń wykonanych w tym okresie</h5>");
            }

            builder.Append("</br></br>");

            builder.Append("Powiadomienie zostało wygenerowane automatycznie przez system WagaPro 2.0");

            builder.Append("</body>");
            builder.Append("</html>");

            // The page is stored only after the whole string is built, so an exception earlier
            // keeps the previous message.
            _htmlNotificationMessage = builder.ToString();
        }
    }
}
