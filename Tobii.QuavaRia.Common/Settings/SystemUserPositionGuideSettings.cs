using System.Windows;

namespace Tobii.QuavaRia.Common.Settings
{
    /// <summary>
    /// Where the positioning guide window was left and whether it always shows.
    /// </summary>
    public class SystemUserPositionGuideSettings
    {
        public Point Location { get; set; }
        public bool AlwaysVisible { get; set; }
    }
}
