/*
 * Shows the currently valid target areas in an overlay window that covers the display.
 * SetTargetAreas keeps only the non-null, valid areas and passes them to the window's view model
 * if a window exists. DisplayFeedback creates and shows the window once. HideFeedback closes and
 * drops it, so the next display builds a new window. With createWindow false, display and hide do
 * nothing, but the filtered list is still kept in FeedbackAreas.
 */
using Tobii.GazeSelection.Common.DisplayAreaHandling;
using Tobii.GazeSelection.Tasks.OverlayTasks.ViewModel;
using Tobii.GazeSelection.Tasks.OverlayTasks.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;

namespace Tobii.GazeSelection.Tasks.OverlayTasks.SnapOrCloseApp
{
    public class VisualFeedback
    {
        /// <summary>
        /// When false, no window is ever created.
        /// </summary>
        private readonly bool _createWindow;
        private readonly IDisplayAreaProvider _displayAreaProvider;
        /// <summary>
        /// A single list instance, refilled by SetTargetAreas and never replaced.
        /// </summary>
        private readonly IList<ITargetArea> _feedbackAreas;

        private SnapOrCloseWindow _window;

        public VisualFeedback(IDisplayAreaProvider displayAreaProvider, bool createWindow)
        {
            if (displayAreaProvider == null)
            {
                throw new ArgumentNullException("displayAreaProvider");
            }

            _displayAreaProvider = displayAreaProvider;
            _createWindow = createWindow;
            _feedbackAreas = new List<ITargetArea>();
        }

        public IList<ITargetArea> FeedbackAreas
        {
            get { return _feedbackAreas; }
        }

        /// <summary>
        /// Clears the list first, so passing null leaves the feedback empty. Example: three areas,
        /// one of them invalid, leave two.
        /// </summary>
        public void SetTargetAreas(IList<ITargetArea> targetAreas)
        {
            _feedbackAreas.Clear();
            
            if (targetAreas == null)
            {
                return;
            }

            foreach (var area in targetAreas.Where(targetArea => targetArea != null && targetArea.IsValidTarget))
            {
                _feedbackAreas.Add(area);
            }

            // Expects DataContext to still be the view model set at creation; the cast throws
            // otherwise.
            if (_window != null)
            {
                ((SnapOrCloseViewModel)_window.DataContext).SetTargetAreas(_feedbackAreas);
            }
        }

        public void DisplayFeedback()
        {
            if (!_createWindow)
            {
                return;
            }

            MaybeCreateAndShowWindow();
        }

        public void HideFeedback()
        {
            if (!_createWindow)
            {
                return;
            }

            CloseAndThrowAwayWindow();
        }

        private void MaybeCreateAndShowWindow()
        {
            // Returns if a window is already showing, so repeated display calls do not open a
            // second one.
            if (_window != null)
            {
                return;
            }

            // Placed and sized in DIU to cover the display area, and given the current feedback
            // list.
            _window = new SnapOrCloseWindow
                    {
                        DataContext = new SnapOrCloseViewModel(_displayAreaProvider, _feedbackAreas),
                        Left = _displayAreaProvider.DiuLeft,
                        Top = _displayAreaProvider.DiuTop,
                        Height = _displayAreaProvider.DiuHeight,
                        Width = _displayAreaProvider.DiuWidth
                    };
            
            _window.Show();
        }

        private void CloseAndThrowAwayWindow()
        {
            if (_window != null)
            {
                // The field is cleared before the close, so a display call made while the close is
                // still queued creates a new window.
                var window = _window;
                _window = null;

                // Close must run on the window's own thread; from another thread the close is queued
                // there and this returns right away.
                if (window.Dispatcher.CheckAccess())
                {
                    window.Close();
                }
                else
                {
                    window.Dispatcher.BeginInvoke(new Action(window.Close));
                }
            }
        }
    }
}
