using System;
using System.Windows;

namespace Tobii.QuavaRia.Common
{
    /// <summary>
    /// How Windows Control's windows fade: opaque while gazed at, faint while idle.
    /// </summary>
    public static class SharedAnimationConstants
    {
        public const double WindowGazeOpacity = 1.0;
        public const double WindowIdleOpacity = 0.5;

        public static readonly Duration WindowOpacityChangeDuration = new Duration(TimeSpan.FromMilliseconds(300));
    }
}
