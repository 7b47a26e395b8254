/*
 * Counterpart of LeftPress: MouseCommand moves the cursor to the target, blocks for 100 ms, then
 * releases the left button there, sending no press of its own.
 */
using System.Windows.Input;
using System.Threading;
using ZalreRia.SharedComponents.DisplayAreaHandling;

namespace Tobii.GazeSelection.Tasks.MouseClicks {
    public class LeftRelease : MousePointActionBase {
        public LeftRelease(IUserInteraction userInteraction)
            : base(userInteraction) {
        }

        public LeftRelease(IUserInteraction userInteraction, bool moveCursorContinuously)
            : base(userInteraction, moveCursorContinuously) {
        }

        protected override void MouseCommand(DiuPoint targetPoint) {
            UserInteraction.SetPosition(targetPoint);

            Thread.Sleep(100);
            UserInteraction.Release(MouseButton.Left);
        }
    }
}
