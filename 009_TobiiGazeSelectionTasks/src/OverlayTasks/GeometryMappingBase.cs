namespace Tobii.GazeSelection.Tasks.OverlayTasks
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;

    using Tobii.GazeSelection.Common;
    using Tobii.GazeSelection.Common.DisplayAreaHandling;
    using Tobii.GazeSelection.Common.Settings;

    using ZalreRia.SharedComponents.DisplayAreaHandling;
    using ZalreRia.SharedComponents.Utilities;

    /// <summary>
    /// Builds the overlay areas from the display geometry on first use, and rebuilds them whenever
    /// the display area changes.
    /// </summary>
    public abstract class GeometryMappingBase : DisposableBase, IOverlayTaskGeometryMapping
    {
        #region Constants
        /// <summary>
        /// ScreenMargin is the inset of the overlay bounds from the display edges. AreaPadding is
        /// the gap left between neighbouring areas.
        /// </summary>
        public const double ScreenMargin = 6;
        public const double AreaPadding = 3;

        protected const double SelectedAreaOpacityDefault = 0.95;
        protected const double SelectedAreaOpacitySnapOrClose = 0.4;
        #endregion

        #region Fields

        private readonly ISettingsStore _settingsStore;

        private readonly IList<OverlayAreaInfo> _areaInfoCollection;

        private readonly TabletModeListener _tabletModeListener;

        private IDisplayAreaProvider _displayAreaProvider;

        private bool _hasCalculatedTaskAreaMappings;

        #endregion Fields

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="GeometryMappingBase"/> class.
        /// </summary>
        /// <param name="displayAreaProvider">
        /// The display area provider.
        /// </param>
        /// <param name="settingsStore">
        /// The settings store.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// </exception>
        protected GeometryMappingBase(IDisplayAreaProvider displayAreaProvider, ISettingsStore settingsStore)
        {
            if (displayAreaProvider == null)
            {
                throw new ArgumentNullException("displayAreaProvider");
            }

            if (settingsStore == null)
            {
                throw new ArgumentNullException("settingsStore");
            }

            this._settingsStore = settingsStore;
            this.DisplayAreaProvider = displayAreaProvider;

            this._areaInfoCollection = new List<OverlayAreaInfo>();
            this._tabletModeListener = new TabletModeListener();
        }

        /// <summary>
        /// Gets or sets the screen center position as a <see cref="Point"/>.
        /// </summary>
        protected Point ScreenCenter { get; private set; }

        /// <summary>
        /// Gets or sets the geometry of the display area, inflated beyond the screen edges.
        /// </summary>
        protected Rect OffScreen { get; private set; }

        /// <summary>
        /// Gets or sets the screen bounds.
        /// </summary>
        protected Rect Bounds { get; private set; }

        /// <summary>
        /// Gets or sets the snapped geometry.
        /// </summary>
        protected Rect Snapped { get; private set; }

        /// <summary>
        /// Gets or sets the center geometry, where all gaze points must be small movements.
        /// </summary>
        protected Rect Center { get; private set; }

        /// <summary>
        /// Gets the number of pixels of the snapped view width.
        /// </summary>
        protected virtual int SnappedViewWidth
        {
            get
            {
                // This is in pixels; GetSnappedWidth converts it to DIU before use.
                return 342; // width of the overlay in full screen
            }
        }

        /// <summary>
        /// Gets the snapped height padding.
        /// </summary>
        protected virtual double SnappedHeightPadding
        {
            get
            {
                // A display wider than 4:3 uses a sixth of the height as padding, otherwise a
                // fifth. For a bounds height of 1068, that is 178 or 213.6.
                return IsWideScreen(this._displayAreaProvider) ? this.Bounds.Height / 6 : this.Bounds.Height / 5;
            }
        }

        /// <summary>
        /// Gets the line angle coefficient.
        /// </summary>
        protected virtual double LineAngleCoefficient
        {
            get { return 0.5; }
        }

        #endregion Constructors and Destructors

        public event EventHandler<MappingChangedEventArgs> MappingChanged;

        public IDisplayAreaProvider DisplayAreaProvider
        {
            get
            {
                return this._displayAreaProvider;
            }

            protected set
            {
                // Assigning the same provider again returns early, so the handler is never
                // subscribed twice.
                if (value == this._displayAreaProvider)
                {
                    return;
                }

                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                // The handler is removed from the old provider first, so its later changes no
                // longer trigger a recalculation here.
                if (this._displayAreaProvider != null)
                {
                    this._displayAreaProvider.DisplayAreaChanged -= this.DisplayAreaProviderOnDisplayAreaChanged;
                }

                this._displayAreaProvider = value;
                this._displayAreaProvider.DisplayAreaChanged += this.DisplayAreaProviderOnDisplayAreaChanged;
            }
        }

        public IEnumerable<OverlayAreaInfo> AreaInfoCollection
        {
            get
            {
                // Areas are calculated lazily, on the first read of this property or on the first
                // hit test.
                if (!this._hasCalculatedTaskAreaMappings)
                {
                    this.CalculateTaskAreas();
                }

                return this._areaInfoCollection;
            }
        }

        public IEnumerable<Point> BackgroundGeometry
        {
            get
            {
                return this.DisplayAreaProvider.ToRect().Snap().ToPoints();
            }
        }

        public TabletModeListener TabletModeListener
        {
            get
            {
                return this._tabletModeListener;
            }
        }

        /// <summary>
        /// The get mapped task.
        /// </summary>
        /// <param name="point">
        /// The point. 
        /// </param>
        /// <returns>
        /// The <see cref="IOverlayTask"/>. 
        /// </returns>
        public IOverlayTask GetMappedTask(DiuPoint point)
        {
            if (!this._hasCalculatedTaskAreaMappings)
            {
                this.CalculateTaskAreas();
            }

            // The dock side is read on every hit test, so a change in the setting takes effect
            // without recalculating.
            var dockSide = this._settingsStore.GetValueOrDefault<TaskbarDockSide>(
                GazeSelectionSettings.TaskbarDockSide);
            // When several areas contain the point, the one added last wins, so areas added later
            // take priority over earlier ones.
            return
                this.AreaInfoCollection.Where(areaInfo => areaInfo.HitTest(point.AsPoint(), this._displayAreaProvider.DiuWidth, dockSide))
                    .Select(areaInfo => areaInfo.OverlayTask)
                    .LastOrDefault();
        }

        /// <summary>The add task area mapping.</summary>
        /// <param name="geometry">The geometry.</param>
        /// <param name="task">The task.</param>
        /// <param name="iconName">The icon name.</param>
        /// <param name="iconPosition">The icon position.</param>
        protected void AddTaskAreaMapping(
            Point[] geometry, 
            IOverlayTask task, 
            string iconName, 
            Point iconPosition, 
            double selectedOpacity)
        {
            // Every point is snapped before storing, so area edges match the snapped background
            // geometry.
            var areaInfo = new OverlayAreaInfo(geometry.Select(p => p.Snap()).ToArray(), task, iconName, iconPosition.Snap(), selectedOpacity, this._settingsStore);
            this._areaInfoCollection.Add(areaInfo);
        }

        /// <summary>The add task area mapping.</summary>
        /// <param name="geometry">The geometry.</param>
        /// <param name="task">The task.</param>
        protected void AddTaskAreaMapping(Point[] geometry, IOverlayTask task, string iconName, double selectedOpacity)
        {
            var areaInfo = new OverlayAreaInfo(geometry.Select(p => p.Snap()).ToArray(), task, iconName, selectedOpacity, this._settingsStore);
            this._areaInfoCollection.Add(areaInfo);
        }

        protected void AddTaskAreaMapping(Point[] geometry, IOverlayTask task, double selectedOpacity)
        {
            this.AddTaskAreaMapping(geometry, task, string.Empty, selectedOpacity);
        }

        protected void AddTaskAreaMapping(
            Func<Rect, double, Point[]> areaBuilder, 
            IOverlayTask task, 
            string iconName, 
            Point iconPosition, 
            double selectedOpacity)
        {
            // The builder is called twice: once with padding for the visible area, and once with
            // zero padding on the inflated OffScreen rect, which catches gaze points beyond the
            // screen edge.
            var areaInfo = new OverlayAreaInfo(
                areaBuilder(this.Bounds, AreaPadding).Select(p => p.Snap()).ToArray(),
                areaBuilder(this.OffScreen, 0).Select(p => p.Snap()).ToArray(),
                task,
                iconName,
                iconPosition.Snap(),
                selectedOpacity,
                this._settingsStore);
            this._areaInfoCollection.Add(areaInfo);
        }

        protected void AddTaskAreaMapping(Func<Rect, double, Point[]> areaBuilder, IOverlayTask task, string iconName, double selectedOpacity)
        {
            var areaInfo = new OverlayAreaInfo(
                areaBuilder(this.Bounds, AreaPadding).Select(p => p.Snap()).ToArray(),
                areaBuilder(this.OffScreen, 0).Select(p => p.Snap()).ToArray(),
                task,
                iconName,
                selectedOpacity,
                this._settingsStore);
            this._areaInfoCollection.Add(areaInfo);
        }

        protected void AddTaskAreaMapping(Func<Rect, double, Point[]> areaBuilder, IOverlayTask task, double selectedOpacity)
        {
            this.AddTaskAreaMapping(areaBuilder, task, string.Empty, selectedOpacity);
        }

        /// <summary>
        /// The on mapping changed.
        /// </summary>
        protected void OnMappingChanged()
        {
            // The handler is copied to a local first, so a subscriber removed between the null
            // check and the call cannot cause a null invocation.
            var handler = this.MappingChanged;
            if (handler != null)
            {
                handler(this, new MappingChangedEventArgs(this));
            }
        }

        /// <summary>The calculate task areas internal.</summary>
        protected abstract void CalculateTaskAreasInternal();

        protected virtual Rect CalculateOverlayBounds(Rect displayAreaRect)
        {
            return displayAreaRect.WithPadding(ScreenMargin);
        }

        protected override void Dispose(bool disposeManaged)
        {
            // The tablet mode listener is created in the constructor and is disposed on every
            // call, whatever the value of disposeManaged.
            base.Dispose(disposeManaged);

            if (disposeManaged && this._displayAreaProvider != null)
            {
                this._displayAreaProvider.DisplayAreaChanged -= this.DisplayAreaProviderOnDisplayAreaChanged;
            }

            if (this._tabletModeListener != null)
            {
                this._tabletModeListener.Dispose();
            }
        }

        #region Methods

        /// <summary>
        /// Calculates a x-value from a straight line equation. The coordinates should form simple line coordinate system, where x,y is 0,0 at the top left corner.
        /// </summary>
        /// <param name="lineStart">
        /// The line start. 
        /// </param>
        /// <param name="lineEnd">
        /// The line end. 
        /// </param>
        /// <param name="y">
        /// The y. 
        /// </param>
        /// <returns>
        /// The <see cref="double"/>. 
        /// </returns>
        private static double CalculateXFromStraightLineEquation(Point lineStart, Point lineEnd, double y)
        {
            var xDiff = lineEnd.X - lineStart.X;
            var yDiff = lineEnd.Y - lineStart.Y;

            // k is the slope. A vertical line gives an xDiff of 0, which yields an infinite or NaN
            // slope, and a horizontal line makes the result infinite.
            var k = yDiff / xDiff;
            var yTarget = lineStart.Y;

            // For example, a start of (0,0), an end of (100,200) and y = 50 give k = 2 and x = 25.
            return lineStart.X + ((y - yTarget) / k);
        }

        private static bool IsWideScreen(IDisplayAreaProvider displayAreaProvider)
        {
            // The 0.01 tolerance keeps displays at exactly 4:3 from counting as widescreen.
            const double ExpectedWidescreenRatioOf4X3 = 4 / (double)3;
            var ratio = displayAreaProvider.PixelWidth / (double)displayAreaProvider.PixelHeight;
            return ratio.IsGreaterThan(ExpectedWidescreenRatioOf4X3, 0.01);
        }

        private void CalculateTaskAreas()
        {
            // Positions are recalculated before the areas are cleared and rebuilt, because the
            // area builders read Bounds, OffScreen and Center.
            this.CalculatePositions();
            this._areaInfoCollection.Clear();
            this.CalculateTaskAreasInternal();
            // The flag is set before MappingChanged is raised, so a handler that reads
            // AreaInfoCollection does not trigger another calculation.
            this._hasCalculatedTaskAreaMappings = true;

            this.OnMappingChanged();
        }

        private double GetSnappedWidth()
        {
            var diuConverter = new DiuConverter();
            var snappedWidthInDiu = diuConverter.ConvertPixelToDiu(this.SnappedViewWidth);

            if (!this.DisplayAreaProvider.IsSnappingSupported)
            {
                // apparently this is never accurate unless we are on a snap configuration, so we correct it by comparing with the expected standard snap width
                return snappedWidthInDiu * (this.DisplayAreaProvider.PixelWidth / 1600d);
            }

            return snappedWidthInDiu;
        }

        /// <summary>
        /// The calculate positions.
        /// </summary>
        private void CalculatePositions()
        {
            var offScreenPointBoundsInflation = this._settingsStore.GetValueOrDefault<int>(GazeSelectionSettings.TaskbarButtonOffScreenInflation);
            var displayArea = this.DisplayAreaProvider.ToRect();
            this.Bounds = CalculateOverlayBounds(displayArea);
            // A negative padding inflates the display rect by the configured setting, so points
            // past the screen edge still hit an edge area.
            this.OffScreen = displayArea.WithPadding(-offScreenPointBoundsInflation);

            this.Snapped = this.Bounds.WithPadding(this.GetSnappedWidth(), this.SnappedHeightPadding);

            // The centre takes the middle 25% of the height, because y is 37.5% from both the top
            // and the bottom.
            var y = this.Bounds.Height * 0.375;
            // The left edge of Center is where the slanted line from the top-left of Bounds,
            // shifted right by Snapped.Left times LineAngleCoefficient, toward the top-left of
            // Snapped reaches height y, measured relative to Bounds.Left.
            var xForMaximumHeight = CalculateXFromStraightLineEquation(this.Bounds.TopLeft.WithOffset(this.Snapped.Left * this.LineAngleCoefficient, 0), this.Snapped.TopLeft, y) - this.Bounds.Left;

            var width = this.Bounds.Width - 2 * xForMaximumHeight;
            var height = this.Bounds.Height - 2 * y;

            // If we are not wide screen and would get height == width, we winden the center to the ratio of the snapped
            if (width < height)
            {
                // The width is capped at the snapped width and then recentred horizontally.
                width = Math.Min(height, this.Snapped.Width);
                xForMaximumHeight = (this.Bounds.Width - width) / 2;
            }

            this.Center = this.Bounds.WithPadding(xForMaximumHeight, y);
            this.ScreenCenter = this.Bounds.Center();
        }

        #endregion Methods

        #region Event Handling

        /// <summary>
        /// The display area provider on display area changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="displayAreaChangedEventArgs">The args.</param>
        private void DisplayAreaProviderOnDisplayAreaChanged(object sender, DisplayAreaChangedEventArgs displayAreaChangedEventArgs)
        {
            // Any display change discards and rebuilds all areas and raises MappingChanged.
            this.CalculateTaskAreas();
        }

        #endregion
    }
}
