using System;
using System.Windows;
using System.Windows.Media;

namespace Tobii.QuavaRia.Client
{
    /// <summary>
    /// How a calibration is run and shown.
    /// </summary>
    public class CalibrationSettings
    {
        public CalibrationStimulusType StimulusType { get; set; }
        public string PrimaryImageStimulusPath { get; set; }
        public string SecondaryImageStimulusPath { get; set; }
        public string PrimaryVideoStimulusPath { get; set; }
        public string SecondaryVideoStimulusPath { get; set; }
        public CalibrationStimulusSize StimulusSize { get; set; }
        public CalibrationStimulusSpeed StimulusSpeed { get; set; }
        public Color StimulusColor { get; set; }
        public Color BackgroundColor { get; set; }
        public bool UseManualStepping { get; set; }
        public CalibrationSoundFeedback SoundFeedback { get; set; }
        public bool AnimateStimuli { get; set; }
        public bool RandomizePoints { get; set; }
        public bool UseUserPositioningGuide { get; set; }
        public double UserPositioningGuideTimeout { get; set; }
        public Rect CalibrationArea { get; set; }
        public CalibrationPattern Pattern { get; set; }
        public bool ShowResultDialog { get; set; }
        public bool ShowErrorDialog { get; set; }
    }
}
