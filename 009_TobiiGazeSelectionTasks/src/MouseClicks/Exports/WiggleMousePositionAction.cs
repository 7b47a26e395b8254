using System.ComponentModel.Composition;
using Tobii.GazeSelection.StateMachine;

namespace Tobii.GazeSelection.Tasks.MouseClicks.Exports {
    /// <summary>
    /// Jiggles the cursor in place before a selection, so the window under it reacts to hover.
    /// </summary>
    [Export(typeof(IPartialWorkflow))]
    [ExportMetadata("Id", "WiggleMousePositionAction")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class WiggleMousePositionAction : PointActionPartial {
        [ImportingConstructor]
        public WiggleMousePositionAction()
            : this(new UserInteraction()) {
        }

        public WiggleMousePositionAction(IUserInteraction userInteraction)
            : base(new WiggleMousePosition(userInteraction)) {
        }
    }
}
