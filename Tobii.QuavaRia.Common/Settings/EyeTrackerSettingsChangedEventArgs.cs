using System;

namespace Tobii.QuavaRia.Common.Settings
{
    /// <summary>
    /// Carries the new eye tracker settings.
    /// </summary>
    public class EyeTrackerSettingsChangedEventArgs : EventArgs
    {
        public EyeTrackerSettingsChangedEventArgs(EyeTrackerSettings settings)
        {
            Settings = settings;
        }

        public EyeTrackerSettings Settings { get; private set; }
    }
}
