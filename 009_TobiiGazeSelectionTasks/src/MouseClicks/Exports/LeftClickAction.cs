using System.ComponentModel.Composition;
using Tobii.GazeSelection.StateMachine;

namespace Tobii.GazeSelection.Tasks.MouseClicks.Exports {
    /// <summary>
    /// Left click at the selected point.
    /// </summary>
    [Export(typeof(IPartialWorkflow))]
    [ExportMetadata("Id", "LeftClickAction")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class LeftClickAction : PointActionPartial {
        [ImportingConstructor]
        public LeftClickAction()
            : this(new UserInteraction()) {
        }

        public LeftClickAction(IUserInteraction userInteraction)
            : base(new LeftClick(userInteraction)) {
        }
    }
}
