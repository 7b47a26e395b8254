using System.Windows;
using System.Windows.Media;

namespace Tobii.QuavaRia.Common.Settings
{
    /// <summary>
    /// How a calibration runs and looks.
    /// </summary>
    public class CalibrationSettings
    {
        public CalibrationSettings()
        {
            Pattern = CalibrationPattern.Nine;
            StimulusType = CalibrationStimulusType.Basic;
            StimulusSize = CalibrationStimulusSize.Medium;
            StimulusSpeed = CalibrationStimulusSpeed.Medium;
            SoundFeedback = CalibrationSoundFeedback.On;
            AnimateStimuli = true;
            ShowResultDialog = true;
            ShowErrorDialog = true;
            UseUserPositioningGuide = true;
            UserPositioningGuideTimeout = 10;
            BackgroundColor = Colors.Black;
            StimulusColor = Colors.White;
        }

        /// <summary>
        /// Area calibrated, relative to the screen (0..1); empty for the whole screen.
        /// </summary>
        public Rect CalibrationArea { get; set; }
        public CalibrationPattern Pattern { get; set; }
        public bool RandomizePoints { get; set; }
        public bool UseManualStepping { get; set; }
        public bool AnimateStimuli { get; set; }
        public CalibrationStimulusType StimulusType { get; set; }
        public CalibrationStimulusSize StimulusSize { get; set; }
        public CalibrationStimulusSpeed StimulusSpeed { get; set; }
        public CalibrationSoundFeedback SoundFeedback { get; set; }
        public string PrimaryImageStimulusPath { get; set; }
        public string SecondaryImageStimulusPath { get; set; }
        public string PrimaryVideoStimulusPath { get; set; }
        public string SecondaryVideoStimulusPath { get; set; }
        public Color BackgroundColor { get; set; }
        public Color StimulusColor { get; set; }
        public bool ShowResultDialog { get; set; }
        public bool ShowErrorDialog { get; set; }
        public bool UseUserPositioningGuide { get; set; }

        /// <summary>
        /// Seconds the positioning guide shows before calibration starts.
        /// </summary>
        public double UserPositioningGuideTimeout { get; set; }
    }
}
