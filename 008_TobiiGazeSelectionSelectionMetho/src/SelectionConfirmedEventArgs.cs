/*
 * Event data for a confirmed selection; the confirm partials ignore it and pass their own stored
 * points.
 */
using System;

namespace Tobii.GazeSelection.SelectionMethods
{
    public class SelectionConfirmedEventArgs : EventArgs
    {
    }
}
