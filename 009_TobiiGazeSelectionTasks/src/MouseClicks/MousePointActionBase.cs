using System;
using Tobii.GazeSelection.Common.Tasks;
using ZalreRia.SharedComponents.DisplayAreaHandling;
using ZalreRia.SharedComponents.Logging;

namespace Tobii.GazeSelection.Tasks.MouseClicks {
    /// <summary>
    /// A mouse action performed at a point. The cursor is hidden during the command when the
    /// hide-cursor setting is on; with moveCursorContinuously it stays hidden afterwards, so a
    /// following move (as in a drag) does not show it in between.
    /// </summary>
    public abstract class MousePointActionBase : MouseActionBase, IPointAction {
        private readonly bool _moveCursorContinuously;

        protected MousePointActionBase(IUserInteraction userInteraction)
            : this(userInteraction, false) {
        }

        protected MousePointActionBase(IUserInteraction userInteraction, bool moveCursorContinuously)
            : base(userInteraction) {
            _moveCursorContinuously = moveCursorContinuously;
        }

        public void Perform(DiuPoint targetPoint) {
            try {
                BeforeMouseCommand();
                MouseCommand(targetPoint);
                AfterMouseCommand();
            }
            catch (Exception ex) {
                Log.Error("Mouse action " + GetType().Name + " failed.", ex);
                OnPerformingAborted(new PerformingAbortedEventArgs());
                return;
            }

            OnPerformingDone(new PerformingDoneEventArgs(targetPoint));
        }

        protected abstract void MouseCommand(DiuPoint targetPoint);

        protected virtual void BeforeMouseCommand() {
            if (ShouldHideCursor) {
                TransparentCursor.OverrideDefaultCursor();
            }
        }

        protected virtual void AfterMouseCommand() {
            if (ShouldHideCursor && !_moveCursorContinuously) {
                TransparentCursor.RestoreDefaultCursor();
            }
        }
    }
}
