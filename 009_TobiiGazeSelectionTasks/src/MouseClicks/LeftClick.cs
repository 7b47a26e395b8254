/*
 * Mouse action for a single left click: MouseCommand moves the cursor to the target, blocks the
 * calling thread for 100 ms, then clicks the left button once at that position.
 */
using System.Windows.Input;
using System.Threading;
using ZalreRia.SharedComponents.DisplayAreaHandling;

namespace Tobii.GazeSelection.Tasks.MouseClicks {
    public class LeftClick : MousePointActionBase {
        public LeftClick(IUserInteraction userInteraction)
            : base(userInteraction) {
        }

        public LeftClick(IUserInteraction userInteraction, bool moveCursorContinuously)
            : base(userInteraction, moveCursorContinuously) {
        }

        protected override void MouseCommand(DiuPoint targetPoint) {
            UserInteraction.SetPosition(targetPoint);

            Thread.Sleep(100);
            UserInteraction.Click(MouseButton.Left);
        }
    }
}
