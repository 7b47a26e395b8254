// Stands in for the native tetio library: its clocks, in microseconds. The stand-in tracker runs
// on this machine, so the tracker and the default clock share one time base.
using System;
using System.Diagnostics;

namespace Tobii.EyeTracker.StandIn
{
    internal sealed class Clock
    {
        private static readonly Stopwatch Machine = Stopwatch.StartNew();

        private readonly Tetio.tobii_sdk_clock_get_time_fn_t _time;
        private readonly Tetio.tobii_sdk_clock_get_resolution_fn_t _resolution;
        private readonly Tetio.tobii_sdk_clock_destroy_fn_t _destroy;
        private readonly IntPtr _userData;

        public Clock()
        {
        }

        public Clock(Tetio.tobii_sdk_clock_get_time_fn_t time, Tetio.tobii_sdk_clock_get_resolution_fn_t resolution, Tetio.tobii_sdk_clock_destroy_fn_t destroy, IntPtr userData)
        {
            _time = time;
            _resolution = resolution;
            _destroy = destroy;
            _userData = userData;
        }

        public static long MachineTime
        {
            get { return Machine.ElapsedTicks * 1000000L / Stopwatch.Frequency; }
        }

        public long Time()
        {
            if (_time == null)
            {
                return MachineTime;
            }
            var error = IntPtr.Zero;
            var time = _time(_userData, ref error);
            ThrowOn(error);
            return time;
        }

        public long Resolution()
        {
            if (_resolution == null)
            {
                return Math.Max(1L, 1000000L / Stopwatch.Frequency);
            }
            var error = IntPtr.Zero;
            var resolution = _resolution(_userData, ref error);
            ThrowOn(error);
            return resolution;
        }

        public void Destroy()
        {
            if (_destroy != null)
            {
                _destroy(_userData);
            }
        }

        private static void ThrowOn(IntPtr error)
        {
            if (error != IntPtr.Zero)
            {
                var e = Handles.Get<NativeError>(error);
                throw new TetioException(e.Code, e.Message);
            }
        }
    }
}
