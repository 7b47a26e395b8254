using System;

namespace ZalreRia.SharedComponents.Feedback.Dwell
{
    /// <summary>
    /// The new dwell state and the point, in pixels, the dwell is centred on.
    /// </summary>
    public class DwellStateChangedEventArgs : EventArgs
    {
        public DwellStateChangedEventArgs(DwellState newState, double x, double y)
        {
            NewState = newState;
            X = x;
            Y = y;
        }

        public DwellState NewState { get; private set; }

        public double X { get; private set; }

        public double Y { get; private set; }
    }
}
