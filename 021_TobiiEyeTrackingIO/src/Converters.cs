/*
 * Builds a Calibration from the blob at index 0 of a parameter stack.
 */
using Tobii.EyeTracking.IO.Glue;

namespace Tobii.EyeTracking.IO
{
	internal static class Converters
	{
		public static Calibration ToCalibration(ParamStackWrapper stack)
		{
			return new Calibration(stack.GetBlob(0));
		}
	}
}
