using System.Windows;

namespace Tobii.QuavaRia.Common.Settings
{
    /// <summary>
    /// Where the track status window shows and whether it can be moved and sized by the user.
    /// </summary>
    public class TrackStatusSettings
    {
        public TrackStatusSettings()
        {
            // Until the user places it, the window opens near the primary screen's top-left corner.
            TrackStatusArea = new Rect(100, 100, 320, 240);
        }

        public Rect TrackStatusArea { get; set; }
        public bool UsePersistedSizeAndLocation { get; set; }
        public bool IsInteractive { get; set; }
    }
}
