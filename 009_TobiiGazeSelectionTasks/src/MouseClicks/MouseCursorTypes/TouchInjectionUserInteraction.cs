using System;
using System.Windows.Input;
using Tobii.GazeSelection.Tasks.MouseClicks.UserInteractionTypes;
using Tobii.GazeSelection.Tasks.Touch;
using ZalreRia.SharedComponents.DisplayAreaHandling;

namespace Tobii.GazeSelection.Tasks.MouseClicks.MouseCursorTypes {
    /// <summary>
    /// Scrolls by panning an injected touch contact, for windows that scroll smoothly by touch only.
    /// The contact goes down at the scroll point on the first scroll step, moves with each step
    /// (a positive delta pulls the content down or right, as the wheel does) and lifts when scroll
    /// mode ends. Pointer moves and clicks are sent as mouse input.
    /// </summary>
    public class TouchInjectionUserInteraction : IUserInteraction {
        private const uint ContactIdentifier = 0;

        /// <summary>
        /// Pixels of finger travel per wheel notch (120).
        /// </summary>
        private const double PixelsPerWheelDelta = 40.0 / 120.0;

        /// <summary>
        /// A pan longer than this lifts and starts again at the scroll point, so the contact stays
        /// inside the scrolled window.
        /// </summary>
        private const int MaxPanLength = 200;

        private readonly IUserInteraction _mouse = new SendInputUserInteraction();
        private bool _isScrollMode;
        private bool _isDown;
        private PixelPoint _startPoint;
        private double _offset;

        public bool IsScrollMode {
            get { return _isScrollMode; }
            set {
                _isScrollMode = value;
                if (!value) {
                    Lift();
                }
            }
        }

        public void SetPosition(DiuPoint targetPoint) {
            _mouse.SetPosition(targetPoint);
        }

        public void Click(MouseButton button) {
            _mouse.Click(button);
        }

        public void Press(MouseButton button) {
            _mouse.Press(button);
        }

        public void Release(MouseButton button) {
            _mouse.Release(button);
        }

        public virtual void Scroll(DiuPoint startScrollPoint, int delta, bool horizontal) {
            if (!_isDown || Math.Abs(_offset) > MaxPanLength) {
                Lift();
                _startPoint = startScrollPoint.ToPixelPoint();
                _offset = 0;
                _isDown = TouchInjector.Down(ContactIdentifier, _startPoint);
            }

            _offset += delta * PixelsPerWheelDelta;
            TouchInjector.Update(ContactIdentifier, horizontal
                ? new PixelPoint(_startPoint.X + (int)_offset, _startPoint.Y)
                : new PixelPoint(_startPoint.X, _startPoint.Y + (int)_offset));
        }

        public Type GetUserInteractionTypeFromPoint(DiuPoint point) {
            return GetType();
        }

        private void Lift() {
            if (_isDown) {
                TouchInjector.Up(ContactIdentifier, _startPoint);
                _isDown = false;
            }
        }
    }
}
