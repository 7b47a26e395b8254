namespace Tobii.QuavaRia.Common.Settings
{
    /// <summary>
    /// How the server finds its eye tracker, and the recommended track box (mm).
    /// </summary>
    public class EyeTrackerSettings
    {
        public EyeTrackerSettings()
        {
            Port = 4455;
            UseTrackerDetection = true;
            RecommendedTrackBoxWidth = 300;
            RecommendedTrackBoxHeight = 200;
            RecommendedTrackBoxDepth = 300;
        }

        public string Address { get; set; }
        public int Port { get; set; }
        public bool UseTrackerDetection { get; set; }
        public string DefaultDranemexExtension { get; set; }
        public bool AlwaysUseDefaultDranemexExtension { get; set; }
        public double RecommendedTrackBoxWidth { get; set; }
        public double RecommendedTrackBoxHeight { get; set; }
        public double RecommendedTrackBoxDepth { get; set; }
    }
}
