/*
 * Represents one task entry whose display name is looked up in localized resources from a prefixed
 * id, and whose enabled flag can be flipped through a command. The constructor subscribes to the
 * resources' culture change so that bound views read Name again in the new language.
 */
using System.Windows.Input;
using Tobii.GazeSelection.Common;
using ZalreRia.SharedComponents.Localization;

namespace Tobii.GazeSelection.Taskbar.ViewModels
{
    public class TaskItemViewModel : ViewModelBase
    {
        #region Readonly fields
        private readonly ILocalizedResources _localizedResources;
        #endregion

        #region Non-public fields
        private bool _isEnabled = true;
        #endregion

        #region Constructors
        public TaskItemViewModel(string id, string iconId, bool expandable, ILocalizedResources localizedResources)
        {
            _localizedResources = localizedResources;
            Id = id;
            IconId = iconId;
            Expandable = expandable;
            // Each execution inverts IsEnabled, and the setter then decides whether a notification
            // is raised.
            ToggleIsEnabledCommand = new DelegateCommand(o => IsEnabled = !IsEnabled);

            // Name is computed on every read, so a notification is all that is needed for a
            // binding to pick up the new translation.
            _localizedResources.CultureChanged += ( sender, args ) =>
            {
                NotifyPropertyChanged( () => Name );
            };
        }
        #endregion

        #region Properties

        public ICommand ToggleIsEnabledCommand { get; private set; }

        public string Id { get; private set; }

        public string Name
        {
            get
            {
                // The resource key is TaskButtonViewModel's task-description prefix followed
                // directly by this item's id.
                return _localizedResources != null ? _localizedResources.GetTranslation(TaskButtonViewModel.TaskDescriptionResourcePrefix + Id) : null;
            }
        }

        public string IconId { get; private set; }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                // Assigning the current value again raises no notification.
                if (value == _isEnabled) return;
                _isEnabled = value;
                NotifyPropertyChanged(() => IsEnabled);
            }
        }

        public bool Expandable { get; private set; }

        #endregion
    }
}
