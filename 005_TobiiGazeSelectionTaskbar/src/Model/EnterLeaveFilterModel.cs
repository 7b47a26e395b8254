/*
 * Turns raw gaze enter and leave events from registered task models into steadier TaskEnter and
 * TaskLeave events. Each enter and leave updates a per-task duration record for the current
 * session. The first real task entered in a session is reported at once. After that, when a timer
 * tick finds the session older than the filter timeout, the record with the longest accumulated
 * time wins: a real task raises TaskEnter, while the no-task sentinel raises TaskLeave for the
 * last entered task. A new session then starts and carries over the task currently gazed at.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tobii.GazeSelection.Common;
using ZalreRia.SharedComponents.Utilities;

namespace Tobii.GazeSelection.Taskbar.Model
{
    #region Class EnterLeaveFilterModel

    public class EnterLeaveFilterModel : DisposableBase, IEnterLeaveFilterModel
    {
        #region Private Fields

        /// <summary>
        /// Sentinel for gaze outside every task. It takes part in the duration vote like a real
        /// task, so time spent looking away can win and produce a TaskLeave.
        /// </summary>
        private static readonly ITaskModel NoTask = new TaskModel(string.Empty,TaskActions.None, string.Empty, TaskActions.None, string.Empty, TaskActions.None, TaskActions.None);
        private readonly ITimestampedTimer _timer;
        private readonly TimeSpan _filterTimeout;
        private readonly List<ITaskModel> _registeredModels;
        /// <summary>
        /// Duration records for the current session only, keyed by task. ResetSession clears them
        /// and GetOperationMetaData adds them on first use.
        /// </summary>
        private readonly Dictionary<ITaskModel, TaskOperationMetaData> _taskOperationsMetaData;
        /// <summary>
        /// Task last reported through TaskEnter, or NoTask once a TaskLeave has been raised for it.
        /// </summary>
        private ITaskModel _lastEnteredTask;
        private TaskOperationMetaData _currentTaskOperationMetaData;
        /// <summary>
        /// Start of the current session. It stays null until the first enter or leave, so timer
        /// ticks before then do nothing.
        /// </summary>
        private DateTime? _sessionStart;

        #endregion

        #region Constructor

        public EnterLeaveFilterModel(ITimestampedTimer timer, TimeSpan filterTimeout)
        {
            _timer = timer;
            _filterTimeout = filterTimeout;
            _timer.Elapsed += TimerElapsedHandler;
            _taskOperationsMetaData = new Dictionary<ITaskModel, TaskOperationMetaData>();
            _registeredModels = new List<ITaskModel>();
            _lastEnteredTask = NoTask;
            // Start out attributed to NoTask, so the first enter handler always has a current
            // record to call Leave on.
            _currentTaskOperationMetaData = GetOperationMetaData(NoTask);
        }

        #endregion

        #region Events

        public event EventHandler<CoordinateLeaveEnterEventArgs> TaskEnter;

        public event EventHandler<CoordinateLeaveEnterEventArgs> TaskLeave;
        #endregion

        #region Public Methods

        public void RegisterTaskModelListeners(IEnumerable<ITaskModel> taskModels)
        {
            foreach (var taskModel in taskModels)
            {
                RegisterTaskModelListener(taskModel);
            }
        }

        /// <summary>
        /// Registering the same model twice subscribes and stores it twice;
        /// UnregisterTaskModelListeners removes one subscription per stored entry, so both are
        /// undone.
        /// </summary>
        public void RegisterTaskModelListener(ITaskModel model)
        {
            model.CoordinateEnter += TaskModelCoordinateEnterHandler;
            model.CoordinateLeave += TaskModelCoordinateLeaveHandler;
            _registeredModels.Add(model);
        }

        public void UnregisterTaskModelListeners()
        {
            foreach (var model in _registeredModels)
            {
                model.CoordinateEnter -= TaskModelCoordinateEnterHandler;
                model.CoordinateLeave -= TaskModelCoordinateLeaveHandler;
            }

            _registeredModels.Clear();
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Detaches from the timer and every registered model so none of these handlers run after
        /// disposal.
        /// </summary>
        protected override void Dispose(bool disposeManaged)
        {
            if (disposeManaged)
            {
                _timer.Elapsed -= TimerElapsedHandler;
                UnregisterTaskModelListeners();
            }
        }

        #endregion

        #region Private Methods

        private void TaskModelCoordinateEnterHandler(object sender, CoordinateLeaveEnterEventArgs e)
        {
            // When no real task has been seen this session, the entered task is reported
            // immediately instead of waiting for the timeout. ResetSession runs first so the
            // session clock starts at this enter.
            if (NoTaskEnteredInCurrentSession())
            {
                ResetSession(e.Timestamp);
                RaiseTaskEnter(new CoordinateLeaveEnterEventArgs(e.TaskModel, e.Timestamp));
            }

            // Close the previous record's span before opening the new one, so time is attributed
            // to one task at a time.
            _currentTaskOperationMetaData.Leave(e.Timestamp);
            _currentTaskOperationMetaData = GetOperationMetaData(e.TaskModel);
            _currentTaskOperationMetaData.Enter(e.Timestamp);
        }

        private bool NoTaskEnteredInCurrentSession()
        {
            // A session holding only the NoTask record counts as empty, because ResetSession puts
            // the current record back when gaze was on nothing.
            return _taskOperationsMetaData.Count == 0 || (_taskOperationsMetaData.Count == 1 && _taskOperationsMetaData.Keys.First() == NoTask);
        }

        private void TaskModelCoordinateLeaveHandler(object sender, CoordinateLeaveEnterEventArgs e)
        {
            var taskOperationMetaData = GetOperationMetaData(e.TaskModel);
            taskOperationMetaData.Leave(e.Timestamp);

            // Leaving the task currently gazed at moves attribution to NoTask; a leave for any
            // other task only closes that task's record.
            if (_currentTaskOperationMetaData == taskOperationMetaData)
            {
                _currentTaskOperationMetaData = GetOperationMetaData(NoTask);
                _currentTaskOperationMetaData.Enter(e.Timestamp);
            }

            // A leave can open a session too, so a period of looking away still reaches the
            // timeout and can raise TaskLeave.
            if (_sessionStart == null)
            {
                _sessionStart = e.Timestamp;
            }

            // Test for scenario where a task was edited while the user was gazing at it
            if (_sessionStart > e.Timestamp)
            {
                _sessionStart = e.Timestamp;
            }
        }

        private void TimerElapsedHandler(object sender, TimerTickEventArgs e)
        {
            if (!CurrentSessionTimedOut(e.Timestamp))
            {
                return;
            }
            
            // Close the current record at the tick so its open span counts in the vote; if it was
            // open, reopen it at the same timestamp so the ongoing gaze keeps accumulating.
            var hasEnterTimestamp = _currentTaskOperationMetaData.HasEnterTimestamp;
            _currentTaskOperationMetaData.CalculateDuration(e.Timestamp);

            if (hasEnterTimestamp)
            {
                _currentTaskOperationMetaData.Enter(e.Timestamp);
            }

            RaiseTask(e.Timestamp);
        }

        private bool CurrentSessionTimedOut(DateTime timestamp)
        {
            if (!_sessionStart.HasValue)
            {
                return false;
            }

            // Example: with a 500 ms timeout and a session started at 10.000 s, ticks up to 10.499
            // s return false and the tick at 10.500 s returns true.
            return _sessionStart.Value.Add(_filterTimeout) <= timestamp;
        }

        private void AddOperationMetaData(TaskOperationMetaData taskOperationMetaData)
        {
            _taskOperationsMetaData.Add(taskOperationMetaData.TaskModel, taskOperationMetaData);
        }

        private TaskOperationMetaData GetOperationMetaData(ITaskModel taskModel)
        {
            TaskOperationMetaData metaData;
            if (!_taskOperationsMetaData.TryGetValue(taskModel, out metaData))
            {
                metaData = new TaskOperationMetaData(taskModel);
                AddOperationMetaData(metaData);
            }

            return metaData;
        }

        private void RaiseTask(DateTime timestamp)
        {
            if (!_taskOperationsMetaData.Any())
            {
                return;
            }
            
            // Example: if A totals 300 ms and NoTask 200 ms, TaskEnter fires for A; if NoTask had
            // the larger total, the last entered task gets TaskLeave instead. On equal totals,
            // whichever record the dictionary enumerates first wins.
            var operation = _taskOperationsMetaData.Values.OrderByDescending(x => x.TotalOperationDuration).First();
            if (operation.TaskModel == NoTask)
            {
                RaiseLastEnteredTaskLeave(timestamp);   
            }
            else
            {
                RaiseTaskEnter(new CoordinateLeaveEnterEventArgs(operation.TaskModel, timestamp));
            }

            ResetSession(timestamp);
        }

        private void ResetSession(DateTime timestamp)
        {   
            // Clearing the records makes each session vote only on its own time. The record still
            // open is put back with zero duration and reopened at the new start, so gaze that
            // continues across the boundary counts from here.
            _sessionStart = timestamp;
            _taskOperationsMetaData.Clear();

            if (_currentTaskOperationMetaData.HasEnterTimestamp)
            {
                AddOperationMetaData(_currentTaskOperationMetaData);
                _currentTaskOperationMetaData.ResetOperationDuration();
                _currentTaskOperationMetaData.Enter(timestamp);
            }
        }

        private void RaiseTaskEnter(CoordinateLeaveEnterEventArgs eventArgs)
        {
            var taskOperationMetaData = GetOperationMetaData(eventArgs.TaskModel);
            // A task already reported for this record is not reported again; the flag lives on the
            // record, so it lasts only as long as the record stays in the session.
            if(taskOperationMetaData.IsEnterTriggered)
            {
                return;
            }

            // The previous task is left before the new one is entered, so listeners see Leave for
            // the old task before Enter for the new one.
            if (_lastEnteredTask != NoTask)
            {
                RaiseLastEnteredTaskLeave(eventArgs.Timestamp);
            }

            var handler = TaskEnter;
            if (handler != null) { handler(this, eventArgs); }
            _lastEnteredTask = eventArgs.TaskModel;
            taskOperationMetaData.IsEnterTriggered = true;
            taskOperationMetaData.ResetOperationDuration();
        }

        private void RaiseLastEnteredTaskLeave(DateTime timestamp)
        {
            var taskOperationMetaData = GetOperationMetaData(_lastEnteredTask);

            // There is nothing to leave when no task is reported, and the per-record flag stops a
            // second TaskLeave for the same record.
            if (_lastEnteredTask == NoTask || taskOperationMetaData.IsLeaveTriggered)
            {
                return;
            }

            var handler = TaskLeave;
            if (handler != null) { handler(this, new CoordinateLeaveEnterEventArgs(_lastEnteredTask,timestamp)); }
            taskOperationMetaData.IsLeaveTriggered = true;

            _lastEnteredTask = NoTask;
        }

        #endregion
    }

    #endregion
}
