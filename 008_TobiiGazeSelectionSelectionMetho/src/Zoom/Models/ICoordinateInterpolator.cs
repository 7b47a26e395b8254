/*
 * Contract that returns a point interpolated for the given timestamp.
 */
using System;
using ZalreRia.SharedComponents.DisplayAreaHandling;

namespace Tobii.GazeSelection.SelectionMethods.Zoom.Models
{
    public interface ICoordinateInterpolator
    {
        DiuPoint GetInterpolatedPoint(DateTime timestamp);
    }
}
