/*
 * Maps a noise reading linearly onto a median window length, clamped between the low and high
 * lengths. With the defaults, noise 97.5 is level 0.5 and gives 105 + 0.5 × 145 = 177.5 ms.
 */
namespace Tobii.GazeSelection.Common.EyeTracking
{
	public class ExponentialSmoothingTimeWindowAdjuster : ExponentialSmoothingAdjusterBase
	{
		public ExponentialSmoothingTimeWindowAdjuster()
		{
			LowNoiseMedianWindowLength = 105.0;
			HighNoiseMedianWindowLength = 250.0;
		}

		public double LowNoiseMedianWindowLength { get; set; }
		public double HighNoiseMedianWindowLength { get; set; }

		public double MedianWindowLengthFromNoise(double noise)
		{
			double level = (noise - LowNoiseThreshold) / (HighNoiseThreshold - LowNoiseThreshold);
			level = level < 0 ? 0 : level > 1 ? 1 : level;
			return LowNoiseMedianWindowLength + level * (HighNoiseMedianWindowLength - LowNoiseMedianWindowLength);
		}
	}
}
