namespace Tobii.QuavaRia.Common.Settings
{
    /// <summary>
    /// How gaze feedback is drawn on the gazed-at object.
    /// </summary>
    public class FeedbackSettings
    {
        public double? FeedbackSize { get; set; }
        public DwellFeedbackType? DwellFeedbackType { get; set; }
        public StaticFeedbackType? StaticFeedbackType { get; set; }

        /// <summary>
        /// The feedback colour as 0xAARRGGBB.
        /// </summary>
        public uint? FeedbackColorArgb { get; set; }
        public bool? ShowActivationBox { get; set; }
    }
}
