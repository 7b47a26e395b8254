/*
 * Shows a brief animated marker where a selection landed, unless the click-marker setting, read
 * once at construction, is off. Mark first moves itself onto the WPF dispatcher thread. It then
 * reuses or rebuilds one view bound to a single shared view model, positions it through that model
 * and restarts its animation.
 */
using System;
using System.Windows;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.Settings;
using ZalreRia.SharedComponents.DisplayAreaHandling;
using Windows = System.Windows;

namespace Tobii.GazeSelection.SelectionMethods.ClickMarker
{
    public class ClickMarkerController : IClickMarker
    {
        private readonly bool _showMarker;
        private readonly ClickMarkerViewModel _viewModel;
        private ClickMarkerView _view;


        public ClickMarkerController(ISettingsStore settingsStore)
        {
            _showMarker = settingsStore.GetValueOrDefault<bool>(GazeSelectionSettings.ShowClickMarker);

            _viewModel = new ClickMarkerViewModel();
        }


        public void Mark(DiuPoint point)
        {
            // Off the UI thread the call is re-queued at Send priority and returns at once; with
            // no application object it simply runs on the calling thread.
            if (Application.Current != null && !Application.Current.Dispatcher.CheckAccess())
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(() => Mark(point)), Windows.Threading.DispatcherPriority.Send);
                return;
            }

            if (!_showMarker)
            {
                return;
            }

            // A fresh window is built when none exists yet or the previous one is no longer
            // loaded.
            if (_view == null || !_view.IsLoaded)
            {
                _view = new ClickMarkerView { DataContext = _viewModel };
            }

            _viewModel.SelectionPoint = point;
            _view.Show();
            _view.BringToTop();
            // Setting true and then false leaves the flag false after each call, so the next Mark
            // again raises a change to true.
            _viewModel.AnimationToggle = true;
            _viewModel.AnimationToggle = false;
        }
    }
}
