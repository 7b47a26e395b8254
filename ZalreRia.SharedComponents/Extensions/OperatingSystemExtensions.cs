using System;

namespace ZalreRia.SharedComponents.Extensions
{
    /// <summary>
    /// Windows versions by their NT numbers: 7 is 6.1, 8 is 6.2, 8.1 is 6.3, 10 is 10.0.
    /// </summary>
    public static class OperatingSystemExtensions
    {
        public static bool IsWindows7(this OperatingSystem operatingSystem)
        {
            return IsWindowsVersion(operatingSystem, 6, 1);
        }

        public static bool IsWindows80(this OperatingSystem operatingSystem)
        {
            return IsWindowsVersion(operatingSystem, 6, 2);
        }

        public static bool IsWindows81(this OperatingSystem operatingSystem)
        {
            return IsWindowsVersion(operatingSystem, 6, 3);
        }

        public static bool IsWindows10(this OperatingSystem operatingSystem)
        {
            return operatingSystem.Platform == PlatformID.Win32NT && operatingSystem.Version.Major == 10;
        }

        /// <summary>
        /// Windows 8 or any later version (the immersive shell, app visibility, charms).
        /// </summary>
        public static bool HasWindows8Capabilities(this OperatingSystem operatingSystem)
        {
            return operatingSystem.Platform == PlatformID.Win32NT && operatingSystem.Version >= new Version(6, 2);
        }

        private static bool IsWindowsVersion(OperatingSystem operatingSystem, int major, int minor)
        {
            return operatingSystem.Platform == PlatformID.Win32NT
                   && operatingSystem.Version.Major == major
                   && operatingSystem.Version.Minor == minor;
        }
    }
}
