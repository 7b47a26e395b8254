/*
 * Maps a noise reading to a smoothing alpha by interpolating 1/alpha between the low and high
 * noise settings. With the defaults, noise 97.5 gives level 0.5 and 1/alpha = 1.667 + 0.5 × 3.333
 * = 3.333, so alpha is 0.3.
 */
namespace Tobii.GazeSelection.Common.EyeTracking
{
	public class ExponentialSmoothingAlphaAdjuster : ExponentialSmoothingAdjusterBase
	{
		public ExponentialSmoothingAlphaAdjuster()
		{
			LowNoiseAlpha = 0.6;
			HighNoiseAlpha = 0.2;
		}

		public double LowNoiseAlpha { get; set; }
		public double HighNoiseAlpha { get; set; }

		public double AlphaFromNoise(double noise)
		{
			double level = (noise - LowNoiseThreshold)/(HighNoiseThreshold - LowNoiseThreshold);
			level = level < 0 ? 0 : level > 1 ? 1 : level;
			double beta1 = 1/LowNoiseAlpha;
			double beta2 = 1/HighNoiseAlpha;
			double beta = beta1 + level*(beta2 - beta1);
			return 1/beta;
		}
	}
}
