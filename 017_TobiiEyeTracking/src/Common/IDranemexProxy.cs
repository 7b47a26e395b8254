using System;
using Tobii.EyeTracking.Utilities;

namespace Tobii.EyeTracking.Common
{
	public interface IDranemexProxy : IDisposable
	{
		/// <summary>
		/// Connect to the service with the specified host name. Must be called before
		/// invoking any other method defined in DranemexProxy.
		/// </summary>
		/// <param name="hostName">Host name of the server.</param>
		void Connect( DranemexHostName hostName );

		/// <summary>
		/// Disconnects from the connected service.
		/// </summary>
		void Disconnect();

		/// <summary>
		/// Gets the PPU (Product Property Utility) description of the connected server.
		/// </summary>
		DranemexPpuInfo GetPpuInfo();

		/// <summary>
		/// Enables calls for methods that require client authorization.
		/// </summary>
		void Authorize( DranemexPpuInfo ppuInfo, string key );

		/// <summary>
		/// Determines whether gaze data events are real-time (DranemexGazeDataDeliveryMode.RealTime)
		/// or queued until they are posted (DranemexGazeDataDeliveryMode.Post).
		/// </summary>
		DranemexGazeDataDeliveryMode GazeDataDelivery { get; set; }

		/// <summary>
		/// The serial number of a connected tracker.
		/// </summary>
		string SerialNumber { get; }

		/// <summary>
		/// The model of a connected tracker.
		/// </summary>
		string Model { get; }

		/// <summary>
		/// The current firmware version loaded on a connected tracker.
		/// </summary>
		string FirmwareVersion { get; }

		/// <summary>
		/// Set/get the calibration plane.
		/// </summary>
		DranemexCalibPlane CalibPlane { get; set; }

		/// <summary>
		/// Start tracking (and recalibration if in calibration context).
		/// </summary>
		void StartTracking();

		/// <summary>
		/// Stop tracking (and recalibration if in calibration context).
		/// </summary>
		void StopTracking();

		/// <summary>
		/// Enter into a calibration context.
		/// </summary>
		/// <param name="isRecalibration">Whether this is a recalibration or if using new samples.</param>
		void EnterCalibrationContext( bool isRecalibration );

		/// <summary>
		/// Exit any contexts and remove all internally buffered data.
		/// </summary>
		void ExitCalibrationContext();

		/// <summary>
		/// Loads a calibration from raw bytes, such as IDranemexCalibData.RawData from an earlier
		/// calibration, instead of calibrating again.
		/// </summary>
		void LoadCalibration( byte[] rawData );

		/// <summary>
		/// Loads a calibration from a file, as written by SaveCalibrationToFile.
		/// </summary>
		void LoadCalibrationFromFile( string filePath );

		/// <summary>
		/// Save the calibration to a file.
		/// </summary>
		/// <param name="filePath">File name.</param>
		void SaveCalibrationToFile( string filePath );

		/// <summary>
		/// Removes all calibration calibration samples for service calibration.
		/// Remove clickresult for fine tuning clalibration.
		/// </summary>
		void ClearCalibration();

		/// <summary>
		/// Adds a point for calibration.
		/// </summary>
		void AddCalibrationPoint( Point2D calibPoint );

		/// <summary>
		/// Interrupt the calibration process.
		/// </summary>
		void InterruptCalibration();

		/// <summary>
		/// Initiate calibration computation.
		/// </summary>
		void ComputeCalibration();

		/// <summary>
		/// Get calibration data.
		/// </summary>
		IDranemexCalibData GetCalibrationData();

		/// <summary>
		/// Removes the samples of the given calibration points so those points can be calibrated
		/// again without clearing the rest.
		/// </summary>
		void RemoveCalibrationPoints( Point2D[] calibPoints );

		/// <summary>
		/// Raised for each gaze sample while tracking; timing follows GazeDataDelivery.
		/// </summary>
		event EventHandler<DranemexGazeDataEventArgs> GazeData;

		/// <summary>
		/// Raised for gaze samples taken inside a calibration context.
		/// </summary>
		event EventHandler<DranemexGazeDataEventArgs> CalibGazeData;

		event EventHandler<EventArgs> TrackingStarted;

		event EventHandler<EventArgs> TrackingStopped;

		/// <summary>
		/// Raised when the connection opens or is lost; after a loss, calls needing a connection
		/// fail with ConnectionLost.
		/// </summary>
		event EventHandler<DranemexConnectionStateChangedEventArgs> ConnectionStateChanged;

		/// <summary>
		/// Raised for failures reported as a DranemexErrorDescriptor, such as
		/// CalibrationInsufficientData after ComputeCalibration.
		/// </summary>
		event EventHandler<DranemexErrorEventArgs> Error;

		/// <summary>
		/// Whether the client is connected or not.
		/// </summary>
		bool IsConnected { get; }

		/// <summary>
		/// Turns remote wake on for the connected tracker; DeactivateRemoteWake turns it off.
		/// </summary>
		void ActivateRemoteWake();

		void DeactivateRemoteWake();
	}
}
