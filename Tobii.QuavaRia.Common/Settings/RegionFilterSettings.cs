namespace Tobii.QuavaRia.Common.Settings
{
    /// <summary>
    /// Tuning of the region stabilizer: how slow region selection follows the gaze at low and
    /// high gaze noise, measured over a time window.
    /// </summary>
    public class RegionFilterSettings
    {
        public RegionFilterSettings()
        {
            TimeWindowInMilliseconds = 500;
            LowNoiseSlowness = 1;
            HighNoiseSlowness = 3;
            LowNoiseThresholdInMillimeters = 5;
            HighNoiseThresholdInMillimeters = 15;
        }

        public double TimeWindowInMilliseconds { get; set; }
        public double LowNoiseSlowness { get; set; }
        public double HighNoiseSlowness { get; set; }
        public double LowNoiseThresholdInMillimeters { get; set; }
        public double HighNoiseThresholdInMillimeters { get; set; }
    }
}
