/*
 * Event argument types: a frame rate value, empty markers for calibration start and stop, and a
 * gaze data item. The types that carry a value also offer an empty constructor and settable
 * properties.
 */
using System;

namespace Tobii.EyeTracking.IO
{
	public class FrameRateChangedEventArgs : EventArgs
	{
		public float FrameRate
		{
			get;
			set;
		}

		public FrameRateChangedEventArgs()
		{
		}

		public FrameRateChangedEventArgs(float frameRate)
		{
			FrameRate = frameRate;
		}
	}
	public class CalibrationStartedEventArgs : EventArgs
	{
		public CalibrationStartedEventArgs()
		{
		}
	}
	public class CalibrationStoppedEventArgs : EventArgs
	{
		public CalibrationStoppedEventArgs()
		{
		}
	}
	public class GazeDataEventArgs : EventArgs
	{
		public IGazeDataItem GazeDataItem
		{
			get;
			set;
		}

		public GazeDataEventArgs()
		{
		}

		public GazeDataEventArgs(IGazeDataItem gazeDataItem)
		{
			GazeDataItem = gazeDataItem;
		}
	}
}
