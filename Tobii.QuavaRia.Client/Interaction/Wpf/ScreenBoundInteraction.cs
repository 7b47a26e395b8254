using System;
using System.Windows;

namespace Tobii.QuavaRia.Client.Interaction.Wpf
{
    /// <summary>
    /// Lets a WPF element be activated through an area of the screen that it does not cover
    /// (e.g. an off-screen area beyond a screen edge): Region sets the area, in screen pixels, and
    /// activating the area raises the bubbling routed event Activate on the element. An empty
    /// Region removes the area.
    /// </summary>
    public static class ScreenBoundInteraction
    {
        public static readonly RoutedEvent ActivateEvent = EventManager.RegisterRoutedEvent(
            "Activate", RoutingStrategy.Bubble, typeof(EventHandler<RoutedActivateEventArgs>), typeof(ScreenBoundInteraction));

        public static readonly DependencyProperty RegionProperty = DependencyProperty.RegisterAttached(
            "Region", typeof(Rect), typeof(ScreenBoundInteraction), new PropertyMetadata(Rect.Empty, OnRegionChanged));

        private static readonly DependencyProperty InteractionRegionProperty = DependencyProperty.RegisterAttached(
            "InteractionRegion", typeof(ScreenBoundInteractionRegion), typeof(ScreenBoundInteraction));

        public static void SetRegion(DependencyObject element, Rect value)
        {
            element.SetValue(RegionProperty, value);
        }

        public static void AddActivateHandler(DependencyObject element, EventHandler<RoutedActivateEventArgs> handler)
        {
            ((UIElement)element).AddHandler(ActivateEvent, handler);
        }

        private static void OnRegionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = (UIElement)d;
            var region = (ScreenBoundInteractionRegion)d.GetValue(InteractionRegionProperty);
            var area = (Rect)e.NewValue;

            if (area.IsEmpty)
            {
                if (region != null)
                {
                    d.ClearValue(InteractionRegionProperty);
                    Regions.Remove(region.RegionIdentifier);
                }
                return;
            }

            if (region != null)
            {
                region.Region = area;
                return;
            }

            region = new ScreenBoundInteractionRegion(area);
            region.Activate += (sender, args) =>
                {
                    var routedArgs = new RoutedActivateEventArgs(ActivateEvent, element);
                    if (element.Dispatcher.CheckAccess())
                    {
                        element.RaiseEvent(routedArgs);
                    }
                    else
                    {
                        element.Dispatcher.BeginInvoke(new Action(() => element.RaiseEvent(routedArgs)));
                    }
                };
            d.SetValue(InteractionRegionProperty, region);
            Regions.Add(region);
        }
    }
}
