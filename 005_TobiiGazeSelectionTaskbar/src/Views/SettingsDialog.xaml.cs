/*
 * Hosts the settings window: it refuses to close, hides itself from Aero Peek and watches window
 * messages, so that a change of the Windows immersive color set is passed on to
 * ImmersiveColorMapper.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using Tobii.GazeSelection.Common.Win8;
using ZalreRia.SharedComponents.Logging;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.Views;

namespace Tobii.GazeSelection.Taskbar.Views
{
    public partial class SettingsDialog : TopmostBugFixWindow
    {
        private const int SettingChangeMessage = 0x001A;
        private const string ImmersiveColorSetName = "ImmersiveColorSet";

        public SettingsDialog()
        {
            InitializeComponent();

            SourceInitialized += WindowSourceInitialized;
            // Cancels each Closing request, so Close calls and the title-bar close button leave
            // the window open.
            Closing += (sender, args) => args.Cancel = true;

            Title = "GazeSelectionSettingsWindow";
        }

        /// <summary>
        /// The message hook can only be added once the window's HwndSource exists, which is why
        /// this runs on SourceInitialized.
        /// </summary>
        private void WindowSourceInitialized(object sender, EventArgs e)
        {
            var source = PresentationSource.FromVisual(this) as HwndSource;
            if (source != null)
            {
                source.AddHook(WndProc);
            }
            else
            {
                Log.Error("Could not add handler for Windows messages to settings dialog window.");
            }

            this.ExcludeFromAeroPeek();
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr winParam, IntPtr param, ref bool handled)
        {
            // 0x001A is the Windows setting-change message; its lParam points to the name of the
            // setting area that changed.
            if (msg == SettingChangeMessage && Marshal.PtrToStringAuto(param) == ImmersiveColorSetName)
            {
                ImmersiveColorMapper.Instance.OnColorSetChanged();
            }
            // handled is left false, so the message still goes on to default processing.
            return IntPtr.Zero;
        }
    }
}
