/*
 * Empty event data for ScreenOrientationChanged, raised when system orientation differs.
 */
using System;

namespace Tobii.GazeSelection.Common.DisplayAreaHandling
{
    public class ScreenOrientationChangedEventArgs : EventArgs
    {
    }
}
