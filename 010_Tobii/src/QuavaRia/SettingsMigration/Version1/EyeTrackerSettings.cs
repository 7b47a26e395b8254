/*
 * Reads the Address and UseTrackerDetection texts from a version 1 eye tracker settings node as
 * raw strings, each null when its element is missing.
 */
using System.Xml.XPath;

namespace Tobii.QuavaRia.SettingsMigration.Version1
{
    public class EyeTrackerSettings
    {
        public void Initialize(XPathNavigator eyeTrackerSettingsNode)
        {
            Address = eyeTrackerSettingsNode.GetFirstOrDefault("./Address/text()");
            UseTrackerDetection = eyeTrackerSettingsNode.GetFirstOrDefault("./UseTrackerDetection/text()");
        }

        public string Address { get; private set; }
        public string UseTrackerDetection { get; private set; }
    }
}
