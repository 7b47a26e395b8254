namespace Tobii.EyeTracking.IO
{
	/// <summary>
	/// A sample from the clock synchronization process.
	/// </summary>
	public class SyncPoint
	{
		/// <summary>
		/// Fields are mutable through the public setters, so a point can be changed after creation.
		/// </summary>
		private long _localTime;
		private long _remoteTime;
		private long _roundtripTime;

		/// <summary>
		/// Creates a new instance of SyncPoint.
		/// </summary>
		/// <param name="localTime">The local time, in microseconds.</param>
		/// <param name="remoteTime">The remote (tracker) time, in microseconds.</param>
		/// <param name="roundtripTime">The roundtrip synchronization time, in microseconds.</param>
		public SyncPoint(long localTime, long remoteTime, long roundtripTime)
		{
			_localTime = localTime;
			_remoteTime = remoteTime;
			_roundtripTime = roundtripTime;
		}

		/// <summary>
		/// Gets or sets the local time, in microseconds.
		/// </summary>
		public long LocalTime
		{
			get { return _localTime; }
			set { _localTime = value; }
		}

		/// <summary>
		/// Gets or sets the remote (tracker) time, in microseconds.
		/// </summary>
		public long RemoteTime
		{
			get { return _remoteTime; }
			set { _remoteTime = value; }
		}

		/// <summary>
		/// Gets or sets the roundtrip synchronization time, in microseconds.
		/// </summary>
		public long RoundtripTime
		{
			get { return _roundtripTime; }
			set { _roundtripTime = value; }
		}
	}
}
