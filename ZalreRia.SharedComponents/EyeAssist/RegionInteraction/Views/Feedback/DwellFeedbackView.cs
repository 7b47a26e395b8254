using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using ZalreRia.EyeAssist.RegionInteraction.Models.Region;
using ZalreRia.SharedComponents.Feedback;

namespace ZalreRia.EyeAssist.RegionInteraction.Views.Feedback
{
    /// <summary>
    /// Dwell feedback drawn on a canvas that fills the feedback window: one circle over the dwell
    /// area that shrinks to its centre over the dwell time. The circle is hidden until
    /// ShowAnimation.
    /// </summary>
    public class DwellFeedbackView : Canvas, IFeedbackView
    {
        private readonly Ellipse _circle;
        private readonly ScaleTransform _scale = new ScaleTransform(1, 1);

        public DwellFeedbackView()
        {
            IsHitTestVisible = false;
            _circle = new Ellipse
            {
                Stroke = Brushes.White,
                StrokeThickness = 3,
                Fill = new SolidColorBrush(Color.FromArgb(0x60, 0x1E, 0x90, 0xFF)),
                RenderTransform = _scale,
                RenderTransformOrigin = new Point(0.5, 0.5),
                Visibility = Visibility.Hidden
            };
            Children.Add(_circle);
        }

        public void StartAnimation(Rect area, RegionDwellProperties properties)
        {
            _circle.Width = area.Width;
            _circle.Height = area.Height;
            SetLeft(_circle, area.Left);
            SetTop(_circle, area.Top);

            var shrink = new DoubleAnimation(1, 0, new Duration(properties.DwellTime));
            _scale.BeginAnimation(ScaleTransform.ScaleXProperty, shrink);
            _scale.BeginAnimation(ScaleTransform.ScaleYProperty, shrink);
        }

        /// <summary>
        /// Removes the animation, so the circle is back at its full size for the next dwell.
        /// </summary>
        public void StopAnimation()
        {
            _scale.BeginAnimation(ScaleTransform.ScaleXProperty, null);
            _scale.BeginAnimation(ScaleTransform.ScaleYProperty, null);
        }

        public void ShowAnimation()
        {
            _circle.Visibility = Visibility.Visible;
        }

        public void HideAnimation()
        {
            _circle.Visibility = Visibility.Hidden;
        }

        public void CenterAroundWithinCanvas(Point point)
        {
            SetLeft(_circle, Math.Max(0, Math.Min(point.X - _circle.Width / 2, ActualWidth - _circle.Width)));
            SetTop(_circle, Math.Max(0, Math.Min(point.Y - _circle.Height / 2, ActualHeight - _circle.Height)));
        }
    }
}
