namespace Tobii.GazeSelection.Startup
{
    using Tobii.GazeSelection.Common;
    using Tobii.GazeSelection.Common.DisplayAreaHandling;
    using Tobii.GazeSelection.Common.EyeTracking;
    using Tobii.GazeSelection.Common.Selection;
    using Tobii.GazeSelection.Common.Settings;
    using Tobii.GazeSelection.StateMachine;
    using Tobii.GazeSelection.Taskbar.Model;
    using Tobii.GazeSelection.Taskbar.Views;
    using Tobii.GazeSelection.Taskbar.Views.BarWindows;
    using ZalreRia.SharedComponents.DisplayAreaHandling;

    /// <summary>
    /// Builds the docked taskbar: its window with the task pages read from the taskbar file, the
    /// handler that docks it, and its features. The gaze triggers of the taskbar's buttons share the
    /// given coordinate provider and starvation trigger.
    /// </summary>
    public static class TaskbarLauncher
    {
        public static IDockWindowHandler LaunchTaskbar(Model.TaskbarModel model, ICoordinateProvider coordinateProvider,
            IGazeDataProvider gazeDataProvider, IDisplayAreaProvider displayAreaProvider, IDockWindowFeature topmostFeature,
            ITrigger starvationTrigger, ISettingsStore settingsStore)
        {
            CoordinateTriggerBase.CoordinateProvider = coordinateProvider;
            CoordinateTriggerBase.StarvationTrigger = starvationTrigger;
            CoordinateTriggerBase.DiuConverter = new DiuConverter();

            var window = new DockedTaskbarWindow(displayAreaProvider);
            window.DataContext = TaskbarContentSettings.GetTaskbarViewModel(model, TaskbarContentSettings.TaskbarFileName,
                gazeDataProvider, model.DeviceStatusProvider, displayAreaProvider, model.Kernel.LocalizedResources, settingsStore);

            var handler = new DockedTaskbarWindowHandler(window, displayAreaProvider, settingsStore);
            handler.AddFeature(topmostFeature);
            handler.AddFeature(new BringBackDockWindowFeature(displayAreaProvider, model.Kernel.ActivationFeedbackProvider));

            var visibilityMonitor = model.Kernel.TaskbarVisibilityMonitor;
            if (visibilityMonitor != null)
            {
                visibilityMonitor.IsVisible = window.IsVisible;
                window.VisibilityChanged += (sender, e) => visibilityMonitor.IsVisible = e.NewVisibility;
                visibilityMonitor.TaskbarVisibilityChangeRequested += (sender, e) =>
                {
                    if (e.IsVisible)
                    {
                        window.ShowDockWindow();
                    }
                    else
                    {
                        window.HideDockWindow(true, false);
                    }
                };
            }

            return handler;
        }
    }
}
