using System.Windows;

namespace Tobii.QuavaRia.Client.Interaction.Wpf
{
    /// <summary>
    /// WindowBoundInteraction.Activate: the server activated the element's region.
    /// </summary>
    public class RoutedActivateEventArgs : RoutedEventArgs
    {
        public RoutedActivateEventArgs(RoutedEvent routedEvent, object source)
            : base(routedEvent, source)
        {
        }
    }
}
