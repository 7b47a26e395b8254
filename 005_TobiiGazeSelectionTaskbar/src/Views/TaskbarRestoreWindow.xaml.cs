/*
 * Shows the taskbar restore window without taking focus and plays a short Active-to-Inactive
 * change each time it becomes visible. Showing jumps the path to the Active visual state and
 * starts a one-second timer. Its single tick animates to Inactive and moves the trigger rectangle
 * to the view model's inactive offset. The two coordinate triggers report focus on the restore
 * icon to the activation feedback provider.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.Feedback;
using Tobii.GazeSelection.Common.Views;
using Tobii.GazeSelection.Taskbar.ViewModels;

namespace Tobii.GazeSelection.Taskbar.Views
{
    public partial class TaskbarRestoreWindow : TopmostBugFixWindow
    {
        private readonly DispatcherTimer _dispatcherTimer;
        
        public TaskbarRestoreWindow(IActivationFeedbackProvider activationFeedbackProvider)
        {
            _dispatcherTimer = new DispatcherTimer();
            _dispatcherTimer.Tick += DispatcherTimerTick;
            _dispatcherTimer.Interval = new TimeSpan(0, 0, 1);

            InitializeComponent();
            IsVisibleChanged += TaskbarRestoreWindowIsVisibleChanged;
            // The window is shown without being activated, so focus stays where it was.
            ShowActivated = false;

            _coordinateEnterActiveTrigger.PreviewInvoke += (sender, args) =>
                activationFeedbackProvider.IsTaskbarRestoreIconFocused = true;
            _coordinateEnterInactiveTrigger.PreviewInvoke += (sender, args) =>
                activationFeedbackProvider.IsTaskbarRestoreIconFocused = false;
            // Applied on Loaded, once the window handle exists.
            Loaded += (sender, args) => this.SetAsToolWindow();

        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            this.ExcludeFromAeroPeek();
            base.OnSourceInitialized(e);
        }

        private void TaskbarRestoreWindowIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ((TaskbarRestoreViewModel)DataContext).UseVisualStateTransitions = IsVisible;
            if (IsVisible)
            {
                // Jumping to Active without a transition makes every showing start from the same
                // state.
                VisualStateManager.GoToElementState(_path, Active.Name, false);
                _dispatcherTimer.Start();
            }
        }

        private void DispatcherTimerTick(object sender, EventArgs e)
        {
            VisualStateManager.GoToElementState(_path, Inactive.Name, true);
            _rectTriggerArea.Margin = ((TaskbarRestoreViewModel)DataContext).InactiveTriggerAreaOffset;
            // Stopping here makes the timer fire once per showing.
            _dispatcherTimer.Stop();
        }
    }
}
