using System.Windows.Media;

namespace Tobii.QuavaRia.Common.Settings
{
    /// <summary>
    /// The colours of calibration settings, stored as ARGB values, as WPF colours.
    /// </summary>
    public static class CalibrationSettingsColors
    {
        extension(CalibrationSettings settings)
        {
            public Color BackgroundColor
            {
                get { return FromArgb(settings.BackgroundColorArgb); }
                set { settings.BackgroundColorArgb = ToArgb(value); }
            }

            public Color StimulusColor
            {
                get { return FromArgb(settings.StimulusColorArgb); }
                set { settings.StimulusColorArgb = ToArgb(value); }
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
