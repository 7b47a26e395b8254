/*
 * Overlay area for the snap-or-close task. Whether it is enabled depends on the Windows version,
 * on tablet mode and on whether the launcher owns the primary screen. Each tablet-mode settings
 * change queues an IsEnabled notification on the UI dispatcher so bindings re-read the value.
 * Disposing it also disposes the tablet-mode listener it was given.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.DisplayAreaHandling;
using Tobii.GazeSelection.Common.Win8;
using ZalreRia.SharedComponents.DisplayAreaHandling;
using ZalreRia.SharedComponents.Extensions;
using ZalreRia.SharedComponents.Utilities;
using Visibility = System.Windows.Visibility;

namespace Tobii.GazeSelection.Tasks.OverlayTasks.ViewModel
{
    public class SnapOrCloseOverlayAreaViewModel : OverlayAreaViewModel, IDisposable
    {
        private readonly TabletModeListener _tabletModeListener;

        public SnapOrCloseOverlayAreaViewModel(VisualOverlayPartial visualOverlayPartial, OverlayAreaInfo overlayAreaInfo, 
            Geometry visibleGeometry, Geometry hitTestGeometry, Point fallbackIconPosition, 
            IDisplayAreaProvider displayAreaProvider, TabletModeListener tabletModeListener) : 
            base(visualOverlayPartial, overlayAreaInfo, visibleGeometry, hitTestGeometry, fallbackIconPosition,
            displayAreaProvider)
        {
            _tabletModeListener = tabletModeListener;

            // Uses the current thread's dispatcher when no WPF Application exists.
            var dispatcher = Application.Current == null ? System.Windows.Threading.Dispatcher.CurrentDispatcher 
                : Application.Current.Dispatcher;
            // BeginInvoke queues the notification on that dispatcher rather than running it on the
            // thread that raises the event.
            _tabletModeListener.TabletModeSettingsChanged += (sender, args) =>
            {
                dispatcher.BeginInvoke(new Action(() => NotifyPropertyChanged(() => IsEnabled)));
            };

            // Announces IsEnabled once the listener is stored, since its value reads the listener.
            NotifyPropertyChanged(() => IsEnabled);
        }
        
        /// <summary>
        /// On Windows 8.0 and 8.1 the area is visible unless the launcher is showing. On Windows 10
        /// it is visible only in tablet mode with the launcher hidden. Any other version gives
        /// Collapsed, which also hides the borders and blocks clicks through the base class.
        /// </summary>
        public override Visibility IsEnabled
        {
            get
            {
                if (OperatingSystemExtensions.IsWindows80(Environment.OSVersion) 
                    || OperatingSystemExtensions.IsWindows81(Environment.OSVersion))
                {
                    return IsLauncherVisible ? Visibility.Collapsed : Visibility.Visible;
                }

                if (OperatingSystemExtensions.IsWindows10(Environment.OSVersion))
                {
                    return !_tabletModeListener.IsTabletMode || IsLauncherVisible ? Visibility.Collapsed
                        : Visibility.Visible;
                }

                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Queried afresh for the primary screen on each read; no change notification is raised for
        /// it.
        /// </summary>
        private static bool IsLauncherVisible
        {
            get
            {
                return MetroHelper.Instance.GetMonitorMode(System.Windows.Forms.Screen.PrimaryScreen.ToBoundsRect()) == MonitorMode.Launcher;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes the listener that was passed in, so callers must not use it afterwards.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing && _tabletModeListener != null)
            {
                _tabletModeListener.Dispose();
            }
        }
    }
}
