/*
 * EaseInCore stays at 0 for the first 90% of normalized time, then rises linearly to 1 in the last
 * 10%. How the curve is applied still depends on the base class's EasingMode.
 */
using System.Windows;
using System.Windows.Media.Animation;

namespace Tobii.GazeSelection.Taskbar.EasingFunctions
{
    public class PauseEase : EasingFunctionBase
    {
        /// <summary>
        /// Freezable cloning needs a fresh instance of this exact type.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new PauseEase();
        }

        static double NormalizedPauseTime { get { return 0.9;  } }  //How much of the animation should be empty pause

        protected override double EaseInCore(double normalizedTime)
        {
            // Example: at 0.95 the result is (0.95 - 0.9) / 0.1 = 0.5.
            if (normalizedTime < NormalizedPauseTime)
                return 0.0;
            else
                return (normalizedTime - NormalizedPauseTime) / ( 1.0 - NormalizedPauseTime);
        }
    }
}
