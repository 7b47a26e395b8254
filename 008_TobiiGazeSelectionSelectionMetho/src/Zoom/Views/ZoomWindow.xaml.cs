/*
 * Holds the code-behind for the zoom window control and for a background surface window. Once its
 * native handle exists, the surface is kept out of Aero Peek and given the tool window,
 * no-activate and topmost extended styles. After loading, it switches to software rendering when
 * the UseSoftwareRendering setting is on.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using Tobii.GazeSelection.Common.Settings;
using Tobii.GazeSelection.Common.Views;
using Tobii.GazeSelection.Common;

namespace Tobii.GazeSelection.SelectionMethods.Zoom.Views
{
    public partial class ZoomWindow : UserControl
    {
        public ZoomWindow()
        {
            InitializeComponent();
        }
    }

    public partial class BackgroundSurface : TopmostBugFixWindow
    {
        public BackgroundSurface()
        {
            InitializeComponent();
            Loaded += OnLoaded;
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            this.ExcludeFromAeroPeek();
            IntPtr handle = this.GetHandle();
            int exStyles = this.GetAttributes(handle);
            // Tool window keeps it off the taskbar and Alt+Tab, no-activate stops it from taking
            // focus when clicked, and topmost keeps it above normal windows; the flags are OR-ed
            // into the existing styles so the other bits stay set.
            exStyles |= (int)ExtendedWindowStyles.WS_EX_TOOLWINDOW;
            exStyles |= (int)ExtendedWindowStyles.WS_EX_NOACTIVATE;
            exStyles |= (int)ExtendedWindowStyles.WS_EX_TOPMOST;
            this.SetAttributes(handle, exStyles);

            base.OnSourceInitialized(e);
        }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // Done in Loaded, when the HwndSource exists; if no HwndSource or composition target
            // is found, the default rendering stays.
            if (SettingsStore.Instance.GetValueOrDefault<bool>(GazeSelectionSettings.UseSoftwareRendering))
            {
                var hwndSource = PresentationSource.FromVisual(this) as HwndSource;
                if (hwndSource != null)
                {
                    var hwndTarget = hwndSource.CompositionTarget;
                    if (hwndTarget != null) hwndTarget.RenderMode = RenderMode.SoftwareOnly;
                }
            }
        }
    }
}
