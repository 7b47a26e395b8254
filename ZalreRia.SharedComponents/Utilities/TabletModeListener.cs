using System;
using Microsoft.Win32;
using ZalreRia.SharedComponents.Extensions;

namespace ZalreRia.SharedComponents.Utilities
{
    /// <summary>
    /// Follows Windows 10's tablet mode, the TabletMode value of the immersive shell's registry
    /// key, which Windows announces with a settings change when it is switched.
    /// </summary>
    public class TabletModeListener : DisposableBase
    {
        private const string ImmersiveShellKey = @"Software\Microsoft\Windows\CurrentVersion\ImmersiveShell";
        private const string TabletModeValue = "TabletMode";

        private bool _isTabletMode;

        public TabletModeListener()
        {
            _isTabletMode = ReadTabletMode();
            SystemEvents.UserPreferenceChanged += SystemEventsOnUserPreferenceChanged;
        }

        public event EventHandler TabletModeSettingsChanged;

        public bool IsTabletMode
        {
            get { return _isTabletMode; }
        }

        protected override void Dispose(bool disposeManaged)
        {
            if (disposeManaged)
            {
                SystemEvents.UserPreferenceChanged -= SystemEventsOnUserPreferenceChanged;
            }
        }

        private static bool ReadTabletMode()
        {
            using (var key = Registry.CurrentUser.OpenSubKey(ImmersiveShellKey))
            {
                var value = key == null ? null : key.GetValue(TabletModeValue) as int?;
                return value == 1;
            }
        }

        private void SystemEventsOnUserPreferenceChanged(object sender, UserPreferenceChangedEventArgs e)
        {
            var isTabletMode = ReadTabletMode();
            if (isTabletMode != _isTabletMode)
            {
                _isTabletMode = isTabletMode;
                TabletModeSettingsChanged.Raise(this);
            }
        }
    }
}
