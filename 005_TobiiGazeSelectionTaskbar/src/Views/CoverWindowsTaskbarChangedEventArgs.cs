/*
 * Event data carrying one flag about covering the Windows taskbar, set in the constructor and
 * read-only afterwards.
 */
using System;

namespace Tobii.GazeSelection.Taskbar.Views
{
    public class CoverWindowsTaskbarChangedEventArgs : EventArgs
    {
        public CoverWindowsTaskbarChangedEventArgs(bool coverWindowsTaskbar)
        {
            CoverWindowsTaskbar = coverWindowsTaskbar;
        }

        public bool CoverWindowsTaskbar { get; private set; }
    }
}
