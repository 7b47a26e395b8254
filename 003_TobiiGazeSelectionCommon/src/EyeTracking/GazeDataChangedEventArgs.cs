/*
 * Carries one processed gaze sample: the gaze point, whether each eye was found, each eye's camera
 * position and distance, the sample time and the UseEyeX flag.
 */
using System;
using System.Windows;

namespace Tobii.GazeSelection.Common.EyeTracking
{
	public class GazeDataChangedEventArgs : EventArgs
	{
		public GazeDataChangedEventArgs(Point gazePoint, bool foundLeftEye, bool foundRightEye, Point cameraLeftEye, Point cameraRightEye, double distanceLeftEye, double distanceRightEye, DateTime timestamp, bool useEyeX)
		{
			CameraLeftEye = cameraLeftEye;
			CameraRightEye = cameraRightEye;
			DistanceLeftEye = distanceLeftEye;
			DistanceRightEye = distanceRightEye;
			GazePointData = gazePoint;
			FoundLeftEye = foundLeftEye;
			FoundRightEye = foundRightEye;
			Timestamp = timestamp;
			UseEyeX = useEyeX;
		}

		public Point CameraLeftEye { get; protected set; }
		public Point CameraRightEye { get; protected set; }
		public double DistanceLeftEye { get; protected set; }
		public double DistanceRightEye { get; protected set; }
		/// <summary>
		/// Only this property has a public setter, so a handler can replace the gaze point on the
		/// shared instance. The others are fixed at construction or by subclasses.
		/// </summary>
		public Point GazePointData { get; set; }
		public bool FoundLeftEye { get; protected set; }
		public bool FoundRightEye { get; protected set; }
		public DateTime Timestamp { get; protected set; }
		public bool UseEyeX { get; protected set; }
	}
}
