/*
 * Presents one overlay area: its visible and hit-test geometry, a centred square icon, and a row
 * of vertical subareas with divider lines that show while the mouse is over one of them. Subarea
 * mouse events come back through a callback handed to OverlayAreaSubareas. Hovering selects this
 * area's task on the shared VisualOverlayPartial and highlights the subarea. A click turns the
 * chosen subarea into a target point that is triggered by mouse. Subclasses override IsEnabled,
 * which gates both the border display and clicks.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Media;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.DisplayAreaHandling;
using ZalreRia.SharedComponents.Logging;
using Visibility = System.Windows.Visibility;

namespace Tobii.GazeSelection.Tasks.OverlayTasks.ViewModel
{
    public class OverlayAreaViewModel : ViewModelBase
    {
        /// <summary>
        /// Stored border visibility; the getter still reports Hidden whenever the area is not
        /// enabled.
        /// </summary>
        private Visibility _bordersVisibility;
        private bool _markIcon;

        private readonly VisualOverlayPartial _visualOverlayPartial;
        private readonly IDisplayAreaProvider _displayAreaProvider;

        private readonly OverlayAreaSubareas _subareas;
        private readonly OverlayAreaDividingBorders _dividingBorders;

        public OverlayAreaViewModel(VisualOverlayPartial visualOverlayPartial,
            OverlayAreaInfo overlayAreaInfo, Geometry visibleGeometry, Geometry hitTestGeometry,
            Point fallbackIconPosition, IDisplayAreaProvider displayAreaProvider)
        {
            _displayAreaProvider = displayAreaProvider;

            AreaInfo = overlayAreaInfo;

            OverlayGeometry = visibleGeometry;
            HitTestGeometry = hitTestGeometry;

            IconName = overlayAreaInfo.IconName;
            Task = overlayAreaInfo.OverlayTask;

            BordersVisibility = Visibility.Hidden;

            MarkIcon = false;

            _visualOverlayPartial = visualOverlayPartial;

            // Icon side is the smallest of the area bounds less 10 and a tenth of the display
            // size. For 200 by 150 bounds on a 1920 by 1080 display that is min(190, 140, 192,
            // 108) = 108.
            var iconSize = new[]
            {
                visibleGeometry.Bounds.Width - 10, visibleGeometry.Bounds.Height - 10,
                displayAreaProvider.DiuWidth / 10, displayAreaProvider.DiuHeight / 10
            }.Min();
            DesiredIconHeight = iconSize;
            DesiredIconWidth = iconSize;

            // Must come after the size assignment, since the position is offset by half the icon
            // size.
            SetIconPosition(overlayAreaInfo.IconPosition, fallbackIconPosition);

            // The subareas report hover and click changes through the handler passed here.
            _subareas = new OverlayAreaSubareas(_displayAreaProvider, OverlayGeometry, HitTestGeometry, 
                AreaInfo.SelectedOpacity, OverlayAreaSubareaViewModelOnMouseStatusChanged);

            _dividingBorders = new OverlayAreaDividingBorders(_displayAreaProvider, AreaInfo.OverlayGeometry);
        }

        public event EventHandler<EventArgs> IconAnimationCompleted;

        public ObservableCollection<OverlayAreaSubareaViewModel> Subareas 
        { 
            get { return _subareas.Subareas; }
        }

        /// <summary>
        /// Returns a fresh empty collection while the borders are hidden, so a binding shows no
        /// dividers without the stored dividers being cleared.
        /// </summary>
        public ObservableCollection<Geometry> SubareaDividers
        {
            get
            {
                if (BordersVisibility == Visibility.Visible)
                {
                    return _dividingBorders.Dividers;
                }

                return new ObservableCollection<Geometry>();
            }
        }

        public double DesiredIconWidth { get; private set; }

        public OverlayAreaInfo AreaInfo { get; private set; }

        public double DesiredIconHeight { get; private set; }

        public IOverlayTask Task { get; private set; }

        public Geometry OverlayGeometry { get; private set; }

        public Geometry HitTestGeometry { get; private set; }

        public string IconName { get; private set; }

        public Point IconPosition { get; private set; }

        public bool MarkIcon
        {
            get { return _markIcon; }
            set
            {
                _markIcon = value;
                NotifyPropertyChanged(() => MarkIcon);
            }
        }

        public Visibility BordersVisibility
        {
            get
            {
                if (IsEnabled != Visibility.Visible)
                {
                    return Visibility.Hidden;
                }

                return _bordersVisibility;
            }
            set
            {
                _bordersVisibility = value;
                NotifyPropertyChanged(() => BordersVisibility);
            }
        }

        /// <summary>
        /// Visible here; the subclasses SnapOrCloseOverlayAreaViewModel and
        /// SwitchAppOverlayAreaViewModel override it from OS or settings state.
        /// </summary>
        public virtual Visibility IsEnabled
        {
            get { return Visibility.Visible; }
        }
        
        /// <summary>
        /// Each coordinate falls back on its own when OverlayAreaInfo rejects it. The stored
        /// position is the icon's top-left corner, which centres the icon on the chosen point: with
        /// a 108 icon, point (500, 300) gives (446, 246).
        /// </summary>
        public void SetIconPosition(Point point, Point fallbackPoint)
        {
            var x = OverlayAreaInfo.IsValidCoordinate(point.X) ? point.X : fallbackPoint.X;
            var y = OverlayAreaInfo.IsValidCoordinate(point.Y) ? point.Y : fallbackPoint.Y;

            IconPosition = new Point(x - (DesiredIconWidth / 2), y - (DesiredIconHeight / 2));
        }

        public void OnIconAnimationCompleted()
        {
            var handler = IconAnimationCompleted;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Splits the area at the given x coordinates into consecutive subareas and adds a divider
        /// at each split. With splits 100 and 300 on a 1920 wide display, the subareas span 0–100,
        /// 100–300 and 300–1920, with dividers at 100 and 300. An empty list leaves no subareas.
        /// The finally block raises both notifications even if building throws.
        /// </summary>
        public void SetSubareas(IList<int> xCoordinates)
        {
            try
            {
                ClearSubareasAndDividers();

                if (xCoordinates.Count == 0)
                {
                    _subareas.Clear();
                    return;
                }
                
                var startXCoordinate = 0;
                foreach (var xCoordinate in xCoordinates)
                {
                    _subareas.AddSubarea(startXCoordinate, xCoordinate);
                    
                    _dividingBorders.AddDivider(xCoordinate);

                    startXCoordinate = xCoordinate;
                }

                // The final subarea runs from the last split to the full display width.
                _subareas.AddSubarea(startXCoordinate, (int) _displayAreaProvider.DiuWidth);
            }
            finally
            {
                NotifyPropertyChanged(() => Subareas);
                NotifyPropertyChanged(() => SubareaDividers);
            }
        }

        public void DeactivateAllSubareas()
        {
            _subareas.DeactivateAllSubareas();
        }

        /// <summary>
        /// Notifies both collections so bindings drop the old subareas and dividers together.
        /// </summary>
        public void ClearSubareasAndDividers()
        {
            _dividingBorders.Clear();
            _subareas.Clear();
            NotifyPropertyChanged(() => Subareas);
            NotifyPropertyChanged(() => SubareaDividers);
        }

        /// <summary>
        /// A click acts on the clicked subarea by index; any other mouse change re-evaluates hover
        /// for the whole area.
        /// </summary>
        private void OverlayAreaSubareaViewModelOnMouseStatusChanged(object sender, 
            OverlayAreaSubareaMouseStatusChangedEventArgs overlayAreaSubareaMouseStatusChangedEventArgs)
        {
            if (overlayAreaSubareaMouseStatusChangedEventArgs.MouseStatusChange == OverlayAreaSubareaMouseStatusChange.Click)
            {
                ActOnSubareaClicked(overlayAreaSubareaMouseStatusChangedEventArgs.IdentifyingIndex);
            }
            else
            {
                ActOnSubareaMouseChanged();
            }
        }

        /// <summary>
        /// Ignores clicks while disabled. Otherwise it selects this task, pauses gaze and deselects
        /// all areas before asking the subareas for the target point. An ApplicationException from
        /// getting or triggering the point is logged and not rethrown, so the click then has no
        /// effect.
        /// </summary>
        private void ActOnSubareaClicked(int subareaIndex)
        {
            if (IsEnabled != Visibility.Visible)
            {
                return;
            }

            _visualOverlayPartial.CurrentSelectedTask = Task;
            _visualOverlayPartial.TemporarilyDisableGaze();
            _visualOverlayPartial.DeselectAllOverlayAreas();
            try
            {
                var targetPoint = _subareas.GetTargetPoint(subareaIndex);
                
                _visualOverlayPartial.TriggerByMouse(targetPoint);
            }
            catch (ApplicationException exception)
            {
                Log.Error(exception.Message);
            }
        }

        /// <summary>
        /// While any subarea has the mouse, this area's task becomes current, and the borders and
        /// highlight follow the hovered subarea. When the mouse leaves, the current task is cleared
        /// only if it is still this one, so an area that has since taken over keeps its selection.
        /// </summary>
        private void ActOnSubareaMouseChanged()
        {
            if (_subareas.HaveMouseOver)
            {
                _visualOverlayPartial.CurrentSelectedTask = Task;
                BordersVisibility = Visibility.Visible;
                _subareas.SetHighlightedSubarea(_subareas.IndexOfSubareaWithMouseOver);
            }
            else
            {
                if (_visualOverlayPartial.CurrentSelectedTask == Task)
                {
                    _visualOverlayPartial.CurrentSelectedTask = null;
                }
                BordersVisibility = Visibility.Hidden;
                DeactivateAllSubareas();
            }
            
            // SubareaDividers depends on BordersVisibility, so it is announced again after every
            // hover change.
            NotifyPropertyChanged(() => SubareaDividers);
        }
    }
}
