/*
 * Singleton DPI provider for a named screen. It compares the screen's real mode width with a
 * WPF-scaled width and scales 96 by their ratio. GetCurrentScreenDpi caches its result until the
 * compared width changes or ScreenName is set again. Setting ScreenName and each display-settings
 * change call OnScreenUpdated. That method recomputes the WPF-scaled width of the named screen, or
 * of the primary screen when no name matches, using the virtual DPI, which is computed once and
 * kept.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using ZalreRia.SharedComponents.DisplayAreaHandling;

namespace Tobii.GazeSelection.Common.DisplayAreaHandling
{
    public class RealTimeScreenDpiProvider : IDpiProvider
    {
        private const int DefaultDpi = 96;

        /// <summary>
        /// Created on first access to Instance and reused for the process.
        /// </summary>
        private static RealTimeScreenDpiProvider _instance;

        private string _screenName;

        private int _virtualScreenDpi;

        private int _savedScreenWidth;

        private int _savedDpi;

        private bool _requireDpiUpdate;

        private int _currentScreenWidth;

        private RealTimeScreenDpiProvider()
        {
            Microsoft.Win32.SystemEvents.DisplaySettingsChanged += SystemEventsOnDisplaySettingsChanged;
        }

        ~RealTimeScreenDpiProvider()
        {
            Microsoft.Win32.SystemEvents.DisplaySettingsChanged -= SystemEventsOnDisplaySettingsChanged;
        }

        public static RealTimeScreenDpiProvider Instance
        {
            get { return _instance ?? (_instance = new RealTimeScreenDpiProvider()); }
        }

        /// <summary>
        /// Gets or sets the screen name. Must not be empty or null.
        /// </summary>
        /// <exception cref="ArgumentException">The value must not be empty or null.</exception>
        public string ScreenName
        {
            get
            {
                return _screenName;
            }

            set
            {
                // Whitespace-only names are rejected as well as null and empty ones.
                if (string.IsNullOrWhiteSpace(value))
                {
                    throw new ArgumentException("Must provide a valid screen (device) name!");
                }

                _screenName = value;
                // Forces the next GetCurrentScreenDpi to recompute even if the width is unchanged.
                _requireDpiUpdate = true;
                OnScreenUpdated();
            }
        }

        public int GetVirtualScreenDpi(int defaultDpi)
        {
            // Computed on the first call only and then kept. For a primary screen 2880 pixels wide
            // that WPF reports as 1920, 96 * 2880 / 1920 gives 144.
            if (_virtualScreenDpi == 0)
            {
                var wpfVirtualScreenSizeWidth = (int)SystemParameters.PrimaryScreenWidth;
                var actualVirtualScreenSizeWidth = Screen.PrimaryScreen.Bounds.Width;
                _virtualScreenDpi = DefaultDpi * actualVirtualScreenSizeWidth / wpfVirtualScreenSizeWidth;
            }
            return _virtualScreenDpi;
        }

        /// <summary>
        /// Calculate the dpi of the current screen.
        /// Reuse the result of previous calculation when screen width is not changed.
        /// Must call OnScreenUpdated whenever the DisplaySettingsChanged event is fired.
        /// </summary>
        /// <returns>the dpi of the current screen</returns>
        public int GetCurrentScreenDpi(int defaultDpi)
        {
            // Uses the primary screen's WPF width until a screen name is set and OnScreenUpdated
            // has stored a non-zero width.
            var wpfPrimaryScreenSizeWidth = string.IsNullOrEmpty(ScreenName) || _currentScreenWidth == 0
                                                ? (int)SystemParameters.PrimaryScreenWidth
                                                : _currentScreenWidth;

            // Cache hit needs a previous result, the same compared width and no pending ScreenName
            // change.
            if (_savedDpi != 0 && _savedScreenWidth == wpfPrimaryScreenSizeWidth && !_requireDpiUpdate)
            {
                return _savedDpi;
            }

            _savedScreenWidth = wpfPrimaryScreenSizeWidth;

            var actualScreenSizeWidth = GetScreenResolution(ScreenName);
            // The pixel width is a double, so the division is not truncated. A failed query
            // returns 0, which gives ratio 1 and the default DPI. For example, 2560 / 1280 = 2, so
            // a default of 96 yields 192.
            var ratio = Math.Abs(actualScreenSizeWidth) < 0.01 ? 1 : actualScreenSizeWidth / wpfPrimaryScreenSizeWidth;
            _savedDpi = (int)Math.Round(ratio * defaultDpi);
            _requireDpiUpdate = false;

            return _savedDpi;
        }

        private static double GetScreenResolution(string devicename)
        {
            NativeMethods.DEVMODEW devmode = new NativeMethods.DEVMODEW();
            // Mode index -1 asks Win32 for the current settings of that device.
            if (NativeMethods.EnumDisplaySettingsW(devicename, -1, ref devmode))
            {
                return devmode.dmPelsWidth;
            }

            return 0;
        }

        private void SystemEventsOnDisplaySettingsChanged(object sender, EventArgs e)
        {
            OnScreenUpdated();
        }

        private void OnScreenUpdated()
        {
            // Case-insensitive match. A null or unmatched name falls back to the primary screen.
            var screen = Screen.AllScreens.FirstOrDefault(s => s.DeviceName.Equals(ScreenName, StringComparison.OrdinalIgnoreCase))
                         ?? Screen.PrimaryScreen;
            // Scales the pixel width back by the stored virtual DPI. With width 2560 and virtual
            // DPI 192, 2560 * 96 / 192 gives 1280.
            _currentScreenWidth = screen.Bounds.Width * DefaultDpi / GetVirtualScreenDpi(DefaultDpi);
        }
    }
}
