/*
 * Carries the EyeTrackerInfo for a browser event; it is set only at construction.
 */
using System;

namespace Tobii.EyeTracking.IO
{
	public class EyeTrackerInfoEventArgs : EventArgs
	{
		public EyeTrackerInfo EyeTrackerInfo
		{
			get;
			private set;
		}

		public EyeTrackerInfoEventArgs(EyeTrackerInfo eyeTrackerInfo)
		{
			EyeTrackerInfo = eyeTrackerInfo;
		}
	}
}
