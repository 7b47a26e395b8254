using System.Windows.Controls;
using Tobii.QuavaRia.Common.Settings;

namespace Tobii.QuavaRia.Common.Data
{
    /// <summary>
    /// The system menu's screen edge as a WPF Dock, kept out of SystemMenuSettings so that it
    /// holds no WPF framework type.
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
