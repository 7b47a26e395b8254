using System.ComponentModel.Composition;
using Tobii.GazeSelection.StateMachine;

namespace Tobii.GazeSelection.Tasks.MouseClicks.Exports {
    /// <summary>
    /// Puts the cursor at the selected point.
    /// </summary>
    [Export(typeof(IPartialWorkflow))]
    [ExportMetadata("Id", "MoveCursorAction")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class MoveCursorAction : PointActionPartial {
        [ImportingConstructor]
        public MoveCursorAction()
            : this(new UserInteraction()) {
        }

        public MoveCursorAction(IUserInteraction userInteraction)
            : base(new MoveCursor(userInteraction)) {
        }
    }
}
