using Tobii.EyeTracking.IO.Glue;

namespace Tobii.EyeTracking.IO
{
	/// <summary>
	/// An object containing the current state for a synchronized clock.
	/// </summary>
    public class SyncState
	{
		private readonly SyncStateWrapper _internalState;

		/// <summary>
		/// The wrapper is required because every property reads from it.
		/// </summary>
		internal SyncState(SyncStateWrapper internalState)
		{
			ThrowIf.ArgumentIsNull(internalState, "internalState");

			_internalState = internalState;
		}

		/// <summary>
		/// Gets number of points used in the synchronization.
		/// </summary>
		public int NumberOfPointsInUse
		{
			// The native count is unsigned and is cast to int here.
			get { return (int) _internalState.NumberOfPointsInUse; }
		}

		/// <summary>
		/// Gets the overall stability of the synchronization.
		/// </summary>
		public SyncStatus Status
		{
			get { return _internalState.SyncStatus; }
		}

		/// <summary>
		/// Gets the estimated statistical error of the synchronization, in microseconds.
		/// </summary>
		public long ErrorApproximation
		{
			get { return _internalState.ErrorApproximation; }
		}

		/// <summary>
		/// Gets the sample point at the specified index.
		/// </summary>
		/// <param name="index">Index of the sample point. Must be a number between
		/// zero and <see cref="NumberOfPointsInUse"/>.</param>
		/// <returns></returns>
		public SyncPoint GetSyncPoint(int index)
		{
			// A negative index becomes a very large unsigned value after this cast, so callers
			// must pass a value from zero up to NumberOfPointsInUse.
			return _internalState.GetSyncPoint((uint) index);
		}
	}
}
