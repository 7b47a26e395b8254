/*
 * Keeps the taskbar layout in an XML file written with DataContractSerializer, turns that layout
 * into live taskbar view models, and writes changes back to the file. GetTaskbarViewModel reads
 * the file through ReadTaskbarContentSettings and GetSettings, which handle the legacy-file copy,
 * the first-run defaults and the recovery from an unreadable file. It then merges the stored
 * enabled flags with the task-visibility setting and builds button view models recursively. Static
 * state links the later callbacks to that first load: the remembered display area provider, a weak
 * registry of live buttons by Id, and a weak list of live taskbars. SetTaskEnabled (run when the
 * visibility setting changes) and TaskPageOnTasksUpdated (run when a page changes) re-read the
 * file, update it, save it and recompute the default-task-for-switch settings, so
 * GetTaskbarViewModel must run before either callback fires.
 */
namespace Tobii.GazeSelection.Taskbar.Model
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Windows;
    using System.Xml;

    using Common;
    using Common.DisplayAreaHandling;
    using Common.EyeTracking;
    using Common.Settings;
    using StateMachine;
    using ZalreRia.SharedComponents.Localization;
    using ZalreRia.SharedComponents.Logging;
    using ZalreRia.SharedComponents.Utilities;
    using ViewModels;

    /// <summary>
    /// The empty namespace and the root name "Taskbar" set the XML root element of the stored file,
    /// so renaming either one would stop existing files from being read.
    /// </summary>
    [DataContract(Namespace = "", Name = "Taskbar")]
    public class TaskbarContentSettings
    {
		/// <summary>
		/// Page set names group the pages. GetTaskbarViewModel keys its page dictionary by them,
		/// and TaskPageOnTasksUpdated uses them to find which stored page a live page replaces.
		/// </summary>
		private const string TaskPageSetName = "TaskPageSet";
		private const string KeyboardTaskPageSetName = "KeyboardTaskPageSet";
		/// <summary>
		/// These task Ids are matched against each button's Id in the file and against the keys in
		/// the task-visibility setting string, so a changed value no longer matches what is already
		/// stored.
		/// </summary>
		private const string MoveCursorId = "MoveCursor";
		private const string ScrollId = "Scroll";
		private const string LeftClickId = "LeftClick";
		private const string DoubleClickId = "DoubleClick";
		private const string RightClickId = "RightClick";
		private const string DragAndDropId = "DragAndDrop";
		private const string TypeId = "Type";
		private const string SettingsId = "Settings";
		private const string ShortcutsTaskId = "ShortcutsTask";
		private const string CloseKeyboardId = "CloseKeyboard";
		private const string MoveKeyboardId = "MoveKeyboard";
		private const string StickyMoveCursorId = "StickyMoveCursor";
		private const string StickyLeftClickId = "StickyLeftClick";
		private const string StickyDoubleClickId = "StickyDoubleClick";
		private const string StickyRightClickId = "StickyRightClick";
		private const string StickyDragAndDropId = "StickyDragAndDrop";
		private const string SafeLeftClickId = "SafeLeftClick";
		private const string SafeDoubleClickId = "SafeDoubleClick";
		private const string SafeRightClickId = "SafeRightClick";
		private const string SafeDragAndDropId = "SafeDragAndDrop";		
        /// <summary>
        /// The revision is part of the file name, for example "taskbar_21.xml". Changing it makes
        /// GetSettings look for a new name, so a file under an older name is never read and
        /// defaults are written instead.
        /// </summary>
        private const int Revision = 21;
        /// <summary>
        /// This is set by each GetTaskbarViewModel call and read by the static change handlers. It
        /// stays null until the first call, so those handlers depend on that call coming first.
        /// </summary>
        private static IDisplayAreaProvider _displayAreaProvider;

        /// <summary>
        /// This maps a button Id to every button view model created with that Id; LeftClick, for
        /// example, is on both default pages. Weak references let the view models be collected, and
        /// SetTaskEnabled drops dead entries as it meets them.
        /// </summary>
        private static readonly Dictionary<string, List<WeakReference>> ActiveTaskButtonViewModels = new Dictionary<string, List<WeakReference>>();
        /// <summary>
        /// Every taskbar built by GetTaskbarViewModel is held weakly so that SetTaskEnabled can
        /// refresh it. SetTaskEnabled also removes any entry whose target has been collected.
        /// </summary>
        private static readonly List<WeakReference> ActiveTaskbarViewModels = new List<WeakReference>();

        /// <summary>
        /// This maps each sticky and safe variant Id to its base task Id. Variants inherit the base
        /// task's visibility value, and SetTaskEnabled changes only their live view models, never
        /// their entries in the file.
        /// </summary>
        private static readonly Dictionary<string, string> TertiaryTaskIdMappings = new Dictionary<string, string>
        {
            { StickyMoveCursorId, MoveCursorId },
            { StickyLeftClickId, LeftClickId },
            { StickyRightClickId, RightClickId },
            { StickyDoubleClickId, DoubleClickId },
            { StickyDragAndDropId, DragAndDropId },
            { SafeLeftClickId, LeftClickId },
            { SafeRightClickId, RightClickId },
            { SafeDoubleClickId, DoubleClickId },
            { SafeDragAndDropId, DragAndDropId },
        };

        /// <summary>
        /// These are the primary workflow names that can serve as the default task for the switch.
        /// UpdateRevertToDefaultTaskSetting picks the first enabled top-level button that uses one
        /// of them.
        /// </summary>
        private static readonly List<string> DefaultWorkflowsForSwitch = new List<string>
        {
            WorkflowNameDefinitions.LeftClickWorkflowName,
            WorkflowNameDefinitions.SafeLeftClickWorkflowName
        };

        /// <summary>
        /// This field is created anew both by the constructor and before deserialization, so the
        /// Pages getter never returns null.
        /// </summary>
        private Collection<TaskPageViewModel> _taskPageViewModels;

        /// <summary>
        /// The constructor is private, so instances come only from GetDefaultSettings or from
        /// DataContractSerializer.
        /// </summary>
        private TaskbarContentSettings()
        {
            this.InitializeProperties();
        }

        /// <summary>
        /// The property has a getter but no setter, so on reading the serializer has to fill the
        /// collection that OnDeserializing has already created rather than assign a new one.
        /// </summary>
        [DataMember(Name = "Pages")]
        public Collection<TaskPageViewModel> TaskPageViewModels
        {
            get
            {
                return this._taskPageViewModels;
            }
        }

        public static string TaskbarFileName
        {
            get
            {
                // The invariant culture keeps the revision number free of culture-specific
                // formatting in the file name.
                var fileName = string.Format(CultureInfo.InvariantCulture, "taskbar_{0}.xml", Revision);
                // This gives the current location, for example the default settings directory
                // combined with "taskbar_21.xml".
                return Path.Combine(SettingsStorageHandler.DefaultSettingsFileDirectoryName, fileName);
            }
        }

        private static string LegacyTaskbarFileName
        {
            get
            {
                // The file name is the same as the current one, only in the legacy directory. It
                // is read only by MigrateLegacySettingsFile.
                var fileName = string.Format(CultureInfo.InvariantCulture, "taskbar_{0}.xml", Revision);
                return Path.Combine(SettingsStorageHandler.LegacyDefaultSettingsFileDirectoryName, fileName);
            }
        }

        /// <summary>
        /// The method returns the stored layout. It copies a legacy file first if needed, writes
        /// defaults when no file exists, and then always deserializes from disk, so even on the
        /// first run the result is what was just saved. A SerializationException from an unreadable
        /// file is passed on to the caller.
        /// </summary>
        public static TaskbarContentSettings GetSettings(string fileName, IDisplayAreaProvider displayAreaProvider)
        {
            // With no WPF Application object the disk is never touched: the defaults are built in
            // memory, and Save would not write them anyway.
            if (Application.Current == null)
            {
                return GetDefaultSettings(displayAreaProvider);
            }

            MigrateLegacySettingsFile();

            if (!File.Exists(fileName))
            {
                // The defaults are written to disk and read back below, so the first run and later
                // runs share one code path.
                GetDefaultSettings(displayAreaProvider).Save(fileName);
            }

            using (var reader = XmlReader.Create(fileName))
            {
                var serializer = new DataContractSerializer(typeof(TaskbarContentSettings));
                return (TaskbarContentSettings)serializer.ReadObject(reader);
            }
        }

        /// <summary>
        /// The method builds the taskbar view model from the stored file, merged with the
        /// task-visibility setting. It hands every accepted task model to the model and subscribes
        /// to the visibility setting and to each page's TasksUpdated event, so that later edits are
        /// saved back. Any failure while reading or building is thrown as a
        /// TaskbarLoadingException.
        /// </summary>
        public static TaskbarViewModel GetTaskbarViewModel(ITaskbarModel model, string fileName, IGazeDataProvider gazeDataProvider,
            IEyeTrackingDeviceStatusProvider deviceStatusProvider, IDisplayAreaProvider displayAreaProvider, ILocalizedResources localizedResources, ISettingsStore settingsStore)
        {
            // The provider is remembered for TaskVisibilitySettingChanged and
            // TaskPageOnTasksUpdated, which receive no provider of their own.
            _displayAreaProvider = displayAreaProvider;
            
            // Pages are grouped by page set name. Pages that share a name keep the order they have
            // in the file.
            var taskPagesDictionary = new Dictionary<string, List<TaskPageViewModel>>();
            // This collects the TaskModel of every accepted button, nested additional tasks
            // included. CreateTaskButtonElement adds a child's model before its parent's.
            var tasks = new List<TaskModel>();

            //Check for change in Task visibility here
            string currentTaskVisibility = settingsStore.GetValueOrDefault<string>(GazeSelectionSettings.TaskVisibility);
            // An older setting string that uses the "PlaceCursor" key is rewritten to use
            // "MoveCursor".
            string upToDateTaskVisibility = BringTaskVisibilitySettingUpToDate(currentTaskVisibility);
            // Only a string that changed is stored and written to the settings file, so a setting
            // that is already up to date causes no write.
            if (!currentTaskVisibility.Equals(upToDateTaskVisibility))
            {
                settingsStore.StoreValue<string>(GazeSelectionSettings.TaskVisibility, upToDateTaskVisibility);
                SettingsStorageHandler.WriteSettingsToFile(SettingsStore.Instance);

                currentTaskVisibility = upToDateTaskVisibility;
            }

            // The dictionary holds every entry of the setting plus each sticky or safe variant
            // whose base task has an entry.
            Dictionary<string, bool> visibilitySettingsDictionary = GetExtendedTaskVisibilityDictionary(currentTaskVisibility);

            TaskbarViewModel taskbarViewModel;
            // Any exception from reading the file or building the buttons is wrapped, with the
            // original as its inner exception. An unreadable file has already had one recovery
            // attempt inside ReadTaskbarContentSettings.
            try
            {
                var setup = ReadTaskbarContentSettings(fileName, displayAreaProvider);
                // This recomputes the default-for-switch settings from the enabled flags in the
                // file. The visibility overrides below are not applied at this point.
                UpdateRevertToDefaultTaskSetting(setup.TaskPageViewModels);

                foreach (var page in setup.TaskPageViewModels)
                {
                    var pageSetName = page.PageSetName;
                    var considerKeyboard = page.ConsiderKeyboard;
                    var taskPageElements = new List<TaskButtonViewModel>();
                    foreach (var buttonElement in page.TaskButtons)
                    {
                        // Whether the task is enabled or not is stored as a different type of setting.
                        var taskPageElement = CreateTaskButtonElement(buttonElement, visibilitySettingsDictionary, model, _displayAreaProvider, localizedResources, tasks);
                        // A null result means the model does not offer the button's primary
                        // workflow. That button, and all of its additional tasks, are left off the
                        // page.
                        if (taskPageElement != null)
                        {
                            taskPageElements.Add(taskPageElement);
                        }
                    }

                    if (!taskPagesDictionary.ContainsKey(pageSetName))
                    {
                        taskPagesDictionary.Add(pageSetName, new List<TaskPageViewModel>());
                    }

                    // A fresh page view model is built from the accepted buttons only. The
                    // deserialized page is used for its set name and keyboard flag alone.
                    taskPagesDictionary[pageSetName].Add(new TaskPageViewModel(displayAreaProvider, taskPageElements, pageSetName, considerKeyboard));
                }
            }
            catch (Exception e)
            {
                throw new TaskbarLoadingException("Failed to load taskbar", e);
            }

            // The model receives the task models only after the whole file has been processed
            // without error. A failure above leaves the model's tasks unchanged.
            model.SetTaskModels(tasks);

            taskbarViewModel = new TaskbarViewModel(taskPagesDictionary, new TrackStatusControlViewModel(gazeDataProvider, deviceStatusProvider));
            // The taskbar is held weakly so that SetTaskEnabled can refresh its pages and spacing
            // without keeping it alive.
            ActiveTaskbarViewModels.Add(new WeakReference(taskbarViewModel));
            // A change to the visibility setting re-runs SetTaskEnabled on the current taskbar
            // file.
            settingsStore.RegisterSettingsChangedListener<string>(GazeSelectionSettings.TaskVisibility, TaskVisibilitySettingChanged);

            foreach (var page in taskbarViewModel.TaskPages)
            {
                // Edits to a page are written back to the file through TaskPageOnTasksUpdated.
                page.TasksUpdated += TaskPageOnTasksUpdated;
            }

            foreach (var keyboardPage in taskbarViewModel.KeyboardTaskPages)
            {
                keyboardPage.TasksUpdated += TaskPageOnTasksUpdated;
            }

            return taskbarViewModel;
        }

        /// <summary>
        /// The method applies new enabled flags to the live button view models and to the stored
        /// file, saves the file, recomputes the default-for-switch settings and refreshes every
        /// live taskbar. Only Ids that have at least one registered view model are processed. Any
        /// other Id changes neither the live buttons nor the file.
        /// </summary>
        public static void SetTaskEnabled(string fileName, Dictionary<string, bool> tasksEnabled, IDisplayAreaProvider displayAreaProvider)
        {
            var taskbar = GetSettings(fileName, displayAreaProvider);

            foreach (var task in tasksEnabled.Keys)
            {
                bool enabled;
                if (tasksEnabled.TryGetValue(task, out enabled) && ActiveTaskButtonViewModels.ContainsKey(task))
                {
                    var taskButtonViewModels = ActiveTaskButtonViewModels[task];
                    // The loop runs over a copy, so dead entries can be removed from the list
                    // while it iterates.
                    foreach (var viewModelWeakReference in taskButtonViewModels.ToList())
                    {
                        if (!viewModelWeakReference.IsAlive)
                        {
                            taskButtonViewModels.Remove(viewModelWeakReference);
                            continue;
                        }

                        // A target can still be collected after the IsAlive check, so a null
                        // target is also treated as a dead entry.
                        var viewModel = viewModelWeakReference.Target as TaskButtonViewModel;
                        if (viewModel == null)
                        {
                            taskButtonViewModels.Remove(viewModelWeakReference);
                            continue;
                        }

                        viewModel.IsTaskEnabled = enabled;
                    }

                    // Sticky and safe variants are not written to the file, because on load they
                    // take their value from their base task. Base Ids are written to every
                    // top-level button in the file that has a matching Id.
                    if (!TertiaryTaskIdMappings.Keys.Any(k => k.Equals(task)))
                    {
                        bool taskState = enabled;
                        taskbar.TaskPageViewModels
                            .SelectMany(page => page.TaskButtons)
                            .Where(b => b.Id.Equals(task))
                            .EachDo(b => b.IsTaskEnabled = taskState);
                    }
                }
            }

            // The file is saved before the default-for-switch settings are recomputed from the
            // same updated pages, so the settings and the file stay in line.
            taskbar.Save(fileName);
            UpdateRevertToDefaultTaskSetting(taskbar.TaskPageViewModels);
            
            // The loop iterates over a copy so that taskbars which have been collected can be
            // removed. Each live taskbar then has its task pages refreshed and its button spacing
            // recalculated.
            foreach (var viewModelWeakReference in ActiveTaskbarViewModels.ToList())
            {
                var taskbarViewModel = viewModelWeakReference.Target as TaskbarViewModel;
                if (taskbarViewModel == null)
                {
                    ActiveTaskbarViewModels.Remove(viewModelWeakReference);
                    continue;
                }

                foreach (var page in taskbarViewModel.TaskPages)
                {
                    page.RefreshTaskButtons();
                }

                taskbarViewModel.RecalculateButtonSpacing();
            }
        }

        /// <summary>
        /// Every occurrence of "PlaceCursor" is replaced, so "PlaceCursor:false;Scroll:true"
        /// becomes "MoveCursor:false;Scroll:true". A string without that text is returned
        /// unchanged.
        /// </summary>
        private static string BringTaskVisibilitySettingUpToDate(string visibilitySettings)
        {
            if (!visibilitySettings.Contains("PlaceCursor"))
            {
                return visibilitySettings;
            }

            return visibilitySettings.Replace("PlaceCursor", MoveCursorId);
        }

        /// <summary>
        /// The method builds a button view model and, recursively, its additional tasks. It returns
        /// null when the model's AvailableTasks does not contain the primary workflow. Every button
        /// it accepts is registered by Id and has its TaskModel appended to taskModels.
        /// </summary>
        private static TaskButtonViewModel CreateTaskButtonElement(TaskButtonViewModel buttonElement, Dictionary<string, bool> visibilitySettingsDictionary, ITaskbarModel model, IDisplayAreaProvider displayAreaProvider, ILocalizedResources localizedResources, List<TaskModel> taskModels)
        {
            // Whether the task is enabled or not is stored as a different type of setting.
            bool isTaskEnabled = buttonElement.IsTaskEnabled;

            var taskId = buttonElement.Id;
            // An entry in the visibility setting overrides the flag from the file. For example, a
            // file flag of true with "LeftClick:false" in the setting gives false.
            if (visibilitySettingsDictionary.ContainsKey(taskId))
            {
                isTaskEnabled = visibilitySettingsDictionary[taskId];
            }

            var primaryTaskName = buttonElement.PrimaryTaskName;
            var icon = buttonElement.Icon;
            var isTaskEnabledConfigurable = buttonElement.IsTaskEnabledConfigurable;
            var expandable = buttonElement.Expandable;
            var secondaryTaskName = buttonElement.SecondaryTaskName;

            // If there is no secondary task ensure that we use the primary task name
            // in both cases.
            var finalSecondaryTaskName = primaryTaskName;
            if (!string.IsNullOrEmpty(secondaryTaskName))
            {
                finalSecondaryTaskName = secondaryTaskName;
            }

            // The task model is built before the availability check, but it is only added to
            // taskModels when the button is accepted.
            var taskModel = new TaskModel(
                primaryTaskName,
                buttonElement.PrimaryTaskActions,
                finalSecondaryTaskName,
                buttonElement.SecondaryTaskActions,
                buttonElement.MouseTaskName,
                buttonElement.MouseTaskActions,
                buttonElement.LeaveTaskActions);

            if (model.AvailableTasks.Contains(primaryTaskName))
            {
                var taskPageElement = new TaskButtonViewModel(model, taskModel, taskId, icon, isTaskEnabled, isTaskEnabledConfigurable, expandable, displayAreaProvider, localizedResources);
                var taskPageElements = new List<TaskButtonViewModel>();
                // Child tasks follow the same rules. A child whose workflow is unavailable is
                // dropped, while its siblings are still kept.
                foreach (var additionalElement in buttonElement.AdditionalTasks)
                {
                    var additionalTaskElement = CreateTaskButtonElement(additionalElement, visibilitySettingsDictionary, model, displayAreaProvider, localizedResources, taskModels);
                    if (additionalTaskElement != null)
                    {
                        taskPageElements.Add(additionalTaskElement);
                    }
                }

                taskPageElement.AdditionalTasks = taskPageElements;
                // Registration and the taskModels entry happen only after the children are done,
                // so each child's model comes before its parent's.
                RegisterTaskButtonViewModelAsCreated(taskPageElement);
                taskModels.Add(taskModel);
                return taskPageElement;
            }

            return null;
        }

        /// <summary>
        /// This is the handler for task-visibility changes. It always targets TaskbarFileName and
        /// the provider saved by the last GetTaskbarViewModel call.
        /// </summary>
        private static void TaskVisibilitySettingChanged(object sender, SettingsChangedEventArgs<string> settingsChangedEventArgs)
        {
            string currentTaskVisibilitySettings = settingsChangedEventArgs.NewValue;
            SetTaskEnabled(TaskbarFileName, GetExtendedTaskVisibilityDictionary(currentTaskVisibilitySettings), _displayAreaProvider);
        }

        private static Dictionary<string, bool> GetExtendedTaskVisibilityDictionary(string visibilitySettings)
        {
            // The setting string is parsed with ';' between pairs and ':' between a key and its
            // value, as in "LeftClick:true;Scroll:false".
            var keyValuePairParser = new KeyValuePairParser(';', ':', Log.ErrorReportingService);
            Dictionary<string, bool> visibilitySettingsDictionary =
                keyValuePairParser.ParseKeyValuePairsWithBooleanValues(visibilitySettings);
            // The parsed entries are copied so that the variant entries can be added without
            // changing the parsed dictionary, which is still needed for the base-task lookups.
            Dictionary<string, bool> extendedVisibilitySettingsDictionary = new Dictionary<string, bool>();
            foreach (string key in visibilitySettingsDictionary.Keys)
            {
                extendedVisibilitySettingsDictionary.Add(key, visibilitySettingsDictionary[key]);
            }

            foreach (KeyValuePair<string, string> additionalIdMapping in TertiaryTaskIdMappings)
            {
                // Each sticky and safe variant takes the value of its base task. For example
                // "LeftClick:false" also gives StickyLeftClick and SafeLeftClick the value false.
                // A variant whose base task has no entry gets none either, and keeps the flag
                // stored in the taskbar file, as its base task does.
                bool baseTaskVisible;
                if (visibilitySettingsDictionary.TryGetValue(additionalIdMapping.Value, out baseTaskVisible))
                {
                    // Add throws on a duplicate key, so the setting string must not hold an entry
                    // for a variant Id when it also holds one for that variant's base task.
                    extendedVisibilitySettingsDictionary.Add(additionalIdMapping.Key, baseTaskVisible);
                }
            }

            return extendedVisibilitySettingsDictionary;
        }

        /// <summary>
        /// The method builds the built-in layout: a main page and a keyboard page, with sticky and
        /// safe variants nested as additional tasks under their base buttons. GetSettings writes
        /// this layout to disk when no file exists yet.
        /// </summary>
        private static TaskbarContentSettings GetDefaultSettings(IDisplayAreaProvider displayAreaProvider)
        {
            // This button appears only as an additional task of the MoveCursor button.
            var stickyMoveCursor = new TaskButtonViewModel
                    {
                        Id = StickyMoveCursorId,
                        PrimaryTaskName = WorkflowNameDefinitions.StickyMoveCursorWorkflowName,
                        SecondaryTaskName = WorkflowNameDefinitions.HighPrecisionStickyMoveCursorWorkflowName,
                        MouseTaskName = WorkflowNameDefinitions.StickyMoveCursorWorkflowName,
                        PrimaryTaskActions = TaskActions.Select,
                        SecondaryTaskActions = TaskActions.Select,
                        MouseTaskActions = TaskActions.Select | TaskActions.Perform,
                        LeaveTaskActions = TaskActions.Perform,
                        Icon = new TaskIconViewModel("StickyMoveCursorIcon"),
                        IsTaskEnabled = true,
                        Expandable = true,
                    };

            // MoveCursor is the only base task disabled here, while its nested sticky variant is
            // enabled. Its variant takes false on load only when the visibility setting has a
            // MoveCursor entry.
            var additionalMoveCursor = new TaskButtonViewModel
                    {
                        Id = MoveCursorId,
                        PrimaryTaskName = WorkflowNameDefinitions.MoveCursorWorkflowName,
                        SecondaryTaskName = WorkflowNameDefinitions.HighPrecisionMoveCursorWorkflowName,
                        MouseTaskName = WorkflowNameDefinitions.MoveCursorWorkflowName,
                        PrimaryTaskActions = TaskActions.Select,
                        SecondaryTaskActions = TaskActions.Select,
                        MouseTaskActions = TaskActions.Select | TaskActions.Perform,
                        LeaveTaskActions = TaskActions.Perform,
                        Icon = new TaskIconViewModel("MoveCursorIcon"),
                        IsTaskEnabled = false,
                        Expandable = false,
                        AdditionalTasks = new List<TaskButtonViewModel> { stickyMoveCursor },
                    };

            var scroll = new TaskButtonViewModel
                    {
                        Id = ScrollId,
                        PrimaryTaskName = WorkflowNameDefinitions.ScrollWorkflowName,
                        SecondaryTaskName = WorkflowNameDefinitions.HighPrecisionScrollWorkflowName,
                        MouseTaskName = WorkflowNameDefinitions.ScrollWorkflowName,
                        PrimaryTaskActions = TaskActions.Select,
                        SecondaryTaskActions = TaskActions.Select,
                        MouseTaskActions = TaskActions.Select | TaskActions.Perform,
                        LeaveTaskActions = TaskActions.Perform,
                        Icon = new TaskIconViewModel("OmniDirectionalScrollIcon"),
                        IsTaskEnabled = true,
                        Expandable = false,
                    };

            var stickyLeftClick = new TaskButtonViewModel
                    {
                        Id = StickyLeftClickId,
                        PrimaryTaskName = WorkflowNameDefinitions.StickyLeftClickWorkflowName,
                        SecondaryTaskName = WorkflowNameDefinitions.HighPrecisionStickyLeftClickWorkflowName,
                        MouseTaskName = WorkflowNameDefinitions.StickyLeftClickWorkflowName,
                        PrimaryTaskActions = TaskActions.Select,
                        SecondaryTaskActions = TaskActions.Select,
                        MouseTaskActions = TaskActions.Select | TaskActions.Perform,
                        LeaveTaskActions = TaskActions.Perform,
                        Icon = new TaskIconViewModel("StickyLeftClickIcon"),
                        IsTaskEnabled = true,
                        Expandable = true,
                    };

            var safeLeftClick = new TaskButtonViewModel
                    {
                        Id = SafeLeftClickId,
                        PrimaryTaskName = WorkflowNameDefinitions.SafeLeftClickWorkflowName,
                        SecondaryTaskName = WorkflowNameDefinitions.HighPrecisionSafeLeftClickWorkflowName,
                        MouseTaskName = WorkflowNameDefinitions.SafeLeftClickWorkflowName,
                        PrimaryTaskActions = TaskActions.Select,
                        SecondaryTaskActions = TaskActions.Select,
                        MouseTaskActions = TaskActions.Select | TaskActions.Perform,
                        LeaveTaskActions = TaskActions.Perform,
                        Icon = new TaskIconViewModel("SafeLeftClickIcon"),
                        IsTaskEnabled = true,
                        Expandable = true,
                    };

            // The same LeftClick instance is placed on both pages. The serializer is not asked to
            // keep object references, so it is written once per page and read back as two separate
            // objects.
            var leftClick = new TaskButtonViewModel
                    {
                        Id = LeftClickId,
                        PrimaryTaskName = WorkflowNameDefinitions.LeftClickWorkflowName,
                        SecondaryTaskName = WorkflowNameDefinitions.HighPrecisionLeftClickWorkflowName,
                        MouseTaskName = WorkflowNameDefinitions.LeftClickWorkflowName,
                        PrimaryTaskActions = TaskActions.Select,
                        SecondaryTaskActions = TaskActions.Select,
                        MouseTaskActions = TaskActions.Select | TaskActions.Perform,
                        LeaveTaskActions = TaskActions.Perform,
                        Icon = new TaskIconViewModel("LeftClickIcon"),
                        IsTaskEnabled = true,
                        Expandable = true,
                        AdditionalTasks = new List<TaskButtonViewModel> { stickyLeftClick, safeLeftClick },
                    };

            var stickyDoubleClick = new TaskButtonViewModel
                    {
                        Id = StickyDoubleClickId,
                        PrimaryTaskName = WorkflowNameDefinitions.StickyDoubleClickWorkflowName,
                        SecondaryTaskName = WorkflowNameDefinitions.HighPrecisionStickyDoubleClickWorkflowName,
                        MouseTaskName = WorkflowNameDefinitions.StickyDoubleClickWorkflowName,
                        PrimaryTaskActions = TaskActions.Select,
                        SecondaryTaskActions = TaskActions.Select,
                        MouseTaskActions = TaskActions.Select | TaskActions.Perform,
                        LeaveTaskActions = TaskActions.Perform, 
                        Icon = new TaskIconViewModel("StickyDoubleClickIcon"),
                        IsTaskEnabled = true,
                        Expandable = false,
                    };

            var safeDoubleClick = new TaskButtonViewModel
                    {
                        Id = SafeDoubleClickId,
                        PrimaryTaskName = WorkflowNameDefinitions.SafeDoubleClickWorkflowName,
                        SecondaryTaskName = WorkflowNameDefinitions.HighPrecisionSafeDoubleClickWorkflowName,
                        MouseTaskName = WorkflowNameDefinitions.SafeDoubleClickWorkflowName,
                        PrimaryTaskActions = TaskActions.Select,
                        SecondaryTaskActions = TaskActions.Select,
                        MouseTaskActions = TaskActions.Select | TaskActions.Perform,
                        LeaveTaskActions = TaskActions.Perform,
                        Icon = new TaskIconViewModel("SafeDoubleClickIcon"),
                        IsTaskEnabled = true,
                        Expandable = false,
                    };

            var doubleClick = new TaskButtonViewModel
                    {
                        Id = DoubleClickId,
                        PrimaryTaskName = WorkflowNameDefinitions.DoubleClickWorkflowName,
                        SecondaryTaskName = WorkflowNameDefinitions.HighPrecisionDoubleClickWorkflowName,
                        MouseTaskName = WorkflowNameDefinitions.DoubleClickWorkflowName,
                        PrimaryTaskActions = TaskActions.Select,
                        SecondaryTaskActions = TaskActions.Select,
                        MouseTaskActions = TaskActions.Select | TaskActions.Perform,
                        LeaveTaskActions = TaskActions.Perform,
                        Icon = new TaskIconViewModel("DoubleClickIcon"),
                        IsTaskEnabled = true,
                        Expandable = false,
                        AdditionalTasks = new List<TaskButtonViewModel> { stickyDoubleClick, safeDoubleClick },
                    };

            var stickyRightClick = new TaskButtonViewModel
                    {
                        Id = StickyRightClickId,
                        PrimaryTaskName = WorkflowNameDefinitions.StickyRightClickWorkflowName,
                        SecondaryTaskName = WorkflowNameDefinitions.HighPrecisionStickyRightClickWorkflowName,
                        MouseTaskName = WorkflowNameDefinitions.StickyRightClickWorkflowName,
                        Icon = new TaskIconViewModel("StickyRightClickIcon"),
                        PrimaryTaskActions = TaskActions.Select,
                        SecondaryTaskActions = TaskActions.Select,
                        MouseTaskActions = TaskActions.Select | TaskActions.Perform,
                        LeaveTaskActions = TaskActions.Perform,
                        IsTaskEnabled = true,
                        Expandable = false,
                    };

            var safeRightClick = new TaskButtonViewModel
                    {
                        Id = SafeRightClickId,
                        PrimaryTaskName = WorkflowNameDefinitions.SafeRightClickWorkflowName,
                        SecondaryTaskName = WorkflowNameDefinitions.HighPrecisionSafeRightClickWorkflowName,
                        MouseTaskName = WorkflowNameDefinitions.SafeRightClickWorkflowName,
                        Icon = new TaskIconViewModel("SafeRightClickIcon"),
                        PrimaryTaskActions = TaskActions.Select,
                        SecondaryTaskActions = TaskActions.Select,
                        MouseTaskActions = TaskActions.Select | TaskActions.Perform,
                        LeaveTaskActions = TaskActions.Perform,
                        IsTaskEnabled = true,
                        Expandable = false,
                    };

            var rightClick = new TaskButtonViewModel
                    {
                        Id = RightClickId,
                        PrimaryTaskName = WorkflowNameDefinitions.RightClickWorkflowName,
                        SecondaryTaskName = WorkflowNameDefinitions.HighPrecisionRightClickWorkflowName,
                        MouseTaskName = WorkflowNameDefinitions.RightClickWorkflowName,
                        Icon = new TaskIconViewModel("RightClickIcon"),
                        PrimaryTaskActions = TaskActions.Select,
                        SecondaryTaskActions = TaskActions.Select,
                        MouseTaskActions = TaskActions.Select | TaskActions.Perform,
                        LeaveTaskActions = TaskActions.Perform,
                        IsTaskEnabled = true,
                        Expandable = false,
                        AdditionalTasks = new List<TaskButtonViewModel> { stickyRightClick, safeRightClick },
                    };

            var stickyDragAndDrop = new TaskButtonViewModel
                    {
                        Id = StickyDragAndDropId,
                        PrimaryTaskName = WorkflowNameDefinitions.StickyDragDropWorkflowName,
                        SecondaryTaskName = WorkflowNameDefinitions.HighPrecisionStickyDragDropWorkflowName,
                        MouseTaskName = WorkflowNameDefinitions.StickyDragDropWorkflowName,
                        Icon = new TaskIconViewModel("StickyDragDropIcon"),
                        PrimaryTaskActions = TaskActions.Select,
                        SecondaryTaskActions = TaskActions.Select,
                        MouseTaskActions = TaskActions.Select | TaskActions.Perform,
                        LeaveTaskActions = TaskActions.Perform,
                        IsTaskEnabled = true,
                        Expandable = false,
                    };

            var safeDragAndDrop = new TaskButtonViewModel
                    {
                        Id = SafeDragAndDropId,
                        PrimaryTaskName = WorkflowNameDefinitions.SafeDragDropWorkflowName,
                        SecondaryTaskName = WorkflowNameDefinitions.HighPrecisionSafeDragDropWorkflowName,
                        MouseTaskName = WorkflowNameDefinitions.SafeDragDropWorkflowName,
                        Icon = new TaskIconViewModel("SafeDragDropIcon"),
                        PrimaryTaskActions = TaskActions.Select,
                        SecondaryTaskActions = TaskActions.Select,
                        MouseTaskActions = TaskActions.Select | TaskActions.Perform,
                        LeaveTaskActions = TaskActions.Perform,
                        IsTaskEnabled = true,
                        Expandable = false,
                    };

            var dragAndDrop = new TaskButtonViewModel
                    {
                        Id = DragAndDropId,
                        PrimaryTaskName = WorkflowNameDefinitions.DragDropWorkflowName,
                        SecondaryTaskName = WorkflowNameDefinitions.HighPrecisionDragDropWorkflowName,
                        MouseTaskName = WorkflowNameDefinitions.DragDropWorkflowName,
                        Icon = new TaskIconViewModel("DragDropIcon"),
                        PrimaryTaskActions = TaskActions.Select,
                        SecondaryTaskActions = TaskActions.Select,
                        MouseTaskActions = TaskActions.Select | TaskActions.Perform,
                        LeaveTaskActions = TaskActions.Perform,
                        IsTaskEnabled = true,
                        Expandable = false,
                        AdditionalTasks = new List<TaskButtonViewModel> { stickyDragAndDrop, safeDragAndDrop },
                    };

            // Unlike the mouse-click buttons, Type uses a different workflow for each of its
            // primary, secondary and mouse tasks, and on leave it unselects instead of performing.
            var type = new TaskButtonViewModel
                    {
                        Id = TypeId,
                        PrimaryTaskName = WorkflowNameDefinitions.LeftClickThenGazeKeyboardWorkflowName,
                        PrimaryTaskActions = TaskActions.Select,
                        SecondaryTaskName = WorkflowNameDefinitions.GazeKeyboardAtBottomWorkflowName,
                        SecondaryTaskActions = TaskActions.Select | TaskActions.Perform,
                        MouseTaskName = WorkflowNameDefinitions.GazeKeyboardWorkflowName,
                        MouseTaskActions = TaskActions.Select | TaskActions.Perform,
                        LeaveTaskActions = TaskActions.Unselect,
                        Icon = new TaskIconViewModel("KeyboardIcon"),
                        IsTaskEnabled = true,
                        Expandable = false,
                    };

            // This is the only button in the defaults that sets IsTaskEnabledConfigurable.
            var settings = new TaskButtonViewModel
            {
                Id = SettingsId,
                PrimaryTaskName = WorkflowNameDefinitions.SettingsWorkflowName,
                PrimaryTaskActions = TaskActions.Select,
                SecondaryTaskName = WorkflowNameDefinitions.SettingsWorkflowName,
                SecondaryTaskActions = TaskActions.Perform,
                MouseTaskName = WorkflowNameDefinitions.SettingsWorkflowName,
                MouseTaskActions = TaskActions.Select | TaskActions.Perform,
                LeaveTaskActions = TaskActions.Unselect,
                Icon = new TaskIconViewModel("SettingsIcon"),
                IsTaskEnabled = true,
                IsTaskEnabledConfigurable = true,
                Expandable = false,
            };

            // The primary task is the empty shortcuts workflow, so the full shortcuts workflow
            // runs only through the secondary and mouse tasks.
            var shortcutsTask = new TaskButtonViewModel
            {
                Id = ShortcutsTaskId,
                PrimaryTaskName = WorkflowNameDefinitions.ShortcutsEmptyWorkflowName,
                PrimaryTaskActions = TaskActions.Select,
                SecondaryTaskName = WorkflowNameDefinitions.ShortcutsWorkflowName,
                SecondaryTaskActions = TaskActions.Select | TaskActions.Perform,
                MouseTaskName = WorkflowNameDefinitions.ShortcutsWorkflowName,
                MouseTaskActions = TaskActions.Select | TaskActions.Perform,
                LeaveTaskActions = TaskActions.Perform,
                Icon = new TaskIconViewModel("ShortcutsIcon"),
                IsTaskEnabled = true,
                Expandable = false,
            };

            var closeKeyboardTask = new TaskButtonViewModel
            {
                Id = CloseKeyboardId,
                PrimaryTaskName = WorkflowNameDefinitions.CloseGazeKeyboardWorkflowName,
                PrimaryTaskActions = TaskActions.Select,
                SecondaryTaskName = WorkflowNameDefinitions.CloseGazeKeyboardWorkflowName,
                SecondaryTaskActions = TaskActions.Select | TaskActions.Perform,
                MouseTaskName = WorkflowNameDefinitions.CloseGazeKeyboardWorkflowName,
                MouseTaskActions = TaskActions.Select | TaskActions.Perform,
                LeaveTaskActions = TaskActions.Unselect,
                Icon = new TaskIconViewModel("KeyboardCloseIcon", 20, 30),
                IsTaskEnabled = true,
                Expandable = false,
            };

            var moveKeyboardTask = new TaskButtonViewModel
            {
                Id = MoveKeyboardId,
                PrimaryTaskName = WorkflowNameDefinitions.MoveGazeKeyboardWorkflowName,
                PrimaryTaskActions = TaskActions.Select,
                SecondaryTaskName = WorkflowNameDefinitions.MoveGazeKeyboardWorkflowName,
                SecondaryTaskActions = TaskActions.Select | TaskActions.Perform,
                MouseTaskName = WorkflowNameDefinitions.MoveGazeKeyboardWorkflowName,
                MouseTaskActions = TaskActions.Select | TaskActions.Perform,
                LeaveTaskActions = TaskActions.Unselect,
                Icon = new TaskIconViewModel("KeyboardMoveIcon", 25, 30),
                IsTaskEnabled = true,
                Expandable = false,
            };

            // The order of this list is the order of the buttons on the main page, as saved to the
            // file.
            var tasksViewModels = new List<TaskButtonViewModel>
                {
                    additionalMoveCursor,
                    dragAndDrop,
                    scroll,
                    leftClick,
                    shortcutsTask,
                    rightClick,
                    doubleClick,
                    type,
                    settings
                };

            // The main page is created with its keyboard flag set to false, and the keyboard page
            // below with it set to true. That flag is read back into ConsiderKeyboard when pages
            // are rebuilt.
            var taskPageElement = new TaskPageViewModel(displayAreaProvider, tasksViewModels, TaskPageSetName, false);

            var keyboardTasksViewModels = new List<TaskButtonViewModel>
                {
                    closeKeyboardTask,
                    leftClick,
                    moveKeyboardTask,
                };

            var keyboardTaskPageElement = new TaskPageViewModel(displayAreaProvider, keyboardTasksViewModels, KeyboardTaskPageSetName, true);

            var taskPages = new Collection<TaskPageViewModel>
                {
                    taskPageElement,
                    keyboardTaskPageElement
                };

            // The pages are added to the collection made by the private constructor, because Pages
            // has no setter.
            var settingsFile = new TaskbarContentSettings();
            foreach (var page in taskPages)
            {
                settingsFile.TaskPageViewModels.Add(page);
            }

            return settingsFile;
        }

        /// <summary>
        /// The method reads the settings and recovers once from an unreadable file. On a
        /// SerializationException the file is renamed with a local-time suffix in the form
        /// ".yyyy-MM-dd-HH-mm-ss" and GetSettings is called again. Because the file is now gone,
        /// that call writes fresh defaults, or copies the legacy file again if one exists. A second
        /// failure is passed on to the caller.
        /// </summary>
        private static TaskbarContentSettings ReadTaskbarContentSettings(string fileName, IDisplayAreaProvider displayAreaProvider)
        {
            try
            {
                return GetSettings(fileName, displayAreaProvider);
            }
            catch (SerializationException e)
            {
                Log.Warn("Failed to read settings file " + fileName + ", recreating settings...", e);

                // Keep the unreadable settings file as a timestamped backup
                File.Move(fileName, fileName + DateTime.Now.ToString(".yyyy-MM-dd-HH-mm-ss", CultureInfo.InvariantCulture));
                return GetSettings(fileName, displayAreaProvider);
            }
        }

        /// <summary>
        /// Buttons that share an Id share one list, so a later SetTaskEnabled call reaches every
        /// copy, for example LeftClick on both pages.
        /// </summary>
        private static void RegisterTaskButtonViewModelAsCreated(TaskButtonViewModel taskButtonViewModel)
        {
            var taskName = taskButtonViewModel.Id;
            List<WeakReference> taskButtonViewModels;
            if (!ActiveTaskButtonViewModels.TryGetValue(taskName, out taskButtonViewModels))
            {
                taskButtonViewModels = new List<WeakReference>();
                ActiveTaskButtonViewModels.Add(taskName, taskButtonViewModels);
            }

            taskButtonViewModels.Add(new WeakReference(taskButtonViewModel));
        }

        /// <summary>
        /// A legacy file is copied only when there is no current file and a legacy file exists. The
        /// legacy file itself is left in place. An unreadable legacy file is logged and skipped,
        /// and GetSettings then writes the defaults.
        /// </summary>
        private static void MigrateLegacySettingsFile()
        {
            if (File.Exists(TaskbarFileName) || !File.Exists(LegacyTaskbarFileName))
            {
                return;
            }

            try
            {
                using (var reader = XmlReader.Create(LegacyTaskbarFileName))
                {
                    var serializer = new DataContractSerializer(typeof(TaskbarContentSettings));
                    var taskbarContentSettings = (TaskbarContentSettings)serializer.ReadObject(reader);
                    // The copy is saved through Save, so nothing is written when no WPF
                    // Application exists.
                    if (taskbarContentSettings != null)
                    {
                        taskbarContentSettings.Save(TaskbarFileName);
                    }
                }
            }
            catch (SerializationException e)
            {
                Log.Warn("Failed to read legacy settings file " + LegacyTaskbarFileName + ", using defaults...", e);
            }
        }

        /// <summary>
        /// The method writes an edited live page back to the file. It re-reads the file, puts the
        /// live page object in place of the first stored page with the same set name, saves, and
        /// recomputes the default-for-switch settings. A page whose set name is not in the file is
        /// ignored.
        /// </summary>
        private static void TaskPageOnTasksUpdated(object sender, EventArgs eventArgs)
        {
            var newPageSet = sender as TaskPageViewModel;
            if (newPageSet == null)
            {
                return;
            }

            var taskbarSettings = GetSettings(TaskbarFileName, _displayAreaProvider);

            // Get the existing page set for this specific dedicated taskbar
            var existingPageSet = taskbarSettings.TaskPageViewModels.FirstOrDefault(p => p.PageSetName.Equals(newPageSet.PageSetName));

            if (existingPageSet == null)
            {
                return;
            }

            // Set the existing page set to new page set.
            var pageSetIndex = taskbarSettings.TaskPageViewModels.IndexOf(existingPageSet);
            // The live view model itself goes into the collection, so the next save serializes its
            // current state, including edits not yet refreshed elsewhere.
            taskbarSettings.TaskPageViewModels[pageSetIndex] = newPageSet;

            taskbarSettings.Save(TaskbarFileName);
            UpdateRevertToDefaultTaskSetting(taskbarSettings.TaskPageViewModels);
        }

        /// <summary>
        /// The method looks at top-level buttons only, page by page in file order, and keeps the
        /// first enabled one whose primary workflow is LeftClick or SafeLeftClick. With the
        /// defaults this is LeftClick on the main page, so its workflow name is stored and revert
        /// is set to true. If no such button exists, only revert is stored, as false.
        /// </summary>
        private static void UpdateRevertToDefaultTaskSetting(Collection<TaskPageViewModel> taskPageViewModels)
        {
            var activeDefaultTask =
                (from pageElement in taskPageViewModels
                 from button in pageElement.TaskButtons
                 where button.IsTaskEnabled
                 select button).FirstOrDefault(button => DefaultWorkflowsForSwitch.Contains(button.PrimaryTaskName));

            if (activeDefaultTask != null)
            {
                SettingsStore.Instance.StoreValue(GazeSelectionSettings.DefaultWorkflowForSwitch, activeDefaultTask.PrimaryTaskName);
                SettingsStore.Instance.StoreValue(GazeSelectionSettings.RevertToDefaultTaskForSwitch, true);
            }
            else
            {
                SettingsStore.Instance.StoreValue(GazeSelectionSettings.RevertToDefaultTaskForSwitch, false);
            }
    }
        
        /// <summary>
        /// The method overwrites the file with indented XML. It does nothing when no WPF
        /// Application exists, which keeps runs without an application from touching disk.
        /// </summary>
        private void Save(string fileName)
        {
            if (Application.Current == null)
            {
                return;
            }

            var settings = new XmlWriterSettings { Indent = true };
            using (var writer = XmlWriter.Create(fileName, settings))
            {
                var serializer = new DataContractSerializer(typeof(TaskbarContentSettings));
                serializer.WriteObject(writer, this);
            }
        }

        /// <summary>
        /// DataContractSerializer does not run constructors, so this hook creates the Pages
        /// collection before the members are read.
        /// </summary>
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            this.InitializeProperties();
        }

        private void InitializeProperties()
        {
            this._taskPageViewModels = new Collection<TaskPageViewModel>();
        }
    }
}
