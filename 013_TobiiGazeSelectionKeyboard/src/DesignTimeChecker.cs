/*
 * Reports whether the code is running in a designer, by checking the license manager's usage mode.
 */
using System.ComponentModel;

namespace Tobii.GazeSelection.Keyboard
{
    public static class DesignTimeChecker
    {
        public static bool IsInDesignTime
        {
            get { return LicenseManager.UsageMode == LicenseUsageMode.Designtime; }
        }
    }
}
