/*
 * Drives a gaze-activated menu through a screen-bound interaction region that sits just off the
 * screen edge matching DockSide and is positioned around Origin. Setting DockSide or Origin
 * recomputes the region rectangle, and a null DockSide collapses it to Rect.Empty and disables it.
 * When gaze enters the region, the menu opens at once if the popup delay is zero. Otherwise it
 * opens when the region activates after its dwell time. Show and close requests reach the view
 * only through events, and _isWindowOpen stops a second open while the menu is showing.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Tobii.QuavaRia.Client.Interaction;
using Tobii.QuavaRia.Common;
using Tobii.QuavaRia.PlatformServices.Win32;

namespace Tobii.QuavaRia.WindowsControl.PresentationLogic
{

    /// <summary>
    /// The view model able to handle the off screen window.
    /// </summary>
    public class OffScreenWindowViewModel : INotifyPropertyChanged, IDisposable
    {
        private readonly IServerFacade _server;
        private ScreenBoundInteractionRegion _offScreenRegion;
        /// <summary>
        /// Null means not docked; the region can then never be enabled and has an empty rectangle.
        /// </summary>
        private Dock? _dockSide;
        private Point _origin;
        private bool _isDisposed;
        /// <summary>
        /// Set only by ShowOffScreenWindow and CloseOffScreenWindow, and then only when those
        /// methods have a subscriber to notify.
        /// </summary>
        private bool _isWindowOpen;

        /// <summary>
        /// Event that is triggered when the off screen window should open.
        /// </summary>
        public event EventHandler OffScreenWindowOpened;

        /// <summary>
        /// Event that is triggered when the off screen window should close.
        /// </summary>
        public event EventHandler<OffScreenMenuCloseEventArgs> OffScreenWindowClosed;

        /// <summary>
        /// Events that is triggered when the timer should start.
        /// </summary>
        public event EventHandler StartTimer;

        /// <summary>
        /// Events that is triggered when the timer should stop.
        /// </summary>
        public event EventHandler StopTimer;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="server">The server.</param>
        public OffScreenWindowViewModel(IServerFacade server)
        {
            _server = server;

            // Create the offscreen interaction region
            _offScreenRegion = new ScreenBoundInteractionRegion(Rect.Empty);
            // The region starts inert: no activation until PopupDelayMs is set to a positive
            // value, and disabled until a dock side exists and IsOffScreenRegionEnabled is set.
            _offScreenRegion.CanActivate = false;
            _offScreenRegion.HideFeedbackIndicator = true;
            _offScreenRegion.FocusEnter += OnOffScreenRegionFocusEnter;
            _offScreenRegion.FocusLeave += OnOffScreenRegionFocusLeave;
            _offScreenRegion.Activate += OnOffScreenRegionActivate;
            _offScreenRegion.Enabled = false;
            // The Origin assignment below goes through the property setter, so it also runs
            // UpdateOffScreenRegionLocation; because DockSide is still null, the region stays
            // Rect.Empty.
            Regions.Add(_offScreenRegion);

            // Initialize origin to the center of the screen
            Origin = new Point(SystemParameters.PrimaryScreenWidth / 2, SystemParameters.PrimaryScreenHeight / 2);
        }


        #region Public properties

        /// <summary>
        /// Gets a value indicating whether the off screen menu window is open.
        /// </summary>
        public bool IsWindowOpen
        {
            get { return _isWindowOpen; }
        }

        /// <summary>
        /// Gets a value indicating whether this object instance is disposed.
        /// </summary>
        public bool IsDisposed
        {
            get { return _isDisposed; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether or not the off screen region is enabled.
        /// </summary>
        public bool IsOffScreenRegionEnabled
        {
            get
            {
                EnsureNotDisposed();
                // Any value of Enabled other than false reports as enabled.
                return !(_offScreenRegion.Enabled == false);
            }
            set
            {
                EnsureNotDisposed();
                // Disabling is always allowed, but enabling takes effect only while DockSide is
                // set; otherwise the request is silently ignored. An unchanged value raises no
                // PropertyChanged.
                if (value != IsOffScreenRegionEnabled && (!value || DockSide != null))
                {
                    _offScreenRegion.Enabled = value;
                    OnPropertyChanged("IsOffScreenRegionEnabled");
                }
            }
        }

        /// <summary>
        /// Gets or sets the current dock side, e.g. Bottom, Top, etc.
        /// </summary>
        public Dock? DockSide
        {
            get
            {
                EnsureNotDisposed();
                return _dockSide;
            }
            set
            {
                EnsureNotDisposed();
                if (value != _dockSide)
                {
                    _dockSide = value;

                    // Disable the off screen region when no dock side is set
                    if (value == null)
                    {
                        // Disabling is done before the rectangle update, because the setter
                        // refuses to enable without a dock side.
                        IsOffScreenRegionEnabled = false;
                    }

                    // Update off screen region location and size
                    UpdateOffScreenRegionLocation();

                    OnPropertyChanged("DockSide");
                }
            }
        }

        /// <summary>
        /// Gets or sets the current origin of the mouse cursor.
        /// </summary>
        public Point Origin
        {
            get
            {
                EnsureNotDisposed();
                return _origin;
            }
            set
            {
                EnsureNotDisposed();
                // Origin raises no PropertyChanged and always recomputes the rectangle, even when
                // the value is unchanged.
                _origin = value;

                // Update window position
                UpdateOffScreenRegionLocation();
            }
        }

        /// <summary>
        /// Gets or sets the popup delay for showing the off screen window.
        /// </summary>
        public int PopupDelayMs
        {
            get
            {
                // Reads the dwell time back from the server rather than from the region, so it can
                // differ from the last value assigned. For example, setting 50 stores 100 ms.
                return (int) _server.GetDwellTimeForRegion(_offScreenRegion).TotalMilliseconds;
            }
            set
            {
                // Values of zero or below clear the dwell time and disable activation, which
                // selects the immediate open-on-focus path. Positive values are raised to at least
                // 100 ms: 50 becomes 100, and 700 stays 700.
                _offScreenRegion.DwellTime = value <= 0 ? (TimeSpan?) null : TimeSpan.FromMilliseconds(Math.Max(value, 100));
                _offScreenRegion.CanActivate = (value > 0);

                OnPropertyChanged("PopupDelayMs");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating wether the dock menu is always interactive with gaze,
        /// or only when gaze enters from the outside of the area.
        /// </summary>
        public bool IsOffScreenRegionAlwaysInteractive
        {
            // Only an explicit true counts; any other stored value reads as false.
            get { return _offScreenRegion.AlwaysInteractive == true; }
            set
            {
                bool currentValue = _offScreenRegion.AlwaysInteractive == true;
                if (value != currentValue)
                {
                    _offScreenRegion.AlwaysInteractive = value;

                    OnPropertyChanged("IsOffScreenRegionAlwaysInteractive");
                }
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Opens the off screen window.
        /// </summary>
        public void ShowOffScreenWindow()
        {
            EnsureNotDisposed();

            // Opening needs a subscriber, a menu that is not already open, and the server's
            // HideMenu setting off. Repeated focus or activation therefore raises
            // OffScreenWindowOpened only once until the menu is closed.
            if (OffScreenWindowOpened != null && !_isWindowOpen && !_server.GetEffectiveWindowsControlSettings().MouseEmulationSettings.HideMenu)
            {
                _isWindowOpen = true;
                OffScreenWindowOpened(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Closes the off screen window.
        /// </summary>
        /// <remarks>
        /// Send in reason FocusLost to specify that the window was closed because gaze/mouse left the window.
        /// Otherwise specify reason ExecuteCommand to close the window because a command was executed.
        /// </remarks>
        /// <param name="reason">Reason for close event.</param>
        public void CloseOffScreenWindow(OffScreenMenuCloseReason reason)
        {
            EnsureNotDisposed();

            // With no subscriber, _isWindowOpen keeps its value, so a later ShowOffScreenWindow
            // can still be blocked.
            if (OffScreenWindowClosed != null)
            {
                _isWindowOpen = false;
                OffScreenWindowClosed(this, new OffScreenMenuCloseEventArgs(reason));
            }
        }

        #endregion

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raised only by IsOffScreenRegionEnabled, DockSide, PopupDelayMs and
        /// IsOffScreenRegionAlwaysInteractive; Origin never raises it.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Updates the off screen region with a new location and size depending on which side the window is docked.
        /// </summary>
        private void UpdateOffScreenRegionLocation()
        {
            // The region is centered on the origin along the docked edge by subtracting half its
            // size. The origin coordinate is divided by ScreenUtilities.GetScreenDpiScaleFactor()
            // before that offset is applied.
            const double regionSizeOffset = 150; // enables the off screen region to fully cover the docked windows corners as well
            const double regionSize = 300; // the width and height of the off screen region

            if (DockSide != null)
            {
                const double margin = 40; // the distance from the screen edge on the docked side to the off screen region

                // Worked example for Top with a scale factor of 1 and Origin.X of 960: x = 960 -
                // 150 = 810 and y = -(300 + 40) = -340. The region then spans 810..1110
                // horizontally and -340..-40 vertically, fully above the screen.
                switch (DockSide.Value)
                {
                    case Dock.Top:
                        var topOffsetX = Origin.X/ScreenUtilities.GetScreenDpiScaleFactor() - regionSizeOffset;
                        _offScreenRegion.Region = new Rect(topOffsetX, -(regionSize + margin), regionSize, regionSize);
                        break;
                    case Dock.Right:
                        // The region starts 40 units past the right edge of the primary screen.
                        // With a width of 1920 it spans 1960..2260, and its vertical position
                        // follows Origin.Y in the same way as Top follows Origin.X.
                        var rightOffsetX = ScreenUtilities.PrimaryScreenSize.Width + margin;
                        var rightOffsetY = Origin.Y/ScreenUtilities.GetScreenDpiScaleFactor() - regionSizeOffset;
                        _offScreenRegion.Region = new Rect(rightOffsetX, rightOffsetY, regionSize, regionSize);
                        break;
                    case Dock.Bottom:
                        var bottomOffsetX = Origin.X/ScreenUtilities.GetScreenDpiScaleFactor() - regionSizeOffset;
                        var bottomOffsetY = ScreenUtilities.PrimaryScreenSize.Height + margin;
                        _offScreenRegion.Region = new Rect(bottomOffsetX, bottomOffsetY, regionSize, regionSize);
                        break;
                    case Dock.Left:
                        var leftOffsetY = Origin.Y/ScreenUtilities.GetScreenDpiScaleFactor() - regionSizeOffset;
                        _offScreenRegion.Region = new Rect(-(regionSize + margin), leftOffsetY, regionSize, regionSize);
                        break;
                }
            }
            else
            {
                // Reached when DockSide is null, including during construction.
                _offScreenRegion.Region = Rect.Empty;
            }
        }

        /// <summary>
        /// Throws an exception if this object instance is disposed.
        /// </summary>
        private void EnsureNotDisposed()
        {
            if (_isDisposed)
            {
                throw new ObjectDisposedException("OffScreenWindowViewModel");
            }
        }

        /// <summary>
        /// Called when the off screen region receives focus.
        /// </summary>
        private void OnOffScreenRegionFocusEnter(object sender, EventArgs e)
        {
            // Gaze entering a disabled region does nothing, so no timer event is raised either.
            if (IsOffScreenRegionEnabled)
            {
                // A delay of zero means no dwell, so the menu opens on entry; positive delays wait
                // for OnOffScreenRegionActivate.
                if (DockSide != null && (PopupDelayMs == 0))
                {
                    ShowOffScreenWindow();
                }

                // Gaze back in the region stops the timer, which pairs with StartTimer in
                // OnOffScreenRegionFocusLeave.
                if (StopTimer != null)
                {
                    StopTimer(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Called when the off screen region looses focus.
        /// </summary>
        private void OnOffScreenRegionFocusLeave(object sender, RegionFocusEventArgs e)
        {
            // Raised on every focus loss, whether or not the region is enabled or the menu is
            // open.
            if (StartTimer != null)
            {
                StartTimer(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Called when off screen menu is activated.
        /// </summary>
        private void OnOffScreenRegionActivate(object sender, ActivateEventArgs e)
        {
            // Activation only occurs once CanActivate is true, which PopupDelayMs sets for
            // positive values; this is the dwell-based open path.
            if (PopupDelayMs > 0)
            {
                ShowOffScreenWindow();
            }
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// Releases the off screen region.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // A second call is a no-op, and calling with false does nothing.
            if (disposing && !_isDisposed)
            {
                // Free off screen region
                Regions.Remove(_offScreenRegion.RegionIdentifier);
                _offScreenRegion.FocusEnter -= OnOffScreenRegionFocusEnter;
                // After this, the guarded members throw ObjectDisposedException through
                // EnsureNotDisposed.
                _offScreenRegion = null;

                _isDisposed = true;
            }
        }

        /// <summary>
        /// Releases all resources used by this object instance.
        /// </summary>
        public void Dispose()
        {
            // Suppresses finalization because the disposal work has already run here.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
