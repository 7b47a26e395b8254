namespace Tobii.QuavaRia.Server.EyeTracking
{
    using System;

    using Tobii.EyeTracking;
    using Tobii.QuavaRia.PlatformServices.Usb;
    using ZalreRia.SharedComponents.IO.Usb;

    /// <summary>
    /// A layer between IEyeTrackerManager and Tobii.EyeTracking.Common.IDranemexConnection. 
    /// Provides only the functionality that is needed.
    /// </summary>
    public interface IEyeTrackerConnection : IDisposable
    {
        /// <summary>
        /// Opens connection.
        /// </summary>
        void Open();

        /// <summary>
        /// Opens connection asynchronously.
        /// </summary>
        void OpenAsync(UsbDeviceInfo deviceInfo);

        /// <summary>
        /// Closes connection.
        /// </summary>
        /// <param name="eyeTrackerUsbDetached">if set to <c>true</c> means that EyeTracker is unplugged (but this is not 100% sure - it's rather check if it REALLY still is).</param>
        void Close(bool eyeTrackerUsbDetached = false);

        /// <summary>
        /// Closes connection asynchronously.
        /// </summary>
        void CloseAsync();

        /// <summary>
        /// Loads calibration data from file.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        void LoadCalibrationFromFile(string filePath);

        /// <summary>
        /// Gets the state of connection.
        /// </summary>
        EyeTrackerConnectionState State { get; }

        /// <summary>
        /// Occurs when state changed.
        /// </summary>
        event EventHandler<EventArgs> StateChanged;

        /// <summary>
        /// Occurs when channel changed.
        /// </summary>
        event EventHandler<EventArgs> ChannelChanged;

        /// <summary>
        /// Occurs when channel changing.
        /// </summary>
        event EventHandler<EventArgs> ChannelChanging;

        /// <summary>
        /// Gets or sets the address - if not explicitly specified, the tracker is auto-discovered.
        /// </summary>
        /// <value>The address.</value>
        string Address { get; set; }

        /// <summary>
        /// Gets or sets the port.
        /// </summary>
        /// <value>The port.</value>
        int Port { get; set; }

        /// <summary>
        /// Gets the serial number of eye tracker - empty string when not connected.
        /// </summary>
        string SerialNumber { get; }

        /// <summary>
        /// Gets the model of the eye tracker - empty string when not connected.
        /// </summary>
        string Model { get; }

        /// <summary>
        /// Gets the firmware version of the eye tracker - empty string when not connected.
        /// </summary>
        string FirmwareVersion { get; }

        /// <summary>
        ///   Gets the connected channel.
        /// </summary>
        /// <remarks>
        ///   May be null if not connected.
        /// </remarks>
        IDranemexClient Channel { get; }
    }
}
