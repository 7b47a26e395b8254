/*
 * Defines the aggregation contract a gaze selection application works against. It gives read-only
 * access to the main dispatcher, settings, coordinates, time, gaze data, display and feedback
 * services, and the names of the idle and available workflows. Three methods act on the current
 * workflow: selecting one by name with a boolean result, executing it, and restoring the default.
 */
namespace Tobii.GazeSelection.Core
{
    using System.Collections.Generic;
    using System.Windows.Threading;

    using Common;
    using Common.DisplayAreaHandling;
    using Common.EyeTracking;
    using Common.Feedback;
    using Common.Selection;
    using Common.Settings;

    using StateMachine;

    using ZalreRia.SharedComponents.DisplayAreaHandling;
    using ZalreRia.SharedComponents.Utilities;

    /// <summary>
    /// Provides access to tobii gaze selection subsystems and acts as an aggregation root for all necessary components
    /// in a tobii gaze selection compatible application.
    /// </summary>
    public interface IKernel
    {
        string IdleWorkflowName { get; }

        IEnumerable<string> AvailableWorkflows { get; }

        Dispatcher MainDispatcher { get; }

        ISettingsStore SettingsStore { get; }

        ICoordinateProvider CoordinateProvider { get; }

        IDateTimeProvider DateTimeProvider { get; }

        ITriggerLocator TriggerLocator { get; }

        INotifyWorkflowChanged WorkflowChangeNotifier { get; }

        IGazeDataProvider GazeDataProvider { get; }

        IDisplayPlaneProvider DisplayPlaneProvider { get; }

        IDisplayAreaProvider DisplayAreaProvider { get; }

        IEyeTrackedScreenProvider EyeTrackedScreenProvider { get; }

        IActivationFeedbackProvider ActivationFeedbackProvider { get; }

        IRegionInteractionUiAccessPoint RegionInteractionUiAccessPoint { get; }

        bool TrySetWorkflow(string workflowName);

        void ExecuteWorkflow();

        void SetDefaultWorkflow();
    }
}
