using System;
using Tobii.QuavaRia.Common.Data;

namespace Tobii.QuavaRia.Common.Filters
{
    /// <summary>
    /// A source of gaze coordinates.
    /// </summary>
    public interface ICoordinateProvider
    {
        event EventHandler<CoordinateEventArgs> Coordinate;
    }
}
