/*
 * Holds the raw text of the version 1 server settings element: culture, current profile name,
 * engine and switch flags, and the switch key activation pair. Initialize reads each child with
 * GetFirstOrDefault, so missing elements become null and nothing is parsed here; Migration later
 * converts the strings and skips nulls or unparsable values. Every property stays null if
 * Initialize is never called.
 */
using System.Xml.XPath;

namespace Tobii.QuavaRia.SettingsMigration.Version1
{
    public class ServerSettings
    {
        public void Initialize(XPathNavigator serverSettingsNode)
        {
            Culture = serverSettingsNode.GetFirstOrDefault("./CurrentCultureString/text()");
            CurrentUserProfileName = serverSettingsNode.GetFirstOrDefault("./CurrentUserProfileName/text()");
            IsEyeTrackingEngineDisabled = serverSettingsNode.GetFirstOrDefault("./DisableEyeTrackingEngine/text()");
            IsMouseEngineDisabled = serverSettingsNode.GetFirstOrDefault("./DisableMouseEngine/text()");
            MouseEngineAlwaysUsesSwitch = serverSettingsNode.GetFirstOrDefault("./MouseEngineAlwaysUsesSwitch/text()");
            // Both switch values come from the nested SwitchKeyActivation element.
            IsSwitchKeyActivationEnabled = serverSettingsNode.GetFirstOrDefault("./SwitchKeyActivation/IsEnabled/text()");
            SwitchKeyActivationKey = serverSettingsNode.GetFirstOrDefault("./SwitchKeyActivation/Key/text()");
        }

        public string Culture { get; private set; }
        public string CurrentUserProfileName { get; private set; }
        public string IsEyeTrackingEngineDisabled { get; private set; }
        public string IsMouseEngineDisabled { get; private set; }
        public string MouseEngineAlwaysUsesSwitch { get; private set; }
        public string IsSwitchKeyActivationEnabled { get; private set; }
        public string SwitchKeyActivationKey { get; private set; }
    }
}
