/*
 * Sequence helpers: a median that picks one element of a sorted copy, the share of elements
 * matching a predicate, fixed-size chunking of a list, and an alternating skip/take filter. Both
 * public SkipAndTake and TakeAndSkip route into one private iterator, with a flag saying which
 * mode comes first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Tobii.GazeSelection.Common
{
    public static class EnumerableExtensions
    {
        public static T Median<T>(this IEnumerable<T> elements)
            where T : IComparable
        {
            return Median(elements, (x, y) => x.CompareTo(y));
        }

        public static T Median<T>(this IEnumerable<T> elements, Comparison<T> comparer)
        {
            if (Enumerable.Count(elements) < 1)
            {
                throw new ArgumentException("At least one element needed for median calculation.", "elements");
            }
            var sorted = new List<T>(elements);
            sorted.Sort(comparer);

            // For an even count no averaging is done: sorted [1, 2, 3, 4] gives index 4/2 = 2,
            // value 3, the upper of the two middle elements.
            return sorted[sorted.Count/2];
        }

        public static double FractionWhere<T>(this IEnumerable<T> elements, Predicate<T> predicate)
        {
            // The cast makes this a floating-point division, so an empty sequence yields 0/0 = NaN
            // rather than an exception.
            return (double) elements.Count(x => predicate(x))/elements.Count();
        }

        public static IEnumerable<T> SkipAndTake<T>(this IEnumerable<T> elements, int firstSkip, params int[] skipAndTakes)
        {
            return SkipAndTake(elements, true, firstSkip, skipAndTakes);
        }

        public static IEnumerable<T> TakeAndSkip<T>(this IEnumerable<T> elements, int firstTake, params int[] skipAndTakes)
        {
            return SkipAndTake(elements, false, firstTake, skipAndTakes);
        }

        /// <summary>
        /// Consecutive chunks of the given size, the last one possibly shorter; a size below 1
        /// gives no chunks.
        /// </summary>
        public static IEnumerable<List<T>> ChunkBy<T>(this List<T> elements, int chunkSize)
        {
            for (var i = 0; chunkSize > 0 && i < elements.Count; i += chunkSize)
            {
                yield return elements.GetRange(i, Math.Min(chunkSize, elements.Count - i));
            }
        }

        private static IEnumerable<T> SkipAndTake<T>(IEnumerable<T> elements, bool skipFirst, int firstSkipOrTake, params int[] skipAndTakes)
        {
            if (firstSkipOrTake < 0 || !skipAndTakes.All(i => i >= 0))
            {
                throw new ArgumentException("No skip or take count may be less than 0");
            }

            // Reversing before pushing makes Pop return the counts in the order they were given.
            var skipAndTakesStack = new Stack<int>(skipAndTakes.Reverse());

            bool skipping = skipFirst;
            int accumulatedIndex = firstSkipOrTake;

            foreach (var a in elements.Select((element, index) => new {Element = element, Index = index}))
            {
                // Each boundary is the running sum of counts; reaching one pops the next count and
                // flips the mode. Example: TakeAndSkip over 0..9 with 2, 1, 3 yields 0 and 1,
                // skips 2, yields 3, 4 and 5, and stops at 6 because no counts remain.
                if (a.Index >= accumulatedIndex)
                {
                    if (skipAndTakesStack.Count() == 0)
                    {
                        break;
                    }
                    int skipOrTake;
                    // Zero counts are consumed in a row, each one flipping the mode, so an empty
                    // segment merges its neighbours; a zero left as the last count ends the
                    // sequence.
                    do
                    {
                        skipOrTake = skipAndTakesStack.Pop();
                        accumulatedIndex += skipOrTake;
                        skipping = !skipping;
                    }
                    while (skipOrTake == 0 && skipAndTakesStack.Count > 0);
                    if (skipOrTake == 0)
                    {
                        break;
                    }
                }
                if (false == skipping)
                {
                    yield return a.Element;
                }
            }
        }
    }
}
