using System.ComponentModel.Composition;
using Tobii.GazeSelection.StateMachine;

namespace Tobii.GazeSelection.Tasks.MouseClicks.Exports {
    /// <summary>
    /// Right click at the selected point.
    /// </summary>
    [Export(typeof(IPartialWorkflow))]
    [ExportMetadata("Id", "RightClickAction")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class RightClickAction : PointActionPartial {
        [ImportingConstructor]
        public RightClickAction()
            : this(new UserInteraction()) {
        }

        public RightClickAction(IUserInteraction userInteraction)
            : base(new RightClick(userInteraction)) {
        }
    }
}
