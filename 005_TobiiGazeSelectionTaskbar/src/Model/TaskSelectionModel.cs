/*
 * Runs a state machine that turns enter and leave events, plus timer ticks, into selection events
 * for taskbar tasks. Entering a task selects its primary action at once, and re-entering the
 * selected task toggles it back to idle. Each timer tick can advance one stage, measured from the
 * last enter or stage change: secondary selection, reselection after a toggle-off, or showing
 * additional tasks. Results go out through the four public events. Start and Stop attach and
 * detach the tick handler, and Dispose also detaches from the enter/leave source.
 */
using System;
using System.Linq;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.Settings;
using ZalreRia.SharedComponents.Utilities;

namespace Tobii.GazeSelection.Taskbar.Model
{
    public class TaskSelectionModel : DisposableBase
    {
        public event EventHandler<CurrentTaskChangedEventArgs> CurrentTaskChanged;
        public event EventHandler<CurrentTaskPerformedEventArgs> CurrentTaskPerformed;
        public event EventHandler<CurrentTaskUnselectedEventArgs> CurrentTaskUnselected;
        public event EventHandler<ShowAdditionalTasksEventArgs> ShowAdditionalTasksTriggered;

        private readonly ITimestampedTimer _timer;
        private readonly ISettingsStore _settingsStore;
        private readonly TimeSpan _secondaryTimeout;
        private readonly TimeSpan _reselectTimeout;
        private readonly TimeSpan _additionalTaskTimeout;
        /// <summary>
        /// Shared idle sentinel; every comparison against it below is by reference, so only this
        /// exact instance counts as "no task".
        /// </summary>
        private static readonly ITaskModel NoTask = new TaskModel(WorkflowNameDefinitions.IdleWorkflowName, TaskActions.None, WorkflowNameDefinitions.IdleWorkflowName, TaskActions.None, WorkflowNameDefinitions.IdleWorkflowName, TaskActions.None, TaskActions.None);
        private readonly IEnterLeaveFilterModel _enterLeaveFilterModel;
        /// <summary>
        /// The task currently under the coordinate; it is set back to NoTask on leave.
        /// </summary>
        private ITaskModel _currentlyEnteredTask;
        /// <summary>
        /// The task whose selection is active. It can differ from the entered task after a leave or
        /// a toggle-off.
        /// </summary>
        private ITaskModel _currentlySelectedTask;
        /// <summary>
        /// Start of the current timing window. It is reset on every enter and after every
        /// timer-driven stage, so the timeouts chain one after another rather than all counting
        /// from the first enter.
        /// </summary>
        private DateTime _lastEnterTimestamp;
        private SelectedTaskType _selectedTaskType;
        private bool _started;

        private enum SelectedTaskType
        {
            None,
            Primary,
            Secondary
        }

        /// <summary>
        /// Tasks whose secondary names appear here get secondary selection even when the setting is
        /// off.
        /// </summary>
        private static readonly string[] SecondarySelectionAlwaysOnTasks = new[]
        {
            WorkflowNameDefinitions.SettingsWorkflowName,
            WorkflowNameDefinitions.GazeKeyboardAtBottomWorkflowName,
            WorkflowNameDefinitions.ShortcutsWorkflowName,
            WorkflowNameDefinitions.CloseGazeKeyboardWorkflowName,
            WorkflowNameDefinitions.MoveGazeKeyboardWorkflowName
        };

        private bool SecondarySelectionEnabled
        {
            get
            {
                // Read from the store on each access, so a changed setting applies on the next
                // tick.
                var settingEnabled = _settingsStore.GetValueOrDefault(GazeSelectionSettings.SecondarySelectionEnabled);
                var alwaysOnForCurrentTask = _currentlySelectedTask != null ? SecondarySelectionAlwaysOnTasks.Contains(_currentlySelectedTask.SecondaryTaskName) : false;
                return settingEnabled || alwaysOnForCurrentTask;
            }
        }

        /// <summary>
        /// Tertiary selection needs either the secondary stage, or the primary stage when secondary
        /// selection is off.
        /// </summary>
        private bool SecondarySelectionOrPrimaryIfSecondaryIsDisabled // secondary always enabled => primary never counts as selected
        {
            get
            {
                return _selectedTaskType == SelectedTaskType.Secondary ||
                       (!SecondarySelectionEnabled && _selectedTaskType == SelectedTaskType.Primary);
            }
        }

        public TaskSelectionModel(ITimestampedTimer timer, ISettingsStore settingsStore, IEnterLeaveFilterModel enterLeaveFilterModel)
        {
            _timer = timer;
            _settingsStore = settingsStore;
            // Timeouts are read once here, in milliseconds; later changes to these settings are
            // not seen by this instance.
            _secondaryTimeout = TimeSpan.FromMilliseconds(settingsStore.GetValueOrDefault(GazeSelectionSettings.TaskbarButtonSecondaryTimeout));
            _reselectTimeout = TimeSpan.FromMilliseconds(settingsStore.GetValueOrDefault(GazeSelectionSettings.TaskbarButtonReselectTimeout));
            _additionalTaskTimeout = TimeSpan.FromMilliseconds(settingsStore.GetValueOrDefault(GazeSelectionSettings.TaskbarButtonAdditionalTaskTimeout));
            _enterLeaveFilterModel = enterLeaveFilterModel;

            _enterLeaveFilterModel.TaskEnter += TaskModelCoordinateEnterHandler;
            _enterLeaveFilterModel.TaskLeave += TaskModelCoordinateLeaveHandler;

            // The state starts idle before the tick handler is attached, so the first tick finds
            // nothing to advance.
            ResetInternalSelection();
            _currentlyEnteredTask = NoTask;
            StartInternalSelection();
        }

        public void ResetInternalSelection()
        {
            _currentlySelectedTask = NoTask;
            _selectedTaskType = SelectedTaskType.None;
        }

        public void StartInternalSelection()
        {
            // The guard prevents a second subscription, which would run every stage check twice
            // per tick.
            if (_started == false)
            {
                _timer.Elapsed += TimerElapsed;
                _started = true;
            }
        }

        public void StopInternalSelection()
        {
            if (_started)
            {
                _started = false;
                _timer.Elapsed -= TimerElapsed;
                // Stopping forgets the entered task and the selection, so a restart begins idle.
                _currentlyEnteredTask = NoTask;
                ResetInternalSelection();
            }
        }

        protected override void Dispose(bool disposeManaged)
        {
            // Detaching happens whatever disposeManaged is, so no handler keeps this instance
            // alive.
            StopInternalSelection();
            _enterLeaveFilterModel.TaskEnter -= TaskModelCoordinateEnterHandler;
            _enterLeaveFilterModel.TaskLeave -= TaskModelCoordinateLeaveHandler;
        }

        private void TaskModelCoordinateLeaveHandler(object sender, CoordinateLeaveEnterEventArgs e)
        {
            _currentlyEnteredTask = NoTask;
            // The left task's leave actions run only while some task is selected, not necessarily
            // the task that was left; its primary name is used.
            if (_currentlySelectedTask != NoTask)
            {
                RaiseTaskAction(e.TaskModel.PrimaryTaskName, e.TaskModel.LeaveActions);
            }
        }

        private void TaskModelCoordinateEnterHandler(object sender, CoordinateLeaveEnterEventArgs e)
        {
            _currentlyEnteredTask = e.TaskModel;
            _lastEnterTimestamp = e.Timestamp;
            // Re-entering the selected task toggles it off and reports idle. The timing window
            // still restarts, which lets ReselectTimeoutReached reselect it later.
            if (_currentlySelectedTask == _currentlyEnteredTask)
            {
                _selectedTaskType = SelectedTaskType.None;
                _currentlySelectedTask = NoTask;
                RaiseCurrentTaskChanged(WorkflowNameDefinitions.IdleWorkflowName);
            }
            else
            {
                _currentlySelectedTask = _currentlyEnteredTask;
                _selectedTaskType = SelectedTaskType.Primary;
                RaiseCurrentTaskChanged(_currentlySelectedTask.PrimaryTaskName);
            }
        }

        private void RaiseTaskAction(string taskName, TaskActions actions)
        {
            // Each flag is checked independently in the order Select, Unselect, Perform, so
            // combined flags raise several events in that order.
            if (actions.HasFlag(TaskActions.Select))
            {
                RaiseCurrentTaskChanged(taskName);
            }

            if (actions.HasFlag(TaskActions.Unselect))
            {
                RaiseCurrentTaskUnselected();
                // Unselect clears the selected task but leaves _selectedTaskType unchanged.
                _currentlySelectedTask = NoTask;
            }

            if (actions.HasFlag(TaskActions.Perform))
            {
                RaiseCurrentTaskPerformed();
            }
        }

        private void TimerElapsed(object sender, TimerTickEventArgs e)
        {
            // The else-if chain allows at most one stage per tick, checked in the order secondary,
            // reselect, tertiary.
            if (SecondaryTimeoutReached(e.Timestamp))
            {
                // Example: with a 1000 ms secondary timeout, a primary selection at t=0 turns
                // secondary on the first tick at or after t=1000. The window restarts there, so an
                // additional-task timeout of 1500 ms then needs t≥2500.
                _selectedTaskType = SelectedTaskType.Secondary;
                RaiseTaskAction(_currentlySelectedTask.SecondaryTaskName, _currentlySelectedTask.SecondaryTaskActions);
                _lastEnterTimestamp = e.Timestamp;
            }
            else if (ReselectTimeoutReached(e.Timestamp))
            {
                _selectedTaskType = SelectedTaskType.Primary;
                // Reached only after a toggle-off while the coordinate stays on the task; the
                // entered task becomes selected again and its primary actions run.
                _currentlySelectedTask = _currentlyEnteredTask;
                RaiseTaskAction(_currentlyEnteredTask.PrimaryTaskName, _currentlyEnteredTask.PrimaryTaskActions);
                _lastEnterTimestamp = e.Timestamp;
            }
            else if (TertiaryTimeoutReached(e.Timestamp))
            {
                // Unlike a toggle-off, this also clears the entered task, so no reselect happens
                // until a new enter event arrives.
                RaiseShowAdditionalTasks(_currentlySelectedTask.PrimaryTaskName);
                _selectedTaskType = SelectedTaskType.None;
                _currentlySelectedTask = NoTask;
                _currentlyEnteredTask = NoTask;
                RaiseCurrentTaskChanged(WorkflowNameDefinitions.IdleWorkflowName);
                _lastEnterTimestamp = e.Timestamp;
            }
        }

        private void RaiseCurrentTaskChanged(string taskName)
        {
            var handler = CurrentTaskChanged;
            if (handler != null)
            {
                handler.Invoke(this, new CurrentTaskChangedEventArgs(taskName));
            }
        }

        private void RaiseCurrentTaskPerformed()
        {
            var handler = CurrentTaskPerformed;
            if (handler != null)
            {
                handler.Invoke(this, new CurrentTaskPerformedEventArgs());
            }
        }

        private void RaiseCurrentTaskUnselected()
        {
            var handler = CurrentTaskUnselected;
            if (handler != null)
            {
                handler.Invoke(this, new CurrentTaskUnselectedEventArgs());
            }
        }

        private void RaiseShowAdditionalTasks(string taskName)
        {
            var handler = ShowAdditionalTasksTriggered;
            if (handler != null)
            {
                handler.Invoke(this, new ShowAdditionalTasksEventArgs(taskName));
            }
        }

        private bool ReselectTimeoutReached(DateTime currentTimestamp)
        {
            // True only while idle on a real task for at least the reselect timeout.
            return _currentlyEnteredTask != NoTask
                    && _selectedTaskType == SelectedTaskType.None
                    && currentTimestamp >= _lastEnterTimestamp.Add(_reselectTimeout);
        }

        private bool SecondaryTimeoutReached(DateTime currentTimestamp)
        {
            // Once the type becomes Secondary this stays false, so the secondary stage fires only
            // once per primary selection.
            return _currentlyEnteredTask == _currentlySelectedTask
                    && _selectedTaskType == SelectedTaskType.Primary
                    && SecondarySelectionEnabled
                    && currentTimestamp >= _lastEnterTimestamp.Add(_secondaryTimeout);
        }

        private bool TertiaryTimeoutReached(DateTime currentTimestamp)
        {
            // Read on every tick, so toggling the setting takes effect immediately.
            return _settingsStore.GetValueOrDefault(GazeSelectionSettings.TertiarySelectionEnabled)
                && _currentlySelectedTask.HasAdditionalTasks
                && _currentlyEnteredTask == _currentlySelectedTask
                && SecondarySelectionOrPrimaryIfSecondaryIsDisabled
                && currentTimestamp >= _lastEnterTimestamp.Add(_additionalTaskTimeout);
        }
    }

    /// <summary>
    /// Carries no data; the event itself is the signal.
    /// </summary>
    public class CurrentTaskPerformedEventArgs : EventArgs
    {
    }

    public class CurrentTaskUnselectedEventArgs : EventArgs
    {
    }
}
