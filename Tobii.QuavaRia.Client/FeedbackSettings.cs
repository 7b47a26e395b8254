namespace Tobii.QuavaRia.Client
{
    /// <summary>
    /// Gaze feedback shown on regions; unset values fall back to the profile's.
    /// </summary>
    public class FeedbackSettings
    {
        public DwellFeedbackType? DwellFeedbackType { get; set; }
        public StaticFeedbackType? StaticFeedbackType { get; set; }
        public double? FeedbackSize { get; set; }
        public bool? ShowActivationBox { get; set; }

        /// <summary>
        /// The feedback colour as 0xAARRGGBB, read through FeedbackColor.
        /// </summary>
        internal uint? FeedbackColorArgb { get; set; }
    }
}
