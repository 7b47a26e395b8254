using System.ComponentModel.Composition;
using Tobii.GazeSelection.StateMachine;

namespace Tobii.GazeSelection.Tasks.MouseClicks.Exports {
    /// <summary>
    /// Releases the left button at the selected point (the drop of a sticky drag). Also exported
    /// under the contract the drop step imports to release the button when the drag is left.
    /// </summary>
    [Export(typeof(IPartialWorkflow))]
    [Export("ReleaseLeftMouseButton", typeof(IPartialWorkflow))]
    [ExportMetadata("Id", "LeftReleaseAction")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class LeftReleaseAction : PointActionPartial {
        [ImportingConstructor]
        public LeftReleaseAction()
            : this(new UserInteraction()) {
        }

        public LeftReleaseAction(IUserInteraction userInteraction)
            : base(new LeftRelease(userInteraction)) {
        }
    }
}
