/*
 * Event data with one flag, fixed at construction, telling whether display setup is in progress.
 */
using System;

namespace Tobii.GazeSelection.Common.DisplayAreaHandling
{
    public class DisplaySetupStateChangedEventArgs : EventArgs
    {
        public DisplaySetupStateChangedEventArgs(bool isDisplaySetupInProgress)
        {
            IsDisplaySetupInProgress = isDisplaySetupInProgress;
        }

        public bool IsDisplaySetupInProgress { get; private set; }
    }
}
