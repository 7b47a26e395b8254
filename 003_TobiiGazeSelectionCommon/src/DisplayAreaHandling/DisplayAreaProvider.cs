/*
 * Tracks one screen and exposes its bounds in DIU and in pixels. The screen is the eye-tracked
 * one, or the primary screen when the provider has none or a requested name matches nothing. A
 * switch goes through SetDisplayToUse: it raises DisplayAreaChanging synchronously, swaps the
 * screen under _displayLocker so the property setter recomputes the cached fields, then calls
 * NotifyOfDisplayChanges. That call raises DisplayAreaChanged on the dispatcher thread. It also
 * raises ScreenOrientationChanged there when the system orientation differs from the stored one.
 * Taskbar-setting and monitor-mode changes only trigger the notification and leave the cached
 * values as they are.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Threading;
using ZalreRia.SharedComponents.DisplayAreaHandling;
using ZalreRia.SharedComponents.Extensions;
using ZalreRia.SharedComponents.Utilities;
using Tobii.GazeSelection.Common.Settings;
using Tobii.GazeSelection.Common.Win8;
using SystemInformation = System.Windows.Forms.SystemInformation;

namespace Tobii.GazeSelection.Common.DisplayAreaHandling
{
    public sealed class DisplayAreaProvider : DisposableBase, IDisplayAreaProvider
    {
        /// <summary>
        /// Guards the current screen reference and every cached DIU and pixel field. All public
        /// getters and the screen swap take it.
        /// </summary>
        private readonly object _displayLocker;
        /// <summary>
        /// Serializes the compare-and-update of _currentScreenOrientation, so concurrent
        /// notifications raise ScreenOrientationChanged once per orientation change.
        /// </summary>
        private readonly object _currentScreenOrientationLock;

        /// <summary>
        /// Thread on which DisplayAreaChanged and ScreenOrientationChanged handlers run.
        /// </summary>
        private readonly Dispatcher _dispatcher;
        private readonly DiuConverter _diuConverter;
        /// <summary>
        /// Source of the screen to follow; its change event leads to SetDisplayToUse with the new
        /// device name.
        /// </summary>
        private readonly IEyeTrackedScreenProvider _eyeTrackedScreenProvider;

        /// <summary>
        /// Assign only through DisplayToProvideDataFrom, whose setter refreshes the cached fields
        /// below.
        /// </summary>
        private IScreen _displayToProvideDataFrom;
        private ScreenOrientation _currentScreenOrientation;

        /// <summary>
        /// These DIU values are rounded to whole numbers by GetDiu, then stored as doubles.
        /// </summary>
        private double _diuTop;
        private double _diuBottom;
        private double _diuLeft;
        private double _diuRight;
        private double _diuHeight;
        private double _diuWidth;

        private Rect _diuBounds;
        private Rect _diuWorkArea;
        private Size _diuSize;

        /// <summary>
        /// Pixel caches filled by UpdateDisplayProperties; unlike PixelTop and the like, these are
        /// not re-read from the screen on access.
        /// </summary>
        private Rect _pixelBounds;
        private Size _pixelSize;
        private Point _upperLeftCornerPixelPoint;

        public DisplayAreaProvider(Dispatcher dispatcher, IEyeTrackedScreenProvider eyeTrackedScreenProvider)
        {
            _displayLocker = new object();
            _currentScreenOrientationLock = new object();
            _diuConverter = new DiuConverter();
            _dispatcher = dispatcher;
            // Baseline for the orientation comparison in NotifyOfDisplayChanges.
            _currentScreenOrientation = SystemInformation.ScreenOrientation;

            _eyeTrackedScreenProvider = eyeTrackedScreenProvider;
            // Assigning through the property computes all cached values before any event handler
            // is subscribed.
            DisplayToProvideDataFrom = _eyeTrackedScreenProvider.EyeTrackedScreen ?? new ScreenWrapper(Screen.PrimaryScreen);
            // Each of these subscriptions ends in SetDisplayToUse or NotifyOfDisplayChanges.
            // Dispose removes them.
            _eyeTrackedScreenProvider.EyeTrackedScreenChanged += EyeTrackedScreenProviderOnEyeTrackedScreenChanged;

            MetroHelper.Instance.ModeChanged += MetroHelperOnModeChanged;
            SettingsStore.Instance.RegisterSettingsChangedListener<TaskbarDockSide>(GazeSelectionSettings.TaskbarDockSide, SettingsStoreOnTaskbarDockSideChanged);
            SettingsStore.Instance.RegisterSettingsChangedListener<int>(GazeSelectionSettings.TaskbarWidth, SettingsStoreOnTaskbarWidthChanged);

            NotifyOfDisplayChanges();
        }

        public event EventHandler<DisplayAreaChangedEventArgs> DisplayAreaChanged;
        public event EventHandler DisplayAreaChanging;
        public event EventHandler<ScreenOrientationChangedEventArgs> ScreenOrientationChanged;

        /// <summary>
        /// Each getter locks, so it never reads a field while a screen switch is recomputing them.
        /// Separate getter calls can still straddle a switch; DiuBounds or ToRect give all four
        /// values from one screen.
        /// </summary>
        public double DiuTop
        {
            get
            {
                lock (_displayLocker)
                {
                    return _diuTop;
                }
            }
        }

        public double DiuBottom
        {
            get
            {
                lock (_displayLocker)
                {
                    return _diuBottom;
                }
            }
        }

        public double DiuLeft
        {
            get
            {
                lock (_displayLocker)
                {
                    return _diuLeft;
                }
            }
        }

        public Rect DiuBounds
        {
            get
            {
                lock (_displayLocker)
                {
                    return _diuBounds;
                }
            }
        }

        public double DiuRight
        {
            get
            {
                lock (_displayLocker)
                {
                    return _diuRight;
                }
            }
        }

        public double DiuHeight
        {
            get
            {
                lock (_displayLocker)
                {
                    return _diuHeight;
                }
            }
        }

        public double DiuWidth
        {
            get
            {
                lock (_displayLocker)
                {
                    return _diuWidth;
                }
            }
        }

        public Size DiuSize
        {
            get
            {
                lock (_displayLocker)
                {
                    return _diuSize;
                }
            }
        }

        public Rect DiuWorkArea
        {
            get
            {
                lock (_displayLocker)
                {
                    return _diuWorkArea;
                }
            }
        }

        /// <summary>
        /// The pixel getters read the screen's Bounds live rather than a cached copy. They still
        /// lock so the screen reference cannot be swapped mid-read.
        /// </summary>
        public int PixelTop
        {
            get
            {
                lock (_displayLocker)
                {
                    return DisplayToProvideDataFrom.Bounds.Top;
                }
            }
        }

        public int PixelLeft
        {
            get
            {
                lock (_displayLocker)
                {
                    return DisplayToProvideDataFrom.Bounds.Left;
                }
            }
        }

        public int PixelWidth
        {
            get
            {
                lock (_displayLocker)
                {
                    return DisplayToProvideDataFrom.Bounds.Width;
                }
            }
        }

        public int PixelHeight
        {
            get
            {
                lock (_displayLocker)
                {
                    return DisplayToProvideDataFrom.Bounds.Height;
                }
            }
        }

        public Rect PixelBounds
        {
            get
            {
                lock (_displayLocker)
                {
                    return _pixelBounds;
                }
            }
        }

        public Size PixelSize
        {
            get
            {
                lock (_displayLocker)
                {
                    return _pixelSize;
                }
            }
        }

        public Point UpperLeftCornerPixelPoint
        {
            get
            {
                lock (_displayLocker)
                {
                    return _upperLeftCornerPixelPoint;
                }
            }
        }

        /// <summary>
        /// Setting goes through SetDisplayToUse, so it raises both change events. A name that
        /// matches no screen selects the primary screen.
        /// </summary>
        public string ScreenDeviceName
        {
            get
            {
                lock (_displayLocker)
                {
                    return DisplayToProvideDataFrom.DeviceName;
                }
            }

            set
            {
                SetDisplayToUse(value);
            }
        }

        public int MinimumWin80ScreenResolutionWidthForSnapping
        {
            get
            {
                return 1360;
            }
        }

        public int MinimumWin81ScreenResolutionWidthForSnapping
        {
            get
            {
                return 1000;
            }
        }


        public int MinimumWin10ScreenResolutionWidthForSnapping
        {
            get
            {
                return 1000;
            }
        }

        public int Win80SnappedWidth
        {
            get { return 342; }
        }

        public int Win81RecommendedMinimumAppWidth
        {
            get { return 500; }
        }

        public int Win10RecommendedMinimumAppWidth
        {
            get { return 500; }
        }

        /// <summary>
        /// The threshold starts at int.MaxValue, so an OS matching none of the checks yields false.
        /// For example, on Windows 8.0 with a 1280-pixel-wide screen, 1280 &gt;= 1360 is false, so
        /// snapping is unsupported.
        /// </summary>
        public bool IsSnappingSupported
        {
            get
            {
                var sufficientScreenResolutionWidthForSnapping = int.MaxValue;

                if (Environment.OSVersion.IsWindows80())
                {
                    sufficientScreenResolutionWidthForSnapping = MinimumWin80ScreenResolutionWidthForSnapping;
                }

                if (Environment.OSVersion.IsWindows81())
                {
                    sufficientScreenResolutionWidthForSnapping = MinimumWin81ScreenResolutionWidthForSnapping;
                }

                if (Environment.OSVersion.IsWindows10())
                {
                    sufficientScreenResolutionWidthForSnapping = MinimumWin10ScreenResolutionWidthForSnapping;
                }

                return PixelWidth >= sufficientScreenResolutionWidthForSnapping;
            }
        }

        /// <summary>
        /// Asks Win32 for the current display mode of this screen; -1 is ENUM_CURRENT_SETTINGS. On
        /// success the size carries the real-time DPI provider. On failure it is 0 by 0 with no
        /// provider, so a later ToDiuSize falls back to ScreenDpiProvider.
        /// </summary>
        public PixelSize ScreenSizeFromDisplaySettings
        {
            get
            {
                NativeMethods.DEVMODEW devmode = new NativeMethods.DEVMODEW();

                if (NativeMethods.EnumDisplaySettingsW(ScreenDeviceName, -1, ref devmode))
                {
                    return new PixelSize((int)devmode.dmPelsWidth, (int)devmode.dmPelsHeight, RealTimeScreenDpiProvider.Instance);
                }

                return new PixelSize(0, 0);
            }
        }

        /// <summary>
        /// The setter recomputes every cached field from the new screen. SetDisplayToUse calls it
        /// inside _displayLocker; the constructor calls it before the object is shared.
        /// </summary>
        private IScreen DisplayToProvideDataFrom
        {
            get { return _displayToProvideDataFrom; }
            set
            {
                _displayToProvideDataFrom = value;
                UpdateDisplayProperties();
            }
        }

        /// <summary>
        /// Holding the lock across all four reads keeps them from the same screen. C# lock is
        /// reentrant, so the getters' own locks on the same object do not block.
        /// </summary>
        public Rect ToRect()
        {
            lock (_displayLocker)
            {
                return new Rect(DiuLeft, DiuTop, DiuWidth, DiuHeight);
            }
        }

        /// <summary>
        /// DisplayAreaChanged is raised on every call, whether or not anything changed. Orientation
        /// is raised only on a detected difference.
        /// </summary>
        public void NotifyOfDisplayChanges()
        {
            OnDisplayAreaChanged();

            // There's no runtime event for orientation change. This is needed to detect if the
            // development or test machine has been rotated since last screen resolution updating.
            lock (_currentScreenOrientationLock)
            {
                if (_currentScreenOrientation != SystemInformation.ScreenOrientation)
                {
                    _currentScreenOrientation = SystemInformation.ScreenOrientation;
                    OnScreenOrientationChanged();
                }
            }
        }

        /// <summary>
        /// Converts from Global coordinates pixel system to Local coordinates pixel system.
        /// </summary>
        /// <returns>
        /// Returns the point represented in Local coordinates system (0 based with origin point placed on top-left corner of this screen).
        /// </returns>
        public Point GetLocalCoordinatesPixelPoint(Point globalCoordinatesPixelPoint)
        {
            // Subtracts the screen's top-left pixel corner. For a screen at (1920, 0), the global
            // point (2000, 100) becomes (80, 100).
            double x = globalCoordinatesPixelPoint.X - UpperLeftCornerPixelPoint.X;
            double y = globalCoordinatesPixelPoint.Y - UpperLeftCornerPixelPoint.Y;

            return new Point(x, y);
        }

        /// <summary>
        /// Removes every subscription made in the constructor, so the settings store, MetroHelper
        /// and the screen provider stop calling into this object.
        /// </summary>
        protected override void Dispose(bool disposeManaged)
        {
            SettingsStore.Instance.UnregisterSettingsChangedListener<TaskbarDockSide>(GazeSelectionSettings.TaskbarDockSide, SettingsStoreOnTaskbarDockSideChanged);
            SettingsStore.Instance.UnregisterSettingsChangedListener<int>(GazeSelectionSettings.TaskbarWidth, SettingsStoreOnTaskbarWidthChanged);
            MetroHelper.Instance.ModeChanged -= MetroHelperOnModeChanged;

            if (_eyeTrackedScreenProvider != null)
            {
                _eyeTrackedScreenProvider.EyeTrackedScreenChanged -= EyeTrackedScreenProviderOnEyeTrackedScreenChanged;
            }
        }

        private void OnDisplayAreaChanged()
        {
            // Copying the delegate first means a concurrent unsubscribe cannot empty it between
            // the null check and the raise.
            var displayAreaChanged = DisplayAreaChanged;
            if (displayAreaChanged != null)
            {
                RaiseEventOnMainThread(displayAreaChanged, new DisplayAreaChangedEventArgs());
            }
        }

        /// <summary>
        /// Raised synchronously on the caller's thread, not via the dispatcher, so handlers run
        /// before the screen is swapped.
        /// </summary>
        private void OnDisplayAreaChanging()
        {
            var handler = DisplayAreaChanging;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private void OnScreenOrientationChanged()
        {
            var screenOrientationChanged = ScreenOrientationChanged;
            if (screenOrientationChanged != null)
            {
                RaiseEventOnMainThread(screenOrientationChanged, new ScreenOrientationChangedEventArgs());
            }
        }

        /// <summary>
        /// Runs the handler inline when already on the dispatcher thread.
        /// </summary>
        private void RaiseEventOnMainThread<T>(EventHandler<T> handler, T eventArgs) where T : EventArgs
        {
            Action raiseCode = () => handler(this, eventArgs);
            if (_dispatcher.CheckAccess())
            {
                raiseCode();
            }
            else
            {
                // Otherwise the raise is queued without waiting. Handlers then run later and read
                // whatever values are current at that time.
                _dispatcher.BeginInvoke(raiseCode);
            }
        }

        private void EyeTrackedScreenProviderOnEyeTrackedScreenChanged(object sender, ScreenChangedEventArgs args)
        {
            // Only the device name is used; SetDisplayToUse looks the screen up again in
            // Screen.AllScreens.
            SetDisplayToUse(args.Screen.DeviceName);
        }

        private void MetroHelperOnModeChanged(object sender, MonitorModeChangedEventArgs args)
        {
            Rect pixelBounds;
            // Takes a snapshot of the bounds under the lock for the two visibility checks below.
            lock (_displayLocker)
            {
                pixelBounds = PixelBounds;
            }

            var screenHasImmersiveLauncher = args.NewMode == MonitorMode.Launcher && MetroHelper.Instance.IsImmersiveLauncherVisibleOnScreen(pixelBounds);
            var screenHasMetroApp = args.NewMode == MonitorMode.MetroApp && MetroHelper.Instance.IsMetroAppVisibleOnScreen(pixelBounds);

            // Notifies when the launcher or a Metro app shows on this screen, or on any switch
            // back to the desktop. Modes on other screens are ignored.
            if (screenHasImmersiveLauncher || screenHasMetroApp || args.NewMode == MonitorMode.Desktop)
            {
                NotifyOfDisplayChanges();
            }
        }

        private void SettingsStoreOnTaskbarDockSideChanged(object sender, SettingsChangedEventArgs<TaskbarDockSide> e)
        {
            // Taskbar settings only trigger a notification; the cached work area is not recomputed
            // here.
            NotifyOfDisplayChanges();
        }

        private void SettingsStoreOnTaskbarWidthChanged(object sender, SettingsChangedEventArgs<int> e)
        {
            NotifyOfDisplayChanges();
        }

        /// <summary>
        /// Math.Round defaults to round-half-to-even, so a converter result of 2.5 gives 2 and 3.5
        /// gives 4.
        /// </summary>
        private int GetDiu(int pixels)
        {
            return (int)Math.Round(_diuConverter.ConvertPixelToDiu(pixels));
        }

        private void SetDisplayToUse(string newDisplayDeviceName)
        {
            // The Changing event fires before the lock, so its handlers run while the old screen
            // is still in place.
            OnDisplayAreaChanging();

            lock (_displayLocker)
            {
                // The name match is exact and case-sensitive. A null or unknown name falls back to
                // the primary screen.
                var screen = Screen.AllScreens.FirstOrDefault(s => s.DeviceName.Equals(newDisplayDeviceName))
                             ?? Screen.PrimaryScreen;

                DisplayToProvideDataFrom = new ScreenWrapper(screen);
            }

            // Called after the lock is released, so the Changed handlers raised inline on the
            // dispatcher thread do not run under _displayLocker.
            NotifyOfDisplayChanges();
        }

        private void UpdateDisplayProperties()
        {
            // Runs inside _displayLocker when called from SetDisplayToUse. The DiuLeft and DiuTop
            // reads below re-enter that lock, which is allowed on the same thread.
            _diuTop = GetDiu(DisplayToProvideDataFrom.Bounds.Top);
            _diuBottom = GetDiu(DisplayToProvideDataFrom.Bounds.Bottom);
            _diuLeft = GetDiu(DisplayToProvideDataFrom.Bounds.Left);
            _diuRight = GetDiu(DisplayToProvideDataFrom.Bounds.Right);
            _diuHeight = GetDiu(DisplayToProvideDataFrom.Bounds.Height);
            _diuWidth = GetDiu(DisplayToProvideDataFrom.Bounds.Width);

            _diuBounds = new Rect(DiuLeft,
                                DiuTop,
                                DiuWidth,
                                DiuHeight);

            _diuSize = new Size(DiuWidth, DiuHeight);

            // Each work-area coordinate goes through GetDiu, so _diuWorkArea is in the same
            // rounded units as _diuBounds.
            var workAreaXInPixels = GetDiu(DisplayToProvideDataFrom.WorkingArea.X);
            var workAreaYInPixels = GetDiu(DisplayToProvideDataFrom.WorkingArea.Y);
            var workAreaWidthInPixels = GetDiu(DisplayToProvideDataFrom.WorkingArea.Width);
            var workAreaHeightInPixels = GetDiu(DisplayToProvideDataFrom.WorkingArea.Height);
            _diuWorkArea = new Rect(workAreaXInPixels,
                                 workAreaYInPixels,
                                 workAreaWidthInPixels,
                                 workAreaHeightInPixels);
            
            // PixelWidth and PixelHeight read the screen's Bounds live, so this matches the screen
            // just assigned.
            _pixelSize = new Size(PixelWidth, PixelHeight);

            _pixelBounds = DisplayToProvideDataFrom.ToBoundsRect();

            // Origin that GetLocalCoordinatesPixelPoint subtracts.
            _upperLeftCornerPixelPoint = new Point(DisplayToProvideDataFrom.Bounds.X, DisplayToProvideDataFrom.Bounds.Y);
        }
    }
}
