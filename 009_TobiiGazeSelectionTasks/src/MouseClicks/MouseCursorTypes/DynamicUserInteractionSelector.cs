using System;
using System.Linq;
using System.Windows.Input;
using Tobii.GazeSelection.Common.Win8;
using Tobii.GazeSelection.Tasks.MouseClicks.MouseCursorTypes.ScrollMethodSettings;
using Tobii.GazeSelection.Tasks.MouseClicks.UserInteractionTypes;
using Tobii.GazeSelection.Tasks.Scroll;
using Tobii.GazeSelection.Tasks.Touch;
using ZalreRia.SharedComponents.DisplayAreaHandling;

namespace Tobii.GazeSelection.Tasks.MouseClicks.MouseCursorTypes {
    /// <summary>
    /// Moves and clicks through SendInput. Scrolling goes through the interaction that a scroll
    /// override names for the window under the scroll point (by process, window class and screen
    /// mode), else through SendInput. The choice is made when scroll mode starts and kept until it
    /// ends.
    /// </summary>
    public class DynamicUserInteractionSelector : IUserInteraction {
        private readonly IUserInteraction _defaultUserInteraction = new SendInputUserInteraction();
        private readonly IDesktopWindowManager _desktopWindowManager = new DesktopWindowManager();
        private readonly Lazy<ScrollOverrideSettings> _scrollOverrideSettings =
            new Lazy<ScrollOverrideSettings>(() => new ScrollOverrideSettings(TouchInjector.IsAvailable));

        private IUserInteraction _scrollUserInteraction;
        private bool _isScrollMode;

        public bool IsScrollMode {
            get { return _isScrollMode; }
            set {
                _isScrollMode = value;
                if (_scrollUserInteraction != null) {
                    _scrollUserInteraction.IsScrollMode = value;
                }

                if (!value) {
                    _scrollUserInteraction = null;
                }
            }
        }

        public void SetPosition(DiuPoint targetPoint) {
            _defaultUserInteraction.SetPosition(targetPoint);
        }

        public void Click(MouseButton button) {
            _defaultUserInteraction.Click(button);
        }

        public void Press(MouseButton button) {
            _defaultUserInteraction.Press(button);
        }

        public void Release(MouseButton button) {
            _defaultUserInteraction.Release(button);
        }

        public void Scroll(DiuPoint startScrollPoint, int delta, bool horizontal) {
            if (_scrollUserInteraction == null) {
                _scrollUserInteraction = SelectUserInteraction(startScrollPoint);
                _scrollUserInteraction.IsScrollMode = _isScrollMode;
            }

            _scrollUserInteraction.Scroll(startScrollPoint, delta, horizontal);
        }

        public Type GetUserInteractionTypeFromPoint(DiuPoint point) {
            return SelectUserInteraction(point).GetUserInteractionTypeFromPoint(point);
        }

        private IUserInteraction SelectUserInteraction(DiuPoint point) {
            IntPtr window;
            try {
                window = _desktopWindowManager.GetWindowFromPoint(point);
            }
            catch (NativeWindowException) {
                return _defaultUserInteraction;
            }

            string processName = _desktopWindowManager.GetProcessNameFromWindow(window);
            string className = _desktopWindowManager.GetClassNameFromWindow(window);
            MonitorMode mode = MetroHelper.Instance.GetMonitorMode(_desktopWindowManager.GetWindowBounds(window).ToRect());

            ScrollOverride match = _scrollOverrideSettings.Value.Overrides.FirstOrDefault(o =>
                o.Provider != null &&
                o.Mode == mode &&
                string.Equals(o.ProcName, processName, StringComparison.OrdinalIgnoreCase) &&
                string.Equals(o.ClassName, className, StringComparison.OrdinalIgnoreCase));

            return match != null ? match.Provider.UserInteraction : _defaultUserInteraction;
        }
    }
}
