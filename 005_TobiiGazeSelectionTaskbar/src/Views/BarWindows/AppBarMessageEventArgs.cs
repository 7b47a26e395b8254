/*
 * Carries one AppBarMessageType value to event handlers; it is set in the constructor and
 * read-only from outside.
 */
using Tobii.GazeSelection.Common;

namespace Tobii.GazeSelection.Taskbar.Views.BarWindows
{
    public class AppBarMessageEventArgs : System.EventArgs
    {
        public AppBarMessageEventArgs(AppBarMessageType message)
        {
            Message = message;
        }

        public AppBarMessageType Message { get; private set; }
    }
}
