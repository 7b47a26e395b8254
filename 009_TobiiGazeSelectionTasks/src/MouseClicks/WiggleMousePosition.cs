/*
 * Mouse action that nudges the real cursor back and forth by one pixel instead of moving it to a
 * target. BeforeMouseCommand shows a fake cursor unless a transparent cursor is already set.
 * MouseCommand performs the wiggle through its own SendInput-based interaction rather than the
 * injected one. AfterMouseCommand hides the fake cursor only if it was shown.
 */
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.Mouse;
using ZalreRia.SharedComponents.DisplayAreaHandling;

namespace Tobii.GazeSelection.Tasks.MouseClicks {
    public class WiggleMousePosition : MousePointActionBase {
        
        private readonly UserInteractionTypes.SendInputUserInteraction _sendInputUserInteraction = 
                                                new UserInteractionTypes.SendInputUserInteraction();
        /// <summary>
        /// Set in BeforeMouseCommand and read in AfterMouseCommand, so those two calls must come in
        /// pairs on one instance.
        /// </summary>
        private bool _isTransparentCursorSet;

        public WiggleMousePosition(IUserInteraction userInteraction) 
            : base(userInteraction) {
        }
        
        /// <summary>
        /// targetPoint is ignored: 25 iterations of 1 px right and back, 1 ms after each move, give
        /// 50 moves and at least 50 ms.
        /// </summary>
        protected override void MouseCommand( DiuPoint targetPoint ) {
            WiggleMouse(1, 0, 1, 25);
        }

        protected override void BeforeMouseCommand() {
            base.BeforeMouseCommand();
            // Fully qualified so it names the static IsSet of the TransparentCursor type and not
            // the inherited TransparentCursor property.
            _isTransparentCursorSet = Tobii.GazeSelection.Common.Mouse.TransparentCursor.IsSet;
            if (!_isTransparentCursorSet)
            {
                FakeCursor.Instance.ShowFakeCursor();
            }
        }

        protected override void AfterMouseCommand() {
            base.AfterMouseCommand();
            if (!_isTransparentCursorSet)
            {
                FakeCursor.Instance.HideFakeCursor(true);
            }
        }

        /// <summary>
        /// Each half re-reads the actual cursor position, so the wiggle is relative to wherever the
        /// cursor is at that moment; offsets are in pixels and are converted to DIU only for
        /// SetPosition.
        /// </summary>
        private void WiggleMouse(int xOffset, int yOffset, int sleepBetweenMoves, int iterations)  {
            for (var i = 0; i < iterations; i++) {
                //Move a bit right relative from current position...
                var pixelPoint = CursorUtils.CurrentCursorPosition();
                var movePoint = new PixelPoint(pixelPoint.X + xOffset, pixelPoint.Y + yOffset);
                _sendInputUserInteraction.SetPosition(movePoint.ToDiuPoint());                
                System.Threading.Thread.Sleep(sleepBetweenMoves);
                //... and then move it back to where it came from
                pixelPoint = CursorUtils.CurrentCursorPosition();
                movePoint = new PixelPoint(pixelPoint.X - xOffset, pixelPoint.Y - yOffset);
                _sendInputUserInteraction.SetPosition(movePoint.ToDiuPoint());
                System.Threading.Thread.Sleep(sleepBetweenMoves);
            }

        }
    }
}
