using System;
using System.Windows.Input;
using ZalreRia.SharedComponents.DisplayAreaHandling;

namespace Tobii.GazeSelection.Tasks.MouseClicks.UserInteractionTypes {
    /// <summary>
    /// For windows that mishandle fractions of a wheel notch: scroll deltas are summed and passed on
    /// only as whole notches (WHEEL_DELTA, 120). Everything else goes straight to the wrapped
    /// interaction.
    /// </summary>
    public class DiscreteScrollerWrapper : IUserInteraction {
        private const int WheelDelta = 120;

        private readonly IUserInteraction _userInteraction;
        private int _pendingDelta;

        public DiscreteScrollerWrapper(IUserInteraction userInteraction) {
            _userInteraction = userInteraction;
        }

        public bool IsScrollMode {
            get { return _userInteraction.IsScrollMode; }
            set {
                // A new scroll starts without the remainder of the last one.
                _pendingDelta = 0;
                _userInteraction.IsScrollMode = value;
            }
        }

        public void SetPosition(DiuPoint targetPoint) {
            _userInteraction.SetPosition(targetPoint);
        }

        public void Click(MouseButton button) {
            _userInteraction.Click(button);
        }

        public void Press(MouseButton button) {
            _userInteraction.Press(button);
        }

        public void Release(MouseButton button) {
            _userInteraction.Release(button);
        }

        public void Scroll(DiuPoint startScrollPoint, int delta, bool horizontal) {
            _pendingDelta += delta;
            while (Math.Abs(_pendingDelta) >= WheelDelta) {
                int notch = Math.Sign(_pendingDelta) * WheelDelta;
                _userInteraction.Scroll(startScrollPoint, notch, horizontal);
                _pendingDelta -= notch;
            }
        }

        public Type GetUserInteractionTypeFromPoint(DiuPoint point) {
            return GetType();
        }
    }
}
