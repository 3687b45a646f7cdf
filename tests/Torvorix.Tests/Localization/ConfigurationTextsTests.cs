/*
 * Reads every public static string property of the localization Configuration class by reflection
 * and requires a non-empty text, naming the property when one fails. Properties of other types are
 * skipped.
 */
using System.Reflection;
using Xunit;

namespace Torvorix.Tests.Localization
{
    public class ConfigurationTextsTests
    {
        [Fact]
        public void EveryConfigurationPropertyGivesAText()
        {
            var properties = typeof(Torvorix.Localization.Configuration.Configuration).GetProperties(BindingFlags.Public | BindingFlags.Static);

            foreach (var property in properties)
            {
                if (property.PropertyType == typeof(string))
                {
                    Assert.False(string.IsNullOrEmpty((string)property.GetValue(null)), property.Name);
                }
            }
        }
    }
}
