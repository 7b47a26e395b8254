namespace Tobii.GazeSelection.Startup.Model
{
    using System;
    using Tobii.GazeSelection.Common;

    /// <summary>
    /// Carries the workflows' requests to show or hide the taskbar to the taskbar, and the
    /// taskbar's visibility back to them.
    /// </summary>
    public class TaskbarVisibilityMonitor : ITaskbarVisibilityMonitor
    {
        private bool _isVisible;

        public event EventHandler<TaskbarVisibilityEventArgs> TaskbarVisibilityChangeRequested;
        public event EventHandler<TaskbarVisibilityEventArgs> TaskbarVisibilityChanged;

        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                if (_isVisible == value)
                {
                    return;
                }

                _isVisible = value;
                var handler = TaskbarVisibilityChanged;
                if (handler != null)
                {
                    handler(this, new TaskbarVisibilityEventArgs(value));
                }
            }
        }

        public void RequestTaskbarVisibilityChange(bool isVisible)
        {
            var handler = TaskbarVisibilityChangeRequested;
            if (handler != null)
            {
                handler(this, new TaskbarVisibilityEventArgs(isVisible));
            }
        }
    }
}
