using System;

namespace Tobii.QuavaRia.Client
{
    /// <summary>
    /// Interaction settings of a user profile or of one client within it. A value left null is
    /// not set here and is taken from the settings this one overrides.
    /// </summary>
    public class InteractionSettings
    {
        public ActivationMethod? ActivationMethod { get; set; }
        public TimeSpan? DwellTime { get; set; }
        public FeedbackSettings FeedbackSettings { get; set; }
        public BlinkSettings BlinkSettings { get; set; }
        public SwitchSettings SwitchSettings { get; set; }

        /// <summary>
        /// A new instance with every value set, the base that profile and client settings
        /// override.
        /// </summary>
        public static InteractionSettings Default
        {
            get
            {
                return new InteractionSettings
                {
                    ActivationMethod = Client.ActivationMethod.Dwell,
                    DwellTime = TimeSpan.FromMilliseconds(1000),
                    FeedbackSettings = new FeedbackSettings
                    {
                        DwellFeedbackType = Client.DwellFeedbackType.Shrinking,
                        StaticFeedbackType = Client.StaticFeedbackType.Dot,
                        FeedbackColorArgb = 0xFF007ACC,
                        FeedbackSize = 40,
                        ShowActivationBox = true
                    },
                    BlinkSettings = new BlinkSettings { MinBlinkDurationMs = 300, MaxBlinkDurationMs = 1500 },
                    SwitchSettings = new SwitchSettings { ClickPressDurationMs = 100, ClickRepeatDurationMs = 500 }
                };
            }
        }

        /// <summary>
        /// Takes every value that <paramref name="other"/> sets; values it leaves null stay.
        /// </summary>
        public void OverrideBy(InteractionSettings other)
        {
            if (other == null)
            {
                return;
            }
            ActivationMethod = other.ActivationMethod ?? ActivationMethod;
            DwellTime = other.DwellTime ?? DwellTime;
            if (other.FeedbackSettings != null)
            {
                var mine = FeedbackSettings ?? (FeedbackSettings = new FeedbackSettings());
                mine.DwellFeedbackType = other.FeedbackSettings.DwellFeedbackType ?? mine.DwellFeedbackType;
                mine.StaticFeedbackType = other.FeedbackSettings.StaticFeedbackType ?? mine.StaticFeedbackType;
                mine.FeedbackColorArgb = other.FeedbackSettings.FeedbackColorArgb ?? mine.FeedbackColorArgb;
                mine.FeedbackSize = other.FeedbackSettings.FeedbackSize ?? mine.FeedbackSize;
                mine.ShowActivationBox = other.FeedbackSettings.ShowActivationBox ?? mine.ShowActivationBox;
            }
            if (other.BlinkSettings != null)
            {
                var mine = BlinkSettings ?? (BlinkSettings = new BlinkSettings());
                mine.MinBlinkDurationMs = other.BlinkSettings.MinBlinkDurationMs ?? mine.MinBlinkDurationMs;
                mine.MaxBlinkDurationMs = other.BlinkSettings.MaxBlinkDurationMs ?? mine.MaxBlinkDurationMs;
            }
            if (other.SwitchSettings != null)
            {
                var mine = SwitchSettings ?? (SwitchSettings = new SwitchSettings());
                mine.ClickPressDurationMs = other.SwitchSettings.ClickPressDurationMs ?? mine.ClickPressDurationMs;
                mine.ClickRepeatDurationMs = other.SwitchSettings.ClickRepeatDurationMs ?? mine.ClickRepeatDurationMs;
            }
        }
    }
}
