using System.Windows.Controls;

namespace Tobii.QuavaRia.Common.Settings
{
    /// <summary>
    /// The system control menu: the screen edge whose off-screen area opens it (null: no menu).
    /// </summary>
    public class SystemMenuSettings
    {
        public SystemMenuSettings()
        {
            SystemControlWindowDockSide = Dock.Top;
        }

        public Dock? SystemControlWindowDockSide { get; set; }
    }
}
