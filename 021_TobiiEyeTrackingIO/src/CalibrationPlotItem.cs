/*
 * Holds one calibration sample: a true target position plus each eye's mapped position and integer
 * status.
 */
namespace Tobii.EyeTracking.IO
{
	public class CalibrationPlotItem
	{
		public Point2D TruePosition
		{
			get;
			set;
		}

		public Point2D LeftMapPosition
		{
			get;
			set;
		}

		public int LeftStatus
		{
			get;
			set;
		}

		public Point2D RightMapPosition
		{
			get;
			set;
		}

		public int RightStatus
		{
			get;
			set;
		}
	}
}
