namespace Tobii.QuavaRia.Utilities
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    ///     Default extensions on the <see cref="IEnumerable{T}"/> type.
    /// </summary>
    public static class EnumerableExtensions
    {
        /// <summary>
        ///     Invokes a delegate for every element of the list.
        /// </summary>
        /// <typeparam name="T">
        ///     The type of the elements.
        /// </typeparam>
        /// <param name="instance">
        ///     The IEnumerable instance on which to operate.
        /// </param>
        /// <param name="action">
        ///     The delegate that is triggered for each element in the list.
        /// </param>
        public static void ForEach<T>(this IEnumerable<T> instance, Action<T> action)
        {
            foreach (T item in instance)
            {
                action(item);
            }
        }
    }
}
