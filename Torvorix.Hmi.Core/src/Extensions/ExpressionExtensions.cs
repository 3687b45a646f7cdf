using System;
using System.Linq.Expressions;

namespace Torvorix.Hmi.Core.Extensions
{
    public static class ExpressionExtensions
    {
        /// <summary>
        /// The name of the property that the expression reads, as in () => Name.
        /// </summary>
        public static string GetPropertyName<T>(this Expression<Func<T>> property)
        {
            return ((MemberExpression)property.Body).Member.Name;
        }
    }
}
