using System;

namespace Tobii.EyeTracking
{
    /// <summary>
    /// An eye tracker client: its operations and events, outside and during calibration
    /// </summary>
    public interface IDranemexClient : IDranemexClientOperations, IDranemexClientEvents, IDranemexCalibClientOperations, IDranemexCalibClientEvents, IDisposable
    {
    }
}
