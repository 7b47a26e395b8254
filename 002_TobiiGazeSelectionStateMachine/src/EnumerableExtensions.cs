/*
 * Adds an EachDo extension that runs an action on every element in enumeration order;
 * CoreStateMachine uses it to attach and detach transition handlers.
 */
namespace Tobii.GazeSelection.StateMachine
{
    using System;
    using System.Collections.Generic;

    public static class EnumerableExtensions
    {
        public static void EachDo<T>(this IEnumerable<T> elements, Action<T> task)
        {
            foreach (var element in elements)
            {
                task(element);
            }
        }
    }
}
