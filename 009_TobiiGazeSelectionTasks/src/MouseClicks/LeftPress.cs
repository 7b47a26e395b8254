/*
 * Mouse action that presses the left button and leaves it down: MouseCommand moves to the target,
 * waits 100 ms, then sends only the press, so a later release such as LeftRelease must end the
 * hold.
 */
using System.Threading;
using System.Windows.Input;
using ZalreRia.SharedComponents.DisplayAreaHandling;

namespace Tobii.GazeSelection.Tasks.MouseClicks {
    public class LeftPress : MousePointActionBase {
        public LeftPress(IUserInteraction userInteraction)
            : base(userInteraction) {
        }

        public LeftPress(IUserInteraction userInteraction, bool moveCursorContinuously)
            : base(userInteraction, moveCursorContinuously) {
        }

        protected override void MouseCommand(DiuPoint targetPoint) {
            UserInteraction.SetPosition(targetPoint);

            Thread.Sleep(100);
            UserInteraction.Press(MouseButton.Left);
        }
    }
}
