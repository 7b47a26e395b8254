/*
 * Wraps native factory info for one eye tracker address. It hands that info to EyeTrackerFactory
 * to create trackers, or to SyncManager to create sync managers. The overloads without threading
 * options use CallingThread.
 */
using Tobii.EyeTracking.IO.Glue;

namespace Tobii.EyeTracking.IO
{
	internal class EyeTrackerFactoryInfo : IEyeTrackerFactoryInfo
	{
		internal FactoryInfoWrapper FactoryInfoWrapper
		{
			get;
			private set;
		}

		internal EyeTrackerFactoryInfo(FactoryInfoWrapper factoryInfoWrapper)
		{
			FactoryInfoWrapper = factoryInfoWrapper;
		}

		/// <summary>
		/// Blocks until the native creation request completes in EyeTrackerFactory.
		/// </summary>
		public IEyeTracker CreateEyeTracker()
		{
			return EyeTrackerFactory.CreateEyeTracker(this);
		}

		public IEyeTracker CreateEyeTracker(EventThreadingOptions threadingOptions)
		{
			return EyeTrackerFactory.CreateEyeTracker(this, threadingOptions);
		}

		public ISyncManager CreateSyncManager(Clock clock)
		{
			return new SyncManager(clock, FactoryInfoWrapper, EventThreadingOptions.CallingThread);
		}

		public ISyncManager CreateSyncManager(Clock clock, EventThreadingOptions threadingOptions)
		{
			return new SyncManager(clock, FactoryInfoWrapper, threadingOptions);
		}
	}
}
