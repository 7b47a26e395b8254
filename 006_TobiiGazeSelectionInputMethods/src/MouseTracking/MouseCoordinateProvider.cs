/*
 * Polls the cursor position on a DispatcherTimer and republishes each reading, stamped with UTC
 * time, as LastCoordinate and as a CoordinateChanged event. Polling starts in the constructor and
 * stops on Disable or dispose.
 */
using System;
using System.Windows.Threading;

using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.Mouse;
using Tobii.GazeSelection.Common.Selection;

using ZalreRia.SharedComponents.Utilities;

namespace Tobii.GazeSelection.InputMethods.MouseTracking
{
    public class MouseCoordinateProvider: DisposableBase, ICoordinateProvider
    {
        private readonly DispatcherTimer _timer;

        public MouseCoordinateProvider(double updateFrequency)
        {
            // The interval is the period in seconds; for example, 60 gives about 16.7 ms. A
            // frequency of 0 yields infinity, which TimeSpan.FromSeconds rejects with an
            // exception.
            _timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1 / updateFrequency) };

            Enable();
        }

        public event EventHandler<CoordinateChangedEventArgs> CoordinateChanged;

        public TimestampedCoordinate LastCoordinate { get; private set; }

        public void Enable()
        {
            if (_timer != null)
            {
                // Each Enable adds another OnTick subscription, so calling it twice without
                // Disable reads and publishes the cursor twice per tick.
                _timer.Tick += OnTick;
                _timer.Start();
            }
        }

        public void Disable()
        {
            if (_timer != null)
            {
                _timer.Tick -= OnTick;
                _timer.Stop();
            }
        }

        protected override void Dispose(bool disposeManaged)
        {
            if (disposeManaged)
            {
                Disable();
            }
        }

        private void OnTick(object sender, EventArgs eventArgs)
        {
            var reading = CursorUtils.CurrentCursorPosition();

            LastCoordinate = new TimestampedCoordinate(reading.ToDiuPoint(), DateTime.UtcNow);

            CoordinateChanged?.Invoke(this, new CoordinateChangedEventArgs(LastCoordinate.Coordinate, LastCoordinate.Timestamp));
        }
    }
}
