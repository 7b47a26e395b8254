using System.ComponentModel.Composition;
using Tobii.GazeSelection.StateMachine;

namespace Tobii.GazeSelection.Tasks.MouseClicks.Exports {
    /// <summary>
    /// Drags from the first selected point to the second.
    /// </summary>
    [Export(typeof(IPartialWorkflow))]
    [ExportMetadata("Id", "DragDropAction")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class DragDropAction : DragDropPartialWorkflow {
        [ImportingConstructor]
        public DragDropAction()
            : this(new UserInteraction()) {
        }

        public DragDropAction(IUserInteraction userInteraction)
            : base(userInteraction) {
        }
    }
}
