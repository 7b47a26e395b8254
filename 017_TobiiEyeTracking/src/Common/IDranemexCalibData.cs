using System.Collections.Generic;
using Tobii.EyeTracking.Utilities;

namespace Tobii.EyeTracking.Common
{
	/// <summary>
	/// Container for data samples from calibration context.
	/// </summary>
	public interface IDranemexCalibData
	{
		/// <summary>
		/// A list containing calibration data points.
		/// </summary>
		IList<Point2D> TargetPoints { get; }

		/// <summary>
		/// A dictionary containing the sample points in x- and y-coordinates mapped to
		/// each calibration point for the left eye.
		/// </summary>
		IDictionary<Point2D, IList<Point2D>> DataLeftEye { get; }

		/// <summary>
		/// A dictionary containing the sample points in x- and y-coordinates mapped to
		/// each calibration point for the right eye.
		/// </summary>
		IDictionary<Point2D, IList<Point2D>> DataRightEye { get; }

		/// <summary>
		/// Unparsed calibration bytes, in the form LoadCalibration on the proxy takes, so a
		/// calibration can be kept and restored.
		/// </summary>
		byte[] RawData { get; }
	}
}
