/*
 * Holds shared mouse-emulation state. Some values are stored locally: mouse control enabled, click
 * button, click method, ongoing operation and magnifier. Others pass straight through to the
 * server facade, including their change events. Local setters notify only when the value actually
 * changes; they raise the specific event and then PropertyChanged. Several server-side changes
 * reset the ongoing operation to None. Every ongoing-operation or magnifier change republishes the
 * region-selection block to the server. The magnifier flag is loaded per profile and written back
 * on a profile switch and on Dispose.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;
using Tobii.QuavaRia.Common;
using Tobii.QuavaRia.Common.Analytics;
using Tobii.QuavaRia.Common.Data;
using Tobii.QuavaRia.Common.Settings;
using Tobii.QuavaRia.Utilities;
using WindowsControlMode = Tobii.QuavaRia.Common.Settings.WindowsControlMode;

namespace Tobii.QuavaRia.WindowsControl
{
    public class WindowsControlStateMachine : INotifyPropertyChanged, System.IDisposable
    {
        private readonly IServerFacade _server;

        /// <summary>
        /// Profile the magnifier flag is loaded from and saved to. It changes only in
        /// OnUserProfileSwitched, after the old value has been saved.
        /// </summary>
        private string _currentUserProfileName;

        /// <summary>
        /// IsMouseControlEnabled is true when the user has activated Windows Control, and Windows Control mode is Mouse.
        /// </summary>
        private bool _isMouseControlEnabled;

        /// <summary>
        /// Current <see cref="System.Windows.Input.MouseButton" /> to be sent to the operating system
        /// on the next mouse click event.
        /// </summary>
        private MouseButton _currentClickButton;

        /// <summary>
        /// Current <see cref="Tobii.QuavaRia.Common.ClickMethod" /> to be used with mouse control. It
        /// starts on a single click with the left button, the default button.
        /// </summary>
        private ClickMethod _currentClickMethod = ClickMethod.Single;

        /// <summary>
        /// Current ongoing operation state. It is mutually exclusive.
        /// </summary>
        private WindowsControlOperations _ongoingOperation;

        /// <summary>
        /// Persisted per profile in MouseEmulationSettings.MagnifierEnabled.
        /// </summary>
        private bool _isMagnifierEnabled;

        /// <summary>
        /// UpdateIsMouseControlEnabled can move the flag from false to true during construction.
        /// That records a start analytics event, but no outside handler can be attached yet.
        /// RetrieveSettings then loads the magnifier flag through its setter.
        /// </summary>
        public WindowsControlStateMachine(IServerFacade server)
        {
            _server = server;
            _server.IsWindowsControlEnabledChanged += OnIsWindowsControlEnabledChanged;
            _server.CurrentInteractionMethodChanged += OnCurrentInteractionMethodChanged;
            _server.CurrentInteractionModeChanged += OnCurrentInteractionModeChanged;
            _server.IsCurrentlySelectingRegionChanged += OnIsCurrentlySelectingRegionChanged;
            _server.IsWindowsControlInteractionBlockedChanged += OnIsWindowsControlInteractionBlockedChanged;
            _server.CurrentWindowsControlModeChanged += OnCurrentWindowsControlModeChanged;
            _server.UserProfileSwitched += OnUserProfileSwitched;

            _currentUserProfileName = _server.CurrentUserProfileName;

            UpdateIsMouseControlEnabled();
            RetrieveSettings();
        }

        /// <summary>
        /// Unsubscribes from the server, then writes the current magnifier flag back into the
        /// current profile.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            if (disposing)
            {
                _server.CurrentInteractionMethodChanged -= OnCurrentInteractionMethodChanged;
                _server.CurrentInteractionModeChanged -= OnCurrentInteractionModeChanged;
                _server.IsCurrentlySelectingRegionChanged -= OnIsCurrentlySelectingRegionChanged;
                _server.IsWindowsControlInteractionBlockedChanged -= OnIsWindowsControlInteractionBlockedChanged;
                _server.IsWindowsControlEnabledChanged -= OnIsWindowsControlEnabledChanged;
                _server.CurrentWindowsControlModeChanged -= OnCurrentWindowsControlModeChanged;
                _server.UserProfileSwitched -= OnUserProfileSwitched;

                SaveSettings();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// IsMouseControlEnabled is true when the user has activated Windows Control in
        /// Mouse mode.
        /// </summary>
        public bool IsMouseControlEnabled
        {
            get { return _isMouseControlEnabled; }

            private set
            {
                if (_isMouseControlEnabled != value)
                {
                    _isMouseControlEnabled = value;
                    OnIsMouseControlEnabledChanged();
                }
            }
        }

        public event System.EventHandler IsMouseControlEnabledChanged;

        /// <summary>
        /// Order: listeners first, then PropertyChanged. When control is turned off, the operation
        /// is reset to None, which fires OngoingOperationChanged after the enabled-changed
        /// listeners have run. The analytics event is recorded last.
        /// </summary>
        private void OnIsMouseControlEnabledChanged()
        {
            var handler = IsMouseControlEnabledChanged;
            if (handler != null)
            {
                handler(this, System.EventArgs.Empty);
            }

            OnPropertyChanged(this.Property(() => IsMouseControlEnabled));

            if (!IsMouseControlEnabled)
            {
                OngoingOperation = WindowsControlOperations.None;
            }

            // Records a start or stop event, always with the same name entry.
            AnalyticsManager.Instance.Record(
                IsMouseControlEnabled
                    ? AnalyticsEvent.DesktopAccessStarted
                    : AnalyticsEvent.DesktopAccessStopped,
                new Dictionary<string, string>() {{"name", "Mouse Emulation"}});
        }

        public WindowsControlMode CurrentWindowsControlMode
        {
            get { return _server.CurrentWindowsControlMode; }
        }

        /// <summary>
        /// The event accessors attach handlers directly to the server, so the handlers receive
        /// whatever sender the server passes, not this state machine.
        /// </summary>
        public event System.EventHandler CurrentWindowsControlModeChanged
        {
            add { _server.CurrentWindowsControlModeChanged += value; }
            remove { _server.CurrentWindowsControlModeChanged -= value; }
        }

        /// <summary>
        /// A mode change can enable or disable mouse control, because that flag requires the mode
        /// to be Mouse.
        /// </summary>
        private void OnCurrentWindowsControlModeChanged(object sender, System.EventArgs eventArgs)
        {
            UpdateIsMouseControlEnabled();

            OnPropertyChanged(this.Property(() => CurrentWindowsControlMode));
        }

        public bool IsCurrentlySelectingRegion
        {
            get { return _server.IsCurrentlySelectingRegion; }
        }

        public event System.EventHandler IsCurrentlySelectingRegionChanged
        {
            add { _server.IsCurrentlySelectingRegionChanged += value; }
            remove { _server.IsCurrentlySelectingRegionChanged -= value; }
        }

        /// <summary>
        /// Only republishes the property; it changes no local state.
        /// </summary>
        public void OnIsCurrentlySelectingRegionChanged(object sender, System.EventArgs eventArgs)
        {
            OnPropertyChanged(this.Property(() => IsCurrentlySelectingRegion));
        }


        public bool IsWindowsControlInteractionBlocked
        {
            get { return _server.IsWindowsControlInteractionBlocked; }
        }

        public event System.EventHandler IsWindowsControlInteractionBlockedChanged
        {
            add { _server.IsWindowsControlInteractionBlockedChanged += value; }
            remove { _server.IsWindowsControlInteractionBlockedChanged -= value; }
        }

        /// <summary>
        /// Blocking cancels any ongoing operation. Unblocking does not restore it.
        /// </summary>
        private void OnIsWindowsControlInteractionBlockedChanged(object sender, System.EventArgs eventArgs)
        {
            if (IsWindowsControlInteractionBlocked)
            {
                OngoingOperation = WindowsControlOperations.None;
            }

            OnPropertyChanged(this.Property(() => IsWindowsControlInteractionBlocked));
        }

        /// <summary>
        /// The setter writes through to the server. Change notification comes back through the
        /// server's event.
        /// </summary>
        public InteractionMode CurrentInteractionMode
        {
            get { return _server.CurrentInteractionMode; }
            set { _server.CurrentInteractionMode = value; }
        }

        public event System.EventHandler CurrentInteractionModeChanged
        {
            add { _server.CurrentInteractionModeChanged += value; }
            remove { _server.CurrentInteractionModeChanged -= value; }
        }

        /// <summary>
        /// Any mode other than Gaze cancels the ongoing operation.
        /// </summary>
        private void OnCurrentInteractionModeChanged(object sender, System.EventArgs e)
        {
            OnPropertyChanged(this.Property(() => CurrentInteractionMode));

            if (CurrentInteractionMode != InteractionMode.Gaze)
            {
                OngoingOperation = WindowsControlOperations.None;
            }
        }

        public InteractionMethod CurrentInteractionMethod
        {
            get { return _server.CurrentInteractionMethod; }
        }

        public event System.EventHandler CurrentInteractionMethodChanged
        {
            add { _server.CurrentInteractionMethodChanged += value; }
            remove { _server.CurrentInteractionMethodChanged -= value; }
        }

        private void OnCurrentInteractionMethodChanged(object sender, System.EventArgs e)
        {
            OnPropertyChanged(this.Property(() => CurrentInteractionMethod));

            // Any method other than Dwell cancels the ongoing operation.
            if (CurrentInteractionMethod != InteractionMethod.Dwell)
            {
                OngoingOperation = WindowsControlOperations.None;
            }
        }

        /// <summary>
        /// Held only in memory; SaveSettings does not persist it.
        /// </summary>
        public MouseButton CurrentClickButton
        {
            get { return _currentClickButton; }

            set
            {
                if (_currentClickButton != value)
                {
                    _currentClickButton = value;

                    OnCurrentClickButtonChanged();
                }
            }
        }

        public event System.EventHandler CurrentClickButtonChanged;

        private void OnCurrentClickButtonChanged()
        {
            var handler = CurrentClickButtonChanged;
            if (handler != null) handler(this, System.EventArgs.Empty);
            OnPropertyChanged(this.Property(() => CurrentClickButton));
        }

        public ClickMethod CurrentClickMethod
        {
            get { return _currentClickMethod; }

            set
            {
                if (_currentClickMethod != value)
                {
                    _currentClickMethod = value;

                    OnCurrentClickMethodChanged();
                }
            }
        }

        public event System.EventHandler CurrentClickMethodChanged;

        /// <summary>
        /// The operation is reset before listeners are notified, so they already see None when the
        /// click method changes.
        /// </summary>
        private void OnCurrentClickMethodChanged()
        {
            OngoingOperation = WindowsControlOperations.None;

            var handler = CurrentClickMethodChanged;
            if (handler != null) handler(this, System.EventArgs.Empty);
            OnPropertyChanged(this.Property(() => CurrentClickMethod));
        }

        public WindowsControlOperations OngoingOperation
        {
            get { return _ongoingOperation; }

            set
            {
                // Same-value assignments are ignored, so setting None twice raises no events.
                if (_ongoingOperation != value)
                {
                    var oldValue = _ongoingOperation;
                    _ongoingOperation = value;

                    OnOngoingOperationChanged(oldValue);
                }
            }
        }

        public event System.EventHandler OngoingOperationChanged;

        /// <summary>
        /// The server's region-selection block is updated before listeners run, so the server state
        /// is already consistent when they react.
        /// </summary>
        private void OnOngoingOperationChanged(WindowsControlOperations oldValue)
        {
            UpdateRegionSelectionBlock();

            var handler = OngoingOperationChanged;
            if (handler != null) handler(this, System.EventArgs.Empty);
            OnPropertyChanged(this.Property(() => OngoingOperation));
        }

        public bool IsMagnifierEnabled
        {
            get { return _isMagnifierEnabled; }
            set
            {
                if (_isMagnifierEnabled != value)
                {
                    _isMagnifierEnabled = value;

                    // UpdateRegionSelectionBlock reads only OngoingOperation, so a magnifier
                    // toggle republishes the current blocked value.
                    UpdateRegionSelectionBlock();

                    OnIsMagnifierEnabledChanged();
                }
            }
        }

        public event System.EventHandler IsMagnifierEnabledChanged;

        private void OnIsMagnifierEnabledChanged()
        {
            var handler = IsMagnifierEnabledChanged;
            if (handler != null)
            {
                handler(this, System.EventArgs.Empty);
            }
            OnPropertyChanged(this.Property(() => IsMagnifierEnabled));
        }

        private void UpdateRegionSelectionBlock()
        {
            // Blocked for any operation except None, including Scrolling.
            _server.IsRegionSelectionBlocked = (OngoingOperation != WindowsControlOperations.None);
        }

        /// <summary>
        /// Example: switching from profile A to profile B with the magnifier on writes true into A,
        /// changes the name to B, and then loads B's value through the setter.
        /// </summary>
        private void OnUserProfileSwitched(object sender, UserProfileSwitchedEventArgs e)
        {
            SaveSettings();

            _currentUserProfileName = _server.CurrentUserProfileName;
            RetrieveSettings();
        }

        private void OnIsWindowsControlEnabledChanged(object sender, System.EventArgs e)
        {
            UpdateIsMouseControlEnabled();
        }

        private void UpdateIsMouseControlEnabled()
        {
            // Both conditions are required. If the server's control is enabled but the mode is not
            // Mouse, the result is false.
            IsMouseControlEnabled = _server.IsWindowsControlEnabled &&
                                    _server.CurrentWindowsControlMode == WindowsControlMode.Mouse;
        }

        private void RetrieveSettings()
        {
            var windowsControlSettings = _server.GetUserWindowsControlSettings(_currentUserProfileName);
            IsMagnifierEnabled = windowsControlSettings.MouseEmulationSettings.MagnifierEnabled;
        }

        private void SaveSettings()
        {
            // Read-modify-write: the full settings are fetched and only MagnifierEnabled is
            // changed, so the other fields are written back as they were.
            var windowsControlSettings = _server.GetUserWindowsControlSettings(_currentUserProfileName);
            windowsControlSettings.MouseEmulationSettings.MagnifierEnabled = IsMagnifierEnabled;
            _server.UpdateUserWindowsControlSettings(_currentUserProfileName, windowsControlSettings);
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Property names come from the this.Property lambda expressions, so renaming a property
        /// keeps the notification name in sync.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            var e = new System.ComponentModel.PropertyChangedEventArgs(propertyName);
            var handler = PropertyChanged;

            if (handler != null)
            {
                handler(this, e);
            }
        }
    }
}
