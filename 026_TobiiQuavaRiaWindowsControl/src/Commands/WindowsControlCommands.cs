/*
 * Holds one shared RoutedCommand for each of nine input actions. All nine are created together in
 * the static constructor, before any property is first read. Each command is named after its
 * property and is owned by this class. The private setters keep the references fixed, which
 * CommandImageValueConverter depends on because it matches commands by reference.
 */
using System.Windows.Input;

namespace Tobii.QuavaRia.WindowsControl.Commands
{
    public static class WindowsControlCommands
    {
        /// <summary>
        /// Runs once, before any property is read, so none of the getters ever returns null.
        /// </summary>
        static WindowsControlCommands()
        {
            LeftMouseButton = new RoutedCommand("LeftMouseButton", typeof(WindowsControlCommands));
            RightMouseButton = new RoutedCommand("RightMouseButton", typeof(WindowsControlCommands));
            TobiiMode = new RoutedCommand("TobiiMode", typeof(WindowsControlCommands));
            DragClick = new RoutedCommand("DragClick", typeof(WindowsControlCommands));
            SingleClick = new RoutedCommand("SingleClick", typeof(WindowsControlCommands));
            DoubleClick = new RoutedCommand("DoubleClick", typeof(WindowsControlCommands));
            MoveOnly = new RoutedCommand("MoveOnly", typeof(WindowsControlCommands));
            Disabled = new RoutedCommand("Disabled", typeof(WindowsControlCommands));
            Zoom = new RoutedCommand("Zoom", typeof(WindowsControlCommands));
        }

        public static RoutedCommand LeftMouseButton { get; private set; }
        public static RoutedCommand RightMouseButton { get; private set; }
        public static RoutedCommand DragClick { get; private set; }
        public static RoutedCommand SingleClick { get; private set; }
        public static RoutedCommand DoubleClick { get; private set; }
        public static RoutedCommand MoveOnly { get; private set; }
        public static RoutedCommand Disabled { get; private set; }
        public static RoutedCommand TobiiMode { get; private set; }
        public static RoutedCommand Zoom { get; private set; }
    }
}
