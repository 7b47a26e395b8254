using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using Tobii.EyeTracking.Utilities;

namespace Tobii.EyeTracking.Presentation.Wpf.Controls
{
    /// <summary>
    /// The DranemexCalibDataControl is a Pres.Wpf control for the Tracker Evaluation Tool which enables
    /// the user to view and select target points with the purpose of letting the user retain a
    /// selection of target points at a later time.
    /// 

    /// <para>

    /// A selection is done by clicking on a target point. The selected target points are passed
    /// on to the view model as the points for recalibration.
    /// </para>
    /// </summary>
    [TemplatePart(Name = "PART_SelectionOverlay", Type = typeof(ListBox))]
    public class DranemexCalibDataControl : Control, INotifyPropertyChanged
    {
        #region Fields
        public static DependencyProperty ViewModelProperty;
        public static DependencyProperty PointTemplateSelectorProperty;
        #endregion

        static DranemexCalibDataControl()
        {
            ViewModelProperty = DependencyProperty.Register("ViewModel",
                                                            typeof(DranemexCalibDataViewModel),
                                                            typeof(DranemexCalibDataControl));

            PointTemplateSelectorProperty = DependencyProperty.Register("PointTemplateSelector",
                                                                        typeof(DataTemplateSelector),
                                                                        typeof(DranemexCalibDataControl));

            // Points the default style key at this type so the theme style for it is used; without
            // it no template is found and PART_SelectionOverlay is never attached.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DranemexCalibDataControl), new FrameworkPropertyMetadata(typeof(DranemexCalibDataControl)));
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public DranemexCalibDataControl()
        {
            var screenSize = new Size(1024, 768);
            var targetPointSizeInPixels = 20; // Change this to change the radius of the target point.

            // Sizes are fractions of the screen width, not pixels: 20 * 2 / 1024 = 0.0390625.
            _targetPointSize = targetPointSizeInPixels * 2 / screenSize.Width;
            // Adds a 40 pixel margin to the target size: 0.0390625 + 40 / 1024 = 0.078125.
            _selectionSize = _targetPointSize + 40 / screenSize.Width;

            // The view wraps the live collection, so the clear-and-refill in UpdateTargetPoints
            // shows up without replacing TargetPoints.
            TargetPoints = new CollectionViewSource { Source = _targetPoints }.View;

            // Template bindings resolve against the control itself, and so does any binding set on
            // this control's own properties, rather than the parent's DataContext.
            DataContext = this;

            // The ViewModel property is registered without a change callback, so changes are
            // observed here per instance.
            DependencyPropertyDescriptor.FromProperty(ViewModelProperty, typeof(DranemexCalibDataControl))
                                        .AddValueChanged(this, OnViewModelChanged);

            // The descriptor subscription is released while unloaded and restored when loaded again.
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }

        void OnLoaded(object sender, RoutedEventArgs e)
        {
            var descriptor = DependencyPropertyDescriptor.FromProperty(ViewModelProperty, typeof(DranemexCalibDataControl));
            descriptor.RemoveValueChanged(this, OnViewModelChanged);
            descriptor.AddValueChanged(this, OnViewModelChanged);

            if (ViewModel != _subscribedViewModel)
            {
                OnViewModelChanged(this, EventArgs.Empty);
            }
        }

        void OnUnloaded(object sender, RoutedEventArgs e)
        {
            DependencyPropertyDescriptor.FromProperty(ViewModelProperty, typeof(DranemexCalibDataControl))
                                        .RemoveValueChanged(this, OnViewModelChanged);
        }

        #region Properties
        /// <summary>
        /// Gets/sets the view model class that this calibration data control belongs to.
        /// </summary>
        public DranemexCalibDataViewModel ViewModel
        {
            get { return (DranemexCalibDataViewModel)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }

        /// <summary>
        /// Gets/sets the data template selector to be used instead of the item template if
        /// specified.
        /// 

        /// <para>
        /// The data template selector is used to selected the data template depending on current
        /// item. This can be used if you want to display the value or quality of the target points
        /// by color.
        /// </para>
        /// </summary>
        public DataTemplateSelector PointTemplateSelector
        {
            get { return (DataTemplateSelector)GetValue(PointTemplateSelectorProperty); }
            set { SetValue(PointTemplateSelectorProperty, value); }
        }
        #endregion

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The previous overlay is kept so its handler can be removed when the template is
            // applied again; an unchanged part keeps its single subscription.
            var selectionOverlay = _partSelectionOverlay;

            _partSelectionOverlay = GetTemplateChild("PART_SelectionOverlay") as ListBox;

            if (selectionOverlay != _partSelectionOverlay)
            {
                if (selectionOverlay != null)
                {
                    selectionOverlay.SelectionChanged -= OnSelectionChanged;
                }

                if (_partSelectionOverlay != null)
                {
                    _partSelectionOverlay.SelectionChanged += OnSelectionChanged;
                }
            }
        }

        #region Bound view model properties
        /// <summary>
        /// Gets a collectionview of selectable target points which is in turn bound to the
        /// DranemexCalibDataControlTargetPoint.
        /// </summary>
        public ICollectionView TargetPoints { get; private set; }
        #endregion

        #region Fields
        double _targetPointSize;
        double _selectionSize;

        readonly ObservableCollection<DranemexCalibDataControlTargetPoint> _targetPoints = new ObservableCollection<DranemexCalibDataControlTargetPoint>();

        ListBox _partSelectionOverlay;

        DranemexCalibDataViewModel _subscribedViewModel;

        bool _isSelectable = true;

        bool _leftEyeDataVisible = true;
        bool _rightEyeDataVisible = true;
        #endregion

        /// <summary>
        /// Gets the aspect ratio of the physical display that the test results were collected on.
        /// </summary>
        public double AspectRatio
        {
            // Without a view model the sizes fall back to a ratio of 1, so height equals width.
            get { return ViewModel == null ? 1 : ViewModel.AspectRatio; }
        }

        /// <summary>
        /// Gets the target point size computed depending on the physical screen size.
        /// </summary>
        public Size TargetPointSize
        {
            // The height is the width times the aspect ratio: 0.0390625 * 4 / 3 ≈ 0.0521 for a
            // ratio of 4/3.
            get { return new Size(_targetPointSize, AspectRatio * _targetPointSize); }
        }

        /// <summary>
        /// Gets the point size currently selected.
        /// </summary>
        public Size SelectionSize
        {
            get { return new Size(_selectionSize, AspectRatio * _selectionSize); }
        }

        /// <summary>
        /// Gets/sets whether or not any of the displayed target points is selectable.
        /// </summary>
        public bool IsSelectable
        {
            get { return _isSelectable; }
            set
            {
                // Raises the change event even when the value is unchanged.
                _isSelectable = value;
                OnPropertyChanged("IsSelectable");
            }
        }

        /// <summary>
        /// Gets or sets if the left eye gaze data should be displayed on the canvas.
        /// </summary>
        public bool LeftEyeDataVisible
        {
            get { return _leftEyeDataVisible; }
            set
            {
                // Rebuilding recreates every target point, so it is skipped when the value is
                // unchanged.
                if (value != _leftEyeDataVisible)
                {
                    _leftEyeDataVisible = value;
                    UpdateTargetPoints();
                }
            }
        }

        /// <summary>
        /// Gets or sets if the right eye gaze data should be displayed on the canvas.
        /// </summary>
        public bool RightEyeDataVisible
        {
            get { return _rightEyeDataVisible; }
            set
            {
                if (value != _rightEyeDataVisible)
                {
                    _rightEyeDataVisible = value;
                    UpdateTargetPoints();
                }
            }
        }

        /// <summary>
        /// Gets the degrees (in clockwise direction) that the screen that the calibration results
        /// were recorded is rotated.
        /// 

        /// <para>
        /// The value ranges from [0, 360). Default is 0 (not rotated).
        /// </para>
        /// </summary>
        public double ScreenRotation
        {
            get { return ViewModel == null ? 0 : ViewModel.ScreenRotation; }
        }

        #region INotifyPropertyChanged implementation
        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// This helper function raises the PropertyChanged event.
        /// </summary>
        /// <param name="propertyName">Should be the name of the changed property.</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            var evt = PropertyChanged;

            if (evt != null)
            {
                evt(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        /// <summary>
        /// The old view model is tracked in its own field because ViewModel already returns the new
        /// one when this runs.
        /// </summary>
        void OnViewModelChanged(object sender, EventArgs e)
        {
            if (_subscribedViewModel != null)
            {
                _subscribedViewModel.PropertyChanged -= ViewModel_PropertyChanged;
            }

            _subscribedViewModel = ViewModel;

            if (_subscribedViewModel != null)
            {
                _subscribedViewModel.PropertyChanged += ViewModel_PropertyChanged;
            }

            // These values are read through the view model, so they change whenever it is
            // replaced.
            OnPropertyChanged("AspectRatio");
            OnPropertyChanged("TargetPointSize");
            OnPropertyChanged("SelectionSize");
            UpdateTargetPoints();
        }

        void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "AspectRatio":

                    OnPropertyChanged(e.PropertyName);
                    OnPropertyChanged("TargetPointSize");
                    OnPropertyChanged("SelectionSize");
                    break;

                case "PointsForRecalibration":

                    // Updates the selection on the existing items instead of rebuilding them.
                    var pointsForRecalibration = ViewModel.PointsForRecalibration;

                    foreach (var point in _targetPoints)
                    {
                        point.IsSelected = pointsForRecalibration.Contains(point.TargetPoint2D);
                    }
                    break;

                // Setting Data on the view model raises this before it clears
                // PointsForRecalibration, so the rebuild first applies the old selection and the
                // following change then deselects every item.
                case "Data":

                    UpdateTargetPoints();
                    break;

                case "ScreenRotation":

                    OnPropertyChanged("ScreenRotation");
                    break;
            }
        }

        /// <summary>
        /// Updates the target points.
        /// </summary>
        void UpdateTargetPoints()
        {
            // Clears first so that stale points and hidden eye data are dropped; with no view
            // model or data the list stays empty.
            _targetPoints.Clear();

            if (ViewModel != null && ViewModel.Data != null)
            {
                var points = ViewModel.PointsForRecalibration;

                // Each rebuild creates new wrappers, so the selection state comes only from the
                // view model.
                foreach (var p in ViewModel.Data.TargetPoints.Select(p => new DranemexCalibDataControlTargetPoint(p, ViewModel.Data)))
                {
                    // Hidden eyes are emptied on the new wrapper; showing them again needs another
                    // rebuild, which the visibility setters perform.
                    if (!_leftEyeDataVisible)
                    {
                        p.DataLeftEye.Clear();
                    }

                    if (!_rightEyeDataVisible)
                    {
                        p.DataRightEye.Clear();
                    }

                    if (points.Contains(p.TargetPoint2D))
                    {
                        p.IsSelected = true;
                    }

                    _targetPoints.Add(p);
                }
            }
        }

        void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ViewModel == null)
            {
                return;
            }

            // The view model ignores a set equal to its current one in any order, so echoing the
            // same selection back raises nothing.
            ViewModel.PointsForRecalibration = _partSelectionOverlay.SelectedItems.Cast<DranemexCalibDataControlTargetPoint>()
                                                                                  .Select(x => x.TargetPoint2D)
                                                                                  .ToArray();
        }
    }
}
