/*
 * Event argument types that each carry one new value for a client or eye tracker status change, so
 * handlers read the state directly instead of querying the source. The shutdown request type
 * carries no data and only signals the request.
 */
using System;

namespace Tobii.GazeSelection.Common.EyeTracking
{
	public class ClientIsEnabledChangedEventArgs : EventArgs
	{
		public ClientIsEnabledChangedEventArgs(bool isEnabled)
		{
			IsEnabled = isEnabled;
		}

		public bool IsEnabled { get; set; }
	}

	public class EyeTrackerConnectedChangedEventArgs : EventArgs
	{
		public EyeTrackerConnectedChangedEventArgs(bool isEyeTrackerConnected)
		{
			IsEyeTrackerConnected = isEyeTrackerConnected;
		}

		public bool IsEyeTrackerConnected { get; set; }
	}

	public class UserPresenceChangedEventArgs : EventArgs
	{
		public UserPresenceChangedEventArgs(bool userPresent)
		{
			UserPresent = userPresent;
		}

		public bool UserPresent { get; set; }
	}

	public class CurrentUserNameChangedEventArgs : EventArgs
	{
		public CurrentUserNameChangedEventArgs(string name)
		{
			CurrentUserName = name;
		}

		/// <summary>
		/// Unlike the boolean payloads, the name can be set only through the constructor.
		/// </summary>
		public string CurrentUserName { get; private set; }
	}

	public class ClientShutdownRequestedEventArgs : EventArgs
	{

	}
}
