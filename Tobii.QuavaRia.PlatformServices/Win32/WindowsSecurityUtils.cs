using Microsoft.Win32;

namespace Tobii.QuavaRia.PlatformServices.Win32
{
    /// <summary>
    /// Windows security settings.
    /// </summary>
    public static class WindowsSecurityUtils
    {
        private const string PoliciesKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Policies\System";

        /// <summary>
        /// Gets a value indicating whether User Account Control asks administrators before elevating.
        /// </summary>
        public static bool UserAccountControlPromptEnabled
        {
            get
            {
                using (var key = Registry.LocalMachine.OpenSubKey(PoliciesKey))
                {
                    if (key == null)
                    {
                        return false;
                    }

                    var enableLua = key.GetValue("EnableLUA") as int? ?? 0;
                    var consentPrompt = key.GetValue("ConsentPromptBehaviorAdmin") as int? ?? 0;
                    return enableLua != 0 && consentPrompt != 0;
                }
            }
        }
    }
}
