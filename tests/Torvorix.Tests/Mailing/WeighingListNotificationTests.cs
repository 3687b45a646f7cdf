/*
 * Tests the weighing list mail: the SMTP settings round trip, the server sending the weekly list
 * through a local SMTP stub, and how WeighingListNotification picks its period and content.
 * Subject and Body undo the mail encodings so assertions can compare plain text.
 * WeighingListServiceStub stands in for the list query: it records the dates it was asked for and
 * answers with Result after a short delay. Every test uses a domain made unique by a Guid and
 * removes its configuration folder tree at the end.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Torvorix.Backend.DataAccess.Model;
using Torvorix.Hmi.Core.Services;
using Torvorix.Hmi.Dialogs.Common;
using Torvorix.Hmi.Dialogs.Common.Configuration;
using Torvorix.Hmi.Dialogs.Common.Enum;
using Torvorix.Mailing;
using Torvorix.Mailing.Configuration;
using Torvorix.Mailing.Notifications;
using Torvorix.Mailing.Notifications.Configuration;
using Torvorix.Mailing.Notifications.WeighingList;
using Torvorix.Stubs.SmtpServer;
using Unity;
using Xunit;

namespace Torvorix.Tests.Mailing
{
    public class WeighingListNotificationTests
    {
        private static string Subject(string message)
        {
            // Takes the Q-encoded UTF-8 subject and turns each =XX into the char with that hex
            // code. The bytes are then decoded as UTF-8 to restore multi-byte letters such as ż.
            var encoded = Regex.Match(message, @"Subject: =\?utf-8\?Q\?(.*)\?=").Groups[1].Value;
            var bytes = Regex.Replace(encoded, "=([0-9A-F]{2})", m => ((char)Convert.ToInt32(m.Groups[1].Value, 16)).ToString()).Select(c => (byte)c).ToArray();
            return Encoding.UTF8.GetString(bytes);
        }

        private static string Body(string message)
        {
            // The body starts at the first blank line, after the headers. The leading line breaks
            // do no harm, since Convert.FromBase64String skips white space.
            var body = message.Substring(message.IndexOf("\r\n\r\n", StringComparison.Ordinal));
            return Encoding.UTF8.GetString(Convert.FromBase64String(body));
        }

        private class WeighingListServiceStub : IWeighingListService
        {
            public List<Measurement> Result { get; set; }

            public DateTime From { get; private set; }

            public DateTime To { get; private set; }

            /// <summary>
            /// Result stays null until a test sets it, which the period test uses to check that a
            /// null list leaves the subject and HTML empty.
            /// </summary>
            public Task<List<Measurement>> GetWeighingListAsync(DateTime fromDate, DateTime toDate)
            {
                From = fromDate;
                To = toDate;
                // Answers later, as a query does.
                return Task.Delay(100).ContinueWith(t => Result);
            }
        }

        [Fact]
        public void SmtpSettingsAreSavedAndReadBack()
        {
            var domain = "TorvorixTest" + Guid.NewGuid().ToString("N");
            var manager = new SmtpSettingsConfigurationManager(domain, "Torvorix.Backend");
            try
            {
                manager.Save(new SmtpSettings { Host = "127.0.0.1", Port = 2525, Username = "mailer", Password = "secret", EnableSsl = true, SenderAddress = "scale@example.com" });

                var settings = manager.Load<SmtpSettings>();

                // The settings are stored as SmtpSettings.xml in the manager's config folder, and
                // every field, including the password, reads back unchanged.
                Assert.True(File.Exists(Path.Combine(manager.ConfigFolder, "SmtpSettings.xml")));
                Assert.Equal(new object[] { "127.0.0.1", 2525, "mailer", "secret", true, "scale@example.com" },
                    new object[] { settings.Host, settings.Port, settings.Username, settings.Password, settings.EnableSsl, settings.SenderAddress });
            }
            finally
            {
                Directory.Delete(Path.GetDirectoryName(manager.ConfigFolder), true);
            }
        }

        [Fact]
        public void ServerSendsWeeklyListOrNoWeighingsNoteToRecipients()
        {
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            using (var smtp = new SmtpServerStub())
            using (var station = new TestStation())
            {
                // Tonnes chosen in the preferences dialog, which saves them in the front end's folder.
                station.StartFrontend().Container.Resolve<IUserPreferencesService>().Save(new UserPreferencesConfiguration { UnitType = UnitType.Tonne });
                new NotificationSettingsConfigurationManager(station.Domain, TestStation.ServerApp)
                    .Save(new NotificationSettings { Type = NotificationType.WeeklyNotification, Recipients = { "boss@example.com" } });
                new SmtpSettingsConfigurationManager(station.Domain, TestStation.ServerApp)
                    .Save(new SmtpSettings { Host = "127.0.0.1", Port = smtp.Port, SenderAddress = "scale@example.com" });
                // The scheduler is resolved only after the notification and SMTP settings are
                // saved and the server has started.
                var scheduler = station.StartServer().ServerContainer.Resolve<NotificationScheduler>();
                // 14 December 2026 is a Monday, the day a weekly notification is due.
                var monday = new DateTime(2026, 12, 14);

                // No measurements exist yet, so the first mail carries the note that no weighings
                // were made; Take blocks until the stub has received that mail.
                scheduler.SendIfDue(monday);
                var empty = smtp.Messages.Take();

                using (var context = station.CreateContext())
                {
                    // These are dated from the real clock, not from the fixed Monday. The test
                    // expects the measurements 2 days and 1 day old to be listed, and number 9, 30
                    // days old, to be left out of the weekly period.
                    context.Measurements.Add(new Measurement { Number = 7, Type = MeasurementType.Double, Date1Utc = DateTime.UtcNow.AddDays(-2), Measurement1 = 15000, Contractor = new Contractor { Name = "Acme" }, Cargo = new Cargo { Name = "Sand" } });
                    context.Measurements.Add(new Measurement { Number = 8, Type = MeasurementType.Double, Date1Utc = DateTime.UtcNow.AddDays(-1), Measurement1 = 9000, Measurement2 = 4000, NetWeight = 5000 });
                    context.Measurements.Add(new Measurement { Number = 9, Date1Utc = DateTime.UtcNow.AddDays(-30) });
                    context.SaveChanges();
                }

                // A Tuesday is not due for a weekly notification, so only the second call sends;
                // the final Assert.Empty checks that no third mail came.
                scheduler.SendIfDue(monday.AddDays(1));
                scheduler.SendIfDue(monday);
                var list = smtp.Messages.Take();

                Assert.StartsWith("Lista ważeń z okresu: ", Subject(empty));
                Assert.Contains("<h5>Brak ważeń wykonanych w tym okresie</h5>", Body(empty));
                var html = Body(list);
                Assert.Contains("<th>Pomiar I [t]</th>", html);
                Assert.Contains("<td>7</td><td>Double</td><td></td>", html);
                // Measurement 7 has no second weight, so that cell is empty, and its net weight,
                // never set, prints as 0.000.
                Assert.Contains("<td>15.000</td><td></td><td>0.000</td><td>Acme</td><td>Sand</td>", html);
                // Measurement 8 has no contractor or cargo, so its last two cells stay empty.
                Assert.Contains("<td>9.000</td><td>4.000</td><td>5.000</td><td></td><td></td>", html);
                Assert.DoesNotContain("<td>9</td>", html);
                Assert.Contains("To: boss@example.com", list);
                Assert.Empty(smtp.Messages);
            }
        }
    
        [Fact]
        public void PeriodFollowsNotificationTypeAndNullListChangesNothing()
        {
            var domain = "TorvorixTest" + Guid.NewGuid().ToString("N");
            var settings = new NotificationSettingsConfigurationManager(domain, "Torvorix.Backend");
            var service = new WeighingListServiceStub();
            var notification = new WeighingListNotification(service, new UnitTypeService(new UserPreferencesConfigurationManager(domain, "Torvorix.Backend")), settings);
            try
            {
                // With no settings saved yet, Generate queries nothing, so To keeps its default
                // value.
                notification.Generate().Wait();
                Assert.Equal(default(DateTime), service.To);

                // Each start is derived from the end the query got. For an end of 15 December 2026
                // 10:30 UTC, the daily start is 14 December 00:00, the weekly start 8 December
                // 00:00 and the monthly start 15 November 00:00.
                var expectedStarts = new Dictionary<NotificationType, Func<DateTime, DateTime>>
                {
                    { NotificationType.DailyNotification, to => to.AddDays(-1).Date },
                    { NotificationType.WeeklyNotification, to => to.AddDays(-7).Date },
                    { NotificationType.MonthlyNotification, to => to.AddMonths(-1).Date },
                };
                foreach (var expected in expectedStarts)
                {
                    settings.Save(new NotificationSettings { Type = expected.Key });
                    notification.Generate().Wait();
                    Assert.Equal(expected.Value(service.To), service.From);
                    // In every case the end passed to the query is a UTC time.
                    Assert.Equal(DateTimeKind.Utc, service.To.Kind);
                }

                // All queries so far answered null, and a null list leaves the subject and HTML
                // empty.
                Assert.Equal(string.Empty, notification.Subject);
                Assert.Equal(string.Empty, notification.GetRawHtmlString());
                // An empty list, unlike null, still gives a subject and the no-weighings note.
                service.Result = new List<Measurement>();
                notification.Generate().Wait();
                Assert.StartsWith("Lista ważeń z okresu: ", notification.Subject);
                Assert.Contains("<h5>Brak ważeń wykonanych w tym okresie</h5>", notification.GetRawHtmlString());
                // Daily is due on any day. Weekly is due on Monday 14 December but not on the
                // Tuesdays 15 and 1 December. Monthly is due on the first of the month and not on
                // the 14th.
                Assert.Equal(new[] { true, false, true, false, true, false },
                    new[] { NotificationScheduler.IsDue(NotificationType.DailyNotification, new DateTime(2026, 12, 15)),
                        NotificationScheduler.IsDue(NotificationType.WeeklyNotification, new DateTime(2026, 12, 15)),
                        NotificationScheduler.IsDue(NotificationType.WeeklyNotification, new DateTime(2026, 12, 14)),
                        NotificationScheduler.IsDue(NotificationType.MonthlyNotification, new DateTime(2026, 12, 14)),
                        NotificationScheduler.IsDue(NotificationType.MonthlyNotification, new DateTime(2026, 12, 1)),
                        NotificationScheduler.IsDue(NotificationType.WeeklyNotification, new DateTime(2026, 12, 1)) });
            }
            finally
            {
                // The folder exists only if settings were saved, so it is checked before deleting.
                if (Directory.Exists(Path.GetDirectoryName(settings.ConfigFolder)))
                {
                    Directory.Delete(Path.GetDirectoryName(settings.ConfigFolder), true);
                }
            }
        }
    }
}
