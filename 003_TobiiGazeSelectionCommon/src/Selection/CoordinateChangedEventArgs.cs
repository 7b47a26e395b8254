/*
 * Carries one gaze coordinate and its capture time to CoordinateChanged handlers. The double-pair
 * and TimestampedCoordinate constructors both chain into the first one, so every form ends with
 * the same two properties set.
 */
using System;
using ZalreRia.SharedComponents.DisplayAreaHandling;

namespace Tobii.GazeSelection.Common.Selection
{
    public class CoordinateChangedEventArgs : EventArgs
    {
        public CoordinateChangedEventArgs(DiuPoint coordinate, DateTime timestamp)
        {
            this.Coordinate = coordinate;
            this.Timestamp = timestamp;
        }

        public CoordinateChangedEventArgs(double x, double y, DateTime timestamp):this(new DiuPoint(x, y), timestamp)
        {           
        }

        public CoordinateChangedEventArgs(TimestampedCoordinate timestampedCoordinate):this(timestampedCoordinate.Coordinate, timestampedCoordinate.Timestamp)
        {           
        }

        public DiuPoint Coordinate { get; private set; }

        /// <summary>
        /// Unlike Coordinate, the timestamp can still be reassigned after construction.
        /// </summary>
        public DateTime Timestamp { get; set; }
    }
}
