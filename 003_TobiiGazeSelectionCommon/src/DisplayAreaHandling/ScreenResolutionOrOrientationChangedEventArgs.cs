using System;

namespace Tobii.GazeSelection.Common.DisplayAreaHandling
{
    /// <summary>
    /// Event arguments class for <see cref="IScreenDimensions.ScreenResolutionOrOrientationChanged"/> event.
    /// </summary>
    /// <remarks>
    /// The event currently doesn't signal any info about the event, only that the event has occurred.
    /// </remarks>
    public class ScreenResolutionOrOrientationChangedEventArgs : EventArgs
    {
    }
}
