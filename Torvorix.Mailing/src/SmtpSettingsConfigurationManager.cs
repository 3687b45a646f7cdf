/*
 * Supplies the file name SmtpSettings.xml to the ProgramDataConfigurationManager base, which also
 * receives the domain and app names.
 */
using Torvorix.Configuration;

namespace Torvorix.Mailing.Configuration
{
    public class SmtpSettingsConfigurationManager : ProgramDataConfigurationManager
    {
        protected override string ConfigFileName
        {
            get { return "SmtpSettings.xml"; }
        }

        /// <summary>
        /// Both names go unchanged to the base constructor, with no checks here.
        /// </summary>
        public SmtpSettingsConfigurationManager(string domainName, string appName) : base(domainName, appName)
        {
        }
    }
}
