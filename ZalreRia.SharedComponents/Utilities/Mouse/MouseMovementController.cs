using System;
using System.Threading;
using ZalreRia.SharedComponents.Extensions;

namespace ZalreRia.SharedComponents.Utilities.Mouse
{
    /// <summary>
    /// Tells when the user takes over with the physical mouse: moving starts with the first
    /// movement that no program injected, and stops when the mouse has been still for the quiet
    /// time.
    /// </summary>
    public class MouseMovementController : DisposableBase
    {
        private readonly ILowLevelMouseHook _lowLevelMouseHook;
        private readonly TimeSpan _quietTime;
        private readonly Timer _stillTimer;
        private int _isMoving;

        public MouseMovementController(ILowLevelMouseHook lowLevelMouseHook, TimeSpan quietTime)
        {
            _lowLevelMouseHook = lowLevelMouseHook;
            _quietTime = quietTime;
            _stillTimer = new Timer(OnStill);
            _lowLevelMouseHook.MouseMoved += OnMouseMoved;
        }

        public event EventHandler<MouseMovementEventArgs> MouseMovementChanged;

        protected override void Dispose(bool disposeManaged)
        {
            if (disposeManaged)
            {
                _lowLevelMouseHook.MouseMoved -= OnMouseMoved;
                _stillTimer.Dispose();
            }
        }

        private void OnMouseMoved(object sender, LowLevelMouseEventArgs e)
        {
            if (e.IsInjected)
            {
                return;
            }

            _stillTimer.Change(_quietTime, Timeout.InfiniteTimeSpan);
            if (Interlocked.Exchange(ref _isMoving, 1) == 0)
            {
                MouseMovementChanged.Raise(this, new MouseMovementEventArgs(true));
            }
        }

        private void OnStill(object state)
        {
            if (Interlocked.Exchange(ref _isMoving, 0) == 1)
            {
                MouseMovementChanged.Raise(this, new MouseMovementEventArgs(false));
            }
        }
    }
}
