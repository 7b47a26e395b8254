using System;
using System.Windows;
using System.Windows.Threading;
using Tobii.EyeTracking;
using Tobii.EyeTracking.Presentation.Wpf.Controls;

namespace Tobii.QuavaRia.PositioningGuide
{
    /// <summary>
    /// Shows the user where the eyes are in the track box once the user has been out of the
    /// optimal position box for a moment, and hides again once the user has been back in it for a
    /// moment; when always visible it shows whenever it may.
    /// </summary>
    public sealed class PositioningGuide : IDisposable
    {
        private static readonly TimeSpan SettleTime = TimeSpan.FromSeconds(1);

        private readonly IDataProvider _dataProvider;
        private readonly IDranemexClientEvents _clientEvents;
        private readonly Func<bool> _allowShow;
        private readonly bool _alwaysVisible;
        private readonly Dispatcher _dispatcher;
        private readonly Point _initialLocation;
        private Window _window;
        private DateTime _lastInBox = DateTime.MaxValue;
        private DateTime _lastOutOfBox = DateTime.MaxValue;
        private bool _wasInBox = true;

        public PositioningGuide(IDataProvider dataProvider, IDranemexClientEvents clientEvents, Func<bool> allowShow, OptimalPositionBoxLimits optimalLimitBox, Point location, bool alwaysVisible)
        {
            if (dataProvider == null)
            {
                throw new ArgumentNullException("dataProvider");
            }

            if (allowShow == null)
            {
                throw new ArgumentNullException("allowShow");
            }

            _dataProvider = dataProvider;
            _clientEvents = clientEvents;
            _allowShow = allowShow;
            OptimalLimitBox = optimalLimitBox;
            _initialLocation = location;
            _alwaysVisible = alwaysVisible;
            _dispatcher = Dispatcher.CurrentDispatcher;
            _dataProvider.NewData += OnNewData;
        }

        public OptimalPositionBoxLimits OptimalLimitBox { get; set; }

        /// <summary>
        /// Where the guide window was last placed; null when it has not been shown.
        /// </summary>
        public Point? WindowLocation { get; private set; }

        public void Dispose()
        {
            _dataProvider.NewData -= OnNewData;
            _dispatcher.BeginInvoke(new Action(() => SetVisible(false)));
        }

        private void OnNewData(object sender, NewDataEventArgs e)
        {
            DateTime now = DateTime.UtcNow;
            bool inBox = OptimalLimitBox == null || OptimalLimitBox.Contains(e);
            if (inBox != _wasInBox)
            {
                _wasInBox = inBox;
                if (inBox)
                {
                    _lastInBox = now;
                }
                else
                {
                    _lastOutOfBox = now;
                }
            }

            bool show;
            if (_alwaysVisible)
            {
                show = true;
            }
            else if (inBox)
            {
                show = _window != null && now - _lastInBox < SettleTime;
            }
            else
            {
                show = _window != null || now - _lastOutOfBox >= SettleTime;
            }

            _dispatcher.BeginInvoke(new Action(() => SetVisible(show && _allowShow())));
        }

        private void SetVisible(bool visible)
        {
            if (visible && _window == null)
            {
                var statusControl = new DranemexTrackStatusControl();
                statusControl.SetDataProvider(_clientEvents);
                _window = new Window
                    {
                        Title = "Positioning Guide",
                        Width = 320,
                        Height = 240,
                        WindowStyle = WindowStyle.ToolWindow,
                        Topmost = true,
                        ShowInTaskbar = false,
                        WindowStartupLocation = WindowStartupLocation.Manual,
                        Left = _initialLocation.X,
                        Top = _initialLocation.Y,
                        Content = statusControl
                    };
                _window.LocationChanged += (s, e) => WindowLocation = new Point(_window.Left, _window.Top);
                _window.Show();
                WindowLocation = new Point(_window.Left, _window.Top);
            }
            else if (!visible && _window != null)
            {
                ((DranemexTrackStatusControl)_window.Content).SetDataProvider(null);
                _window.Close();
                _window = null;
            }
        }
    }
}
