using System.Windows;

namespace Tobii.QuavaRia.Client
{
    /// <summary>
    /// Where the track status window is shown.
    /// </summary>
    public class TrackStatusSettings
    {
        public Rect TrackStatusArea { get; set; }
    }
}
