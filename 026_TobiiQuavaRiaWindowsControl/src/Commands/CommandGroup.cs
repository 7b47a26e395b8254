using System;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;

namespace Tobii.QuavaRia.WindowsControl.Commands
{
    /// <summary>
    /// Command grouping object
    /// </summary>
    /// <remarks>
    /// This wrapper object adds an additional type attribute and looks up its display name
    /// from the application resources using the supplied resource key
    /// </remarks>
    /// <seealso cref="CommandGroupType" />
    /// <seealso cref="WindowsControlCommands" />
    internal class CommandGroup
    {
        /// <summary>
        /// The key is stored rather than the resolved text, so Name is looked up again on each read
        /// and reflects the current resources.
        /// </summary>
        private readonly string _nameResourceKey;
        private readonly ObservableCollection<RoutedCommand> _commands = new ObservableCollection<RoutedCommand>();

        public CommandGroup(CommandGroupType type, string nameResourceKey)
        {
            _nameResourceKey = nameResourceKey;
            Type = type;
        }

        public CommandGroupType Type { get; private set; }

        public string Name
        {
            get
            {
                // FindResource throws if the key is missing, and the cast throws if the resource
                // is not a string.
                return (string)Application.Current.FindResource(_nameResourceKey);
            }
        }

        /// <summary>
        /// The same collection instance is always returned, so bindings see added or removed
        /// commands through change notifications.
        /// </summary>
        public ObservableCollection<RoutedCommand> Commands
        {
            get
            {
                return _commands;
            }
        }
    }
}
