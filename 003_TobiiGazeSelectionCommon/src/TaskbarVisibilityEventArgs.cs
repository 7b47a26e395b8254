using System;

namespace Tobii.GazeSelection.Common
{
    public class TaskbarVisibilityEventArgs : EventArgs
    {
        public TaskbarVisibilityEventArgs(bool isVisible)
        {
            IsVisible = isVisible;
        }

        public bool IsVisible { get; private set; }
    }
}
