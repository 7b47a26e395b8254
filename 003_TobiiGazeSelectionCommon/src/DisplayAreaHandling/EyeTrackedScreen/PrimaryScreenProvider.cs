/*
 * Reports the primary screen as the eye-tracked screen by listening to Windows display-settings
 * events. A settings-changing event is passed on as EyeTrackedScreenChanging. A settings-changed
 * event wraps the current primary screen again and raises EyeTrackedScreenChanged. It then records
 * the primary screen's pixel size and raises DisplaySizeChanged. Dispose with managed disposal
 * unsubscribes from both system events.
 */
using System;
using System.Windows;
using System.Windows.Forms;
using ZalreRia.SharedComponents.DisplayAreaHandling;
using ZalreRia.SharedComponents.Extensions;
using ZalreRia.SharedComponents.Utilities;
using Microsoft.Win32;
using Screen = System.Windows.Forms.Screen;

namespace Tobii.GazeSelection.Common.DisplayAreaHandling.EyeTrackedScreen
{
    public class PrimaryScreenProvider : DisposableBase, IEyeTrackedScreenProvider
    {
        public PrimaryScreenProvider()
        {
            // Only the screen is set here; DisplaySize stays 0 by 0 until the first settings
            // change.
            EyeTrackedScreen = new ScreenWrapper(Screen.PrimaryScreen);
            SystemEvents.DisplaySettingsChanging += SystemEventsOnDisplaySettingsChanging;
            SystemEvents.DisplaySettingsChanged += SystemEventsOnDisplaySettingsChanged;
        }

        public event EventHandler EyeTrackedScreenChanging;
        public event EventHandler<ScreenChangedEventArgs> EyeTrackedScreenChanged;
        public event EventHandler<DisplaySizeChangedEventArgs> DisplaySizeChanged;
        public IScreen EyeTrackedScreen { get; private set; }
        public Size DisplaySize { get; private set; }

        protected override void Dispose(bool disposeManaged)
        {
            // SystemEvents holds static references, so this object is not released until these
            // handlers are removed.
            if (disposeManaged)
            {
                SystemEvents.DisplaySettingsChanging -= SystemEventsOnDisplaySettingsChanging;
                SystemEvents.DisplaySettingsChanged -= SystemEventsOnDisplaySettingsChanged;
            }
        }

        private void SystemEventsOnDisplaySettingsChanging(object sender, EventArgs eventArgs)
        {
            EyeTrackedScreenChanging.Raise(this);
        }

        private void SystemEventsOnDisplaySettingsChanged(object sender, EventArgs eventArgs)
        {
            // The screen-changed event fires before DisplaySize is updated, so its handlers still
            // see the previous size.
            EyeTrackedScreen = new ScreenWrapper(Screen.PrimaryScreen);
            EyeTrackedScreenChanged.Raise(this, new ScreenChangedEventArgs(EyeTrackedScreen));
            
            DisplaySize = new Size(Screen.PrimaryScreen.Bounds.Width, Screen.PrimaryScreen.Bounds.Height);
            DisplaySizeChanged.Raise(this, new DisplaySizeChangedEventArgs(DisplaySize));
        }
    }
}
