namespace Tobii.GazeSelection.Startup.Model
{
    using System;
    using Tobii.GazeSelection.Common.EyeTracking;
    using Tobii.GazeSelection.Taskbar.Views.BarWindows;

    /// <summary>
    /// Keeps the docked taskbar above other windows while the eye control server's topmost
    /// configuration is active; checked each time the bar is shown.
    /// </summary>
    public class TaskbarTopmostFeature : IDockWindowFeature
    {
        private readonly IEyeTrackingEngineClient _tecSuiteClient;

        public TaskbarTopmostFeature(IEyeTrackingEngineClient tecSuiteClient)
        {
            _tecSuiteClient = tecSuiteClient;
        }

        public void AddFeatureToWindow(DockedWindow window)
        {
            window.Topmost = _tecSuiteClient.IsTopmostConfigurationActive;
            window.VisibilityChanged += (sender, e) => window.Topmost = _tecSuiteClient.IsTopmostConfigurationActive;
        }
    }
}
