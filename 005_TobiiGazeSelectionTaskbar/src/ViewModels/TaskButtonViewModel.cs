/*
 * Backs one gaze-selectable taskbar button and also serves as a data-contract record for a task's
 * configuration. Name and action properties pass straight through to a TaskModel that the
 * serializer or factory fills. The taskbar model's CurrentTaskChanged and
 * ShowAdditionalTasksTriggered events drive the selection flags and the additional-tasks menu.
 * Gaze enter/leave and mouse commands call back into the taskbar model, gated on its enabled and
 * gaze-disabled state. Dock side and taskbar width, seeded from SettingsStore and later pushed by
 * TaskbarViewModel or a settings listener, recompute GazeAreaPadding.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Input;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.DisplayAreaHandling;
using Tobii.GazeSelection.Common.Settings;
using Tobii.GazeSelection.Taskbar.Model;
using ZalreRia.SharedComponents.Extensions;
using ZalreRia.SharedComponents.Localization;

namespace Tobii.GazeSelection.Taskbar.ViewModels
{
    /// <summary>
    /// The empty namespace and the name "Task" set the element name the DataContractSerializer
    /// reads and writes for each task.
    /// </summary>
    [DataContract(Namespace = "", Name = "Task")]
    public class TaskButtonViewModel : ViewModelBase
    {
        /// <summary>
        /// Raised on a right-click that toggles this task's menu, carrying this task's Id whether
        /// the menu opened or closed.
        /// </summary>
        public event EventHandler<AdditionalTasksShownEventArgs> AdditionalTasksShown;
        /// <summary>
        /// Raised by an additional task when SetAdditionalTaskAsCurrentCommand runs, carrying the
        /// opening parent's Id (or empty) and its own Id.
        /// </summary>
        public event EventHandler<AdditionalTaskActivatedEventArgs> AdditionalTaskActivated;

        private readonly ITaskbarModel _taskbarModel;
        private readonly IDisplayAreaProvider _displayAreaProvider;
        private readonly ILocalizedResources _localizedResources;
        /// <summary>
        /// Holds every name and action value the serialized properties expose; InitializeProperties
        /// creates an empty placeholder and the factory constructor swaps in the real one.
        /// </summary>
        private TaskModel _taskModel;
        /// <summary>
        /// Last task name reported by CurrentTaskChanged; stays null until the first event, and a
        /// null never equals a task name in the checks below.
        /// </summary>
        private string _currentTaskName;
        private string _id;
        private bool _isPrimaryTaskSelected;
        private bool _isSecondaryTaskSelected;
        private bool _isAdditionalTasksMenuVisible;
        private TaskbarDockSide _taskbarDockSide;
        private bool _isTaskEnabled = true;
        private bool _isTaskEnabledConfigurable = true;
        private double _reservedHeight;
        private Thickness _gazeAreaPadding;
        private int _taskbarWidth;
        /// <summary>
        /// Starts as an empty list so Any() and foreach over AdditionalTasks work before the
        /// serializer or factory assigns one.
        /// </summary>
        private IEnumerable<TaskButtonViewModel> _additionalTasks = new List<TaskButtonViewModel>();

        public TaskButtonViewModel()
        {
            // The taskbar model, display provider and localization stay null on this path;
            // Description then returns null.
            InitializeProperties();
        }

        /// <summary>
        /// Valid when initializing a task from a factory
        /// </summary>
        public TaskButtonViewModel(
            ITaskbarModel taskbarModel,
            TaskModel taskModel,
            string id,
            TaskIconViewModel taskIconViewModel,
            bool isTaskEnabled,
            bool isTaskEnabledConfigurable,
            bool expandable,
            IDisplayAreaProvider displayAreaProvider, 
            ILocalizedResources localizedResources)
        {
            // Runs first so the commands, settings-derived layout and a placeholder TaskModel
            // exist; the placeholder is replaced by the supplied model further down.
            InitializeProperties();

            _taskbarModel = taskbarModel;
            _displayAreaProvider = displayAreaProvider;
            _localizedResources = localizedResources;
            Id = id;
            Icon = taskIconViewModel ?? new TaskIconViewModel();
            IsTaskEnabled = isTaskEnabled;
            IsTaskEnabledConfigurable = isTaskEnabledConfigurable;
            Expandable = expandable;

            // These subscriptions keep the selection flags, the additional-tasks menu and the
            // screen properties in step with the shared taskbar and display state.
            _taskbarModel.CurrentTaskChanged += OnCurrentTaskChanged;
            _taskbarModel.ShowAdditionalTasksTriggered += OnShowAdditionalTasksTriggered;
            _displayAreaProvider.DisplayAreaChanged += OnDisplayAreaChanged;

            _taskModel = taskModel;

            // Description has no backing field, so raising its change after a culture switch makes
            // bindings fetch the translation again.
            _localizedResources.CultureChanged += (sender, args) => NotifyPropertyChanged(()=>Description);
        }

        #region Serializable properties
        /// <summary>
        /// Prepended to Id to build the localization key Description looks up.
        /// </summary>
        public static string TaskDescriptionResourcePrefix
        {
            get { return "ToolTip_"; }
        }

        [DataMember]
        public string Id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
                NotifyPropertyChanged(() => Id);
            }
        }

        /// <summary>
        /// The name and action properties below read and write _taskModel directly and raise no
        /// change notification.
        /// </summary>
        [DataMember]
        public string PrimaryTaskName
        {
            get
            {
                return _taskModel.PrimaryTaskName;
            }
            set
            {
                _taskModel.PrimaryTaskName = value;
            }
        }       

        [DataMember]
        public string SecondaryTaskName
        {
            get
            {
                return _taskModel.SecondaryTaskName;
            }
            set
            {
                _taskModel.SecondaryTaskName = value;
            }
        }

        [DataMember]
        public string MouseTaskName
        {
            get
            {
                return _taskModel.MouseTaskName;
            }
            set
            {
                _taskModel.MouseTaskName = value;
            }
        }

        [DataMember]
        public TaskActions PrimaryTaskActions
        {
            get
            {
                return _taskModel.PrimaryTaskActions;
            }
            set
            {
                _taskModel.PrimaryTaskActions= value;
            }
        }

        [DataMember]
        public TaskActions SecondaryTaskActions
        {
            get
            {
                return _taskModel.SecondaryTaskActions;
            }
            set
            {
                _taskModel.SecondaryTaskActions = value;
            }
        }

        [DataMember]
        public TaskActions MouseTaskActions
        {
            get
            {
                return _taskModel.MouseTaskActions;
            }
            set
            {
                _taskModel.MouseTaskActions = value;
            }
        }

        [DataMember]
        public TaskActions LeaveTaskActions
        {
            get
            {
                return _taskModel.LeaveActions;
            }
            set
            {
                _taskModel.LeaveActions = value;
            }
        }

        [DataMember]
        public IEnumerable<TaskButtonViewModel> AdditionalTasks
        {
            get
            {
                return _additionalTasks;
            }
            set
            {
                _additionalTasks = value;
                // Keeps the model's HasAdditionalTasks in step with the list; an empty list sets
                // it false.
                _taskModel.HasAdditionalTasks = _additionalTasks.Any();
                NotifyPropertyChanged(() => AdditionalTasks);
            }
        }

        [DataMember]
        public bool IsTaskEnabled
        {
            get
            {
                return _isTaskEnabled;
            }
            set
            {
                _isTaskEnabled = value;
                NotifyPropertyChanged(() => IsTaskEnabled);
            }
        }

        [DataMember]
        public bool IsTaskEnabledConfigurable
        {
            get
            {
                return _isTaskEnabledConfigurable;
            }
            set
            {
                _isTaskEnabledConfigurable = value;
                NotifyPropertyChanged(() => IsTaskEnabledConfigurable);
            }
        }

        [DataMember]
        public TaskIconViewModel Icon { get; set; } 
        #endregion

        public string Description
        {
            get
            {
                // Example: an Id of "Keyboard" looks up "ToolTip_Keyboard"; the null-conditional
                // call returns null when no localization is present.
                return _localizedResources?.GetTranslation(TaskDescriptionResourcePrefix + this.Id);
            }
        }

        public double ReservedHeight
        {
            get { return _reservedHeight; }
            set { _reservedHeight = value; NotifyPropertyChanged(() => ReservedHeight); }
        }
       
        /// <summary>
        /// The task has at least one flag set that makes it "expandable"; ie it can grow vertically to fill the taskbar window.
        /// </summary>
        [DataMember]
        public bool Expandable { get; set; }
       
        public bool IsPrimaryTaskSelected
        {
            get
            {
                return _isPrimaryTaskSelected;
            }
            private set
            {
                // Notifies only on an actual change, since OnCurrentTaskChanged assigns both
                // selection flags on every task change.
                if (_isPrimaryTaskSelected != value)
                {
                    _isPrimaryTaskSelected = value;
                    NotifyPropertyChanged(() => IsPrimaryTaskSelected);
                }
            }
        }

        public bool IsSecondaryTaskSelected
        {
            get
            {
                return _isSecondaryTaskSelected;
            }
            private set
            {
                if (_isSecondaryTaskSelected != value)
                {
                    _isSecondaryTaskSelected = value;
                    NotifyPropertyChanged(() => IsSecondaryTaskSelected);
                }
            }
        }

        public bool IsAdditionalTasksMenuVisible
        {
            get
            {
                return _isAdditionalTasksMenuVisible;
            }
            set
            {
                // While the menu is open each additional task points back to this task through
                // ParentTask; closing clears the links, and this happens before the change
                // notification.
                if (_isAdditionalTasksMenuVisible != value)
                {
                    _isAdditionalTasksMenuVisible = value;
                    foreach (var additionalTasks in AdditionalTasks)
                    {
                        additionalTasks.ParentTask = _isAdditionalTasksMenuVisible ? this : null;
                    }
                    NotifyPropertyChanged(() => IsAdditionalTasksMenuVisible);
                }
            }
        }

        public Thickness GazeAreaPadding
        {
            get { return _gazeAreaPadding; }
            private set
            {
                if (_gazeAreaPadding != value)
                {
                    _gazeAreaPadding = value;
                    NotifyPropertyChanged(() => GazeAreaPadding);
                }
            }
        }

        /// <summary>
        /// Set only by the owning task's IsAdditionalTasksMenuVisible setter, so it is null
        /// whenever that menu is closed.
        /// </summary>
        public TaskButtonViewModel ParentTask { get; private set; }

        #region Coordinate commands
        public ICommand CoordinateEnterCommand { get; private set; }

        public ICommand CoordinateLeaveCommand { get; private set; } 
        #endregion

        #region Mouse button commands
        public ICommand MouseLeftButtonDownCommand { get; private set; }

        public ICommand MouseLeftButtonUpCommand { get; private set; }

        public ICommand MouseRightButtonDownCommand { get; private set; } 
        #endregion

        public ICommand SetAdditionalTaskAsCurrentCommand { get; private set; }

        public TaskbarDockSide DockSide
        {
            get
            {
                return _taskbarDockSide;
            }
            internal set
            {
                // Padding depends on dock side, so it is recomputed only when the side actually
                // changes.
                if(_taskbarDockSide != value)
                {
                    _taskbarDockSide = value;
                    NotifyPropertyChanged(() => DockSide);
                    CalculateTaskbarTaskGazePadding(_taskbarDockSide, TaskbarWidth);
                }
            }
        }

        /// <summary>
        /// No backing field; OnDisplayAreaChanged raises the change notifications so bindings
        /// re-read the provider.
        /// </summary>
        public double ScreenWidth
        {
            get { return _displayAreaProvider.DiuWidth; }
        }

        public double ScreenLeft
        {
            get { return _displayAreaProvider.DiuLeft; }
        }

        public int TaskbarWidth
        {
            get { return _taskbarWidth; }
            // Also written by the TaskbarWidth settings listener registered in
            // InitializeProperties.
            set
            {
                if (_taskbarWidth != value)
                {
                    _taskbarWidth = value;
                    NotifyPropertyChanged(() => TaskbarWidth);
                    CalculateTaskbarTaskGazePadding(DockSide, _taskbarWidth);
                }
            }
        }

        /// <summary>
        /// Read from the taskbar model on every access rather than cached.
        /// </summary>
        public bool IsEnabled { get { return _taskbarModel.IsEnabled; } }

        protected virtual void CoordinateLeaveAction()
        {
            // Leave and enter are forwarded with a local timestamp only when gaze isn't disabled
            // and the taskbar is enabled; otherwise the event is dropped.
            if (!_taskbarModel.IsGazeDisabled() && IsEnabled)
            {
                _taskModel.TriggerTaskLeaveEvent(DateTime.Now);
            }
        }

        protected virtual void CoordinateEnterAction()
        {
            if (!_taskbarModel.IsGazeDisabled() && IsEnabled)
            {
                _taskModel.TriggerTaskEnterEvent(DateTime.Now);
            }
        }

        protected virtual void MouseLeftButtonDownAction()
        {
            // The task is disabled and we shouldn't do anything
            if (!IsEnabled)
            {
                return;
            }
            // Read before TemporarilyDisableGaze so the check below uses the gaze state from
            // before this click.
            var gazeWasReallyDisabled = _taskbarModel.IsGazeDisabled();
            _taskbarModel.TemporarilyDisableGaze();
            //If the current task is already the mouse task and the gaze shield is active => we want to return to idle mode
            if (MouseTaskName.Equals(_currentTaskName) & gazeWasReallyDisabled)
            {
                _taskbarModel.SetCurrentTask(_taskbarModel.IdleWorkflowName);
                return;
            }
            //If mouse task is not current and the mouse task actions includes "Select" => just select this task
            if (((MouseTaskActions & TaskActions.Select) == TaskActions.Select) && !MouseTaskName.Equals(_currentTaskName))
            {
                _taskbarModel.SetCurrentTask(MouseTaskName);
            }
        }

        protected virtual void MouseLeftButtonUpAction()
        {
            // The task is disabled and we shouldn't do anything
            if (!IsEnabled)
            {
                return;
            }
            _taskbarModel.TemporarilyDisableGaze();
            // If a mouse task should also be run then issue this command
            if ((MouseTaskActions & TaskActions.Perform) == TaskActions.Perform)
            {
                _taskbarModel.RunCurrentTask();
            }
        }

        protected virtual void MouseRightButtonDownAction()
        {
            // The task is disabled
            if (!(IsEnabled
                  && SettingsStore.Instance.GetValueOrDefault(GazeSelectionSettings.TertiarySelectionEnabled)
                  && AdditionalTasks.Any()))
            {
                return;
            }

            _taskbarModel.TemporarilyDisableGaze();
            // Toggles, so a second right-click closes the menu, and the event below still fires on
            // close.
            IsAdditionalTasksMenuVisible = !IsAdditionalTasksMenuVisible;
            AdditionalTasksShown.Raise(this, new AdditionalTasksShownEventArgs(Id));
        }

        private void OnCurrentTaskChanged(object sender, CurrentTaskChangedEventArgs e)
        {
            _currentTaskName = e.TaskName;

            // Switching to the idle workflow leaves menus as they are;
            // OnExecuteSetAdditionalTaskAsCurrentMethod sets idle as it activates an additional
            // task.
            if (_currentTaskName != WorkflowNameDefinitions.IdleWorkflowName)
            {
                IsAdditionalTasksMenuVisible = false;
            }

            // Both flags come from name comparison, so both are true if the primary and secondary
            // names match the current task.
            IsPrimaryTaskSelected = PrimaryTaskName.Equals(_currentTaskName);
            IsSecondaryTaskSelected = SecondaryTaskName.Equals(_currentTaskName);
        }

        private void OnShowAdditionalTasksTriggered(object sender, ShowAdditionalTasksEventArgs eventArgs)
        {
            // Every button receives this event: the one whose primary name matches opens its menu
            // and all others close theirs.
            IsAdditionalTasksMenuVisible = PrimaryTaskName.Equals(eventArgs.TaskName);
        }

        private void OnDisplayAreaChanged(object sender, DisplayAreaChangedEventArgs displayAreaChangedEventArgs)
        {
            NotifyPropertyChanged(() => ScreenLeft);
            NotifyPropertyChanged(() => ScreenWidth);
        }

        /// <summary>
        /// The DataContractSerializer does not run constructors, so this recreates the placeholder
        /// model, commands and layout before the DataMember setters write into _taskModel.
        /// </summary>
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            InitializeProperties();
        }

        private void InitializeProperties()
        {
            _taskModel = new TaskModel(
                string.Empty, 
                TaskActions.None, 
                string.Empty, 
                TaskActions.None,
                string.Empty,
                TaskActions.None, 
                TaskActions.None);
            Id = string.Empty;
            Icon = new TaskIconViewModel();
            CoordinateEnterCommand = new DelegateCommand(CoordinateEnterAction);
            CoordinateLeaveCommand = new DelegateCommand(CoordinateLeaveAction);
            MouseLeftButtonDownCommand = new DelegateCommand(MouseLeftButtonDownAction);
            MouseLeftButtonUpCommand = new DelegateCommand(MouseLeftButtonUpAction);
            MouseRightButtonDownCommand = new DelegateCommand(MouseRightButtonDownAction);
            SetAdditionalTaskAsCurrentCommand = new DelegateCommand( OnExecuteSetAdditionalTaskAsCurrentMethod );
            // The DockSide and TaskbarWidth setters recompute padding only on a change, so the
            // explicit call below covers settings equal to the fields' initial values.
            DockSide = SettingsStore.Instance.GetValueOrDefault(GazeSelectionSettings.TaskbarDockSide);
            TaskbarWidth = SettingsStore.Instance.GetValueOrDefault(GazeSelectionSettings.TaskbarWidth);
            CalculateTaskbarTaskGazePadding(DockSide, TaskbarWidth);
            // The listener captures only the weak reference, so registering it does not keep this
            // instance reachable; once collected, the callback does nothing.
            var weakSelf = new WeakReference<TaskButtonViewModel>(this);
            SettingsStore.Instance.RegisterSettingsChangedListener(GazeSelectionSettings.TaskbarWidth, (o, e) =>
            {
                TaskButtonViewModel self;
                if (weakSelf.TryGetTarget(out self))
                {
                    self.TaskbarWidth = e.NewValue;
                }
            });
        }

        /// <summary>
        /// Integer division makes the scale a whole multiple of the default width: at the default
        /// the pair is -30 and 50, at twice the default -60 and 100, and below the default both are
        /// 0.
        /// </summary>
        private void CalculateTaskbarTaskGazePadding(TaskbarDockSide dockSide, int taskbarWidth)
        {
            // Adjusts the padding of the task depending on the width of the taskbar
            var pixelAdjustment1 = -30 * (taskbarWidth / (int)GazeSelectionSettings.TaskbarWidth.DefaultValue);
            var pixelAdjustment2 = 50 * (taskbarWidth / (int)GazeSelectionSettings.TaskbarWidth.DefaultValue);
            // Left dock puts the negative value on the left edge and the positive one on the
            // right; any other side mirrors them.
            GazeAreaPadding = dockSide == TaskbarDockSide.Left ? new Thickness(pixelAdjustment1, 0, pixelAdjustment2, 0) : new Thickness(pixelAdjustment2, 0, pixelAdjustment1, 0);
        }

        private void OnExecuteSetAdditionalTaskAsCurrentMethod(object parameter)
        {
            // Stays empty when no parent menu is open for this task.
            string parentTaskId = string.Empty;

            if (ParentTask != null)
            {
                parentTaskId = ParentTask.Id;
            }

            // Clears this task's own menu flag, which affects only the ParentTask links of its own
            // additional tasks.
            IsAdditionalTasksMenuVisible = false;
            // Returns the taskbar to idle before announcing which additional task was chosen.
            _taskbarModel.SetCurrentTask(_taskbarModel.IdleWorkflowName);

            AdditionalTaskActivated.Raise(this, new AdditionalTaskActivatedEventArgs(parentTaskId, Id));
        }
    }
}
