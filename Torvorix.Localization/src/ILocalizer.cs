using System;
using System.Linq.Expressions;

namespace Torvorix.Localization
{
    /// <summary>
    /// Gives the texts of the resource class T in the current UI culture.
    /// </summary>
    public interface ILocalizer<T>
    {
        string Localize(Expression<Func<string>> resource);

        string Localize(string key);
    }
}
