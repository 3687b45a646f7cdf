/*
 * Base for the settings managers: each subclass names one XML file, and this class reads and
 * writes that file with XmlSerializer in a folder under CommonApplicationData named by domain and
 * app.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace Torvorix.Configuration
{
    /// <summary>
    /// Keeps one settings object as XML in CommonApplicationData\&lt;domain&gt;\&lt;app&gt;\ConfigFileName.
    /// </summary>
    public abstract class ProgramDataConfigurationManager
    {
        protected ProgramDataConfigurationManager(string domainName, string appName)
        {
            // The folder is fixed at construction; callers also use ConfigFolder to place other
            // data beside the settings.
            ConfigFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), domainName, appName);
        }

        protected abstract string ConfigFileName { get; }

        public string ConfigFolder { get; }

        private string ConfigFilePath => Path.Combine(ConfigFolder, ConfigFileName);

        /// <summary>
        /// Reads the settings, or gives null while none are saved.
        /// </summary>
        public T Load<T>() where T : class
        {
            if (!File.Exists(ConfigFilePath))
            {
                return null;
            }

            using (var stream = File.OpenRead(ConfigFilePath))
            {
                // A file that is not valid for T makes the serializer throw instead of returning
                // null.
                return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
            }
        }

        public void Save<T>(T configuration)
        {
            // Creating the folder first lets the first save on a new machine succeed; File.Create
            // overwrites any earlier file.
            Directory.CreateDirectory(ConfigFolder);
            using (var stream = File.Create(ConfigFilePath))
            {
                new XmlSerializer(typeof(T)).Serialize(stream, configuration);
            }
        }
    }
}
