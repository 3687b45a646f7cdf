using System;
using System.Globalization;
using System.Linq.Expressions;
using System.Reflection;
using System.Resources;

namespace Torvorix.Localization
{
    /// <summary>
    /// Reads the texts of the resource class T through its ResourceManager.
    /// </summary>
    public class LocalizationManager<T> : ILocalizer<T>
    {
        private static readonly ResourceManager ResourceManager = (ResourceManager)typeof(T)
            .GetProperty("ResourceManager", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static)
            .GetValue(null);

        public string Localize(Expression<Func<string>> resource)
        {
            return Localize(((MemberExpression)resource.Body).Member.Name);
        }

        /// <summary>
        /// Gives the text stored under the key, or the key itself when there is none.
        /// </summary>
        public string Localize(string key)
        {
            return ResourceManager.GetString(key, CultureInfo.CurrentUICulture) ?? key;
        }
    }
}
