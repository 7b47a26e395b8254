/*
 * An exported variant of the show-keyboard fragment that asks the base to auto-position the
 * keyboard. StartTyping then picks top or bottom docking from the cursor position.
 */
using System.ComponentModel.Composition;

namespace Tobii.GazeSelection.Keyboard
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(StateMachine.IPartialWorkflow))]
    [ExportMetadata("Id", "ShowGazeKeyboardAutoPositionPartial")]
    public class GazeKeyboardAutoPositionPartialWorkflow : GazeKeyboardPartialWorkflow
    {
        [ImportingConstructor]
        public GazeKeyboardAutoPositionPartialWorkflow(IGazeType gazeType)
            : base(gazeType, true)
        {
        }
    }
}
