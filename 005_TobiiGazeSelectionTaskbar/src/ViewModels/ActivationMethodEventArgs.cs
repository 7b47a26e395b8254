/*
 * Event data carrying one flag, fixed at construction, that tells handlers whether a switch is
 * used.
 */
using System;

namespace Tobii.GazeSelection.Taskbar.ViewModels
{
    public class ActivationMethodEventArgs : EventArgs
    {
        public ActivationMethodEventArgs(bool useSwitch)
        {
            UseSwitch = useSwitch;
        }

        public bool UseSwitch { get; private set; }
    }
}
