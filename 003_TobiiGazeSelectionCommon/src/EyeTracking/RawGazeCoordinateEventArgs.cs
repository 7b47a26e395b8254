/*
 * Mutable raw tracker sample; EyePositionFilter reads its camera eye positions and uses the two
 * validity codes to decide which eyes to keep.
 */
using System;
using System.Windows;

namespace Tobii.GazeSelection.Common.EyeTracking
{
	public class RawGazeCoordinateEventArgs : EventArgs
	{
		public Point GazePointData { get; set; }
		public Point CameraLeftEye { get; set; }
		public Point CameraRightEye { get; set; }
		public double DistanceLeftEye { get; set; }
		public double DistanceRightEye { get; set; }
		public EyeValidity ValidityLeftEye { get; set; }
		public EyeValidity ValidityRightEye { get; set; }
	}
}
