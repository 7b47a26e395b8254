/*
 * Code-behind for the translucent overlay shown while scrolling. It follows its view model's
 * IsVisible changes to position, show and fade in the window, and while the overlay is visible it
 * polls the cursor every 100 ms. Each poll converts the cursor from pixels to device-independent
 * units and passes it to the view model's NotifyCoordinate, which raises the Scroll event that
 * ScrollManager acts on. When the view model raises Closing, the timer is disposed and the window
 * closes.
 */
using System;
using System.ComponentModel;
using System.Timers;
using System.Windows;
using System.Windows.Media.Animation;
using Tobii.QuavaRia.PlatformServices.Win32;
using Timer = System.Timers.Timer;


namespace Tobii.QuavaRia.WindowsControl.Scroll
{
    public partial class OverlayWindow
    {
        private const double _opacityValue = 0.7;
        private readonly OverlayWindowViewModel _viewModel;
        private readonly Timer _timer;
  
        public OverlayWindow()
        {
            // Need a parameterless constructor
            InitializeComponent();
        }

        public OverlayWindow(OverlayWindowViewModel viewModel)
        {
            // Extended window styles can only be applied once the native handle exists, so they
            // are set in SourceInitialized rather than directly in the constructor.
            this.SourceInitialized += (sender, args) =>
                                          {
                                              var handle = this.GetHandle();
                                              int exstyle = this.GetExStyle(handle);
                                              exstyle |= 0x08000000; // WS_EX_NOACTIVATE
                                              exstyle |= 0x00000080; // WS_EX_TOOLWINDOW
                                              exstyle |= 0x00000020; // WS_EX_TRANSPARENT
                                              this.SetExStyle(handle, exstyle);
                                          };
            InitializeComponent();
            _viewModel = viewModel;
            _viewModel.PropertyChanged += ViewModel_PropertyChanged;
            _viewModel.Closing += ViewModel_Closing;
            DataContext = _viewModel;
            // System.Timers.Timer raises Elapsed on a thread-pool thread, which is why
            // Timer_Elapsed queues Scroll onto the window's dispatcher.
            _timer = new Timer(100d);
            _timer.Elapsed += Timer_Elapsed;
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {

            // The change may be raised from any thread. The handler re-enters itself on the
            // dispatcher thread because window properties can only be set there.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke((Action)(() => ViewModel_PropertyChanged(sender, e)));
                return;
            }

            if (e.PropertyName == "IsVisible")
            {
                // The window is hidden first on every change. Because Show raises IsVisible even
                // while already visible, a repeat show moves the hidden window to the new bounds
                // and then shows it and fades it in again from zero opacity.
                Visibility = Visibility.Hidden;

                if (_viewModel.IsVisible)
                {
                    Top = _viewModel.Bounds.Top;
                    Left = _viewModel.Bounds.Left;
                    Width = _viewModel.Bounds.Width;
                    Height = _viewModel.Bounds.Height;

                    this.BringToTop();
                    Visibility = Visibility.Visible;
                    BeginOpacityAnimation(_readRectGradient, 0, _opacityValue, new Duration(TimeSpan.FromMilliseconds(250)));
                    _timer.Start();
                }
                else
                {
                    _timer.Stop();
                }
            }
        }

        private void ViewModel_Closing(object sender, EventArgs e)
        {
            _timer.Dispose();
            Close();
        }

        private void Scroll()
        {
            var cursorPos = CursorUtilities.GetCursorPosition();
            cursorPos = ScreenArea.PixelsToDiu(cursorPos);
            _viewModel.NotifyCoordinate(cursorPos);
        }

        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(Scroll));
        }

        private static DoubleAnimation BeginOpacityAnimation(UIElement instance, double from, double to, Duration duration)
        {
            var animation = new DoubleAnimation(from, to, duration);
            instance.BeginAnimation(OpacityProperty, animation);

            return animation;
        }
    }
}
