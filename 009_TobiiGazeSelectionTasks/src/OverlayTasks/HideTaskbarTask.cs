/*
 * Overlay task that sends one message to the window found under the name "TaskbarWindow" and then
 * raises completion at once.
 */
using System;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Tasks.PlatformServices;

namespace Tobii.GazeSelection.Tasks.OverlayTasks
{
    public class HideTaskbarTask : OverlayTaskBase
    {
        #region IOverlayTask implementation

        public override void PerformTask()
        {
            HideTaskbarWindow();
            OnOverlayTaskCompleted();
        }

        #endregion

        #region Private Methods

        private static void HideTaskbarWindow()
        {
            IntPtr taskbarHandle = WindowExtensions.GetWindowHandle("TaskbarWindow");
            // 32768 is WM_APP, the start of the Win32 application-defined message range, so its
            // meaning is set by the receiving window.
            uint messageId = 32768 + 1;
            NativeMethods.SendMessage(taskbarHandle, messageId, IntPtr.Zero, IntPtr.Zero);
        }

        #endregion
    }
}
