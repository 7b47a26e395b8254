/*
 * Exposes the Windows Forms Screen array behind an interface.
 */
using System.Windows.Forms;

namespace Tobii.GazeSelection.Tasks.OverlayTasks
{
    public interface IScreen
    {
        Screen[] AllScreens { get; }
    }
}
