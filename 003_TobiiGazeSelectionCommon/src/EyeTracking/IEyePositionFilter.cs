/*
 * Turns one raw gaze event into a pair of Points.
 */
using System;
using System.Windows;

namespace Tobii.GazeSelection.Common.EyeTracking
{
    public interface IEyePositionFilter
    {
        Tuple<Point, Point> Filter(RawGazeCoordinateEventArgs e);
    }
}
