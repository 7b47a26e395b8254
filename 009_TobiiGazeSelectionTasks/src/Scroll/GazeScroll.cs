namespace Tobii.GazeSelection.Tasks.Scroll
{
    using System;
    using System.Windows.Threading;

    using Tobii.GazeSelection.Common;
    using Tobii.GazeSelection.Common.DisplayAreaHandling;
    using Tobii.GazeSelection.Common.Mouse;
    using Tobii.GazeSelection.Common.Selection;
    using Tobii.GazeSelection.Common.Settings;
    using Tobii.GazeSelection.Common.Views;
    using Tobii.GazeSelection.Tasks.MouseClicks;
    using ZalreRia.SharedComponents.DisplayAreaHandling;
    using ZalreRia.SharedComponents.Utilities;

    // The main gaze scroll class
    public class GazeScroll : DisposableBase
    {
        // Dead-zone, defined for the vertical scroll mode, in DIU. In total we allow 100px in dead zone.
        private const int DefaultVerticalDeadZoneSize = 100;

        // Dead-zone, defined for the horizontal scroll mode, in DIU. In total we allow 160px in dead zone.
        private const int DefaultHorizontalDeadZoneSize = 160;

        // Scroll is inactivated if the user is looking within this distance from the borders of the display
        private const int TaskbarScrollMargin = 20;

        // Time before feedback overlay is hidden if the scroll is not possible to start.
        private const int OverlayDisplayMillisecondsTimoutOnFailure = 800;
        private readonly ICoordinateProvider _coordinateProvider;
        private readonly IUserInteraction _userInteraction;
        private readonly ScrollOverlayViewModel _scrollOverlayViewModel;
        private readonly IDisplayAreaProvider _displayAreaProvider;
        private readonly IDesktopWindowManager _desktopWindowManager;
        private readonly DispatcherTimer _overlayDisplayTimer;
        private readonly ISettingsStore _settingsStore;
        private readonly IDiuConverter _diuConverter;
        private readonly IViewService _viewService;
        private IView _scrollOverlay;
        private ITransparentCursor _transparentCursor;
        private ScrollMethod _scrollMethod;

        /// <summary>
        /// Initializes a new instance of the <see cref="GazeScroll"/> class.
        /// </summary>
        /// <param name="coordinateProvider">
        /// The coordinate provider.
        /// </param>
        /// <param name="userInteraction">
        /// You can override the default IUserInteraction.
        /// The main reason for this override is to simulate several different user interactions.
        /// </param>
        /// <param name="displayAreaProvider">
        /// The display Area Provider.
        /// </param>
        /// <param name="settingsStore">
        /// Settings from the user
        /// </param>
        public GazeScroll(
            ICoordinateProvider coordinateProvider,
            IUserInteraction userInteraction,
            IDisplayAreaProvider displayAreaProvider,
            ISettingsStore settingsStore)
            : this(
                coordinateProvider,
                userInteraction,
                settingsStore,
                displayAreaProvider,
                new DesktopWindowManager(),
                new TransparentCursor(),
                ViewService.Instance)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GazeScroll"/> class.
        /// </summary>
        /// <param name="coordinateProvider">
        /// The coordinate provider.
        /// </param>
        /// <param name="displayAreaProvider">
        /// The display Area Provider.
        /// </param>
        /// <param name="settingsStore">
        /// Settings from the user
        /// </param>
        public GazeScroll(
            ICoordinateProvider coordinateProvider,
            IDisplayAreaProvider displayAreaProvider,
            ISettingsStore settingsStore)
            : this(
                coordinateProvider,
                new UserInteraction(),
                settingsStore,
                displayAreaProvider,
                new DesktopWindowManager(),
                new TransparentCursor(),
                ViewService.Instance)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GazeScroll"/> class.
        /// </summary>
        /// <param name="coordinateProvider">
        /// The coordinate provider.
        /// </param>
        /// <param name="userInteraction">
        /// You can override the default IUserInteraction.
        /// The main reason for this override is to simulate several different user interactions.
        /// </param>
        /// <param name="settingsStore">
        /// Settings from the user
        /// </param>
        /// <param name="displayAreaProvider">
        /// The display Area Provider.
        /// </param>
        /// <param name="desktopWindowManager">
        /// Determines window in regards to point
        /// </param>
        /// <param name="transparentCursor">
        /// The transparent cursor.
        /// </param>
        /// <param name="viewService">
        /// The view Service.
        /// </param>
        public GazeScroll(
            ICoordinateProvider coordinateProvider, 
            IUserInteraction userInteraction,
            ISettingsStore settingsStore,
            IDisplayAreaProvider displayAreaProvider,
            IDesktopWindowManager desktopWindowManager,
            ITransparentCursor transparentCursor,
            IViewService viewService)
        {
            // Set before the null checks so it holds a value even when one of them throws; callers
            // such as the workflow overwrite it after construction.
            ScrollOverlaySize = 40;

            if (coordinateProvider == null)
            {
                throw new ArgumentNullException("coordinateProvider");
            }

            if (userInteraction == null)
            {
                throw new ArgumentNullException("userInteraction");
            }

            if (displayAreaProvider == null)
            {
                throw new ArgumentNullException("displayAreaProvider");
            }

            if (settingsStore == null)
            {
                throw new ArgumentNullException("settingsStore");
            }

            this._coordinateProvider = coordinateProvider;
            this._userInteraction = userInteraction;
            this._settingsStore = settingsStore;
            // Used only to turn the fixed pixel margin for touch-injection scrolling into DIU.
            this._diuConverter = new DiuConverter();

            this._scrollOverlayViewModel = new ScrollOverlayViewModel();
            this._viewService = viewService;
            // The overlay view is created later by the view service from this view model, so the
            // factory must be registered before the first StartScrolling.
            this._viewService.RegisterFactoryForViewModel<ScrollOverlayViewModel, ScrollOverlayView>();

            this._transparentCursor = transparentCursor;

            this._displayAreaProvider = displayAreaProvider;
            this._desktopWindowManager = desktopWindowManager;
            // The timer is created once and reused; its Tick handler is attached on each failed
            // start and detached again on the first tick, so handlers never pile up.
            this._overlayDisplayTimer = new DispatcherTimer { 
                Interval = TimeSpan.FromMilliseconds(OverlayDisplayMillisecondsTimoutOnFailure) };

            // Fired from StartScrolling when the target window cannot be found, checked or brought
            // to the foreground; the workflow maps it to its failure state.
            this.FailToStartTrigger = new Common.Triggers.ManualTrigger<object>();
        }
        
        /// <summary>
        /// Gets or sets the Gaze Scroll overlay size in diu.
        /// </summary>
        public int ScrollOverlaySize { get; set; }
                
        /// <summary>
        /// Gets a trigger that is triggered when staring scrolling fails.
        /// </summary>
        public Common.Triggers.ManualTrigger<object> FailToStartTrigger { get; private set; }

        /// <summary>
        /// Gets the start scroll point.
        /// </summary>
        public DiuPoint StartScrollPoint { get; private set; }

        /// <summary>
        /// Shows a feedback overlay and starts scrolling.
        /// </summary>
        /// <param name="startScrollPoint">
        /// Start point as start point of scrolling.
        /// </param>
        public void StartScrolling(DiuPoint startScrollPoint)
        {
            // Window lookup, the overlay view and the DispatcherTimer all need the UI thread, so
            // calls from other threads are re-posted there. With no WPF application the call runs
            // on the current thread.
            if (System.Windows.Application.Current != null
                && !System.Windows.Application.Current.Dispatcher.CheckAccess())
            {
                // Send is the highest dispatcher priority, so the restart runs ahead of other
                // queued work; the call still returns before scrolling has started.
                System.Windows.Application.Current.Dispatcher.BeginInvoke(
                    new Action(() => this.StartScrolling(startScrollPoint)),
                    System.Windows.Threading.DispatcherPriority.Send);
                return;
            }

            this.StartScrollPoint = startScrollPoint;
            
            // Initial dead zone centred on the gaze point, for example a start at (500, 300) gives
            // a 160 by 100 box from (420, 250). It is replaced below by one sized from the target
            // window when that window is found.
            var deadZone = new DiuRect(
               this.StartScrollPoint.X - DefaultHorizontalDeadZoneSize / 2f,
               this.StartScrollPoint.Y - DefaultVerticalDeadZoneSize / 2f,
               DefaultHorizontalDeadZoneSize,
               DefaultVerticalDeadZoneSize);

            var taskbarWidth = this._settingsStore.GetValueOrDefault<int>(GazeSelectionSettings.TaskbarWidth);
            // The taskbar width plus the margin is taken off whichever side the taskbar is docked
            // on. For example a 1920 wide display with a 60 wide taskbar gives 1840 scrollable
            // DIU.
            var scrollableWidth = this._displayAreaProvider.DiuWidth - taskbarWidth - TaskbarScrollMargin;
            var taskbarSide = this._settingsStore.GetValueOrDefault<TaskbarDockSide>(GazeSelectionSettings.TaskbarDockSide);

            // Only a left-docked taskbar shifts the left edge; for other sides the area starts at
            // the display's left edge and the reduced width keeps it off the right.
            var scrollableArea = new DiuRect(
                (taskbarSide == TaskbarDockSide.Left ? taskbarWidth + TaskbarScrollMargin : 0) + this._displayAreaProvider.DiuLeft,
                this._displayAreaProvider.DiuTop,
                scrollableWidth,
                this._displayAreaProvider.DiuHeight);

            if (this._scrollMethod != null)
            {
                this._scrollMethod.Dispose();
            }

            this._scrollMethod = new ScrollMethod(
                this._coordinateProvider, 
                this._userInteraction, 
                this._displayAreaProvider, 
                deadZone, 
                scrollableArea);

            // A gaze point over the taskbar is moved horizontally to one DIU inside the nearest
            // scrollable edge, keeping Y, so the scroll starts in the window beside the taskbar.
            if (this.IsCoordinateOnTaskBar(this.StartScrollPoint))
            {
                this.StartScrollPoint = taskbarSide == TaskbarDockSide.Left
                                            ? new DiuPoint(
                                                this._displayAreaProvider.DiuLeft + taskbarWidth + 1, this.StartScrollPoint.Y)
                                            : new DiuPoint(
                                                this._displayAreaProvider.DiuLeft +
                                                this._displayAreaProvider.DiuWidth - taskbarWidth - 1,
                                                this.StartScrollPoint.Y);
            }

            var currentUserInteractionType = this._userInteraction.GetUserInteractionTypeFromPoint(this.StartScrollPoint);

            // Touch-injection scrolling is not started near the screen edges, so the start point
            // is pulled inward before anything uses it.
            if (currentUserInteractionType == typeof(MouseClicks.MouseCursorTypes.TouchInjectionUserInteraction) ||
                currentUserInteractionType == typeof(MouseClicks.MouseCursorTypes.TouchInjectionHorizontalScrollOnlyUserInteraction))
            {
                this.CheckTouchInjectionScrollForbiddenArea();
            }

            // Cleared on every start because the same view model is reused across scrolls.
            this._scrollOverlayViewModel.ScrollStartFailure = false;
            // Scrolling is started before the window checks below; on failure it keeps running
            // until the overlay timer calls StopScrolling.
            this._scrollMethod.StartScrolling(this.StartScrollPoint);

            // Captured and changed by the failure handler, then read after the overlay is shown to
            // pick the success or failure path.
            var scrollStartSucceeded = true;

            Action startScrollFailureHandler = () =>
            {
                // The trigger fires before the overlay is shown; the overlay and the delayed close
                // still follow.
                this.FailToStartTrigger.Trigger(new StateMachine.Nil());
                scrollStartSucceeded = false;
                this._scrollOverlayViewModel.ScrollStartFailure = true;
            };

            try
            {
                var window = this._desktopWindowManager.GetWindowBoundsFromPoint(this.StartScrollPoint);
                // The found window must contain the start point; if not, this is treated like any
                // other window failure.
                if (!window.Contains(this.StartScrollPoint))
                {
                    throw new NativeWindowException("The start scroll point was not within the scrollable window bounds.");
                }

                // The dead zone is rebuilt from the window size: 40 percent of its width by 20
                // percent of its height. A 1000 by 800 window gives a 400 by 160 box around the
                // start point.
                var windowHeight = Math.Abs(0.2 * (window.Bottom - window.Top));
                var windowWidth = Math.Abs(0.4 * (window.Right - window.Left));
                this._scrollMethod.DeadZone = new DiuRect(
                    this.StartScrollPoint.X - windowWidth / 2.0,
                    this.StartScrollPoint.Y - windowHeight / 2.0,
                    windowWidth,
                    windowHeight);

                // Can throw NativeWindowException when the window cannot be brought forward; that
                // also counts as a failed start.
                this._desktopWindowManager.SetForegroundWindowFromPoint(this.StartScrollPoint);
            }
            catch (NativeWindowException)
            {
                startScrollFailureHandler();
            }
            catch (InvalidOperationException)
            {
                startScrollFailureHandler();
            }

            // The overlay is shown on failure as well, as feedback at the gaze point, and is
            // closed later by the timer.
            this._scrollOverlayViewModel.SetPosition(new DiuPoint(this.StartScrollPoint.X, this.StartScrollPoint.Y), this.ScrollOverlaySize);
            this._scrollOverlay = this._viewService.GetViewForViewModel(this._scrollOverlayViewModel);
            this._scrollOverlay.Show();
            this._scrollOverlay.BringToTop();
            // Runs on both paths; this class restores the cursor only when it disposes it.
            this._transparentCursor.OverrideDefaultCursor();

            if (scrollStartSucceeded)
            {
                // The cursor moves only when the start succeeded; otherwise it stays where it is.
                this._userInteraction.SetPosition(this.StartScrollPoint);

                // A fake move is generated to ensure that the mouse wheel drag target is tracked from
                // the point to where automatic scrolling starts. This is especially important when
                // scrolling in horizontal only mode.
                this._userInteraction.SetPosition(new DiuPoint(this.StartScrollPoint.X - 1, this.StartScrollPoint.Y));
            }
            else
            {
                // After the timeout the tick handler calls StopScrolling, which closes the overlay
                // and stops the scroll method.
                this.InitializeAndStartOverlayDisplayTimer();
            }
        }

        /// <summary>
        /// Stops the current scroll.
        /// </summary>
        public void StopScrolling()
        {
            // The overlay is null only if StartScrolling has never shown one.
            if (this._scrollOverlay != null)
            {
                this._scrollOverlay.Close();
            }

            // Precondition: StartScrolling has run at least once; otherwise _scrollMethod is null
            // and this throws.
            this._scrollMethod.StopScrolling();
        }

        protected override void Dispose(bool disposeManaged)
        {
            if (disposeManaged)
            {
                this._overlayDisplayTimer.Stop();
                this._overlayDisplayTimer.Tick -= this.OverlayDisplayTimerTickHandler;

                // Nulled after disposing so a second Dispose does nothing.
                if (this._transparentCursor != null)
                {
                    ((IDisposable)this._transparentCursor).Dispose();
                    this._transparentCursor = null;
                }

                if (this._scrollMethod != null)
                {
                    this._scrollMethod.Dispose();
                    this._scrollMethod = null;
                }
            }
        }

        private void InitializeAndStartOverlayDisplayTimer()
        {
            this._overlayDisplayTimer.Tick += this.OverlayDisplayTimerTickHandler;
            this._overlayDisplayTimer.Start();
        }

        private void OverlayDisplayTimerTickHandler(object sender, EventArgs e)
        {
            this._overlayDisplayTimer.Stop();
            this._overlayDisplayTimer.Tick -= this.OverlayDisplayTimerTickHandler;
            this.StopScrolling();
        }

        private bool IsCoordinateOnTaskBar(DiuPoint coordinate)
        {
            // The extra 1 places the boundary one DIU further in, so points on the column that
            // StartScrolling moves them to are not seen as taskbar.
            var taskbarWidth = this._settingsStore.GetValueOrDefault<int>(GazeSelectionSettings.TaskbarWidth) + 1;

            return this._settingsStore.GetValueOrDefault<TaskbarDockSide>(GazeSelectionSettings.TaskbarDockSide) ==
                   TaskbarDockSide.Left
                       ? coordinate.X < this._displayAreaProvider.DiuLeft + taskbarWidth
                       : coordinate.X >
                         this._displayAreaProvider.DiuLeft + this._displayAreaProvider.DiuWidth - taskbarWidth;
        }

        private void CheckTouchInjectionScrollForbiddenArea()
        {
            // A fixed 110 pixel margin, changed to DIU for the current display scaling.
            var forbiddenMargin = this._diuConverter.ConvertPixelToDiu(110);
            var changedStartScrollPoint = false;
            double startScrollPointX;

            // The bounds are measured from the display's DiuLeft and DiuTop edges and use the
            // display size.
            if (this.StartScrollPoint.X < this._displayAreaProvider.DiuLeft + forbiddenMargin)
            {
                changedStartScrollPoint = true;
                startScrollPointX = this._displayAreaProvider.DiuLeft + forbiddenMargin;
            }
            else if (this.StartScrollPoint.X > this._displayAreaProvider.DiuLeft + this._displayAreaProvider.DiuWidth - forbiddenMargin)
            {
                changedStartScrollPoint = true;
                // When clamped to the far edge the value is cut to a whole DIU; when clamped to
                // the near edge it is not.
                startScrollPointX = (int)(this._displayAreaProvider.DiuLeft + this._displayAreaProvider.DiuWidth - forbiddenMargin);
            }
            else
            {
                startScrollPointX = this.StartScrollPoint.X;
            }

            double startScrollPointY;

            if (this.StartScrollPoint.Y < this._displayAreaProvider.DiuTop + forbiddenMargin)
            {
                changedStartScrollPoint = true;
                startScrollPointY = this._displayAreaProvider.DiuTop + forbiddenMargin;
            }
            else if (this.StartScrollPoint.Y > this._displayAreaProvider.DiuTop + this._displayAreaProvider.DiuHeight - forbiddenMargin)
            {
                changedStartScrollPoint = true;
                startScrollPointY = (int)(this._displayAreaProvider.DiuTop + this._displayAreaProvider.DiuHeight - forbiddenMargin);
            }
            else
            {
                startScrollPointY = this.StartScrollPoint.Y;
            }

            // StartScrollPoint is replaced only when an axis was clamped.
            if (changedStartScrollPoint)
            {
                this.StartScrollPoint = new DiuPoint(startScrollPointX, startScrollPointY);
            }
        }
    }
}
