using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Shapes;
using Tobii.EyeTracking.Common;
using Tobii.EyeTracking.Utilities;

namespace Tobii.EyeTracking.Presentation.Wpf.Controls
{
    /// <summary>
    /// Shows where the user's eyes are as the eye tracker sees them: one dot per found eye on the
    /// render surface (mirrored, so it moves the way the user does) and the distance to the eye
    /// tracker on a slider between MinDistance and MaxDistance.
    /// </summary>
    public class DranemexTrackStatusControl : Control
    {
        private const double EyeDiameter = 16;

        private readonly Ellipse _leftEye = new Ellipse { Width = EyeDiameter, Height = EyeDiameter, Fill = Brushes.White, Visibility = Visibility.Hidden };
        private readonly Ellipse _rightEye = new Ellipse { Width = EyeDiameter, Height = EyeDiameter, Fill = Brushes.White, Visibility = Visibility.Hidden };
        private IDranemexClientEvents _dataProvider;
        private Canvas _renderSurface;
        private Slider _distanceSlider;
        private int _screenRotation;

        public DranemexTrackStatusControl()
        {
            MinDistance = 500;
            MaxDistance = 800;
            Background = Brushes.Black;
            Template = CreateTemplate();
        }

        /// <summary>
        /// The nearest distance (mm) the user should keep from the eye tracker.
        /// </summary>
        public double MinDistance { get; set; }

        /// <summary>
        /// The farthest distance (mm) the eye tracker sees the user from.
        /// </summary>
        public double MaxDistance { get; set; }

        /// <summary>
        /// The screen's rotation in degrees; the render surface turns with it.
        /// </summary>
        public int ScreenRotation
        {
            get { return _screenRotation; }
            set
            {
                _screenRotation = value;
                if (_renderSurface != null)
                {
                    _renderSurface.LayoutTransform = new RotateTransform(value);
                }
            }
        }

        /// <summary>
        /// Sets where the gaze data comes from; null stops the display.
        /// </summary>
        public void SetDataProvider(IDranemexClientEvents dataProvider)
        {
            if (_dataProvider != null)
            {
                _dataProvider.GazeData -= OnGazeData;
            }

            _dataProvider = dataProvider;
            if (_dataProvider != null)
            {
                _dataProvider.GazeData += OnGazeData;
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _renderSurface = GetTemplateChild("PART_RenderSurface") as Canvas;
            _distanceSlider = GetTemplateChild("PART_DistanceSlider") as Slider;
            if (_renderSurface != null)
            {
                _renderSurface.Children.Add(_leftEye);
                _renderSurface.Children.Add(_rightEye);
                ScreenRotation = _screenRotation;
            }
        }

        private static ControlTemplate CreateTemplate()
        {
            var grid = new FrameworkElementFactory(typeof(DockPanel));
            grid.SetValue(Panel.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));

            var slider = new FrameworkElementFactory(typeof(Slider), "PART_DistanceSlider");
            slider.SetValue(Slider.OrientationProperty, Orientation.Vertical);
            slider.SetValue(UIElement.IsEnabledProperty, false);
            slider.SetValue(DockPanel.DockProperty, Dock.Right);
            grid.AppendChild(slider);

            var canvas = new FrameworkElementFactory(typeof(Canvas), "PART_RenderSurface");
            canvas.SetValue(FrameworkElement.ClipToBoundsProperty, true);
            grid.AppendChild(canvas);

            return new ControlTemplate(typeof(DranemexTrackStatusControl)) { VisualTree = grid };
        }

        private void OnGazeData(object sender, DranemexGazeDataEventArgs e)
        {
            IDranemexGazeData data = e.Data;
            Dispatcher.BeginInvoke(new Action(() => Show(data)));
        }

        private void Show(IDranemexGazeData data)
        {
            if (_renderSurface == null)
            {
                return;
            }

            PlaceEye(_leftEye, data.LeftEyeRelativePos);
            PlaceEye(_rightEye, data.RightEyeRelativePos);

            if (_distanceSlider != null)
            {
                double distance = Distance(data.LeftEyePos, data.RightEyePos);
                _distanceSlider.Minimum = MinDistance;
                _distanceSlider.Maximum = MaxDistance;
                _distanceSlider.Value = Math.Min(Math.Max(distance, MinDistance), MaxDistance);
                _distanceSlider.Visibility = distance > 0 ? Visibility.Visible : Visibility.Hidden;
            }
        }

        private void PlaceEye(Ellipse eye, Point3D relativePosition)
        {
            // Eyes that were not found have no position in the track box (e.g. -1).
            if (relativePosition == null || relativePosition.X < 0 || relativePosition.X > 1 || relativePosition.Y < 0 || relativePosition.Y > 1)
            {
                eye.Visibility = Visibility.Hidden;
                return;
            }

            Canvas.SetLeft(eye, (1 - relativePosition.X) * _renderSurface.ActualWidth - EyeDiameter / 2);
            Canvas.SetTop(eye, relativePosition.Y * _renderSurface.ActualHeight - EyeDiameter / 2);
            eye.Visibility = Visibility.Visible;
        }

        private static double Distance(Point3D left, Point3D right)
        {
            bool leftFound = left != null && left.Z > 0;
            bool rightFound = right != null && right.Z > 0;
            if (leftFound && rightFound)
            {
                return (left.Z + right.Z) / 2;
            }

            return leftFound ? left.Z : rightFound ? right.Z : 0;
        }
    }
}
