using System.Runtime.Serialization;
using System.Windows;

namespace Tobii.QuavaRia.Common.Settings
{
    /// <summary>
    /// How a calibration runs and looks. The colours are kept as ARGB values, read and set as
    /// WPF colours through CalibrationSettingsColors.
    /// </summary>
    [DataContract(Namespace = "")]
    public class CalibrationSettings
    {
        private uint _backgroundColor = 0xFF000000;
        private uint _stimulusColor = 0xFFFFFFFF;

        public CalibrationSettings()
        {
            CalibrationArea = new Rect(0, 0, 1, 1);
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
        }

        /// <summary>
        /// Area calibrated, relative to the screen (0..1); the whole screen by default.
        /// </summary>
        [DataMember]
        public Rect CalibrationArea { get; set; }
        [DataMember]
        public CalibrationPattern Pattern { get; set; }
        [DataMember]
        public bool RandomizePoints { get; set; }
        [DataMember]
        public bool UseManualStepping { get; set; }
        [DataMember]
        public bool AnimateStimuli { get; set; }
        [DataMember]
        public CalibrationStimulusType StimulusType { get; set; }
        [DataMember]
        public CalibrationStimulusSize StimulusSize { get; set; }
        [DataMember]
        public CalibrationStimulusSpeed StimulusSpeed { get; set; }
        [DataMember]
        public CalibrationSoundFeedback SoundFeedback { get; set; }
        [DataMember]
        public string PrimaryImageStimulusPath { get; set; }
        [DataMember]
        public string SecondaryImageStimulusPath { get; set; }
        [DataMember]
        public string PrimaryVideoStimulusPath { get; set; }
        [DataMember]
        public string SecondaryVideoStimulusPath { get; set; }

        [DataMember(Name = "BackgroundColor")]
        internal uint BackgroundColorArgb
        {
            get { return _backgroundColor; }
            set { _backgroundColor = value; }
        }

        [DataMember(Name = "StimulusColor")]
        internal uint StimulusColorArgb
        {
            get { return _stimulusColor; }
            set { _stimulusColor = value; }
        }

        [DataMember]
        public bool ShowResultDialog { get; set; }
        [DataMember]
        public bool ShowErrorDialog { get; set; }
        [DataMember]
        public bool UseUserPositioningGuide { get; set; }

        /// <summary>
        /// Seconds the positioning guide shows before calibration starts.
        /// </summary>
        [DataMember]
        public double UserPositioningGuideTimeout { get; set; }
    }
}
