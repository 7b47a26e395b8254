/*
 * Creates three desktop gaze-area triggers over the same settings, display area and coordinate
 * source, and exports each to MEF as an ITrigger with its own Id. They differ only in the buffer
 * strip beside the taskbar: none, a fixed 100-unit strip, or one as wide as the taskbar.
 */
using System.ComponentModel.Composition;
using Tobii.GazeSelection.Common.DisplayAreaHandling;
using Tobii.GazeSelection.Common.Selection;
using Tobii.GazeSelection.Common.Settings;
using Tobii.GazeSelection.StateMachine;

namespace Tobii.GazeSelection.InputMethods.Triggers
{
    public class DesktopGazeAreaTriggerExports
    {
        [ImportingConstructor]
        public DesktopGazeAreaTriggerExports(ISettingsStore settingsStore, IDisplayAreaProvider displayAreaProvider, ICoordinateProvider coordinateProvider)
        {
            DesktopGazeAreaTrigger = new DesktopGazeAreaTrigger(settingsStore, displayAreaProvider, coordinateProvider);
            // The int overload selects a fixed buffer, and 100 is in the same units as the display
            // area's DiuSize.
            DesktopGazeAreaWithFixedOffsetTrigger = new DesktopGazeAreaTrigger(settingsStore, displayAreaProvider, coordinateProvider, 100);
            // Passing true selects the bool overload, so the buffer follows the TaskbarWidth
            // setting whenever it changes.
            DesktopGazeAreaWithTaskbarWidthOffsetTrigger = new DesktopGazeAreaTrigger(settingsStore, displayAreaProvider, coordinateProvider, true);
        }

        [Export(typeof(ITrigger))]
        [ExportMetadata("Id", "DesktopGazeAreaTrigger")] 
        public ITrigger DesktopGazeAreaTrigger { get; private set; } 

        [Export(typeof(ITrigger))]
        [ExportMetadata("Id", "DesktopGazeAreaWithFixedOffsetTrigger")] 
        public ITrigger DesktopGazeAreaWithFixedOffsetTrigger { get; private set; } 

        [Export(typeof(ITrigger))]
        [ExportMetadata("Id", "DesktopGazeAreaWithTaskbarWidthOffsetTrigger")] 
        public ITrigger DesktopGazeAreaWithTaskbarWidthOffsetTrigger { get; private set; } 
    }
}
