/*
 * Keeps the database connection string in Database.xml in the program-data folder for the domain
 * and app; Load gives null while that file does not exist.
 */
using Torvorix.Configuration;

namespace Torvorix.Backend.Configuration
{
    public class DatabaseConfiguration
    {
        public string ConnectionString { get; set; }
    }

    public class DatabaseConfigurationManager : ProgramDataConfigurationManager
    {
        public DatabaseConfigurationManager(string domainName, string appName) : base(domainName, appName)
        {
        }

        protected override string ConfigFileName => "Database.xml";

        public DatabaseConfiguration Load() => Load<DatabaseConfiguration>();
    }
}
