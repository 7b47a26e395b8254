/*
 * Runs an action on each item of a sequence in order, enumerating it immediately; a null sequence
 * throws.
 */
namespace Tobii.QuavaRia.EyeControlOptions.Utilities
{
    using System;
    using System.Collections.Generic;

    public static class EnumerableExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> instance, Action<T> action)
        {
            foreach (T item in instance)
            {
                action(item);
            }
        }
    }
}
