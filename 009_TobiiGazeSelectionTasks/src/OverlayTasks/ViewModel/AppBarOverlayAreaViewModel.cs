/*
 * Shows the app bar overlay area only when the primary monitor is not in desktop mode. The
 * constructor subscribes to the shared helper's ModeChanged event, and Dispose detaches it. The
 * handler only raises a change notification for IsEnabled, so bindings read the getter again, and
 * the getter asks the helper for the current mode on every read.
 */
using System;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Media;
using Tobii.GazeSelection.Common.DisplayAreaHandling;
using Tobii.GazeSelection.Common.Win8;

namespace Tobii.GazeSelection.Tasks.OverlayTasks.ViewModel
{
    /// <summary>
    /// Hides the app bar area while the primary monitor shows the plain desktop. The view model
    /// subscribes to a shared singleton, so it must be disposed or the singleton keeps it alive.
    /// </summary>
    public class AppBarOverlayAreaViewModel : OverlayAreaViewModel, IDisposable
    {
        private readonly IMetroHelper _metroHelper = MetroHelper.Instance;

        public AppBarOverlayAreaViewModel(VisualOverlayPartial visualOverlayPartial, OverlayAreaInfo overlayAreaInfo, Geometry visibleGeometry, Geometry hitTestGeometry, Point fallbackIconPosition, IDisplayAreaProvider displayAreaProvider)
            : base(visualOverlayPartial, overlayAreaInfo, visibleGeometry, hitTestGeometry, fallbackIconPosition, displayAreaProvider)
        {
            _metroHelper.ModeChanged += MetroHelperOnModeChanged;
        }

        /// <summary>
        /// Despite its name this returns a Visibility: Collapsed when the primary screen's bounds
        /// are in Desktop mode, and Visible for any other mode.
        /// </summary>
        public override Visibility IsEnabled
        {
            get
            {
                return _metroHelper.GetMonitorMode(System.Windows.Forms.Screen.PrimaryScreen.ToBoundsRect()) == MonitorMode.Desktop ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// With false nothing happens here; a subclass that overrides this must call the base so
        /// the handler is still removed from the singleton.
        /// </summary>
        protected virtual void Dispose(bool disposeManaged)
        {
            if (disposeManaged)
            {
                _metroHelper.ModeChanged -= MetroHelperOnModeChanged;
            }

        }

        /// <summary>
        /// The mode carried in the event args is ignored because the IsEnabled getter queries the
        /// helper itself.
        /// </summary>
        private void MetroHelperOnModeChanged(object sender, MonitorModeChangedEventArgs monitorModeChangedEventArgs)
        {
            NotifyPropertyChanged(() => IsEnabled);
        }
    }
}
