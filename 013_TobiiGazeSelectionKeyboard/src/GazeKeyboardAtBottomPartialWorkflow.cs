/*
 * An exported variant of the show-keyboard fragment that passes Bottom to the base as the initial
 * dock side. Entering its start state therefore sets the dock side and then starts typing without
 * auto-positioning.
 */
using System.ComponentModel.Composition;
using Tobii.GazeSelection.Common.Settings;
using Tobii.GazeSelection.StateMachine;

namespace Tobii.GazeSelection.Keyboard
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(IPartialWorkflow))]
    [ExportMetadata("Id", "ShowGazeKeyboardAtBottomPartial")]
    public class GazeKeyboardAtBottomPartialWorkflow : GazeKeyboardPartialWorkflow
    {
        [ImportingConstructor]
        public GazeKeyboardAtBottomPartialWorkflow(IGazeType gazeType)
            : base(gazeType, Common.KeyboardDockSide.Bottom)
        {
        }
    }
}
