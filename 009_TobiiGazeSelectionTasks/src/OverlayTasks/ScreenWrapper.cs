/*
 * Exposes the Windows Forms screen list through IScreen.
 */
using System.Windows.Forms;

namespace Tobii.GazeSelection.Tasks.OverlayTasks
{
    public class ScreenWrapper : IScreen
    {
        public Screen[] AllScreens { get { return Screen.AllScreens; } }
    }
}
