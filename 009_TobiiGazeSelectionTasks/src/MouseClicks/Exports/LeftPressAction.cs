using System.ComponentModel.Composition;
using Tobii.GazeSelection.StateMachine;

namespace Tobii.GazeSelection.Tasks.MouseClicks.Exports {
    /// <summary>
    /// Presses the left button at the selected point (the start of a sticky drag); the cursor stays hidden for the drag that follows.
    /// </summary>
    [Export(typeof(IPartialWorkflow))]
    [ExportMetadata("Id", "LeftPressAction")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class LeftPressAction : PointActionPartial {
        [ImportingConstructor]
        public LeftPressAction()
            : this(new UserInteraction()) {
        }

        public LeftPressAction(IUserInteraction userInteraction)
            : base(new LeftPress(userInteraction, true)) {
        }
    }
}
