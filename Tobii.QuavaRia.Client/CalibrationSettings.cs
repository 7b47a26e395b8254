using System;
using System.Windows;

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

        /// <summary>
        /// The primary stimulus path of the current stimulus type: the video's for Video, the
        /// image's otherwise. Set StimulusType first.
        /// </summary>
        public string PrimaryStimulusPath
        {
            get { return StimulusType == CalibrationStimulusType.Video ? PrimaryVideoStimulusPath : PrimaryImageStimulusPath; }
            set
            {
                if (StimulusType == CalibrationStimulusType.Video)
                    PrimaryVideoStimulusPath = value;
                else
                    PrimaryImageStimulusPath = value;
            }
        }

        /// <summary>
        /// The secondary stimulus path of the current stimulus type, as PrimaryStimulusPath.
        /// </summary>
        public string SecondaryStimulusPath
        {
            get { return StimulusType == CalibrationStimulusType.Video ? SecondaryVideoStimulusPath : SecondaryImageStimulusPath; }
            set
            {
                if (StimulusType == CalibrationStimulusType.Video)
                    SecondaryVideoStimulusPath = value;
                else
                    SecondaryImageStimulusPath = value;
            }
        }
        public CalibrationStimulusSize StimulusSize { get; set; }
        public CalibrationStimulusSpeed StimulusSpeed { get; set; }
        public bool UseManualStepping { get; set; }
        public CalibrationSoundFeedback SoundFeedback { get; set; }
        public bool AnimateStimuli { get; set; }
        public bool RandomizePoints { get; set; }
        public bool UseUserPositioningGuide { get; set; }
        public double UserPositioningGuideTimeout { get; set; } = 10;
        public Rect CalibrationArea { get; set; }
        public CalibrationPattern Pattern { get; set; }
        public bool ShowResultDialog { get; set; }
        public bool ShowErrorDialog { get; set; }

        /// <summary>
        /// The colours as 0xAARRGGBB, read through StimulusColor and BackgroundColor.
        /// </summary>
        internal uint StimulusColorArgb { get; set; } = 0xFFFFFFFF;
        internal uint BackgroundColorArgb { get; set; } = 0xFF000000;
    }
}
