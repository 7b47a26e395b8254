/*
 * Receives the native IAppVisibilityEvents callbacks and raises each one again as a managed event.
 * A monitor's app-visibility change becomes AppVisibilityChanged, which carries only the new mode.
 * A launcher visibility change becomes IsLauncherVisibleChanged. Both callbacks return S_OK
 * whether or not anyone is subscribed.
 */
using System;

namespace Tobii.GazeSelection.Common.Win8
{
    internal class AppVisibilityEvents : NativeMethods.IAppVisibilityEvents
    {
        public event EventHandler<AppVisibilityEventArgs> AppVisibilityChanged;

        public event Action<bool> IsLauncherVisibleChanged;

        /// <summary>
        /// The monitor handle and previous mode are dropped, so subscribers see only currentMode.
        /// </summary>
        public NativeMethods.HRESULT AppVisibilityOnMonitorChanged(nint monitorHandle, NativeMethods.MONITOR_APP_VISIBILITY previousMode, NativeMethods.MONITOR_APP_VISIBILITY currentMode)
        {
            OnAppVisibilityChanged(currentMode);
            return NativeMethods.HRESULT.S_OK;
        }

        public NativeMethods.HRESULT LauncherVisibilityChange(bool currentVisibleState)
        {
            OnIsLauncherVisibleChanged(currentVisibleState);
            return NativeMethods.HRESULT.S_OK;
        }

        private void OnAppVisibilityChanged(NativeMethods.MONITOR_APP_VISIBILITY appVisibility)
        {
            // The delegate is copied to a local before the null check, so an unsubscribe on
            // another thread cannot leave it null between the check and the call.
            var handler = AppVisibilityChanged;
            if (handler != null)
            {
                handler(this, new AppVisibilityEventArgs(appVisibility));
            }
        }

        private void OnIsLauncherVisibleChanged(bool isVisible)
        {
            var handler = IsLauncherVisibleChanged;
            if (handler != null)
            {
                handler(isVisible);
            }
        }

        internal class AppVisibilityEventArgs : EventArgs
        {
            public AppVisibilityEventArgs(NativeMethods.MONITOR_APP_VISIBILITY appVisibility)
            {
                AppVisibility = appVisibility;
            }

            public NativeMethods.MONITOR_APP_VISIBILITY AppVisibility { get; private set; }
        }
    }
}
