/*
 * Overlay area for the switch-app task. It is shown only while a WindowsSwitcherModel created here
 * reports the switcher as enabled. The model's settings-change event announces IsEnabled again,
 * and disposing the view model unsubscribes from and disposes that model.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.DisplayAreaHandling;
using Tobii.GazeSelection.Tasks.OverlayTasks.Models;
using Visibility = System.Windows.Visibility;

namespace Tobii.GazeSelection.Tasks.OverlayTasks.ViewModel
{
    public class SwitchAppOverlayAreaViewModel : OverlayAreaViewModel, IDisposable
    {
        private readonly WindowsSwitcherModel _windowsSwitcherModel;

        public SwitchAppOverlayAreaViewModel(VisualOverlayPartial visualOverlayPartial,
            OverlayAreaInfo overlayAreaInfo, Geometry visibleGeometry, Geometry hitTestGeometry,
            Point fallbackIconPosition, IDisplayAreaProvider displayAreaProvider) : base(visualOverlayPartial,
            overlayAreaInfo, visibleGeometry, hitTestGeometry, fallbackIconPosition, displayAreaProvider)
        {
            // The model gets the application dispatcher, or the current thread's dispatcher when
            // no WPF Application exists.
            _windowsSwitcherModel = new WindowsSwitcherModel(Application.Current == null
                ? System.Windows.Threading.Dispatcher.CurrentDispatcher
                : Application.Current.Dispatcher);

            _windowsSwitcherModel.SwitcherSettingsChanged += WindowsSwitcherSettingsModelOnSwitcherSettingsChanged;

            // Announced once the model exists, since IsEnabled reads it.
            NotifyPropertyChanged(() => IsEnabled);
        }
        
        /// <summary>
        /// Collapsed also hides the area's borders and blocks its clicks through the base class.
        /// </summary>
        public override Visibility IsEnabled
        {
            get
            {
                return _windowsSwitcherModel.IsSwitcherEnabled ? Visibility.Visible : Visibility.Collapsed;
            }
        }
        
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Unsubscribing first drops the model's reference to this handler before the model is
        /// disposed.
        /// </summary>
        protected virtual void Dispose(bool disposeManaged)
        {
            if (disposeManaged)
            {
                _windowsSwitcherModel.SwitcherSettingsChanged -= WindowsSwitcherSettingsModelOnSwitcherSettingsChanged;
                _windowsSwitcherModel.Dispose();
            }
        }

        /// <summary>
        /// Only re-announces IsEnabled; the value itself is read from the model.
        /// </summary>
        private void WindowsSwitcherSettingsModelOnSwitcherSettingsChanged(object sender, EventArgs e)
        {
            NotifyPropertyChanged(() => IsEnabled);
        }
    }
}
