/*
 * Extension methods that start a single WPF animation on one dependency property of an element or
 * window and return the animation object. Each method builds a DoubleAnimation or
 * ThicknessAnimation from a target value and a duration, then passes it to BeginAnimation. That
 * call replaces any animation already running on the same property. The opacity overloads can also
 * take a start value, a completion handler or a fill behaviour; the others take only a target.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace Tobii.QuavaRia.WindowsControl.Utilities
{
    public static class AnimationExtensions
    {
        public static DoubleAnimation BeginOpacityAnimation(this UIElement instance, double to, Duration duration)
        {
            // With no From value, the animation starts from the property's current value. For
            // example, if an earlier fade was replaced midway at 0.4, a new fade to 1 continues
            // upward from 0.4.
            DoubleAnimation animation = new DoubleAnimation(to, duration);
            instance.BeginAnimation(UIElement.OpacityProperty, animation);
            return animation;
        }

        public static DoubleAnimation BeginOpacityAnimation(this UIElement instance, double to, Duration duration, EventHandler completedDelegate)
        {
            DoubleAnimation animation = new DoubleAnimation(to, duration);
            // A null handler is skipped, so callers can pass null when they have nothing to run on
            // completion.
            if (completedDelegate != null)
            {
                // The handler is attached before BeginAnimation starts the animation, so it is
                // already in place when the animation finishes.
                animation.Completed += completedDelegate;
            }

            instance.BeginAnimation(UIElement.OpacityProperty, animation);
            return animation;
        }

        public static DoubleAnimation BeginOpacityAnimation(this UIElement instance, double to, Duration duration, FillBehavior fillBehavior)
        {
            // FillBehavior.Stop lets opacity return to its base value once the animation ends,
            // while the default HoldEnd keeps the final value.
            DoubleAnimation animation = new DoubleAnimation(to, duration) { FillBehavior = fillBehavior };
            instance.BeginAnimation(UIElement.OpacityProperty, animation);
            return animation;
        }

        public static DoubleAnimation BeginOpacityAnimation(this UIElement instance, double from, double to, Duration duration)
        {
            // An explicit from value makes the animation begin there regardless of the current
            // opacity. For example, from 0 to 1 always fades in from fully transparent.
            DoubleAnimation animation = new DoubleAnimation(from, to, duration);
            instance.BeginAnimation(UIElement.OpacityProperty, animation);
            return animation;
        }

        public static DoubleAnimation BeginHeightAnimation(this FrameworkElement instance, double to, Duration duration)
        {
            DoubleAnimation animation = new DoubleAnimation(to, duration);
            // With the default HoldEnd, the final height keeps overriding the element's own Height
            // value after the animation completes.
            instance.BeginAnimation(FrameworkElement.HeightProperty, animation);
            return animation;
        }

        public static DoubleAnimation BeginWidthAnimation(this FrameworkElement instance, double to, Duration duration)
        {
            DoubleAnimation animation = new DoubleAnimation(to, duration);
            instance.BeginAnimation(FrameworkElement.WidthProperty, animation);
            return animation;
        }

        public static ThicknessAnimation BeginMarginAnimation(this FrameworkElement instance, Thickness to, Duration duration)
        {
            ThicknessAnimation animation = new ThicknessAnimation(to, duration);
            instance.BeginAnimation(FrameworkElement.MarginProperty, animation);
            return animation;
        }

        public static DoubleAnimation BeginLeftAnimation(this Window instance, double to, Duration duration)
        {
            DoubleAnimation animation = new DoubleAnimation(to, duration);
            // Left and Top are dependency properties of Window, so the window itself can be slid
            // across the screen.
            instance.BeginAnimation(Window.LeftProperty, animation);
            return animation;
        }

        public static DoubleAnimation BeginTopAnimation(this Window instance, double to, Duration duration)
        {
            DoubleAnimation animation = new DoubleAnimation(to, duration);
            instance.BeginAnimation(Window.TopProperty, animation);
            return animation;
        }
    }
}
