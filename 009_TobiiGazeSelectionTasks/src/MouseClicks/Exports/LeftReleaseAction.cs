using System.ComponentModel.Composition;
using Tobii.GazeSelection.StateMachine;

namespace Tobii.GazeSelection.Tasks.MouseClicks.Exports {
    /// <summary>
    /// Releases the left button at the selected point (the drop of a sticky drag).
    /// </summary>
    [Export(typeof(IPartialWorkflow))]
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
