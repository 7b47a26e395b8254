using System.ComponentModel.Composition;
using Tobii.GazeSelection.StateMachine;

namespace Tobii.GazeSelection.Tasks.MouseClicks.Exports {
    /// <summary>
    /// Double click at the selected point.
    /// </summary>
    [Export(typeof(IPartialWorkflow))]
    [ExportMetadata("Id", "DoubleClickAction")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class DoubleClickAction : PointActionPartial {
        [ImportingConstructor]
        public DoubleClickAction()
            : this(new UserInteraction()) {
        }

        public DoubleClickAction(IUserInteraction userInteraction)
            : base(new DoubleClick(userInteraction)) {
        }
    }
}
