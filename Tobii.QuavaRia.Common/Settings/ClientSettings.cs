using System;

namespace Tobii.QuavaRia.Common.Settings
{
    /// <summary>
    /// Settings the server keeps per client application.
    /// </summary>
    public class ClientSettings
    {
        public bool PubliclyVisible { get; set; }
        public bool SupportsWindowsControl { get; set; }
        public int GlobalLogLevel { get; set; }

        /// <summary>
        /// When the client last registered or changed its settings (UTC); not compared by Equals.
        /// </summary>
        public DateTime LastUsed { get; set; }

        public override bool Equals(object obj)
        {
            var other = obj as ClientSettings;
            return other != null && PubliclyVisible == other.PubliclyVisible &&
                   SupportsWindowsControl == other.SupportsWindowsControl && GlobalLogLevel == other.GlobalLogLevel;
        }

        public override int GetHashCode()
        {
            return (PubliclyVisible ? 1 : 0) ^ (SupportsWindowsControl ? 2 : 0) ^ (GlobalLogLevel << 2);
        }
    }
}
