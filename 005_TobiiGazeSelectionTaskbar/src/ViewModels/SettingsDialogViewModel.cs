/*
 * Runs the taskbar settings dialog over one shared ITaskbarSettingsModel. On construction it loads
 * the zoom, keyboard and task selection view models from the model, then subscribes to
 * display-area changes and activation-method changes. Save copies all three back into the model;
 * Cancel leaves the model untouched. Both commands drop the two subscriptions and raise Done with
 * a flag telling whether the settings were saved.
 */
using System;
using System.Windows.Input;

using ZalreRia.SharedComponents.Localization;

using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.DisplayAreaHandling;
using Tobii.GazeSelection.Taskbar.Model;

namespace Tobii.GazeSelection.Taskbar.ViewModels
{
    public class SettingsDialogViewModel : ViewModelBase
    {
        private readonly ITaskbarSettingsModel _taskbarSettingsModel;

        public SettingsDialogViewModel(ITaskbarSettingsModel taskbarSettingsModel, ZoomSettingsViewModel zoomSettings,
            KeyboardSettingsViewModel keyboardSettings, IDisplayAreaProvider displayAreaProvider,
            ILocalizedResources localizedResources)
        {
            _taskbarSettingsModel = taskbarSettingsModel;
            ZoomSettings = zoomSettings;
            KeyboardSettings = keyboardSettings;
            // The task selection settings are built here, unlike the zoom and keyboard settings,
            // which are passed in.
            TaskSelectionSettings = new TasksSelectionSettingsViewModel(displayAreaProvider, localizedResources);
            DisplayAreaProvider = displayAreaProvider;


            SaveCommand = new DelegateCommand(() =>
            {
                CopySettingsToModel();
                ReleaseSubscriptions();
                // Done is raised after unsubscribing. With no handler attached, the command
                // finishes without notifying anyone.
                if (Done != null)
                {
                    Done.Invoke(this, new TaskbarSettingsDoneEventArgs(true));
                }
            });

            CancelCommand = new DelegateCommand(() =>
            {
                ReleaseSubscriptions();
                if (Done != null)
                {
                    Done.Invoke(this, new TaskbarSettingsDoneEventArgs(false));
                }
            });

            DisplayAreaProvider.DisplayAreaChanged += DisplayAreaProviderOnDisplayAreaChanged;

            // Loading comes before the activation-method subscription, so the initial typing-speed
            // state is set by LoadSettings from the model's UseSwitch value.
            CopySettingsFromModel();
            _taskbarSettingsModel.ActivationMethodChanged += OnActivationMethodChanged;
        }

        public event EventHandler<TaskbarSettingsDoneEventArgs> Done;

        public ZoomSettingsViewModel ZoomSettings { get; protected set; }
        public KeyboardSettingsViewModel KeyboardSettings { get; protected set; }
        public TasksSelectionSettingsViewModel TaskSelectionSettings { get; protected set; }
        public ICommand SaveCommand { get; private set; }
        public ICommand CancelCommand { get; private set; }
        /// <summary>
        /// The header is capped at 4/30 of the display height; for example, a height of 750 gives
        /// 100.
        /// </summary>
        public double MaximumPageHeaderHeight { get { return DisplayAreaProvider.DiuHeight * 4 / 30; } }
        public IDisplayAreaProvider DisplayAreaProvider { get; set; }

        /// <summary>
        /// Re-raises both properties so that bindings re-read the height and the provider after the
        /// display area changes.
        /// </summary>
        private void DisplayAreaProviderOnDisplayAreaChanged(object sender, DisplayAreaChangedEventArgs displayAreaChangedEventArgs)
        {
            NotifyPropertyChanged(() => MaximumPageHeaderHeight);
            NotifyPropertyChanged(() => DisplayAreaProvider);
        }

        private void CopySettingsFromModel()
        {
            ZoomSettings.LoadSettings(_taskbarSettingsModel);
            KeyboardSettings.LoadSettings(_taskbarSettingsModel);
            TaskSelectionSettings.LoadSettings(_taskbarSettingsModel);
        }

        private void CopySettingsToModel()
        {
            ZoomSettings.SaveSettings(_taskbarSettingsModel);
            KeyboardSettings.SaveSettings(_taskbarSettingsModel);
            TaskSelectionSettings.SaveSettings(_taskbarSettingsModel);
        }

        private void OnActivationMethodChanged(object sender, ActivationMethodEventArgs args)
        {
            // Applies the same rule as KeyboardSettingsViewModel.LoadSettings: typing speed is
            // enabled only when no switch is used.
            KeyboardSettings.IsTypingSpeedEnabled = !args.UseSwitch;
        }

        /// <summary>
        /// Both Save and Cancel call this, so the dialog stops receiving events once it is done.
        /// </summary>
        private void ReleaseSubscriptions()
        {
            DisplayAreaProvider.DisplayAreaChanged -= DisplayAreaProviderOnDisplayAreaChanged;
            _taskbarSettingsModel.ActivationMethodChanged -= OnActivationMethodChanged;
        }
    }
}
