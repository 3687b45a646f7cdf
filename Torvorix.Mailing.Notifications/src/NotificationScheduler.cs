using System;
using System.Threading;
using Torvorix.Logging;
using Torvorix.Mailing.Notifications.Configuration;

namespace Torvorix.Mailing.Notifications
{
    /// <summary>
    /// Sends the notice after each midnight when its settings make it due: every day, on Mondays
    /// (weekly) or on the first of the month (monthly).
    /// </summary>
    public class NotificationScheduler : IDisposable
    {
        private readonly NotificationMessage _message;
        private readonly NotificationSettingsConfigurationManager _configurationManager;
        private readonly MailSender _sender;
        private readonly ILogger _logger;
        private Timer _timer;

        public NotificationScheduler(NotificationMessage message, NotificationSettingsConfigurationManager configurationManager, MailSender sender, ILogger logger)
        {
            _message = message;
            _configurationManager = configurationManager;
            _sender = sender;
            _logger = logger;
        }

        public static bool IsDue(NotificationType type, DateTime day)
        {
            switch (type)
            {
                case NotificationType.WeeklyNotification:
                    return day.DayOfWeek == DayOfWeek.Monday;
                case NotificationType.MonthlyNotification:
                    return day.Day == 1;
                default:
                    return true;
            }
        }

        public void Start()
        {
            _timer = new Timer(_ =>
            {
                try
                {
                    SendIfDue(DateTime.Today);
                }
                catch (Exception e)
                {
                    _logger.Error("Could not send the notification: " + e);
                }
            }, null, DateTime.Today.AddDays(1) - DateTime.Now, TimeSpan.FromDays(1));
        }

        /// <summary>
        /// Generates the notice and sends it to the recipients when the settings make it due on
        /// the day; without settings nothing is sent.
        /// </summary>
        public void SendIfDue(DateTime day)
        {
            var settings = _configurationManager.Load<NotificationSettings>();
            if (settings == null || !IsDue(settings.Type, day))
            {
                return;
            }

            _message.Generate().GetAwaiter().GetResult();
            _sender.Send(settings.Recipients, _message.Subject, _message.GetRawHtmlString());
        }

        public void Dispose()
        {
            _timer?.Dispose();
        }
    }
}
