/*
 * Stores the company name in CompanyInfo.xml in the program-data folder; Load returns null while
 * the file does not exist, so callers have to handle a missing configuration.
 */
namespace Torvorix.Configuration.CompanyInfo
{
    /// <summary>
    /// The company that runs the weighing station.
    /// </summary>
    public class CompanyInfoConfiguration
    {
        public string Name { get; set; }
    }

    public class CompanyInfoConfigurationManager : ProgramDataConfigurationManager
    {
        public CompanyInfoConfigurationManager(string domainName, string appName) : base(domainName, appName)
        {
        }

        protected override string ConfigFileName => "CompanyInfo.xml";

        public CompanyInfoConfiguration Load() => Load<CompanyInfoConfiguration>();
    }
}
