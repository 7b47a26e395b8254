using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Tobii.QuavaRia.Common.Settings;

namespace Tobii.QuavaRia.Server.Presentation
{
    /// <summary>
    /// Shows gaze feedback on a region: nothing, the outline of a group of regions, a static
    /// dot or highlight, or the dwell progress as a growing or shrinking circle. The template is
    /// chosen by name, or by the static or dwell feedback type of FeedbackSettings.
    /// </summary>
    public class FeedbackIndicator : ContentControl
    {
        public static readonly DependencyProperty FeedbackSettingsProperty =
            DependencyProperty.Register("FeedbackSettings", typeof(FeedbackSettings), typeof(FeedbackIndicator), new UIPropertyMetadata(null));

        public static readonly DependencyProperty DwellProgressProperty =
            DependencyProperty.Register("DwellProgress", typeof(double), typeof(FeedbackIndicator), new UIPropertyMetadata(0.0));

        public static readonly DependencyProperty BoundsProperty =
            DependencyProperty.Register("Bounds", typeof(Geometry), typeof(FeedbackIndicator));

        private static readonly Brush FeedbackBrush = new SolidColorBrush(Color.FromArgb(0xA0, 0x00, 0x9C, 0xDE));

        public FeedbackIndicator()
        {
            Resources["Nothing"] = new ControlTemplate(typeof(FeedbackIndicator));
            Resources["None"] = Resources["Nothing"];
            Resources["Group"] = CreateTemplate(typeof(Path), Path.DataProperty, BoundsProperty, null);
            Resources["Dot"] = CreateTemplate(typeof(Ellipse), null, null, null, 0.2);
            Resources["Highlight"] = CreateTemplate(typeof(Rectangle), null, null, null);
            Resources["Growing"] = CreateTemplate(typeof(Ellipse), null, null, new ProgressToScaleConverter(false));
            Resources["Shrinking"] = CreateTemplate(typeof(Ellipse), null, null, new ProgressToScaleConverter(true));
            SelectTemplateByName("Nothing");
        }

        public double DwellProgress
        {
            get { return (double)GetValue(DwellProgressProperty); }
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

        /// <summary>
        /// Animates DwellProgress up to 1 over the remaining fraction of the dwell time.
        /// </summary>
        public AnimationTimeline BeginDwellAnimation(TimeSpan dwellTime, double remainingFraction)
        {
            var animation = new DoubleAnimation { To = 1, Duration = TimeSpan.FromMilliseconds(dwellTime.TotalMilliseconds * remainingFraction) };
            BeginAnimation(DwellProgressProperty, animation);
            return animation;
        }

        public void StopDwellAnimation()
        {
            BeginAnimation(DwellProgressProperty, null);
        }

        public void SelectTemplateByName(string key)
        {
            Template = (ControlTemplate)Resources[key];
        }

        public void SelectStaticTemplate()
        {
            if (FeedbackSettings == null)
            {
                throw new InvalidOperationException("Trying to select static template when FeedbackSettings property has not been set.");
            }

            SelectTemplateByName(FeedbackSettings.StaticFeedbackType.ToString());
        }

        public void SelectDwellTemplate()
        {
            if (FeedbackSettings == null)
            {
                throw new InvalidOperationException("Trying to select dwell template when FeedbackSettings property has not been set.");
            }

            SelectTemplateByName(FeedbackSettings.DwellFeedbackType.ToString());
        }

        /// <summary>
        /// A template of one shape filling the control, its geometry bound to a property of the
        /// control, or scaled by the dwell progress, or shrunk to a centred dot.
        /// </summary>
        private static ControlTemplate CreateTemplate(Type shapeType, DependencyProperty shapeProperty, DependencyProperty sourceProperty, IValueConverter progressToScale, double scale = 1)
        {
            var shape = new FrameworkElementFactory(shapeType);
            shape.SetValue(Shape.FillProperty, FeedbackBrush);
            shape.SetValue(UIElement.RenderTransformOriginProperty, new Point(0.5, 0.5));
            if (shapeProperty != null)
            {
                shape.SetValue(shapeProperty, new TemplateBindingExtension(sourceProperty));
            }

            if (progressToScale != null)
            {
                var transform = new FrameworkElementFactory(typeof(ScaleTransform));
                var binding = new Binding("DwellProgress") { RelativeSource = RelativeSource.TemplatedParent, Converter = progressToScale };
                shape.SetBinding(UIElement.RenderTransformProperty, binding);
            }
            else if (scale != 1)
            {
                shape.SetValue(UIElement.RenderTransformProperty, new ScaleTransform(scale, scale));
            }

            return new ControlTemplate(typeof(FeedbackIndicator)) { VisualTree = shape };
        }

        private sealed class ProgressToScaleConverter : IValueConverter
        {
            private readonly bool _shrinking;

            public ProgressToScaleConverter(bool shrinking)
            {
                _shrinking = shrinking;
            }

            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                double progress = (double)value;
                double scale = _shrinking ? 1 - progress : progress;
                return new ScaleTransform(scale, scale);
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }
    }
}
