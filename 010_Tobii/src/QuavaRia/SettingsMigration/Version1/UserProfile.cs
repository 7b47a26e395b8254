/*
 * Reads one user profile out of an XML tree through an XPathNavigator and keeps each setting as
 * the raw string text of its element. Initialize is the only member that sets the properties,
 * because their setters are private, so on a fresh instance every property is null until it runs.
 * It first reads two values straight under ProfileData. It then finds three sections with
 * SelectSingleNode: window-control settings, calibration settings and properties. Each found
 * section is read with paths relative to that section node. No value is parsed or validated here.
 */
using System.Xml.XPath;

namespace Tobii.QuavaRia.SettingsMigration.Version1
{
    /// <summary>
    /// User profile model for the far version 1 xml schema.
    /// </summary>
    public class UserProfile
    {
        /// <summary>
        /// Every property keeps the element text exactly as selected, so numeric and yes/no
        /// settings such as zoom factor, dwell time or calibration area bounds stay strings that a
        /// consumer must convert itself.
        /// </summary>
        public string ActiveEye { get; private set; }
        public string CalibrationFilename { get; private set; }
        public string WindowsControlAutoStart { get; private set; }
        public string WindowsControlAutoSwitchToLeftClickAfterRightClick { get; private set; }
        public string WindowsControlUseCustomCursors { get; private set; }
        public string WindowsControlZoomFactor { get; private set; }
        public string WindowsControlZoomMagnifierSize { get; private set; }
        public string NumberOfCalibrationPoints { get; private set; }
        public string CalibrationSoundFeedback { get; private set; }
        public string CalibrationStimuliType { get; private set; }
        public string IsCalibrationStimuliAnimated { get; private set; }
        public string PrimaryImageStimulusPath { get; private set; }
        public string PrimaryVideoStimulusPath { get; private set; }
        public string SecondaryImageStimulusPath { get; private set; }
        public string SecondaryVideoStimulusPath { get; private set; }
        public string CalibrationStimuliSize { get; private set; }
        public string CalibrationStimuliSpeed { get; private set; }
        public string IsManualSteppingEnabled { get; private set; }
        public string IsPositioningGuideEnabled { get; private set; }
        public string CalibrationAreaX { get; private set; }
        public string CalibrationAreaY { get; private set; }
        public string CalibrationAreaWidth { get; private set; }
        public string CalibrationAreaHeight { get; private set; }
        public string ActivationMethod { get; private set; }
        public string DwellTime { get; private set; }
        public string MinBlinkDurationMs { get; private set; }
        public string MaxBlinkDurationMs { get; private set; }
        public string DwellFeedbackSize { get; private set; }
        public string DwellFeedbackType { get; private set; }
        public string StaticFeedbackSize { get; private set; }
        public string StaticFeedbackType { get; private set; }
        public string SwitchClickPressDurationMs { get; private set; }
        public string SwitchClickRepeatDurationMs { get; private set; }

        /// <summary>
        /// Parse an a xml navigator created from a user profile to
        /// populate the data.
        /// </summary>
        /// <param name="userProfileNode">an xml navigator create from a user profile xml.</param>
        public void Initialize(XPathNavigator userProfileNode)
        {
            // Every path starts with "./", so it resolves against the navigator's current node;
            // the navigator passed in must already be positioned on the profile element itself,
            // not on the document root.
            ActiveEye = userProfileNode.GetFirstOrDefault("./ProfileData/ActiveEye/text()");
            CalibrationFilename = userProfileNode.GetFirstOrDefault("./ProfileData/CalibrationFilename/text()");

            // SelectSingleNode returns the first match in document order, or null when nothing
            // matches, so with several Container elements only the first WindowsControlSettings
            // found is used.
            var windowsControlSettingsNode = userProfileNode.SelectSingleNode("./ProfileData/Containers/Container/WindowsControlSettings");

            // Skipping the block for an absent section avoids dereferencing null and leaves these
            // five properties holding whatever they held before the call.
            if (windowsControlSettingsNode != null)
            {
                WindowsControlAutoStart = windowsControlSettingsNode.GetFirstOrDefault("./AutoStart/text()");
                WindowsControlAutoSwitchToLeftClickAfterRightClick = 
                    windowsControlSettingsNode.GetFirstOrDefault("./AutoSwitchToLeftClickAfterRightClick/text()");
                WindowsControlUseCustomCursors = windowsControlSettingsNode.GetFirstOrDefault("./UseCustomCursors/text()");
                WindowsControlZoomFactor = windowsControlSettingsNode.GetFirstOrDefault("./ZoomFactor/text()");
                WindowsControlZoomMagnifierSize = windowsControlSettingsNode.GetFirstOrDefault("./ZoomMagnifierSize/text()");
            }

            // This lookup is independent of the window-control one, so the calibration section may
            // come from a different Container, and a profile may carry either section, both or
            // neither.
            var calibrationSettingsNode = userProfileNode.SelectSingleNode("./ProfileData/Containers/Container/CalibSettings");

            if (calibrationSettingsNode != null)
            {
                // XML element names differ from property names here (NumberOfCalibPoints,
                // AnimateStimuli, UseManualStepping, UseUserPositioningGuide), so the path string,
                // not the property name, decides what is read.
                NumberOfCalibrationPoints = calibrationSettingsNode.GetFirstOrDefault("./NumberOfCalibPoints/text()");
                CalibrationSoundFeedback = calibrationSettingsNode.GetFirstOrDefault("./SoundFeedback/text()");
                CalibrationStimuliType = calibrationSettingsNode.GetFirstOrDefault("./StimuliType/text()");
                IsCalibrationStimuliAnimated = calibrationSettingsNode.GetFirstOrDefault("./AnimateStimuli/text()");
                PrimaryImageStimulusPath = calibrationSettingsNode.GetFirstOrDefault("./PrimaryImageStimulusPath/text()");
                PrimaryVideoStimulusPath = calibrationSettingsNode.GetFirstOrDefault("./PrimaryVideoStimulusPath/text()");
                SecondaryImageStimulusPath = calibrationSettingsNode.GetFirstOrDefault("./SecondaryImageStimulusPath/text()");
                SecondaryVideoStimulusPath = calibrationSettingsNode.GetFirstOrDefault("./SecondaryVideoStimulusPath/text()");
                CalibrationStimuliSize = calibrationSettingsNode.GetFirstOrDefault("./StimuliSize/text()");
                CalibrationStimuliSpeed = calibrationSettingsNode.GetFirstOrDefault("./StimuliSpeed/text()");
                IsManualSteppingEnabled = calibrationSettingsNode.GetFirstOrDefault("./UseManualStepping/text()");
                IsPositioningGuideEnabled = calibrationSettingsNode.GetFirstOrDefault("./UseUserPositioningGuide/text()");
                // Each of the four CalibArea children is read on its own, so nothing here checks
                // that X, Y, Width and Height are present together.
                CalibrationAreaX = calibrationSettingsNode.GetFirstOrDefault("./CalibArea/X/text()");
                CalibrationAreaY = calibrationSettingsNode.GetFirstOrDefault("./CalibArea/Y/text()");
                CalibrationAreaWidth = calibrationSettingsNode.GetFirstOrDefault("./CalibArea/Width/text()");
                CalibrationAreaHeight = calibrationSettingsNode.GetFirstOrDefault("./CalibArea/Height/text()");
            }

            // Unlike the two sections above, Properties sits directly under ProfileData rather
            // than inside a Container.
            var propertiesNode = userProfileNode.SelectSingleNode("./ProfileData/Properties");

            if (propertiesNode != null)
            {
                ActivationMethod = propertiesNode.GetFirstOrDefault("./ActivationMethod/text()");
                DwellTime = propertiesNode.GetFirstOrDefault("./DwellTime/text()");
                // The blink, feedback and switch values sit one level deeper, with no separate
                // null check for BlinkSettings, FeedbackSettings or SwitchSettings; a missing
                // intermediate element makes the XPath query match nothing rather than fail.
                MinBlinkDurationMs = propertiesNode.GetFirstOrDefault("./BlinkSettings/MinBlinkDurationMs/text()");
                MaxBlinkDurationMs = propertiesNode.GetFirstOrDefault("./BlinkSettings/MaxBlinkDurationMs/text()");
                DwellFeedbackSize = propertiesNode.GetFirstOrDefault("./FeedbackSettings/DwellFeedbackSize/text()");
                DwellFeedbackType = propertiesNode.GetFirstOrDefault("./FeedbackSettings/DwellFeedbackType/text()");
                StaticFeedbackSize = propertiesNode.GetFirstOrDefault("./FeedbackSettings/StaticFeedbackSize/text()");
                StaticFeedbackType = propertiesNode.GetFirstOrDefault("./FeedbackSettings/StaticFeedbackType/text()");
                // The XML names ClickPressDurationMs and ClickRepeatDurationMs gain a Switch
                // prefix only on the property side.
                SwitchClickPressDurationMs = propertiesNode.GetFirstOrDefault("./SwitchSettings/ClickPressDurationMs/text()");
                SwitchClickRepeatDurationMs = propertiesNode.GetFirstOrDefault("./SwitchSettings/ClickRepeatDurationMs/text()");
            }
        }
    }
}
