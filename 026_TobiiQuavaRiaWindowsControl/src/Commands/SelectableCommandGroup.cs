using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;

namespace Tobii.QuavaRia.WindowsControl.Commands
{
    /// <summary>
    /// A command group of which one command is selected; the selection is read and written through
    /// the owner's delegates, so the owner stays the store of the selection.
    /// </summary>
    internal class SelectableCommandGroup : CommandGroup, IEnumerable<RoutedCommand>, INotifyPropertyChanged
    {
        private readonly Func<RoutedCommand> _getSelectedCommand;
        private readonly Action<RoutedCommand> _setSelectedCommand;

        public SelectableCommandGroup(Func<RoutedCommand> getSelectedCommand, Action<RoutedCommand> setSelectedCommand, CommandGroupType type, string nameResourceKey)
            : base(type, nameResourceKey)
        {
            _getSelectedCommand = getSelectedCommand;
            _setSelectedCommand = setSelectedCommand;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public RoutedCommand SelectedCommand
        {
            get { return _getSelectedCommand(); }
            set { _setSelectedCommand(value); }
        }

        public void NotifySelectedCommandChanged()
        {
            OnPropertyChanged("SelectedCommand");
        }

        public void NotifyCurrentCultureChanged()
        {
            OnPropertyChanged("Name");
        }

        public IEnumerator<RoutedCommand> GetEnumerator()
        {
            return Commands.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
