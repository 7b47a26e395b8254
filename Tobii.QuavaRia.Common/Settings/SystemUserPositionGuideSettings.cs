using System.Windows;

namespace Tobii.QuavaRia.Common.Settings
{
    /// <summary>
    /// Whether the positioning guide is used, where its window was left, whether it always shows,
    /// and the padding (percent of the track box on each side) outside the optimal position box.
    /// </summary>
    public class SystemUserPositionGuideSettings
    {
        public SystemUserPositionGuideSettings()
        {
            IsEnabled = true;
            OptimalBoxLeftPaddingPercentage = 20;
            OptimalBoxRightPaddingPercentage = 20;
            OptimalBoxTopPaddingPercentage = 20;
            OptimalBoxBottomPaddingPercentage = 20;
        }

        public bool IsEnabled { get; set; }
        public Point Location { get; set; }
        public bool AlwaysVisible { get; set; }
        public double OptimalBoxLeftPaddingPercentage { get; set; }
        public double OptimalBoxRightPaddingPercentage { get; set; }
        public double OptimalBoxTopPaddingPercentage { get; set; }
        public double OptimalBoxBottomPaddingPercentage { get; set; }
    }
}
