/*
 * Mouse action that double-clicks at a point: MouseCommand moves the cursor to the target, blocks
 * the calling thread for 100 ms, then sends two left clicks.
 */
using System.Threading;
using System.Windows.Input;
using ZalreRia.SharedComponents.DisplayAreaHandling;

namespace Tobii.GazeSelection.Tasks.MouseClicks {
    public class DoubleClick : MousePointActionBase {
        public DoubleClick(IUserInteraction userInteraction)
            : base(userInteraction) {
        }

        public DoubleClick(IUserInteraction userInteraction, bool moveCursorContinuously)
            : base(userInteraction, moveCursorContinuously) {
        }

        protected override void MouseCommand(DiuPoint targetPoint) {
            UserInteraction.SetPosition(targetPoint);

            Thread.Sleep(100);
            UserInteraction.Click(MouseButton.Left);
            // The second Click follows the first with no sleep between them, so the pair forms the
            // double click.
            UserInteraction.Click(MouseButton.Left);
        }
    }
}
