/*
 * Three 3D points: upper-left, upper-right and lower-left.
 */
namespace Tobii.EyeTracking.IO
{
	public class XConfiguration
	{
		public Point3D UpperLeft
		{
			get;
			set;
		}

		public Point3D UpperRight
		{
			get;
			set;
		}

		public Point3D LowerLeft
		{
			get;
			set;
		}
	}
}
