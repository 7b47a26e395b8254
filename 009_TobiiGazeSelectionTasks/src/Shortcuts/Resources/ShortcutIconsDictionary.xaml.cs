namespace Tobii.GazeSelection.Tasks.Shortcuts.Resources
{
    using System.Windows;

    /// <summary>
    /// Interaction logic for ShortcutIconsDictionary.xaml
    /// </summary>
    public partial class ShortcutIconsDictionary : ResourceDictionary
    {
        /// <summary>
        /// Adds no setup of its own beyond the base dictionary.
        /// </summary>
        public ShortcutIconsDictionary()
        {
        }
    }
}
