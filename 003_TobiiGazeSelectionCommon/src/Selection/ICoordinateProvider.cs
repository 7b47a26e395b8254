/*
 * Disposable coordinate source that raises change events, keeps the last timestamped coordinate
 * and can be enabled or disabled.
 */
using System;

namespace Tobii.GazeSelection.Common.Selection
{
    public interface ICoordinateProvider : IDisposable
    {
        event EventHandler<CoordinateChangedEventArgs> CoordinateChanged;
        TimestampedCoordinate LastCoordinate { get; }
        void Enable();
        void Disable();
    }
}
