using System;

namespace Tobii.QuavaRia.Common.Data
{
    /// <summary>
    /// Carries a gaze coordinate.
    /// </summary>
    public class CoordinateEventArgs : EventArgs
    {
        public CoordinateEventArgs(TimestampedPoint coordinateItem)
        {
            CoordinateItem = coordinateItem;
        }

        public TimestampedPoint CoordinateItem { get; private set; }
    }
}
