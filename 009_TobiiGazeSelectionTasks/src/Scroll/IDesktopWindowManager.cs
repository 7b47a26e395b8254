namespace Tobii.GazeSelection.Tasks.Scroll
{
    using System;
    using System.Diagnostics;

    using Tobii.GazeSelection.Common.DisplayAreaHandling;

    using ZalreRia.SharedComponents.DisplayAreaHandling;

    public interface IDesktopWindowManager
    {
        // Gets the bounds of the window at the specified point.
        DiuRect GetWindowBoundsFromPoint(DiuPoint diuPoint);

        // Will get the process name from a certain window
        string GetProcessNameFromWindow(IntPtr point);

        // Gets the process that owns a certain window
        Process GetProcessFromWindow(IntPtr point);

        /// <summary>
        /// Gets the class name of a window, used to recognise Store app frames.
        /// </summary>
        string GetClassNameFromWindow(IntPtr point);

        // Gets the bounds of a certain window.
        DiuRect GetWindowBounds(IntPtr window);

        /// <summary>
        /// Throws NativeWindowException when no window is at the point.
        /// </summary>
        IntPtr GetWindowFromPoint(DiuPoint diuPoint);
        
        /// <summary>
        /// Throws NativeWindowException when no window is found or it cannot be brought to the
        /// foreground.
        /// </summary>
        void SetForegroundWindowFromPoint(DiuPoint diuPoint);
    }
}
