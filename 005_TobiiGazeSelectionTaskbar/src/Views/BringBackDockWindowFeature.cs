/*
 * Shows a small 100 by 100 restore window at the screen edge while the docked taskbar is hidden,
 * and fades it away when the taskbar is about to come back. AddFeatureToWindow hooks the taskbar's
 * visibility and dock-side events. The hide event creates the restore window if needed, positions
 * it and shows it, and the about-to-show event hides it. The restore window's command calls the
 * taskbar's ShowDockWindow. The window is shared state: it is null until first needed and is set
 * back to null when it closes, so a later hide builds a new one.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.DisplayAreaHandling;
using Tobii.GazeSelection.Common.Feedback;
using Tobii.GazeSelection.Taskbar.ViewModels;
using Tobii.GazeSelection.Taskbar.Views;
using Tobii.GazeSelection.Taskbar.Views.BarWindows;

namespace Tobii.GazeSelection.Taskbar.Views
{
    /// <summary>
    /// When the taskbar is hidden, this feature will show a small window in the screen side for quick access back to the taskbar
    /// </summary>
    public class BringBackDockWindowFeature : IDockWindowFeature
    {
        private const int ShowWindowWidth = 100;
        private const int ShowWindowHeight = 100;
        /// <summary>
        /// Pause before repositioning after a display-area change.
        /// </summary>
        private const int UpdateViewOnDisplayChangeDelayMs = 200;

        private readonly IDisplayAreaProvider _displayAreaProvider;
        private readonly IActivationFeedbackProvider _activationFeedbackProvider;
        /// <summary>
        /// Null until the first hide, and again after the window closes, so the handlers check for
        /// null or recreate it before use.
        /// </summary>
        private Window _showWindow;
        private DockedTaskbarWindow _dockedTaskbarWindow;

        public BringBackDockWindowFeature(IDisplayAreaProvider displayAreaProvider, 
            IActivationFeedbackProvider activationFeedbackProvider)
        {
            _displayAreaProvider = displayAreaProvider;
            _activationFeedbackProvider = activationFeedbackProvider;
        }

        #region Implementation of IDockWindowFeature

        public void AddFeatureToWindow(DockedWindow window)
        {
            // Any other window type leaves the feature inactive: no events are hooked and the
            // field stays null.
            _dockedTaskbarWindow = window as DockedTaskbarWindow;

            if (_dockedTaskbarWindow == null)
                return;
            _dockedTaskbarWindow.VisibilityChanging += DockedTaskbarVisibilityChanging;
            _dockedTaskbarWindow.VisibilityChanged += DockedTaskbarVisibilityChanged;
            _dockedTaskbarWindow.DockSideChanged += DockedTaskbarWindowOnDockSideChanged;
        }

        private void DockedTaskbarWindowOnDockSideChanged(object sender, DockSideChangeEventArgs dockSideChangeEventArgs)
        {
            if (_showWindow == null)
                return;

            UpdateShowWindowProperties();
            _showWindow.InvalidateVisual();
        }

        /// <summary>
        /// Reacts only to the taskbar becoming visible, fading out the restore window if one
        /// exists.
        /// </summary>
        private void DockedTaskbarVisibilityChanging(object sender, VisibilityChangeEventArgs e)
        {
            if (e.NewVisibility)
            {
                if (_showWindow != null)
                {
                    HideWindowUsingOpacity();
                }
            }
        }

        private void DockedTaskbarVisibilityChanged(object sender, VisibilityChangeEventArgs e)
        {
            // The restore window appears only after the taskbar has finished hiding, and only when
            // the taskbar's own flag asks for it.
            if (e.NewVisibility == false && _dockedTaskbarWindow.ShowTheShowWindowOnHide)
            {
                ShowTheShowWindow();
            }
        }

        private void ShowTheShowWindow()
        {
            try
            {
                if (_showWindow == null)
                {
                    CreateTheShowWindow();
                }
                if (_showWindow != null)
                {
                    UpdateShowWindowProperties();
                    
                    ShowWindowUsingOpacity();
                }
            }
            catch (InvalidOperationException)
            {
                // If the existing window cannot be shown, it is dropped and a new one is created
                // and shown once; an exception from this second attempt is not caught.
                _showWindow = null;
                CreateTheShowWindow();
                if (_showWindow != null)
                {
                    UpdateShowWindowProperties();
                    ShowWindowUsingOpacity();
                }
            }
        }

        private void ShowWindowUsingOpacity()
        {
            // The window is shown first and made opaque 100 ms later by a timer on its dispatcher;
            // the timer stops itself on its first tick, so it fires once.
            _showWindow.Show();
            var dt = new DispatcherTimer(DispatcherPriority.Input, _showWindow.Dispatcher);
            dt.Tick += (s, e) =>
                           {
                               dt.Stop();
                               _showWindow.Opacity = 1;
                           };
            dt.Interval = TimeSpan.FromMilliseconds(100);
            dt.Start();
        }

        private void HideWindowUsingOpacity()
        {
            // Mirror of the show path: opacity drops to 0 at once, and the window is actually
            // hidden after 100 ms.
            _showWindow.Opacity = 0;
            var dt = new DispatcherTimer(DispatcherPriority.Input, _showWindow.Dispatcher);
            dt.Tick += (s, e) =>
                           {
                               dt.Stop();
                               _showWindow.Hide();
                           };
            dt.Interval = TimeSpan.FromMilliseconds(100);
            dt.Start();
        }
      
        private void CreateTheShowWindow()
        {
            // The view model gets the command that restores the taskbar, plus the window width;
            // the Top set here is replaced by UpdateShowWindowProperties, which both callers run
            // right after creation.
            _showWindow = new TaskbarRestoreWindow(_activationFeedbackProvider)
                              {
                                  Top = (_displayAreaProvider.DiuHeight - ShowWindowHeight)/2,
                                  Width = ShowWindowWidth,
                                  Height = ShowWindowHeight,
                                  DataContext = new TaskbarRestoreViewModel(new DelegateCommand(OnShowTaskBar), ShowWindowWidth)
                              };
            // Removing before adding keeps a single subscription however many times a window is
            // created.
            _displayAreaProvider.DisplayAreaChanged -= DisplayAreaProviderOnDisplayAreaChanged;
            _displayAreaProvider.DisplayAreaChanged += DisplayAreaProviderOnDisplayAreaChanged;
            // On close the field is cleared and the subscription dropped, so the next hide builds
            // a fresh window.
            _showWindow.Closing += (sender, args) =>
            {
                _showWindow = null;
                _displayAreaProvider.DisplayAreaChanged -= DisplayAreaProviderOnDisplayAreaChanged;
            };
        }

    
        private void OnShowTaskBar()
        {
            _dockedTaskbarWindow.ShowDockWindow();
        }

        private void UpdateShowWindowProperties()
        {
            ((TaskbarRestoreViewModel)_showWindow.DataContext).DockSide = _dockedTaskbarWindow.DockSide;
            // Docking on the left puts the window at DiuLeft; otherwise it sits flush with the
            // right edge, e.g. DiuLeft 0 and DiuWidth 1920 give 1820.
            _showWindow.Left = _dockedTaskbarWindow.DockSide == TaskbarDockSide.Left
                                ? _displayAreaProvider.DiuLeft
                                : _displayAreaProvider.DiuLeft + _displayAreaProvider.DiuWidth - ShowWindowWidth;
            // Vertically centred in the display area: DiuHeight 1080 gives DiuTop + 490.
            _showWindow.Top = _displayAreaProvider.DiuTop + (_displayAreaProvider.DiuHeight - ShowWindowHeight)/2;
        }

        private void DisplayAreaProviderOnDisplayAreaChanged(object sender, DisplayAreaChangedEventArgs displayAreaChangedEventArgs)
        {
            // Blocks the handler's thread for 200 ms before reading the new display area.
            Thread.Sleep(UpdateViewOnDisplayChangeDelayMs); //wait shortly to allow system to perform update
            UpdateShowWindowProperties();
        }
       

        #endregion
    }
}
