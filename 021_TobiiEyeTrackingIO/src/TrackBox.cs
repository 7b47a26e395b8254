/*
 * Holds eight independently settable 3D points; nothing here relates them to each other or checks
 * them.
 */
namespace Tobii.EyeTracking.IO
{
	public class TrackBox
	{
		public Point3D Point1
		{
			get;
			set;
		}

		public Point3D Point2
		{
			get;
			set;
		}

		public Point3D Point3
		{
			get;
			set;
		}

		public Point3D Point4
		{
			get;
			set;
		}

		public Point3D Point5
		{
			get;
			set;
		}

		public Point3D Point6
		{
			get;
			set;
		}

		public Point3D Point7
		{
			get;
			set;
		}

		public Point3D Point8
		{
			get;
			set;
		}
	}
}
