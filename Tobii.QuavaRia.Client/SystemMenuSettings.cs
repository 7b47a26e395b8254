using System.Windows.Controls;

namespace Tobii.QuavaRia.Client
{
    /// <summary>
    /// Placement of the server's system control window.
    /// </summary>
    public class SystemMenuSettings
    {
        public Dock? SystemControlWindowDockSide { get; set; }
    }
}
