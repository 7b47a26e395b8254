/*
 * Splits a parent overlay area into vertical strips. Each AddSubarea call intersects the parent's
 * visible and hit-test geometries with a full-height rectangle between two x positions. The result
 * is wrapped in a view model whose mouse status changes go to the delegate given at construction.
 * While no strips exist, Subareas exposes one default subarea covering the whole parent, with
 * index 0. Highlighting sets every subarea to Active and then the chosen one to Selected, while
 * deactivating sets all of them to Idle.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.DisplayAreaHandling;
using Tobii.GazeSelection.Tasks.OverlayTasks.ViewModel;
using ZalreRia.SharedComponents.DisplayAreaHandling;

namespace Tobii.GazeSelection.Tasks.OverlayTasks
{
    public class OverlayAreaSubareas
    {
        #region fields

        private readonly IDisplayAreaProvider _displayAreaProvider;
        private readonly Geometry _parentOverlayAreaVisibleGeometry;
        private readonly Geometry _parentOverlayAreaHitTestGeometry;
        private readonly double _highlightedOpacity;
        private readonly ObservableCollection<OverlayAreaSubareaViewModel> _subareas;
        /// <summary>
        /// The default subarea is subscribed in the constructor. Clear walks only _subareas, so it
        /// never unsubscribes this one.
        /// </summary>
        private readonly OverlayAreaSubareaViewModel _defaultSubarea;
        private readonly EventHandler<OverlayAreaSubareaMouseStatusChangedEventArgs> _subareaStatusChangedDelegate;
        /// <summary>
        /// Next index to hand out. Strips start at 0, the same index as the default subarea, which
        /// is hidden once any strip exists.
        /// </summary>
        private int _subareaIdentifyingIndex;

        #endregion

        #region Constructors

        public OverlayAreaSubareas(IDisplayAreaProvider displayAreaProvider, Geometry parentOverlayAreaVisibleGeometry, Geometry parentOverlayAreaHitTestGeometry, double highlightedOpacity, EventHandler<OverlayAreaSubareaMouseStatusChangedEventArgs> subareaStatusChangedDelegate)
        {
            _displayAreaProvider = displayAreaProvider;
            _parentOverlayAreaVisibleGeometry = parentOverlayAreaVisibleGeometry;
            _parentOverlayAreaHitTestGeometry = parentOverlayAreaHitTestGeometry;
            _highlightedOpacity = highlightedOpacity;
            _subareaStatusChangedDelegate = subareaStatusChangedDelegate;
            _subareaIdentifyingIndex = 0;
            _subareas = new ObservableCollection<OverlayAreaSubareaViewModel>();

            _defaultSubarea = new OverlayAreaSubareaViewModel(_subareaIdentifyingIndex, _parentOverlayAreaVisibleGeometry, _parentOverlayAreaHitTestGeometry, _highlightedOpacity);
            _defaultSubarea.MouseStatusChanged += _subareaStatusChangedDelegate;
        }

        #endregion

        #region Public Properties

        public ObservableCollection<OverlayAreaSubareaViewModel> Subareas
        {
            get
            {
                // While no strips exist, each read returns a new one-element collection. Changes
                // made to it are not kept, and it is a different instance from the one returned
                // after strips are added.
                return _subareas.Count == 0
                           ? new ObservableCollection<OverlayAreaSubareaViewModel> { _defaultSubarea }
                           : _subareas;
            }
        }

        public bool HaveMouseOver
        {
            get { return IndexOfSubareaWithMouseOver >= 0; }
        }

        /// <summary>
        /// Returns the index of the first subarea reporting mouse-over, or -1 if none does.
        /// </summary>
        public int IndexOfSubareaWithMouseOver
        {
            get {
                foreach (var subarea in Subareas.Where(overlayAreaSubareaViewModel => overlayAreaSubareaViewModel.HasMouseOver))
                {
                    return subarea.IdentifyingIndex;
                }
                return -1;
            }
        }

        #endregion

        /// <summary>
        /// Tries the centre of the bounds, then the horizontal centre 20 DIU below the top, then 20
        /// DIU above the bottom, and returns the first point inside the filled geometry. If none
        /// fits it throws. Skipped strips use no index, so the position in Subareas matches the
        /// identifying index.
        /// </summary>
        public DiuPoint GetTargetPoint(int subareaIndex)
        {
            var subareaGeometry = Subareas[subareaIndex].OverlayGeometry;
            var center = new Point(subareaGeometry.Bounds.Center().X, subareaGeometry.Bounds.Center().Y);
            var targetPointCandidateOne = new Point(subareaGeometry.Bounds.Left + subareaGeometry.Bounds.Width / 2, subareaGeometry.Bounds.Top + 20);
            var targetPointCandidateTwo = new Point(subareaGeometry.Bounds.Left + subareaGeometry.Bounds.Width / 2, subareaGeometry.Bounds.Bottom - 20);

            if (subareaGeometry.FillContains(center))
            {
                return new DiuPoint(center);
            }
            if (subareaGeometry.FillContains(targetPointCandidateOne))
            {
                return new DiuPoint(targetPointCandidateOne);
            }
            if (subareaGeometry.FillContains(targetPointCandidateTwo))
            {
                return new DiuPoint(targetPointCandidateTwo);
            }

            throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Failed to find target point within subarea {0}", subareaIndex));
        }

        /// <summary>
        /// An index that matches no subarea leaves every subarea Active.
        /// </summary>
        public void SetHighlightedSubarea(int identifyingIndexOfSubareaToHighlight)
        {
            ActivateAllSubareas();

            var subAreaToHighlight = Subareas.FirstOrDefault(sa => sa.IdentifyingIndex == identifyingIndexOfSubareaToHighlight);
            if (subAreaToHighlight != null)
            {
                subAreaToHighlight.Status = OverlayAreaSubareaStatus.Selected;
            }
        }

        public void DeactivateAllSubareas()
        {
            foreach (var subarea in Subareas)
            {
                subarea.Status = OverlayAreaSubareaStatus.Idle;
            }
        }

        public void AddSubarea(int startingXPosition, int endingXPosition)
        {
            var subareaVisibleGeometry = CalculateSubareaVisibleGeometry(startingXPosition, endingXPosition);
            var subareaHitTestGeometry = CalculateSubareaHitTestGeometry(startingXPosition, endingXPosition);

            // A strip that misses the parent is dropped without using an index; only the visible
            // geometry is checked here.
            if (subareaVisibleGeometry.Bounds == Rect.Empty)
            {
                return;
            }

            var subareaViewModel = new OverlayAreaSubareaViewModel(_subareaIdentifyingIndex++, subareaVisibleGeometry, subareaHitTestGeometry, _highlightedOpacity);
            subareaViewModel.MouseStatusChanged += _subareaStatusChangedDelegate;

            _subareas.Add(subareaViewModel);
        }

        /// <summary>
        /// Unsubscribing first stops removed view models from calling the delegate; the index
        /// counter then restarts at 0.
        /// </summary>
        public void Clear()
        {
            foreach (var subarea in _subareas)
            {
                subarea.MouseStatusChanged -= _subareaStatusChangedDelegate;
            }

            _subareas.Clear();
            _subareaIdentifyingIndex = 0;
        }

        private Geometry CalculateSubareaVisibleGeometry(int startingXPosition, int endingXPosition)
        {
            // The width is ending minus starting, so endingXPosition must not be less than
            // startingXPosition, or the Rect constructor throws.
            var rectangle = new RectangleGeometry(new Rect(startingXPosition, 0, endingXPosition - startingXPosition, _displayAreaProvider.DiuHeight));
            return Geometry.Combine(_parentOverlayAreaVisibleGeometry, rectangle, GeometryCombineMode.Intersect, null);
        }

        private Geometry CalculateSubareaHitTestGeometry(int startingXPosition, int endingXPosition)
        {
            var rectangle = new RectangleGeometry(new Rect(startingXPosition, 0, endingXPosition - startingXPosition, _displayAreaProvider.DiuHeight));
            return Geometry.Combine(_parentOverlayAreaHitTestGeometry, rectangle, GeometryCombineMode.Intersect, null);
        }

        private void ActivateAllSubareas()
        {
            foreach (var subarea in Subareas)
            {
                subarea.Status = OverlayAreaSubareaStatus.Active;
            }
        }
    }
}
