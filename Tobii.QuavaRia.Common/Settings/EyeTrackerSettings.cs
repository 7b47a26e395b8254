namespace Tobii.QuavaRia.Common.Settings
{
    /// <summary>
    /// How the server finds its eye tracker, and the recommended part of the track box that the
    /// user positioning guide asks the user to keep the eyes in, as fractions (0..1) of the track
    /// box's width, height and depth.
    /// </summary>
    public class EyeTrackerSettings
    {
        public EyeTrackerSettings()
        {
            Port = 4455;
            UseTrackerDetection = true;
            RecommendedTrackBoxWidth = 0.5;
            RecommendedTrackBoxHeight = 0.5;
            RecommendedTrackBoxDepth = 0.5;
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
