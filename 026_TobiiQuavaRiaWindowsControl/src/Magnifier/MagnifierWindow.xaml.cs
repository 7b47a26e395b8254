/*
 * Hosts the magnifier lens window and plays an animation for each state change the model requests.
 * Once its native handle exists, the window is made click-through and a tool window. It leaves
 * click-through only while magnified, so the zoomed lens can take input. While the magnifier is
 * enabled, a timer raises the window to the top every 200 ms unless a screensaver or the logon
 * desktop is showing. Each storyboard is chosen from the new state together with the last state
 * seen, which is saved after every change.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Tobii.QuavaRia.PlatformServices.Win32;

namespace Tobii.QuavaRia.WindowsControl.Magnifier
{

    /// <summary>
    /// Interaction logic for MagnifierWindow.xaml
    /// </summary>
    public partial class MagnifierWindow : MagnifierWindowBase
    {
        private readonly MagnifierWindowViewModel _viewModel;
        /// <summary>
        /// Reused buffer for the foreground window's class name; its capacity limits how many
        /// characters GetClassName writes.
        /// </summary>
        private readonly StringBuilder _className = new StringBuilder(128);
        private readonly DispatcherTimer _topmostTimer;

        private const int _defaultTopmostTimeout = 200;

        private MagnifierState _lastState = MagnifierState.Disabled;

        public MagnifierWindow(MagnifierWindowViewModel viewModel)
        {
            _viewModel = viewModel;
            DataContext = _viewModel;
            InitializeComponent();
            // Extended styles need a native window handle, which exists only from
            // SourceInitialized on.
            SourceInitialized += MagnifierWindow_SourceInitialized;
            // ResultingLeft and ResultingTop follow the view model's position; these handlers copy
            // them to the real window position, shifted as the view model keeps a magnified lens
            // on the screen.
            DependencyPropertyDescriptor.FromProperty(ResultingLeftProperty, typeof(MagnifierWindowBase))
                .AddValueChanged(this, (d, e) => {
                    Left = ResultingLeft + _viewModel.AdjustWindowTranslateX;
                });
            DependencyPropertyDescriptor.FromProperty(ResultingTopProperty, typeof(MagnifierWindowBase))
                .AddValueChanged(this, (d, e) => {
                    Top = ResultingTop + _viewModel.AdjustWindowTranslateY;
                });
            // The DispatcherTimer constructor that takes a callback starts the timer at once, so
            // IsEnabled is cleared here. The timer then runs only from a Disabled to Standard
            // change until the next Disabled.
            _topmostTimer = new DispatcherTimer(TimeSpan.FromMilliseconds(_defaultTopmostTimeout), DispatcherPriority.Normal, TopmostTimerTimeout, Dispatcher)
            {
                IsEnabled = false,
            };
        }

        private void MagnifierWindow_SourceInitialized(object sender, EventArgs e)
        {
            var handle = this.GetHandle();
            // WS_EX_TRANSPARENT, WS_EX_TOOLWINDOW
            var exStyle = this.GetExStyle(handle) | 0x00000020 | 0x00000080;
            this.SetExStyle(handle, exStyle);
            this.ExcludeFromAeroPeek();
        }

        /// <summary>
        /// Make sure the window with magnifier crosshair stays above other windows.
        /// </summary>
        /// <param name="sender">Timer starting this method.</param>
        /// <param name="e">Not used.</param>
        public void TopmostTimerTimeout(object sender, EventArgs e)
        {
            // Ticks run on the window's dispatcher, so this foreground check and the raise happen
            // on the UI thread.
            User32.GetClassName(User32.GetForegroundWindow(), _className, _className.Capacity);

            bool lockedKeyboard = false;
            // Check if a screensaver is running (SPI_GETSCREENSAVERRUNNING).
            User32.SystemParametersInfo(
                114,
                0,
                ref lockedKeyboard,
                0);

            // If a screensaver is running, don't bring the window to top.
            // If className is "LOGON" the secure desktop (log on window) is showing.
            if (!lockedKeyboard && _className.ToString() != "LOGON")
            {
                this.BringToTop();
                _viewModel.NotifyBringingMagnifierWindowToTop();
            }
        }

        /// <summary>
        /// Turns click-through on, so mouse input goes to the windows below the lens.
        /// </summary>
        private void SetTransparent()
        {
            var handle = this.GetHandle();
            // WS_EX_TRANSPARENT
            var exStyle = this.GetExStyle(handle) | 0x00000020;
            this.SetExStyle(handle, exStyle);
        }

        /// <summary>
        /// Clears only the click-through bit, so the tool window style set at startup is kept.
        /// </summary>
        private void SetNonTransparent()
        {
            var handle = this.GetHandle();
            // ~WS_EX_TRANSPARENT
            var exStyle = this.GetExStyle(handle) & ~0x00000020;
            this.SetExStyle(handle, exStyle);
        }

        public void HideWithCheck()
        {
            // Invoke is synchronous, so a caller on another thread returns only after the window
            // is hidden.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action(HideWithCheck));
                return;
            }
            Hide();
        }

        public void ShowWithCheck()
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action(ShowWithCheck));
                return;
            }
            Show();
        }

        internal void AnimateStateChange()
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action(AnimateStateChange));
                return;
            }

            // Standard plays the zoom-out storyboard after Magnified and the standard one after
            // Disabled or Clicked. Clicked animates only when coming from Magnified. Only
            // Magnified makes the window take input.
            switch (_viewModel.State)
            {
                case MagnifierState.Magnified:
                    ((Storyboard)FindResource("_zoomInStoryboard")).Begin();
                    SetNonTransparent();
                    break;

                case MagnifierState.Standard:
                    if (_lastState == MagnifierState.Magnified)
                    {
                        ((Storyboard)FindResource("_zoomOutStoryboard")).Begin();
                    }
                    else if (_lastState == MagnifierState.Disabled)
                    {
                        ((Storyboard)FindResource("_standardStoryboard")).Begin();
                        // The topmost timer starts only when the magnifier is enabled from
                        // Disabled, and it stops when the magnifier is disabled.
                        _topmostTimer.Start();
                    }
                    else if (_lastState == MagnifierState.Clicked)
                    {
                        ((Storyboard)FindResource("_standardStoryboard")).Begin();
                    }
                    SetTransparent();
                    break;

                case MagnifierState.Clicked:
                    if (_lastState == MagnifierState.Magnified)
                    {
                        ((Storyboard)FindResource("_clickedStoryboard")).Begin();
                    }
                    SetTransparent();
                    break;

                case MagnifierState.Disabled:
                    ((Storyboard)FindResource("_disabledStoryboard")).Begin();
                    SetTransparent();
                    _topmostTimer.Stop();
                    break;
            }
            // A state change sets or clears the shift that keeps the magnified lens on the screen.
            Left = ResultingLeft + _viewModel.AdjustWindowTranslateX;
            Top = ResultingTop + _viewModel.AdjustWindowTranslateY;

            // Saved after the switch so the next change can tell which transition it is.
            _lastState = _viewModel.State;
        }

        private void ZoomOutStoryboardCompleted(object sender, EventArgs e)
        {
            // When zooming out ends, the view model is notified first, and then the lens returns
            // to its standard look.
            _viewModel.ZoomOutCompleted();
            ((Storyboard)FindResource("_standardStoryboard")).Begin();
        }

        private void ClickedStoryboardCompleted(object sender, EventArgs e)
        {
            _viewModel.ClickedCompleted();
        }
    }
}
