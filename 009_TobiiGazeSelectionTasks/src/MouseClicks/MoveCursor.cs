/*
 * Mouse action that only moves the cursor: MouseCommand sets the position to the target and then
 * restores the default cursor through the inherited transparent cursor, with no button events and
 * no delay.
 */
using Tobii.GazeSelection.Common.Mouse;
using ZalreRia.SharedComponents.DisplayAreaHandling;

namespace Tobii.GazeSelection.Tasks.MouseClicks {
    public class MoveCursor : MousePointActionBase {
        public MoveCursor(IUserInteraction userInteraction) : base(userInteraction) {
        }

        public MoveCursor(IUserInteraction userInteraction, bool moveCursorContinuously)
            : base(userInteraction, moveCursorContinuously) {
        }

        protected override void MouseCommand( DiuPoint targetPoint ) {
            UserInteraction.SetPosition( targetPoint );

            // set cursor to normal after move
            TransparentCursor.RestoreDefaultCursor();
        }
    }
}
