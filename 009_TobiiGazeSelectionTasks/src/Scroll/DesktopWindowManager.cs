namespace Tobii.GazeSelection.Tasks.Scroll
{
    using System;
    using System.ComponentModel.Design;
    using System.Diagnostics;
    using System.Text;
    using System.Windows;
    using Tobii.GazeSelection.Common.DisplayAreaHandling;
    using Tobii.GazeSelection.Tasks.PlatformServices;
    using ZalreRia.SharedComponents.DisplayAreaHandling;

    /// <summary>
    /// Determines window in regards to point
    /// </summary>
    public class DesktopWindowManager : IDesktopWindowManager
    {
        /// <summary>
        /// Class name of the frame hosting Store apps; for these, the frame, not the inner window,
        /// is brought forward.
        /// </summary>
        private const string MetroUiFrameClassName = "ApplicationFrameWindow";

        /// <summary>
        /// Gets the window bounds from a diu point.
        /// </summary>
        /// <param name="diuPoint">
        /// The diu point.
        /// </param>
        /// <returns>
        /// The <see cref="DiuRect"/>.
        /// </returns>
        public DiuRect GetWindowBoundsFromPoint(DiuPoint diuPoint)
        {
            var windowHandle = this.GetWindowFromPoint(diuPoint);

            return this.GetWindowBounds(windowHandle);
        }

        /// <summary>
        /// Get the process name from a window.
        /// </summary>
        /// <param name="window">
        /// The window.
        /// </param>
        /// <returns>
        /// The process name as <see cref="string"/>.
        /// </returns>
        public string GetProcessNameFromWindow(IntPtr window)
        {
            var process = this.GetProcessFromWindow(window);

            // Process.GetProcessById throws for a missing process rather than returning null.
            if (process == null)
            {
                return string.Empty;
            }

            return process.ProcessName;
        }

        /// <summary>
        /// Gets the process from a window.
        /// </summary>
        /// <param name="window">
        /// The window.
        /// </param>
        /// <returns>
        /// The <see cref="Process"/>.
        /// </returns>
        public Process GetProcessFromWindow(IntPtr window)
        {
            uint processId;
            NativeMethods.GetWindowThreadProcessId(window, out processId);

            // If GetWindowThreadProcessId fails the id is 0, which would name the Idle process,
            // so the lookup fails here as it does in GetProcessById.
            if (processId == 0)
            {
                throw new ArgumentException("Could not get process id from window");
            }

            return Process.GetProcessById((int)processId);
        }

        /// <summary>
        /// The get class name from window.
        /// </summary>
        /// <param name="window">
        /// The window.
        /// </param>
        /// <returns>
        /// The class name as <see cref="string"/>.
        /// </returns>
        public string GetClassNameFromWindow(IntPtr window)
        {
            // Class names longer than 99 characters are cut off at the buffer capacity.
            var builder = new StringBuilder(100);
            var length = NativeMethods.GetClassName(window, builder, builder.Capacity);

            return builder.ToString(0, length);
        }

        /// <summary>
        /// Gets the window bounds from a window.
        /// </summary>
        /// <param name="window">
        /// The window.
        /// </param>
        /// <returns>
        /// The <see cref="DiuRect"/> of the window bounds.
        /// </returns>
        /// <exception cref="NativeWindowException">
        /// Could not get window rect
        /// </exception>
        public DiuRect GetWindowBounds(IntPtr window)
        {
            NativeMethods.RECT r;
            // The native rect is in pixels and is changed to DIU, so the result can be compared
            // with gaze points.
            if (!NativeMethods.GetWindowRect(window, out r))
            {
                throw new NativeWindowException("Could not get window rect");    
            }

            var topLeft = new PixelPoint(r.Left, r.Top);
            var size = new PixelSize(r.Right - r.Left, r.Bottom - r.Top);

            return new DiuRect(topLeft.ToDiuPoint(), size.ToDiuSize());
        }

        /// <summary>
        /// Get the window from the coordinate.
        /// </summary>
        /// <param name="diuPoint">
        /// The diu Point.
        /// </param>
        /// <returns>
        /// The <see cref="IntPtr"/>.
        /// </returns>
        /// <exception cref="NativeWindowException">
        /// Could not get window from point
        /// </exception>
        public IntPtr GetWindowFromPoint(DiuPoint diuPoint)
        {
            var window = DesktopWindowManager.GetWindowFromDiuPoint(diuPoint);

            // WindowFromPoint returns zero when no window is at the point; this is turned into a
            // NativeWindowException.
            if (window == IntPtr.Zero)
            {
                throw new NativeWindowException("Could not get window from point");
            }

            return window;
        }

        /// <summary>
        /// The set foreground window from point.
        /// </summary>
        /// <param name="diuPoint">
        /// The diu point.
        /// </param>
        /// <exception cref="NativeWindowException">
        /// Could not set foreground window
        /// </exception>
        public void SetForegroundWindowFromPoint(DiuPoint diuPoint)
        {
            var window = DesktopWindowManager.GetWindowFromDiuPoint(diuPoint);
            var rootParent = DesktopWindowManager.GetRootParent(window);

            // The root is used only for a Store app frame; other windows are brought forward as
            // found.
            if (rootParent != IntPtr.Zero &&
                this.GetClassNameFromWindow(rootParent).Equals(DesktopWindowManager.MetroUiFrameClassName))
            {
                window = rootParent;
            }
            
            if (window == IntPtr.Zero ||
                !NativeMethods.SetForegroundWindow(window))
            {
                throw new NativeWindowException("Could not set foreground window");
            }
        }

        private static IntPtr GetRootParent(IntPtr child)
        {
            var rootParent = NativeMethods.GetAncestor(child, NativeMethods.GetAncestorFlags.GetRoot);
            var desktopWindow = NativeMethods.GetDesktopWindow();

            // A window whose root is the desktop has no usable root, so zero is returned to mean
            // none.
            if (rootParent == desktopWindow)
            {
                return IntPtr.Zero;
            }

            return rootParent;
        }

        private static IntPtr GetWindowFromDiuPoint(DiuPoint point)
        {
            return NativeMethods.WindowFromPoint(new NativeMethods.POINT(point.ToPixelPoint()));
        }
    }
}
