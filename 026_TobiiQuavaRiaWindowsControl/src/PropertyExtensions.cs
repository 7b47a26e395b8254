using System;
using System.Linq.Expressions;
using System.Windows;

namespace Tobii.QuavaRia.WindowsControl
{
    /// <summary>
    /// Helpers for property change notification and window bounds.
    /// </summary>
    public static class PropertyExtensions
    {
        /// <summary>
        /// Gets the name of the property an expression reads, e.g. this.Property(() => IsEnabled) gives "IsEnabled".
        /// </summary>
        public static string Property<T, TProperty>(this T instance, Expression<Func<TProperty>> property)
        {
            var member = property.Body as MemberExpression;
            if (member == null)
            {
                throw new ArgumentException("The expression must read a property.", "property");
            }

            return member.Member.Name;
        }

        /// <summary>
        /// Gets a window's bounds (device independent units).
        /// </summary>
        public static Rect ActualRect(this Window window)
        {
            return new Rect(window.Left, window.Top, window.ActualWidth, window.ActualHeight);
        }
    }
}
