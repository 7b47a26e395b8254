using System;
using System.Windows;

namespace Tobii.QuavaRia.Client.Interaction.Wpf
{
    /// <summary>
    /// Makes WPF elements interaction regions. An element becomes one when IsInteractionRegion
    /// is set or an Activate handler is added, from when it is loaded until it is unloaded;
    /// IsEnabled, AlwaysInteractive and CanActivate set its region's values. Focus and
    /// activation come as the bubbling routed events FocusEnter, FocusLeave and Activate.
    /// </summary>
    public static class WindowBoundInteraction
    {
        public static readonly RoutedEvent ActivateEvent = EventManager.RegisterRoutedEvent(
            "Activate", RoutingStrategy.Bubble, typeof(EventHandler<RoutedActivateEventArgs>), typeof(WindowBoundInteraction));

        public static readonly RoutedEvent FocusEnterEvent = EventManager.RegisterRoutedEvent(
            "FocusEnter", RoutingStrategy.Bubble, typeof(EventHandler<RoutedRegionFocusEventArgs>), typeof(WindowBoundInteraction));

        public static readonly RoutedEvent FocusLeaveEvent = EventManager.RegisterRoutedEvent(
            "FocusLeave", RoutingStrategy.Bubble, typeof(EventHandler<RoutedRegionFocusEventArgs>), typeof(WindowBoundInteraction));

        public static readonly DependencyProperty IsInteractionRegionProperty = DependencyProperty.RegisterAttached(
            "IsInteractionRegion", typeof(bool), typeof(WindowBoundInteraction), new PropertyMetadata(false, OnIsInteractionRegionChanged));

        public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.RegisterAttached(
            "IsEnabled", typeof(bool), typeof(WindowBoundInteraction), new PropertyMetadata(true, OnRegionValueChanged));

        public static readonly DependencyProperty AlwaysInteractiveProperty = DependencyProperty.RegisterAttached(
            "AlwaysInteractive", typeof(bool), typeof(WindowBoundInteraction), new PropertyMetadata(false, OnRegionValueChanged));

        public static readonly DependencyProperty CanActivateProperty = DependencyProperty.RegisterAttached(
            "CanActivate", typeof(bool), typeof(WindowBoundInteraction), new PropertyMetadata(true, OnRegionValueChanged));

        private static readonly DependencyProperty RegionProperty = DependencyProperty.RegisterAttached(
            "Region", typeof(WindowBoundWpfInteractionRegion), typeof(WindowBoundInteraction));

        public static void SetIsInteractionRegion(DependencyObject element, bool value)
        {
            element.SetValue(IsInteractionRegionProperty, value);
        }

        public static void SetIsEnabled(DependencyObject element, bool value)
        {
            element.SetValue(IsEnabledProperty, value);
        }

        public static bool GetIsEnabled(DependencyObject element)
        {
            return (bool)element.GetValue(IsEnabledProperty);
        }

        public static void SetAlwaysInteractive(DependencyObject element, bool value)
        {
            element.SetValue(AlwaysInteractiveProperty, value);
        }

        public static bool GetAlwaysInteractive(DependencyObject element)
        {
            return (bool)element.GetValue(AlwaysInteractiveProperty);
        }

        public static void SetCanActivate(DependencyObject element, bool value)
        {
            element.SetValue(CanActivateProperty, value);
        }

        public static bool GetCanActivate(DependencyObject element)
        {
            return (bool)element.GetValue(CanActivateProperty);
        }

        public static void AddActivateHandler(DependencyObject element, EventHandler<RoutedActivateEventArgs> handler)
        {
            var uiElement = (UIElement)element;
            uiElement.AddHandler(ActivateEvent, handler);
            SetIsInteractionRegion(uiElement, true);
        }

        public static void AddFocusEnterHandler(DependencyObject element, EventHandler<RoutedRegionFocusEventArgs> handler)
        {
            ((UIElement)element).AddHandler(FocusEnterEvent, handler);
        }

        public static void AddFocusLeaveHandler(DependencyObject element, EventHandler<RoutedRegionFocusEventArgs> handler)
        {
            ((UIElement)element).AddHandler(FocusLeaveEvent, handler);
        }

        private static void OnIsInteractionRegionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = d as FrameworkElement;
            if (element == null)
            {
                return;
            }
            if ((bool)e.NewValue)
            {
                element.Loaded += OnLoaded;
                element.Unloaded += OnUnloaded;
                if (element.IsLoaded)
                {
                    Register(element);
                }
            }
            else
            {
                element.Loaded -= OnLoaded;
                element.Unloaded -= OnUnloaded;
                Unregister(element);
            }
        }

        private static void OnLoaded(object sender, RoutedEventArgs e)
        {
            Register((FrameworkElement)sender);
        }

        private static void OnUnloaded(object sender, RoutedEventArgs e)
        {
            Unregister((FrameworkElement)sender);
        }

        private static void Register(FrameworkElement element)
        {
            if (element.GetValue(RegionProperty) != null)
            {
                return;
            }
            var region = new WindowBoundWpfInteractionRegion(element);
            element.SetValue(RegionProperty, region);
            Apply(element, region);
            Regions.Add(region);
        }

        private static void Unregister(FrameworkElement element)
        {
            var region = (WindowBoundWpfInteractionRegion)element.GetValue(RegionProperty);
            if (region == null)
            {
                return;
            }
            element.ClearValue(RegionProperty);
            region.Detach();
            Regions.Remove(region.RegionIdentifier);
        }

        private static void OnRegionValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var region = (WindowBoundWpfInteractionRegion)d.GetValue(RegionProperty);
            if (region != null)
            {
                Apply(d, region);
            }
        }

        private static void Apply(DependencyObject element, IInteractionRegion region)
        {
            region.Enabled = GetIsEnabled(element);
            region.AlwaysInteractive = GetAlwaysInteractive(element);
            region.CanActivate = GetCanActivate(element);
        }
    }
}
