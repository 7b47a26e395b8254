namespace Tobii.GazeSelection.SelectionMethods.Zoom.Exports
{
    using System.ComponentModel.Composition;

    using Common;
    using Common.DisplayAreaHandling;
    using Common.Selection;
    using Common.Settings;
    using Models;
    using StateMachine;

    /// <summary>This partial implements a high-precision region zoom workflow with an extra confirmation step.</summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export(typeof(IPartialWorkflow))]
    [ExportMetadata("Id", "HighPrecisionDualZoomWithConfirmationPartial")]
    public class HighPrecisionDualZoomWithConfirmationPartial : HighPrecisionTwoPointZoomPartial
    {
        /// <summary>Initializes a new instance of the <see cref="HighPrecisionDualZoomWithConfirmationPartial"/> class.</summary>
        /// <param name="zoomSelectionMethod">The zoom-capable selection method to use.</param>
        /// <param name="coordinateProvider">Provides eye gaze coordinates.</param>
        /// <param name="settingsStore">The settings store used to locate timing and tolerance settings.</param>
        /// <param name="areaProvider">Provides Display area information.</param>
        /// <param name="triggerLocator">Service to locate triggers.</param>
        /// <param name="workflowChangeNotifier">State machine notifier for workflow changes.</param> 
        [ImportingConstructor]
        public HighPrecisionDualZoomWithConfirmationPartial(
            [Import("HighPrecisionZoomSelectionMethodWithConfirmation")] ZoomSelectionMethod zoomSelectionMethod,
            ICoordinateProvider coordinateProvider,
            ISettingsStore settingsStore,
            IDisplayAreaProvider areaProvider,
            ITriggerLocator triggerLocator,
            INotifyWorkflowChanged workflowChangeNotifier)
            : base(zoomSelectionMethod, coordinateProvider, settingsStore, areaProvider, triggerLocator, workflowChangeNotifier)
        {
        }
    }
}
