using System;
using ZalreRia.SharedComponents.DisplayAreaHandling;

namespace Tobii.GazeSelection.Common
{
    /// <summary>
    /// A gaze coordinate in display independent units with the UTC time it was captured.
    /// </summary>
    public class TimestampedCoordinate
    {
        public TimestampedCoordinate(DiuPoint coordinate, DateTime timestamp)
        {
            Coordinate = coordinate;
            Timestamp = timestamp;
        }

        public DiuPoint Coordinate { get; private set; }

        public DateTime Timestamp { get; private set; }
    }
}
