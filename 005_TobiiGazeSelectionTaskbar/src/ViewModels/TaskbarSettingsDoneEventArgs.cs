/*
 * Event data carrying a single flag, fixed at construction, that tells whether the settings
 * changed.
 */
using System;

namespace Tobii.GazeSelection.Taskbar.ViewModels
{
    public class TaskbarSettingsDoneEventArgs : EventArgs
    {
        public TaskbarSettingsDoneEventArgs( bool hasChanged )
        {
            HasChanged = hasChanged;
        }

        public bool HasChanged { get; private set; }
    }
}
