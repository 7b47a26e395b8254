using System;
using System.Runtime.Serialization;
using System.Windows;

namespace Tobii.QuavaRia.Common.Data
{
    /// <summary>
    /// A screen point with the time (microseconds) it was measured.
    /// </summary>
    [DataContract]
    public class TimestampedPoint
    {
        public TimestampedPoint(Point point, UInt64 timestamp)
        {
            Point = point;
            Timestamp = timestamp;
        }

        public TimestampedPoint(double x, double y, UInt64 timestamp)
            : this(new Point(x, y), timestamp)
        {
        }

        [DataMember]
        public Point Point { get; private set; }

        [DataMember]
        public UInt64 Timestamp { get; private set; }
    }
}
