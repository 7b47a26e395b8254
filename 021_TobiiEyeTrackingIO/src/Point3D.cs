/*
 * Mutable 3D point of doubles; ToString renders (1, 2, 3) as "Point3D [X=1 , Y=2 , Z=3 ]".
 */
namespace Tobii.EyeTracking.IO
{
	public struct Point3D
	{
		public double X { get; set; }

		public double Y { get; set; }

		public double Z { get; set; }

		public Point3D(double x, double y, double z)
		{
			this = default(Point3D);
			X = x;
			Y = y;
			Z = z;
		}

		public override string ToString()
		{
			return $"Point3D [X={X} , Y={Y} , Z={Z} ]";
		}
	}
}
