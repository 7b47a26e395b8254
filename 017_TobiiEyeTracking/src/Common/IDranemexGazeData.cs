using Tobii.EyeTracking.Utilities;

namespace Tobii.EyeTracking.Common
{
	/// <summary>
	/// Container for a gaze data sample.
	/// </summary>
	public interface IDranemexGazeData
	{
		/// <summary>
		/// Time of the sample in microseconds; a long holds this range where an int would overflow
		/// after about 35 minutes.
		/// </summary>
		long TimestampMicroSec { get; }

		/// <summary>
		/// Left eye 3D position relative to tracker origin in mm and in tracker coordinate system, where x points to the left of the tracker (from the viewer's perspective) and y points towards the user, z points upwards, origo is located in the middle of the tracker.
		/// </summary>
		Point3D LeftEyePos { get; }
		/// <summary>
		/// Right eye 3D position relative to tracker origin in mm and in tracker coordinate system, where x points to the left of the tracker (from the viewer's perspective) and y points towards the user, z points upwards, origo is located in the middle of the tracker.
		/// </summary>
		Point3D RightEyePos { get; }
		/// <summary>
		/// Left eye 3D position relative to ETD in the user coordinate system, (0,0,0) is located in the top left corner of the ETD. Positive direction is towards the right of the ETD and outwards of the screen. The coordinate units is normalized to TrackBox, x:range 0.4 = 352.0 mm, y & z: range 0.56 = 155.0 mm.
 		/// </summary>
		Point3D LeftEyeRelativePos { get; }
		/// <summary>
		/// Right eye 3D position relative to ETD in the user coordinate system, (0,0,0) is located in the top left corner of the ETD. Positive direction is towards the right of the ETD and outwards of the screen. The coordinate units is normalized to TrackBox, x:range 0.4 = 352.0 mm, y & z: range 0.56 = 155.0 mm.
		/// </summary>
		Point3D RightEyeRelativePos { get; }
		/// <summary>
		/// Left eye's gaze point location X,Y on calibration/curved/flat plane in mm, Z is always 0.
		/// </summary>
		Point3D LeftEyeGazePoint { get; }
		/// <summary>
		/// Right eye's gaze point location X,Y on calibration/curved/flat plane in mm, Z is always 0.
		/// </summary>
		Point3D RightEyeGazePoint { get; }
		/// <summary>
		/// Left eye gaze point on the curved plane measured as percentage. The origin of the coordinate system is located in the upper left corner, x is to the right and y is downwards. The values are normalized.
		/// </summary>
		Point2D LeftEyeRelativeGazePoint { get; }
		/// <summary>
		/// Right eye gaze point on the curved plane measured as percentage. The origin of the coordinate system is located in the upper left corner, x is to the right and y is downwards. The values are normalized.
		/// </summary>
		Point2D RightEyeRelativeGazePoint { get; }
		/// <summary>
		/// Specifies validity of left parameter.
		/// </summary>
		DranemexEyeValidity ValidityLeftEye { get; }
		/// <summary>
		/// Specifies validity of right parameter.
		/// </summary>
		DranemexEyeValidity ValidityRightEye { get; }
		/// <summary>
		/// Left eye pupil diameter.
		/// </summary>
		double LeftEyePupilDiameter { get; }
		/// <summary>
		/// Right eye pupil diameter.
		/// </summary>
		double RightEyePupilDiameter { get; }
	}
}
