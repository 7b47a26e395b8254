using System;

namespace Tobii.QuavaRia.PlatformServices.Input
{
    /// <summary>
    /// Mask of the click filters of an input device.
    /// </summary>
    [Flags]
    public enum InputDeviceFilterOptions
    {
        /// <summary>
        /// Every press is a click.
        /// </summary>
        NoFilter = 0,

        /// <summary>
        /// A press becomes a click only once held for the click press duration.
        /// </summary>
        FilterOnDuration = 1,

        /// <summary>
        /// A press is ignored until the click repeat duration has passed since the last release.
        /// </summary>
        FilterRepeatClicks = 2
    }
}
