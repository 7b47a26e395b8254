/*
 * Builds a view model for each overlay area in a geometry mapping, plus one background geometry,
 * and lets callers find an area by the kind of task it carries. CreateAreaViewModel turns each
 * area's points into a rounded visible shape and a straight-edged hit-test shape, and picks a
 * view-model subclass from the task type. The switch-app view model is kept in a field so it can
 * be disposed when it is replaced or when this view model is disposed. CalculateOverlayAreas can
 * be called again to rebuild everything.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Media;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.Views;

namespace Tobii.GazeSelection.Tasks.OverlayTasks.ViewModel
{
    public class OverlayViewModel : ViewModelBase, IDisposable
    {
        /// <summary>
        /// Retained so it can be disposed; the other area view models are held only through the
        /// collection.
        /// </summary>
        private SwitchAppOverlayAreaViewModel _switchAppOverlayAreaViewModel;
        
        private Geometry _backgroundGeometry;
        private Collection<OverlayAreaViewModel> _overlayAreaViewModels;
        
        public OverlayViewModel(VisualOverlayPartial visualOverlayPartial, IOverlayTaskGeometryMapping mapping)
        {
            CalculateOverlayAreas(visualOverlayPartial, mapping);
        }
        
        public Collection<OverlayAreaViewModel> OverlayAreaViewModels 
        { 
            get { return _overlayAreaViewModels; }
            private set
            {
                _overlayAreaViewModels = value;
                NotifyPropertyChanged(() => OverlayAreaViewModels);
            }
        }

        public Geometry BackgroundGeometry 
        { 
            get { return _backgroundGeometry; }
            private set
            {
                _backgroundGeometry = value;
                NotifyPropertyChanged(() => BackgroundGeometry);
            }
        }

        /// <summary>
        /// Matches by the task's runtime type rather than by instance, so any task object of the
        /// same class finds the area. The first match wins, and a null task gives null.
        /// </summary>
        public OverlayAreaViewModel GetOverlayAreaViewModel(IOverlayTask task)
        {
            if(task == null)
            {
                return null;
            }

            return OverlayAreaViewModels.FirstOrDefault(overlayAreaViewModel => 
                overlayAreaViewModel.Task != null && 
                overlayAreaViewModel.Task.GetType() == task.GetType());
        }

        public void CalculateOverlayAreas(VisualOverlayPartial visualOverlayPartial,
            IOverlayTaskGeometryMapping mapping)
        {
            var overlayAreaViewModels = new Collection<OverlayAreaViewModel>();
                        
            foreach (var areaInfo in mapping.AreaInfoCollection)
            {
                overlayAreaViewModels.Add(CreateAreaViewModel(visualOverlayPartial, mapping, areaInfo));
            }           

            // The whole collection is replaced, raising one change notification instead of one per
            // area.
            OverlayAreaViewModels = overlayAreaViewModels;

            // The background is adjusted with 0 as the last argument, where area shapes pass 6,
            // and it is drawn with straight edges.
            var tt = OverlayAreaInfo.CreateAdjustedGeometry(mapping.BackgroundGeometry.ToList(),
                mapping.DisplayAreaProvider.DiuWidth, 0);

            BackgroundGeometry = ConstructGeometry(tt);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Closes the points into a polygon whose corners are rounded with ArcRoundness 10 and
        /// returns its path data.
        /// </summary>
        protected static Geometry ConstructRoundedGeometry(Point[] points)
        {
            var roundedPolygon = new RoundedPolygon
            {
                IsClosed = true,
                ArcRoundness = 10.0,
            };

            foreach (var point in points)
            {
                roundedPolygon.Points.Add(point);
            }

            return roundedPolygon.Data;
        }

        /// <summary>
        /// Turns the points into a single closed figure: the first point starts it and each later
        /// point adds a line segment, so three points give two segments plus the closing edge. An
        /// empty array gives an empty geometry.
        /// </summary>
        protected static Geometry ConstructGeometry(Point[] points)
        {
            if (points.Length == 0)
            {
                return new PathGeometry();
            }

            var segments = points.Skip(1)
                .Select(point => new LineSegment(point, true));

            var pathFigure = new PathFigure(points.First(), segments, true);

            return new PathGeometry(new[] { pathFigure });
        }

        /// <summary>
        /// Centre of the bounding box, not the average of the points: X from 0 to 200 and Y from 10
        /// to 50 gives (100, 30). It needs at least one point, since LINQ Max throws on an empty
        /// sequence.
        /// </summary>
        private static Point CenterPoint(Point[] points)
        {
            var x = (points.Max(p => p.X) + points.Min(p => p.X)) / 2;
            var y = (points.Max(p => p.Y) + points.Min(p => p.Y)) / 2;

            return new Point(x, y);
        }

        /// <summary>
        /// The visible shape is rounded for display, while hit testing uses the unrounded polygon.
        /// The bounding-box centre of the visible points is the fallback icon position. Type checks
        /// run in order, and any task that matches none of them gets a plain OverlayAreaViewModel.
        /// </summary>
        private OverlayAreaViewModel CreateAreaViewModel(VisualOverlayPartial visualOverlayPartial,
            IOverlayTaskGeometryMapping mapping, OverlayAreaInfo areaInfo)
        {
            var visibleGeometry = OverlayAreaInfo.CreateAdjustedGeometry(
                areaInfo.OverlayGeometry, mapping.DisplayAreaProvider.DiuWidth, 6);
            var visibleGeometryRounded = ConstructRoundedGeometry(visibleGeometry);

            var points = OverlayAreaInfo.CreateAdjustedGeometry(
                areaInfo.HitTestRegion.ToArray(), mapping.DisplayAreaProvider.DiuWidth, 6);
            var hitTestGeometry = ConstructGeometry(points);
            
            if (areaInfo.OverlayTask is AppBarTask)
            {
                return new AppBarOverlayAreaViewModel(visualOverlayPartial, areaInfo, 
                    visibleGeometryRounded, hitTestGeometry, CenterPoint(visibleGeometry), 
                    mapping.DisplayAreaProvider);
            }

            if (areaInfo.OverlayTask is SwitchAppTask)
            {
                if (_switchAppOverlayAreaViewModel != null) // Should only be one, so dispose the old one if several are created
                {
                    _switchAppOverlayAreaViewModel.Dispose();
                }

                _switchAppOverlayAreaViewModel = new SwitchAppOverlayAreaViewModel(visualOverlayPartial, areaInfo, 
                    visibleGeometryRounded, hitTestGeometry, CenterPoint(visibleGeometry), 
                    mapping.DisplayAreaProvider);

                return _switchAppOverlayAreaViewModel;
            }

            if (areaInfo.OverlayTask is SnapOrCloseAppTask)
            {
                // SnapOrClose areas also receive the task's tablet-mode listener, which their
                // IsEnabled reads.
                return new SnapOrCloseOverlayAreaViewModel(visualOverlayPartial, areaInfo,
                    visibleGeometryRounded, hitTestGeometry, CenterPoint(visibleGeometry),
                    mapping.DisplayAreaProvider, ((SnapOrCloseAppTask) areaInfo.OverlayTask).TabletModeListener);
            }

            return new OverlayAreaViewModel(visualOverlayPartial, areaInfo, visibleGeometryRounded, 
                    hitTestGeometry, CenterPoint(visibleGeometry), mapping.DisplayAreaProvider);
        }

        /// <summary>
        /// Releases the retained switch-app view model when called from Dispose().
        /// </summary>
        private void Dispose(bool disposeManaged)
        {
            if (disposeManaged && _switchAppOverlayAreaViewModel != null)
            {
                _switchAppOverlayAreaViewModel.Dispose();
            }
        }
    }
}
