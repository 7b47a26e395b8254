/*
 * Compares doubles with a tolerance: the result is true only when value1 exceeds value2 by more
 * than epsilon. For example, 1.345 against 1.3333 with an epsilon of 0.01 gives a difference of
 * 0.0117, which returns true.
 */
namespace Tobii.GazeSelection.Tasks.OverlayTasks
{
    using System;

    public static class DoubleExtensions
    {
        #region Public Methods and Operators

        public static bool IsGreaterThan(this double value1, double value2, double epsilon)
        {
            if (epsilon < 0)
            {
                throw new ArgumentException("Epsilon cannot be negative.", "epsilon");
            }

            return value1 - value2 > epsilon;
        }

        #endregion Public Methods and Operators
    }
}
