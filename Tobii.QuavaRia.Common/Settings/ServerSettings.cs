using System.Collections.Generic;
using System.Windows;

namespace Tobii.QuavaRia.Common.Settings
{
    /// <summary>
    /// Settings of the server as a whole.
    /// </summary>
    public class ServerSettings
    {
        public ServerSettings()
        {
            RegionFilterSettings = new RegionFilterSettings();
            QuenchedMessageTypes = new List<string>();
            GlobalLogLevel = (int)LogLevel.Info;
        }

        public string CurrentCultureString { get; set; }
        public bool DisableEyeTrackingEngine { get; set; }
        public bool DisableMouseEngine { get; set; }
        public bool MouseEngineAlwaysUsesSwitch { get; set; }
        public SwitchKeyActivation SwitchKeyActivation { get; set; }
        public bool GatherStatisticsEnabled { get; set; }
        public string AnalyticsIdentifier { get; set; }
        public int GlobalLogLevel { get; set; }
        public bool ShowLogOnStartup { get; set; }
        public bool KeepServerAliveAfterLastClient { get; set; }
        public bool UseWeightedLeftRightAverage { get; set; }

        /// <summary>
        /// Area of the pause notification, relative to the primary screen (0..1); empty for the
        /// default place.
        /// </summary>
        public Rect PauseNotificationArea { get; set; }

        /// <summary>
        /// Messages the user chose not to see again.
        /// </summary>
        public List<string> QuenchedMessageTypes { get; set; }

        public RegionFilterSettings RegionFilterSettings { get; set; }
    }
}
