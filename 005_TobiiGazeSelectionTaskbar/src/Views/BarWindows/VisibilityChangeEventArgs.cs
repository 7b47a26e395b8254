/*
 * Event data holding a visibility flag from before and after a change, both fixed at construction;
 * the constructor takes the old value first.
 */
using System;

namespace Tobii.GazeSelection.Taskbar.Views.BarWindows
{
    public class VisibilityChangeEventArgs : EventArgs
    {
        public VisibilityChangeEventArgs(bool oldValue, bool newValue)
        {
            NewVisibility = newValue;
            OldVisibility = oldValue;
        }

        public bool OldVisibility { get; private set; }
        public bool NewVisibility { get; private set; }
    }
}
