namespace Tobii.GazeSelection.Startup.Model
{
    using System;
    using System.Collections.Generic;
    using Tobii.GazeSelection.Common;
    using Tobii.GazeSelection.Common.EyeTracking;
    using Tobii.GazeSelection.Common.Settings;
    using Tobii.GazeSelection.Core;
    using Tobii.GazeSelection.Taskbar.Model;
    using ZalreRia.SharedComponents.Utilities;

    /// <summary>
    /// Joins the taskbar to the kernel: the task chosen on the taskbar, by gaze through the task
    /// selection model or by the mouse, becomes the kernel's workflow, and performing it executes
    /// the workflow.
    /// </summary>
    public class TaskbarModel : DisposableBase, ITaskbarModel
    {
        /// <summary>
        /// How long gaze on the taskbar is ignored after the mouse used it.
        /// </summary>
        private static readonly TimeSpan GazeShieldDuration = TimeSpan.FromSeconds(2);

        private readonly Kernel _kernel;
        private readonly IEyeTrackingEngineClient _tecSuiteClient;
        private readonly TimestampedTimer _timer;
        private readonly EnterLeaveFilterModel _enterLeaveFilterModel;
        private readonly TaskSelectionModel _taskSelectionModel;
        private DateTime _gazeDisabledUntil = DateTime.MinValue;

        public TaskbarModel(Kernel kernel, IEyeTrackingEngineClient tecSuiteClient, ISettingsStore settingsStore)
        {
            _kernel = kernel;
            _tecSuiteClient = tecSuiteClient;
            _timer = new TimestampedTimer { Interval = TimeSpan.FromMilliseconds(50) };
            _enterLeaveFilterModel = new EnterLeaveFilterModel(_timer,
                TimeSpan.FromMilliseconds(settingsStore.GetValueOrDefault(GazeSelectionSettings.TaskEnterLeaveTimeout)));
            _taskSelectionModel = new TaskSelectionModel(_timer, settingsStore, _enterLeaveFilterModel);
            _taskSelectionModel.CurrentTaskChanged += (sender, e) => SetCurrentTask(e.TaskName);
            _taskSelectionModel.CurrentTaskUnselected += (sender, e) => SetCurrentTask(IdleWorkflowName);
            _taskSelectionModel.CurrentTaskPerformed += (sender, e) => RunCurrentTask();
            _taskSelectionModel.ShowAdditionalTasksTriggered += (sender, e) =>
            {
                var handler = ShowAdditionalTasksTriggered;
                if (handler != null)
                {
                    handler(this, e);
                }
            };
            StartTaskSelection();
        }

        public event EventHandler<CurrentTaskChangedEventArgs> CurrentTaskChanged;
        public event EventHandler<ShowAdditionalTasksEventArgs> ShowAdditionalTasksTriggered;

        public bool IsEnabled { get; private set; }

        public Kernel Kernel
        {
            get { return _kernel; }
        }

        public IEyeTrackingDeviceStatusProvider DeviceStatusProvider
        {
            get { return _tecSuiteClient as IEyeTrackingDeviceStatusProvider; }
        }

        public string IdleWorkflowName
        {
            get { return _kernel.IdleWorkflowName; }
        }

        public IEnumerable<string> AvailableTasks
        {
            get { return _kernel.AvailableWorkflows; }
        }

        public bool IsGazeDisabled()
        {
            return DateTime.Now < _gazeDisabledUntil;
        }

        public void TemporarilyDisableGaze()
        {
            _gazeDisabledUntil = DateTime.Now + GazeShieldDuration;
        }

        /// <summary>
        /// The task becomes current only when the kernel accepts its workflow.
        /// </summary>
        public void SetCurrentTask(string taskName)
        {
            if (!_kernel.TrySetWorkflow(taskName))
            {
                return;
            }

            var handler = CurrentTaskChanged;
            if (handler != null)
            {
                handler(this, new CurrentTaskChangedEventArgs(taskName));
            }
        }

        public void RunCurrentTask()
        {
            _kernel.ExecuteWorkflow();
        }

        public void SetTaskModels(IEnumerable<TaskModel> taskModels)
        {
            _enterLeaveFilterModel.UnregisterTaskModelListeners();
            _enterLeaveFilterModel.RegisterTaskModelListeners(taskModels);
        }

        public void StartTaskSelection()
        {
            IsEnabled = true;
            _taskSelectionModel.StartInternalSelection();
            _timer.StartTimer();
        }

        public void StopTaskSelection()
        {
            IsEnabled = false;
            _timer.StopTimer();
            _taskSelectionModel.StopInternalSelection();
        }

        protected override void Dispose(bool disposeManaged)
        {
            if (disposeManaged)
            {
                StopTaskSelection();
                _taskSelectionModel.Dispose();
                _enterLeaveFilterModel.Dispose();
            }
        }
    }
}
