/*
 * Internal IUserInteraction that forwards each method to a DynamicUserInteractionSelector it
 * creates in its constructor, so callers get that selector's behaviour through the interface.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Tobii.GazeSelection.Tasks.MouseClicks.MouseCursorTypes;
using ZalreRia.SharedComponents.DisplayAreaHandling;

namespace Tobii.GazeSelection.Tasks.MouseClicks {
    internal class UserInteraction : IUserInteraction {
        private readonly IUserInteraction _userInteraction;
        private bool _isScrollMode;

        public UserInteraction() {
            _userInteraction = new DynamicUserInteractionSelector();
        }

        /// <summary>
        /// The getter returns the locally stored value, not the inner selector's; the setter writes
        /// both, so the two stay equal only while all changes go through this property.
        /// </summary>
        public bool IsScrollMode {
            get { return _isScrollMode; }
            set {
                _isScrollMode = value;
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

        /// <summary>
        /// delta and horizontal are passed through unchanged; whatever they mean is decided by the
        /// selector.
        /// </summary>
        public void Scroll(DiuPoint startScrollPoint, int delta, bool horizontal) {
            _userInteraction.Scroll(startScrollPoint, delta, horizontal);
        }

        public Type GetUserInteractionTypeFromPoint(DiuPoint point)
        {
            return _userInteraction.GetUserInteractionTypeFromPoint(point);
        }
    }
}
