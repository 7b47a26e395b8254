using System;

namespace Tobii.EyeTracking
{
    /// <summary>
    /// The connection, authorization and tracking operations of an eye tracker client
    /// </summary>
    public interface IDranemexClientOperations
    {
        void Connect(DranemexHostName hostName);

        void Disconnect();

        IAsyncResult BeginDisconnect(AsyncCallback callback, object @object);

        void EndDisconnect(IAsyncResult asyncResult);

        bool IsConnected { get; }

        DranemexPpuInfo GetPpuInfo();

        void Authorize(DranemexPpuInfo ppuInfo, string key);

        DranemexGazeDataDeliveryMode GazeDataDelivery { get; set; }

        string SerialNumber { get; }

        string Model { get; }

        string FirmwareVersion { get; }

        DranemexCalibPlane CalibPlane { get; set; }

        void StartTracking();

        void StopTracking();

        bool IsTracking { get; }

        void ActivateRemoteWake();

        void DeactivateRemoteWake();
    }
}
