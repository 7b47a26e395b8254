using System.Windows;

namespace Tobii.QuavaRia.Client.Interaction.Wpf
{
    /// <summary>
    /// WindowBoundInteraction.FocusEnter and FocusLeave: the focus came from, or went to,
    /// FeedbackApplicable (null: no region).
    /// </summary>
    public class RoutedRegionFocusEventArgs : RoutedEventArgs
    {
        public RoutedRegionFocusEventArgs(RoutedEvent routedEvent, object source, IFeedbackApplicable feedbackApplicable)
            : base(routedEvent, source)
        {
            FeedbackApplicable = feedbackApplicable;
        }

        public IFeedbackApplicable FeedbackApplicable { get; private set; }
    }
}
