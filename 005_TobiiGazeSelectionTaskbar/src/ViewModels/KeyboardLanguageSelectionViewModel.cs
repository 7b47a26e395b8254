/*
 * Represents one keyboard language option, with name, display name and file path fixed at
 * construction, and a selection state the view can toggle. A real change of IsSelected raises
 * LanguageIsSelectedChanged with the new value before the property-change notification, so event
 * listeners run before bindings refresh. Assigning the current value again does nothing at all.
 */
using System;
using Tobii.GazeSelection.Common;

namespace Tobii.GazeSelection.Taskbar.ViewModels
{
    public class KeyboardLanguageSelectionViewModel : ViewModelBase
    {
        private bool _isSelected;

        public KeyboardLanguageSelectionViewModel(string name, string friendlyName, string filePath)
        {
            Name = name;
            FriendlyName = friendlyName;
            FilePath = filePath;
        }

        public event EventHandler<LanguageIsSelectedChangedEventArgs> LanguageIsSelectedChanged;

        public string Name { get; private set; }
        public string FriendlyName { get; private set; }
        public string FilePath { get; private set; }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    OnLanguageIsSelectedChanged(new LanguageIsSelectedChangedEventArgs(value));
                    NotifyPropertyChanged(() => IsSelected);
                }
            }
        }

        private void OnLanguageIsSelectedChanged(LanguageIsSelectedChangedEventArgs e)
        {
            // Copying the delegate before the null check means an unsubscribe between the check
            // and the call cannot leave a null to invoke.
            var handler = LanguageIsSelectedChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }
}
