using System;
using System.Collections.Generic;

using Tobii.QuavaRia.Utilities;

namespace Tobii.QuavaRia.Server.Interaction
{
    public static class GenericObjectExtensions
    {
        /// <summary>
        /// Executes method on an object
        /// </summary>
        public static T Do<T>(this T obj, Action<T> action)
        {
            // The action runs even when obj is null; DoUnlessNull skips it.
            action(obj);
            return obj;
        }

        /// <summary>
        /// Executes method an object, if that object is not null
        /// </summary>
        public static T DoUnlessNull<T>(this T obj, Action<T> action) where T : class
        {
            // Returns obj (possibly null) either way, so calls can be chained.
            if (obj != null)
                action(obj);
            return obj;
        }

        /// <summary>
        /// Peforms for each on the specified IEnumerable object
        /// </summary>
        public static IEnumerable<T> ForEachDo<T>(this IEnumerable<T> seq, Action<T> action)
        {
            // Enumerates seq once here, and the caller enumerates it again, so a lazy sequence is
            // evaluated twice.
            seq.ForEach(action);
            return seq;
        }
    }
}
