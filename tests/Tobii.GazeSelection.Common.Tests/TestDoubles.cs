using System;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.Selection;
using ZalreRia.SharedComponents.DisplayAreaHandling;
using ZalreRia.SharedComponents.Utilities;

namespace Tobii.GazeSelection.Common.Tests
{
    internal sealed class FakeCoordinateProvider : ICoordinateProvider
    {
        public event EventHandler<CoordinateChangedEventArgs> CoordinateChanged;

        public TimestampedCoordinate LastCoordinate { get; private set; }

        public void Send(double x, double y, DateTime timestamp)
        {
            LastCoordinate = new TimestampedCoordinate(new DiuPoint(x, y), timestamp);
            CoordinateChanged?.Invoke(this, new CoordinateChangedEventArgs(x, y, timestamp));
        }

        public bool HasSubscribers => CoordinateChanged != null;

        public void Enable() { }
        public void Disable() { }
        public void Dispose() { }
    }

    internal sealed class FakeMouseHook : ILowLevelMouseHook
    {
        public event EventHandler<LowLevelMouseEventArgs> MouseMoved;
        public event EventHandler<LowLevelMouseEventArgs> MouseDown;
        public event EventHandler<LowLevelMouseEventArgs> MouseUp;

        public void Move(bool injected) => MouseMoved?.Invoke(this, new LowLevelMouseEventArgs(new System.Windows.Point(1, 1), injected));

        public void RegisterClickConsumer(object requestSource, Func<LowLevelMouseEventArgs, bool> shouldClickBeConsumed) { }
        public void UnregisterClickConsumer(object requestSource) { }
        public void PauseHook() { }
        public void ResumeHook() { }
    }

    internal sealed class FakeClock : IDateTimeProvider
    {
        public DateTime CurrentTime { get; set; } = new DateTime(2020, 1, 1, 12, 0, 0, DateTimeKind.Utc);
    }

    internal sealed class FakeRefreshPump : IRefreshPump
    {
        public event EventHandler<RefreshedEventArgs> Refreshed;
        public event EventHandler<StartedEventArgs> Started;
        public event EventHandler<StoppedEventArgs> Stopped;

        public TimeSpan Interval { get; set; }
        public bool IsPumping { get; private set; }

        public void Tick() => Refreshed?.Invoke(this, new RefreshedEventArgs());

        public void StartPumping() => IsPumping = true;
        public void StopPumping() => IsPumping = false;
        public void Dispose() { }
    }

    internal sealed class FixedDpi : IDpiProvider
    {
        private readonly int _dpi;

        public FixedDpi(int dpi)
        {
            _dpi = dpi;
        }

        public int GetCurrentScreenDpi(int defaultDpi) => _dpi;
        public int GetVirtualScreenDpi(int defaultDpi) => _dpi;
    }
}
