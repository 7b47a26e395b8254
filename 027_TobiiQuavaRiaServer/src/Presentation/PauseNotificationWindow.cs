using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using Microsoft.Win32;
using Tobii.QuavaRia.Common.Settings;
using Tobii.QuavaRia.PlatformServices.Win32;
using Tobii.QuavaRia.PlatformServices.Win32.Win32Types;
using Point = System.Windows.Point;
using Size = System.Windows.Size;

namespace Tobii.QuavaRia.Server.Presentation
{
    public partial class PauseNotificationWindow : Window
    {
        private const int GwlStyle = -16;
        private const int WsMaximizeBox = 0x00010000;
        private const int WmWindowPosChanging = 0x0046;
        private const uint SwpNoMove = 0x0002;

        private readonly IProvideSettings _settingsProvider;

        public PauseNotificationWindow(IProvideSettings settingsProvider)
        {
            if (settingsProvider == null)
            {
                throw new ArgumentNullException("settingsProvider");
            }
            InitializeComponent();
            Loaded += OnWindowLoaded;
            _settingsProvider = settingsProvider;
        }

        protected IntPtr Handle { get; set; }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            Handle = new WindowInteropHelper(this).Handle;
            var hwndSource = HwndSource.FromHwnd(Handle);
            if (hwndSource != null)
            {
                hwndSource.AddHook(WndProc);

                // Remove the maximize box
                int style = User32.GetWindowLong(Handle, GwlStyle);
                style &= ~WsMaximizeBox;
                User32.SetWindowLong(Handle, GwlStyle, style);
            }
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            DragMove();
        }

        private void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            UpdatePosition(this, EventArgs.Empty);
            SystemEvents.DisplaySettingsChanged += UpdatePosition;
            NativeMethods.SetHiddenOwnerTopmost(this);
        }

        private void UpdatePosition(object sender, EventArgs eventArgs)
        {
            var settings = _settingsProvider.GetServerSettings();
            if (settings.PauseNotificationArea.Width == 0.0 || settings.PauseNotificationArea.Height == 0.0)
            {
                Left = ScreenArea.PrimaryScreenSizeDiu.Width / 2.0 - ActualWidth / 2.0;
                Top = ScreenArea.PrimaryScreenSizeDiu.Height - ActualHeight;
            }
            else
            {
                Left = ScreenArea.PrimaryScreenSizeDiu.Width*settings.PauseNotificationArea.Left;
                Top = ScreenArea.PrimaryScreenSizeDiu.Height*settings.PauseNotificationArea.Top;
            }
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
            var settings = _settingsProvider.GetServerSettings();
            settings.PauseNotificationArea = new Rect(
                new Point(Left/SystemParameters.PrimaryScreenWidth, Top/SystemParameters.PrimaryScreenHeight),
                new Size(ActualWidth/SystemParameters.PrimaryScreenWidth,
                    ActualHeight/SystemParameters.PrimaryScreenHeight));
            _settingsProvider.Update(settings);
            SystemEvents.DisplaySettingsChanged -= UpdatePosition;
        }

        private static IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WmWindowPosChanging)
            {
                var windowpos = (WINDOWPOS) Marshal.PtrToStructure(lParam, typeof (WINDOWPOS));
                if ((windowpos.flags & SwpNoMove) != SwpNoMove)
                {
                    windowpos.x = Math.Min(Math.Max(0, windowpos.x),
                        (int) ScreenArea.PrimaryScreenSizePixels.Width - windowpos.cx);
                    windowpos.y = Math.Min(Math.Max(0, windowpos.y),
                        (int) ScreenArea.PrimaryScreenSizePixels.Height - windowpos.cy);
                }
                Marshal.StructureToPtr(windowpos, lParam, false);
            }
            return IntPtr.Zero;
        }
    }
}
