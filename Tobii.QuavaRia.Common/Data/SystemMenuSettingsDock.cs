using System.Windows.Controls;
using Tobii.QuavaRia.Common.Settings;

namespace Tobii.QuavaRia.Common.Data
{
    /// <summary>
    /// The system menu's screen edge, stored as a number, as a WPF Dock.
    /// </summary>
    public static class SystemMenuSettingsDock
    {
        extension(SystemMenuSettings settings)
        {
            public Dock? SystemControlWindowDockSide
            {
                get { return (Dock?)settings.DockSide; }
                set { settings.DockSide = (int?)value; }
            }
        }
    }
}
