using System;
using System.Linq.Expressions;

namespace DrateZa
{
    public static class PropertySupport
    {
        /// <summary>
        /// The name of the property that a lambda such as () => Name reads.
        /// </summary>
        public static String ExtractPropertyName<T>(Expression<Func<T>> propertyExpression)
        {
            return ((MemberExpression)propertyExpression.Body).Member.Name;
        }
    }
}
