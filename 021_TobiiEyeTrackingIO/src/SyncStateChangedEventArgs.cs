using System;

namespace Tobii.EyeTracking.IO
{
	/// <summary>
	/// Data for the <see cref="ISyncManager.SyncStateChanged"/> event.
	/// </summary>
    public class SyncStateChangedEventArgs : EventArgs
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="SyncStateChangedEventArgs"/> class.
		/// </summary>
		/// <param name="syncState">State of the sync.</param>
        public SyncStateChangedEventArgs(SyncState syncState)
		{
			// The state is stored as given and is not checked for null.
			SyncState = syncState;
		}

		/// <summary>
		/// Gets the sync state.
		/// </summary>
		/// <value>
		/// The sync state.
		/// </value>
		public SyncState SyncState { get; private set; }
	}
}
