/*
 * Holds the noise range that both adjusters map onto a 0 to 1 level, defaulting to 65 to 130.
 */
namespace Tobii.GazeSelection.Common.EyeTracking
{
	public class ExponentialSmoothingAdjusterBase
	{
		public ExponentialSmoothingAdjusterBase()
		{
			LowNoiseThreshold = 65.0;
			HighNoiseThreshold = 130.0;
		}

		public double LowNoiseThreshold { get; set; }
		public double HighNoiseThreshold { get; set; }
	}
}
