using System;

namespace Tobii.QuavaRia.Common.Settings
{
    /// <summary>
    /// How gaze interaction works for a profile or a client. A null value means "not set here":
    /// the effective settings are the defaults overridden by the profile's, then the client's.
    /// </summary>
    public class InteractionSettings
    {
        /// <summary>
        /// A new instance with every value set to its default.
        /// </summary>
        public static InteractionSettings Default
        {
            get
            {
                return new InteractionSettings
                {
                    Enabled = true,
                    ActivationMethod = Settings.ActivationMethod.Dwell,
                    DwellTime = TimeSpan.FromMilliseconds(1000),
                    HideFeedbackIndicator = false,
                    FeedbackSettings = new FeedbackSettings
                    {
                        FeedbackSize = 40,
                        DwellFeedbackType = Common.DwellFeedbackType.Shrinking,
                        StaticFeedbackType = Common.StaticFeedbackType.Dot,
                        FeedbackColorArgb = 0xFF007ACC,
                        ShowActivationBox = true
                    },
                    SwitchSettings = new SwitchSettings { ClickPressDurationMs = 200, ClickRepeatDurationMs = 1000 },
                    BlinkSettings = new BlinkSettings { MinBlinkDurationMs = 300, MaxBlinkDurationMs = 1500 }
                };
            }
        }

        public bool? Enabled { get; set; }
        public ActivationMethod? ActivationMethod { get; set; }
        public TimeSpan? DwellTime { get; set; }
        public bool? HideFeedbackIndicator { get; set; }
        public FeedbackSettings FeedbackSettings { get; set; }
        public SwitchSettings SwitchSettings { get; set; }
        public BlinkSettings BlinkSettings { get; set; }

        /// <summary>
        /// Takes every value that the other settings set (not null).
        /// </summary>
        public void OverrideBy(InteractionSettings other)
        {
            if (other == null)
                return;

            Enabled = other.Enabled ?? Enabled;
            ActivationMethod = other.ActivationMethod ?? ActivationMethod;
            DwellTime = other.DwellTime ?? DwellTime;
            HideFeedbackIndicator = other.HideFeedbackIndicator ?? HideFeedbackIndicator;

            if (other.FeedbackSettings != null)
            {
                var feedback = FeedbackSettings ?? new FeedbackSettings();
                FeedbackSettings = new FeedbackSettings
                {
                    FeedbackSize = other.FeedbackSettings.FeedbackSize ?? feedback.FeedbackSize,
                    DwellFeedbackType = other.FeedbackSettings.DwellFeedbackType ?? feedback.DwellFeedbackType,
                    StaticFeedbackType = other.FeedbackSettings.StaticFeedbackType ?? feedback.StaticFeedbackType,
                    FeedbackColorArgb = other.FeedbackSettings.FeedbackColorArgb ?? feedback.FeedbackColorArgb,
                    ShowActivationBox = other.FeedbackSettings.ShowActivationBox ?? feedback.ShowActivationBox
                };
            }
            if (other.SwitchSettings != null)
            {
                var switchSettings = SwitchSettings ?? new SwitchSettings();
                SwitchSettings = new SwitchSettings
                {
                    ClickPressDurationMs = other.SwitchSettings.ClickPressDurationMs ?? switchSettings.ClickPressDurationMs,
                    ClickRepeatDurationMs = other.SwitchSettings.ClickRepeatDurationMs ?? switchSettings.ClickRepeatDurationMs
                };
            }
            if (other.BlinkSettings != null)
            {
                var blink = BlinkSettings ?? new BlinkSettings();
                BlinkSettings = new BlinkSettings
                {
                    MinBlinkDurationMs = other.BlinkSettings.MinBlinkDurationMs ?? blink.MinBlinkDurationMs,
                    MaxBlinkDurationMs = other.BlinkSettings.MaxBlinkDurationMs ?? blink.MaxBlinkDurationMs
                };
            }
        }

        public InteractionSettings Clone()
        {
            var clone = new InteractionSettings();
            clone.OverrideBy(this);
            return clone;
        }

        public override bool Equals(object obj)
        {
            var other = obj as InteractionSettings;
            if (other == null)
                return false;

            return Enabled == other.Enabled && ActivationMethod == other.ActivationMethod &&
                   DwellTime == other.DwellTime && HideFeedbackIndicator == other.HideFeedbackIndicator &&
                   Same(FeedbackSettings, other.FeedbackSettings, (a, b) => a.FeedbackSize == b.FeedbackSize &&
                       a.DwellFeedbackType == b.DwellFeedbackType && a.StaticFeedbackType == b.StaticFeedbackType &&
                       a.FeedbackColorArgb == b.FeedbackColorArgb && a.ShowActivationBox == b.ShowActivationBox) &&
                   Same(SwitchSettings, other.SwitchSettings, (a, b) => a.ClickPressDurationMs == b.ClickPressDurationMs &&
                       a.ClickRepeatDurationMs == b.ClickRepeatDurationMs) &&
                   Same(BlinkSettings, other.BlinkSettings, (a, b) => a.MinBlinkDurationMs == b.MinBlinkDurationMs &&
                       a.MaxBlinkDurationMs == b.MaxBlinkDurationMs);
        }

        public override int GetHashCode()
        {
            return (Enabled ?? false).GetHashCode() ^ (DwellTime ?? TimeSpan.Zero).GetHashCode() ^ (int)(ActivationMethod ?? 0);
        }

        private static bool Same<T>(T a, T b, Func<T, T, bool> equal) where T : class
        {
            if (a == null || b == null)
                return a == b;
            return equal(a, b);
        }
    }
}
