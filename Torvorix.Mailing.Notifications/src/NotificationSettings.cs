/*
 * Describes the notice schedule and its recipient addresses, plus a configuration manager that
 * keeps these settings in NotificationSettings.xml through the ProgramData configuration base
 * class.
 */
using System.Collections.Generic;
using Torvorix.Configuration;

namespace Torvorix.Mailing.Notifications.Configuration
{
    public enum NotificationType { DailyNotification, WeeklyNotification, MonthlyNotification }

    /// <summary>
    /// How often the notice goes out and to whom.
    /// </summary>
    public class NotificationSettings
    {
        public NotificationType Type { get; set; }

        /// <summary>
        /// Starts as an empty list, so a new settings object has no recipients rather than null.
        /// </summary>
        public List<string> Recipients { get; set; } = new List<string>();
    }

    public class NotificationSettingsConfigurationManager : ProgramDataConfigurationManager
    {
        public NotificationSettingsConfigurationManager(string domainName, string appName) : base(domainName, appName)
        {
        }

        protected override string ConfigFileName => "NotificationSettings.xml";
    }
}
