using System.Windows.Controls;
using System.Windows.Media;

namespace Tobii.QuavaRia.Client
{
    /// <summary>
    /// The settings' colours and dock side as WPF types. The settings keep them as numbers, so
    /// the settings types load where WPF does not (as the server's settings do).
    /// </summary>
    public static class SettingsColors
    {
        extension(FeedbackSettings settings)
        {
            public Color? FeedbackColor
            {
                get { return settings.FeedbackColorArgb.HasValue ? FromArgb(settings.FeedbackColorArgb.Value) : (Color?)null; }
                set { settings.FeedbackColorArgb = value.HasValue ? ToArgb(value.Value) : (uint?)null; }
            }
        }

        extension(CalibrationSettings settings)
        {
            public Color StimulusColor
            {
                get { return FromArgb(settings.StimulusColorArgb); }
                set { settings.StimulusColorArgb = ToArgb(value); }
            }

            public Color BackgroundColor
            {
                get { return FromArgb(settings.BackgroundColorArgb); }
                set { settings.BackgroundColorArgb = ToArgb(value); }
            }
        }

        extension(SystemMenuSettings settings)
        {
            public Dock? SystemControlWindowDockSide
            {
                get { return settings.DockSide.HasValue ? (Dock)settings.DockSide.Value : (Dock?)null; }
                set { settings.DockSide = value.HasValue ? (int)value.Value : (int?)null; }
            }
        }

        private static Color FromArgb(uint argb)
        {
            return Color.FromArgb((byte)(argb >> 24), (byte)(argb >> 16), (byte)(argb >> 8), (byte)argb);
        }

        private static uint ToArgb(Color color)
        {
            return ((uint)color.A << 24) | ((uint)color.R << 16) | ((uint)color.G << 8) | color.B;
        }
    }
}
