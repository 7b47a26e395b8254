/*
 * A control that shows gaze feedback by swapping its ControlTemplate among resources looked up by
 * name, and by animating DwellProgress toward 1. It starts on the "Nothing" template.
 * SelectStaticTemplate and SelectDwellTemplate pick the template named after an enum value in
 * FeedbackSettings, which must be set before either call, or they throw. The BeginDwellAnimation
 * overloads all reach the three-argument form, and StopDwellAnimation removes the animation again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Tobii.QuavaRia.Client;

namespace Tobii.QuavaRia.EyeControlOptions.Presentation
{
    public partial class FeedbackIndicator : ContentControl
    {
        public static readonly DependencyProperty FeedbackSettingsProperty =
            DependencyProperty.Register("FeedbackSettings", typeof(FeedbackSettings), typeof(FeedbackIndicator),
                                        new UIPropertyMetadata(null));

        /// <summary>
        /// Progress of a dwell, animated from its current value up to 1 and starting at 0 by
        /// default.
        /// </summary>
        public static readonly DependencyProperty DwellProgressProperty =
            DependencyProperty.Register("DwellProgress", typeof(Double), typeof(FeedbackIndicator), new UIPropertyMetadata((Double)0));

        public static readonly DependencyProperty BoundsProperty =
            DependencyProperty.Register("Bounds", typeof(Geometry), typeof(FeedbackIndicator));

        public FeedbackIndicator()
        {
            InitializeComponent();
            SelectTemplateByName("Nothing");
        }

        public Double DwellProgress
        {
            get { return (Double)GetValue(DwellProgressProperty); }
            set { SetValue(DwellProgressProperty, value); }
        }

        public Geometry Bounds
        {
            get { return (Geometry)GetValue(BoundsProperty); }
            set { SetValue(BoundsProperty, value); }
        }

        public FeedbackSettings FeedbackSettings
        {
            get { return (FeedbackSettings)GetValue(FeedbackSettingsProperty); }
            set { SetValue(FeedbackSettingsProperty, value); }
        }

        public AnimationTimeline BeginDwellAnimation(TimeSpan dwellTime)
        {
            return BeginDwellAnimation(dwellTime, 1.0);
        }

        public AnimationTimeline BeginDwellAnimation(TimeSpan dwellTime, double remainingFraction)
        {
            return BeginDwellAnimation(dwellTime, remainingFraction, null);
        }

            public AnimationTimeline BeginDwellAnimation(TimeSpan dwellTime, double remainingFraction, EventHandler animCompleted)
        {
            var animation = new DoubleAnimation {To = 1};
            // The duration is scaled by remainingFraction. Example: a 2 s dwell with 0.25
            // remaining runs 500 ms. With no From set, the animation continues from the current
            // progress.
            animation.Duration = TimeSpan.FromMilliseconds(dwellTime.TotalMilliseconds * remainingFraction);
            if (animCompleted != null)
                animation.Completed += animCompleted;

            // Starting an animation on the property replaces any one already running.
            BeginAnimation(DwellProgressProperty, animation);

            return animation;
        }

        public void StopDwellAnimation()
        {
            // Passing null removes the animation, so DwellProgress returns to its base value.
            BeginAnimation(DwellProgressProperty, null);
        }

        public void SelectTemplateByName(string key)
        {
            Template = (ControlTemplate)Resources[key];
        }

        public void SelectStaticTemplate()
        {
            if (FeedbackSettings == null)
                throw new InvalidOperationException("Trying to select static template when FeedbackSettings property has not been set.");

            var templateName = FeedbackSettings.StaticFeedbackType.ToString();
            // The comparison skips assigning a template that is already in use.
            if (Template != Resources[templateName])
                SelectTemplateByName(templateName);
        }

        public void SelectDwellTemplate()
        {
            if (FeedbackSettings == null)
                throw new InvalidOperationException("Trying to select dwell template when FeedbackSettings property has not been set.");

            var templateName = FeedbackSettings.DwellFeedbackType.ToString();
            // Same guard as the static case, keyed by the dwell feedback type.
            if (Template != Resources[templateName])
                SelectTemplateByName(FeedbackSettings.DwellFeedbackType.ToString());
        }
    }
}
