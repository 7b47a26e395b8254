using System;

namespace Tobii.QuavaRia.Common.Data
{
    /// <summary>
    /// Ends a fixation: completed at the given coordinate, or broken off (no coordinate).
    /// </summary>
    public class FixationEndEventArgs : EventArgs
    {
        public FixationEndEventArgs()
        {
        }

        public FixationEndEventArgs(TimestampedPoint coordinateItem)
        {
            CoordinateItem = coordinateItem;
            FixationCompleted = true;
        }

        public TimestampedPoint CoordinateItem { get; private set; }

        public bool FixationCompleted { get; private set; }
    }
}
