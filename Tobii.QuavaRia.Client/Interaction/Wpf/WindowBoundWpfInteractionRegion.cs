using System;
using System.Windows;
using System.Windows.Media;

namespace Tobii.QuavaRia.Client.Interaction.Wpf
{
    /// <summary>
    /// The region of a WPF element, where it is on screen. Its bounds are taken on the element's
    /// thread whenever its layout changes, so the server's queries never wait for that thread.
    /// Focus and activation raise the element's routed events on its dispatcher.
    /// </summary>
    public class WindowBoundWpfInteractionRegion : InteractionRegion
    {
        private readonly WpfInteractionRegionIdentifier _identifier;
        private readonly FrameworkElement _element;
        private Rect? _screenBounds;

        public WindowBoundWpfInteractionRegion(FrameworkElement element)
        {
            _element = element;
            _identifier = new WpfInteractionRegionIdentifier(element);
            _element.LayoutUpdated += OnLayoutUpdated;
            _element.IsVisibleChanged += (s, e) => UpdateBounds();
            UpdateBounds();
        }

        public WpfInteractionRegionIdentifier RegionIdentifier
        {
            get { return _identifier; }
        }

        protected override object Identifier
        {
            get { return _identifier; }
        }

        public override Rect? ScreenBounds
        {
            get { return _screenBounds; }
        }

        public override void OnFocusEnter(IFeedbackApplicable fromRegion)
        {
            base.OnFocusEnter(fromRegion);
            Raise(new RoutedRegionFocusEventArgs(WindowBoundInteraction.FocusEnterEvent, _element, fromRegion));
        }

        public override void OnFocusLeave(IFeedbackApplicable toRegion)
        {
            base.OnFocusLeave(toRegion);
            Raise(new RoutedRegionFocusEventArgs(WindowBoundInteraction.FocusLeaveEvent, _element, toRegion));
        }

        public override void OnActivate(ActivationSource source)
        {
            base.OnActivate(source);
            Raise(new RoutedActivateEventArgs(WindowBoundInteraction.ActivateEvent, _element));
        }

        internal void Detach()
        {
            _element.LayoutUpdated -= OnLayoutUpdated;
        }

        private void Raise(RoutedEventArgs e)
        {
            if (_element.Dispatcher.CheckAccess())
            {
                _element.RaiseEvent(e);
            }
            else
            {
                _element.Dispatcher.BeginInvoke(new Action(() => _element.RaiseEvent(e)));
            }
        }

        private void OnLayoutUpdated(object sender, EventArgs e)
        {
            UpdateBounds();
        }

        /// <summary>
        /// The element's rendered box in screen pixels, or none while it is not shown.
        /// </summary>
        private void UpdateBounds()
        {
            if (!_element.IsVisible || PresentationSource.FromVisual(_element) == null)
            {
                _screenBounds = null;
                return;
            }
            var topLeft = _element.PointToScreen(new Point(0, 0));
            var bottomRight = _element.PointToScreen(new Point(_element.ActualWidth, _element.ActualHeight));
            _screenBounds = new Rect(topLeft, bottomRight);
        }
    }
}
