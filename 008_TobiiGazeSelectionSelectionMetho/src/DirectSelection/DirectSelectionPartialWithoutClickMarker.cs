/*
 * Registers, under its own MEF id, a direct selection step that behaves like the standard one but
 * passes a null click marker, so no marker is shown after a selection. The number of points
 * averaged still comes from the WeightOfStartPoint setting.
 */
using System.ComponentModel.Composition;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.Settings;
using Tobii.GazeSelection.Common.Selection;
using Tobii.GazeSelection.StateMachine;

namespace Tobii.GazeSelection.SelectionMethods.DirectSelection
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export(typeof(IPartialWorkflow))]
    [ExportMetadata("Id", "DirectSelectionPartialWithoutClickMarker")]
    public class DirectSelectionPartialWithoutClickMarker : DirectSelectionPartial
    {
        /// <summary>
        /// The cast on null is what selects the constructor taking an IClickMarker rather than the
        /// one taking a settings store.
        /// </summary>
        [ImportingConstructor]
        public DirectSelectionPartialWithoutClickMarker(ISettingsStore settingsStore, ICoordinateProvider coordinateProvider, ITriggerLocator triggerLocator)
            : base(triggerLocator, new DirectSelectionMethod(coordinateProvider, (SelectionMethods.ClickMarker.IClickMarker)null) { PointsToAverage = settingsStore.GetValueOrDefault<int>(GazeSelectionSettings.WeightOfStartPoint) })
        {
            
        }
    }
}
