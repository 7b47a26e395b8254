/*
 * Event data for an aborted selection, with no fields of its own.
 */
using System;

namespace Tobii.GazeSelection.SelectionMethods
{
    public class SelectionAbortedEventArgs : EventArgs
    {
    }
}
