using System;

namespace Tobii.EyeTracking.Common
{
	/// <summary>
	/// API for upgrading Tobii Eye Tracker firmware.
	/// </summary>
	public interface IDranemexFirmwareUpgrader : IDisposable
	{
		/// <summary>
		/// Invoked the first time a connection is successuflly opened. Use this event to disable
		/// user actions.
		/// </summary>
		event EventHandler<UpgradeStartedEventArgs> UpgradeStarted;

		/// <summary>
		/// Invoked when erase is completed and re-open HID.
		/// </summary>
		event EventHandler<UpgradeEndedEventArgs> UpgradeEnded;

		/// <summary>
		/// Invoked when progress is made.
		/// </summary>
		event EventHandler<UpgradeProgressedEventArgs> UpgradeProgressed;

		/// <summary>
		/// The connected eye tracking device has data for firmware upgrade.
		/// </summary>
		bool CanPerformUpgrade { get; }

		/// <summary>
		/// Whether firmware upgrading is in progress or not.
		/// </summary>
		bool IsUpgrading { get; }

		/// <summary>
		///  Starts firmware upgrade for an eye tracking device connected with a serial number.
		/// </summary>
		void BeginUpgradeFromSerial( string serialNumber, string firmwareFilePath );
	}
}
