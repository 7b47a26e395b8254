/*
 * Empty event data for the DisplayAreaChanged event.
 */
using System;

namespace Tobii.GazeSelection.Common.DisplayAreaHandling
{
    public class DisplayAreaChangedEventArgs : EventArgs
    {
    }
}
