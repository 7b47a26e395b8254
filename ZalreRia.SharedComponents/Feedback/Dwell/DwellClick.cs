using System;
using System.Windows;
using ZalreRia.SharedComponents.Extensions;
using ZalreRia.SharedComponents.IO.EyeTracking.Filter;
using ZalreRia.SharedComponents.Utilities;

namespace ZalreRia.SharedComponents.Feedback.Dwell
{
    /// <summary>
    /// Detects a dwell in a stream of gaze points, in pixels. A dwell starts (PartlyDwell) at the
    /// first point and lasts while the points stay within DwellRadiusInDegrees of the dwell centre;
    /// held for DwellTimeMilliseconds it completes (FullDwell) once. A point outside the radius
    /// ends it (NoDwell) and starts a new one there. Disabling or cancelling ends it too.
    /// </summary>
    public class DwellClick : DisposableBase
    {
        public const double DwellRadiusInDegrees = 1.5;

        private readonly object _syncRoot = new object();
        private DwellState _state = DwellState.NoDwell;
        private bool _isEnabled;
        private Point _center;
        private int _pointsInDwell;
        private DateTime _dwellStart;

        public DwellClick(int dwellTimeMilliseconds, bool isEnabled)
        {
            DwellTimeMilliseconds = dwellTimeMilliseconds;
            _isEnabled = isEnabled;
        }

        public event EventHandler<DwellStateChangedEventArgs> DwellStateChanged;

        public int DwellTimeMilliseconds { get; set; }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                _isEnabled = value;
                if (!value)
                {
                    CancelDwell();
                }
            }
        }

        public void ProcessGazeData(Point point)
        {
            var timestamp = DateTime.UtcNow;
            if (!_isEnabled || double.IsNaN(point.X) || double.IsNaN(point.Y))
            {
                return;
            }

            lock (_syncRoot)
            {
                if (_state != DwellState.NoDwell &&
                    (point - _center).Length > DwellRadiusInDegrees * FilterContext.PixelsPerDegree)
                {
                    SetState(DwellState.NoDwell);
                }

                if (_state == DwellState.NoDwell)
                {
                    _center = point;
                    _pointsInDwell = 1;
                    _dwellStart = timestamp;
                    SetState(DwellState.PartlyDwell);
                    return;
                }

                if (_state == DwellState.PartlyDwell)
                {
                    // The centre is the mean of the points of this dwell.
                    _pointsInDwell++;
                    _center = new Point(
                        _center.X + (point.X - _center.X) / _pointsInDwell,
                        _center.Y + (point.Y - _center.Y) / _pointsInDwell);

                    if (timestamp - _dwellStart >= TimeSpan.FromMilliseconds(DwellTimeMilliseconds))
                    {
                        SetState(DwellState.FullDwell);
                    }
                }
            }
        }

        public void CancelDwell()
        {
            lock (_syncRoot)
            {
                if (_state != DwellState.NoDwell)
                {
                    SetState(DwellState.NoDwell);
                }
            }
        }

        protected override void Dispose(bool disposeManaged)
        {
            if (disposeManaged)
            {
                _isEnabled = false;
                DwellStateChanged = null;
            }
        }

        private void SetState(DwellState state)
        {
            _state = state;
            DwellStateChanged.Raise(this, new DwellStateChangedEventArgs(state, _center.X, _center.Y));
        }
    }
}
