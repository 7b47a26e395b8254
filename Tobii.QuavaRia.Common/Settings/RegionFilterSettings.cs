namespace Tobii.QuavaRia.Common.Settings
{
    /// <summary>
    /// Tuning of the region stabilizer: how slow region selection follows the gaze at low and
    /// high gaze noise, measured over a time window. The defaults are the stabilizer's own.
    /// </summary>
    public class RegionFilterSettings
    {
        public RegionFilterSettings()
        {
            TimeWindowInMilliseconds = 245;
            LowNoiseSlowness = 30;
            HighNoiseSlowness = 70;
            LowNoiseThresholdInMillimeters = 15.7;
            HighNoiseThresholdInMillimeters = 31.4;
        }

        public double TimeWindowInMilliseconds { get; set; }
        public double LowNoiseSlowness { get; set; }
        public double HighNoiseSlowness { get; set; }
        public double LowNoiseThresholdInMillimeters { get; set; }
        public double HighNoiseThresholdInMillimeters { get; set; }
    }
}
