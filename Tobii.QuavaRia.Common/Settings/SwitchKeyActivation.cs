using System.Windows.Forms;

namespace Tobii.QuavaRia.Common.Settings
{
    /// <summary>
    /// A keyboard key used as activation switch.
    /// </summary>
    public class SwitchKeyActivation
    {
        public bool IsEnabled { get; set; }
        public Keys Key { get; set; }
    }
}
