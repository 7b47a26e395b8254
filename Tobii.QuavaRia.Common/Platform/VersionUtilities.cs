using Microsoft.Win32;

namespace Tobii.QuavaRia.Common.Platform
{
    /// <summary>
    /// Versions of installed products, as Windows' list of installed programs records them.
    /// </summary>
    public static class VersionUtilities
    {
        private const string UninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";

        /// <summary>
        /// The version of the installed product with this display name, or null when it is not
        /// installed.
        /// </summary>
        public static string GetInstalledVersion(string productName)
        {
            foreach (var view in new[] { RegistryView.Registry64, RegistryView.Registry32 })
            {
                using (var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view))
                using (var uninstall = baseKey.OpenSubKey(UninstallKey))
                {
                    if (uninstall == null)
                        continue;

                    foreach (var name in uninstall.GetSubKeyNames())
                    {
                        using (var product = uninstall.OpenSubKey(name))
                        {
                            if (product != null && productName.Equals(product.GetValue("DisplayName") as string))
                                return product.GetValue("DisplayVersion") as string;
                        }
                    }
                }
            }
            return null;
        }
    }
}
