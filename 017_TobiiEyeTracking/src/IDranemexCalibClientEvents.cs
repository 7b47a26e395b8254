using System;

namespace Tobii.EyeTracking
{
    /// <summary>
    /// The events of an eye tracker client during calibration
    /// </summary>
    public interface IDranemexCalibClientEvents
    {
        event EventHandler<DranemexGazeDataEventArgs> CalibGazeData;
    }
}
