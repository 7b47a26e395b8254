namespace Tobii.GazeSelection.SelectionMethods.Zoom.Exports
{
    using System.ComponentModel.Composition;

    using Common;
    using Common.DisplayAreaHandling;
    using Common.Settings;
    using Common.Selection;
    using Common.Triggers;
    using ZalreRia.SharedComponents.DisplayAreaHandling;
    using Models;
    using StateMachine;

    /// <summary>
    /// This partial implements a high precision region zoom workflow. It overwrites configured
    /// region zoom (faster, less precise).
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export(typeof(IPartialWorkflow))]
    [ExportMetadata("Id", "HighPrecisionDualZoomPartial")]
    public class HighPrecisionTwoPointZoomPartial : DualZoomPartialBase
    {
        /// <summary>Initializes a new instance of the <see cref="HighPrecisionTwoPointZoomPartial"/> class.</summary>
        /// <param name="zoomSelectionMethod">The zoom-capable selection method to use.</param>
        /// <param name="coordinateProvider">Provides eye gaze coordinates.</param>
        /// <param name="settingsStore">The settings store used to locate timing and tolerance settings.</param>
        /// <param name="areaProvider">Provides Display area information.</param>
        /// <param name="triggerLocator">Service to locate triggers.</param>
        /// <param name="workflowChangeNotifier">State machine notifier for workflow changes.</param> 
        [ImportingConstructor]
        public HighPrecisionTwoPointZoomPartial(
            [Import("HighPrecisionZoomSelectionMethod")] ZoomSelectionMethod zoomSelectionMethod,
            ICoordinateProvider coordinateProvider,
            ISettingsStore settingsStore,
            IDisplayAreaProvider areaProvider,
            ITriggerLocator triggerLocator,
            INotifyWorkflowChanged workflowChangeNotifier)
            : base(
                startTrigger: triggerLocator.Locate(TriggerType.EndTrigger),
                stopTrigger: triggerLocator.Locate(TriggerType.EndTimer),
                applicationShutdownTrigger: triggerLocator.Locate(TriggerType.GazeOutsideDesktopTrigger),
                starvationTrigger: triggerLocator.Locate(TriggerType.CoordinateStarvationTrigger),
                zoomSelectionMethod: zoomSelectionMethod,
                coordinateProvider: coordinateProvider,
                settingsStore: settingsStore,
                areaProvider: areaProvider,
                workflowChangeNotifier: workflowChangeNotifier)
        {
        }
    }
}
