/*
 * Mutable 2D point of doubles; ToString renders (1, 2) as "Point2D [X=1 , Y=2]".
 */
namespace Tobii.EyeTracking.IO
{
	public struct Point2D
	{
		public double X { get; set; }

		public double Y { get; set; }

		public Point2D(double x, double y)
		{
			this = default(Point2D);
			X = x;
			Y = y;
		}

		public override string ToString()
		{
			return $"Point2D [X={X} , Y={Y}]";
		}
	}
}
