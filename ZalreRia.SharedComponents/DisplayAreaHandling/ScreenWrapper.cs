using System.Drawing;
using System.Windows.Forms;

namespace ZalreRia.SharedComponents.DisplayAreaHandling
{
    /// <summary>
    /// IScreen over a Windows Forms screen.
    /// </summary>
    public class ScreenWrapper : IScreen
    {
        private readonly Screen _screen;

        public ScreenWrapper(Screen screen)
        {
            _screen = screen;
        }

        public Rectangle Bounds
        {
            get { return _screen.Bounds; }
        }

        public Rectangle WorkingArea
        {
            get { return _screen.WorkingArea; }
        }

        public string DeviceName
        {
            get { return _screen.DeviceName; }
        }
    }
}
