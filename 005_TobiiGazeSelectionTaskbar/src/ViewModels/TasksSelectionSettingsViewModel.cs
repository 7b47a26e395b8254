/*
 * Backs the settings page where users choose which taskbar tasks are enabled and whether
 * expandable tasks are maximized. LoadSettings rebuilds the task list from the taskbar content
 * file and reads the maximize flag from the model. SaveSettings writes both back.
 * ExpandableTasksEnabled is recomputed whenever an expandable item's IsEnabled changes.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Input;
using Tobii.GazeSelection.Common;

namespace Tobii.GazeSelection.Taskbar.ViewModels
{
    public class TasksSelectionSettingsViewModel : ViewModelBase, ISettingsViewModel
    {
        private readonly Common.DisplayAreaHandling.IDisplayAreaProvider _displayAreaProvider;
        private readonly ZalreRia.SharedComponents.Localization.ILocalizedResources _localizedResources;
        private bool _maximizeExpandableTasks;
        private bool _expandableTasksEnabled;

        public TasksSelectionSettingsViewModel(
            Common.DisplayAreaHandling.IDisplayAreaProvider displayAreaProvider,
            ZalreRia.SharedComponents.Localization.ILocalizedResources localizedResources)
        {
            _displayAreaProvider = displayAreaProvider;
            _localizedResources = localizedResources;
            TaskItems = new ObservableCollection<TaskItemViewModel>();
            // The command flips MaximizeExpandableTasks through its setter, so the change is
            // announced like any other.
            ToggleMaximizeExpandableTasksCommand = new Common.DelegateCommand(o => MaximizeExpandableTasks = !MaximizeExpandableTasks);
        }

        public ICommand ToggleMaximizeExpandableTasksCommand { get; private set; }

        public bool MaximizeExpandableTasks
        {
            get { return _maximizeExpandableTasks; }
            set
            {
                // Setting the same value raises no notification.
                if (value == _maximizeExpandableTasks)
                {
                    return;
                }

                _maximizeExpandableTasks = value;

                NotifyPropertyChanged(() => MaximizeExpandableTasks);
            }
        }

        public bool ExpandableTasksEnabled
        {
            get { return _expandableTasksEnabled; }
            set
            {
                if (value == _expandableTasksEnabled)
                {
                    return;
                }

                _expandableTasksEnabled = value;

                NotifyPropertyChanged(() => ExpandableTasksEnabled);
            }
        }

        public ObservableCollection<TaskItemViewModel> TaskItems { get; private set; }

        public void LoadSettings(Model.ITaskbarSettingsModel model)
        {
            // Detach from the old items before clearing, so discarded view models no longer call
            // back into this one.
            foreach (var vm in TaskItems)
            {
                vm.PropertyChanged -= TaskItemViewModelOnPropertyChanged;
            }

            TaskItems.Clear();

            // Only buttons on TaskPageSet pages whose enabled state is configurable become items,
            // and each starts with the button's current enabled state.
            var tasks = from pageVm in Model.TaskbarContentSettings.GetSettings(Model.TaskbarContentSettings.TaskbarFileName, _displayAreaProvider).TaskPageViewModels
                        where string.Equals(pageVm.PageSetName, "TaskPageSet")
                        from button in pageVm.TaskButtons
                        where button.IsTaskEnabledConfigurable
                        select new TaskItemViewModel(button.Id, button.Icon.Id, button.Expandable, _localizedResources) { IsEnabled = button.IsTaskEnabled };

            foreach (var taskItem in tasks)
            {
                // Only expandable items are watched, since only their IsEnabled affects
                // ExpandableTasksEnabled.
                if (taskItem.Expandable)
                {
                    taskItem.PropertyChanged += TaskItemViewModelOnPropertyChanged;
                }

                TaskItems.Add(taskItem);
            }

            MaximizeExpandableTasks = model.MaximizeExpandableTasks;

            // The initial IsEnabled values were set before the handlers were attached, so they
            // raised no update; the flag is computed once here.
            UpdateExpandableTasksEnabled();
        }

        public void SaveSettings(Model.ITaskbarSettingsModel model)
        {
            model.MaximizeExpandableTasks = MaximizeExpandableTasks;

            // Keyed by task Id; two items with the same Id would make ToDictionary throw.
            Model.TaskbarContentSettings.SetTaskEnabled(Model.TaskbarContentSettings.TaskbarFileName, TaskItems.ToDictionary(vm => vm.Id, vm => vm.IsEnabled), _displayAreaProvider);
        }

        private void TaskItemViewModelOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // Other property changes on an item leave the flag alone.
            if (propertyChangedEventArgs.PropertyName.Equals("IsEnabled"))
            {
                UpdateExpandableTasksEnabled();
            }
        }

        private void UpdateExpandableTasksEnabled()
        {
            // True when at least one expandable task is enabled; an empty list gives false.
            if (TaskItems.Any(task => task.Expandable && task.IsEnabled))
            {
                ExpandableTasksEnabled = true;
            }
            else
            {
                ExpandableTasksEnabled = false;
            }
        }
    }
}
