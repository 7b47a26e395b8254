/*
 * Drags an app toward close, maximize or snap target areas, then drops it there or releases it
 * back where it was grabbed. PerformTask checks under a write lock that a drag may start and
 * initializes the target areas for PointToGrabAt. It then shows feedback and subscribes to
 * coordinate, mouse-hook, trigger, target-area and timeout events. Provider coordinates and
 * physical mouse moves both reach CoordinateChanged, which updates the facade and moves the
 * grabbed app through the input method. The end trigger completes the drag when the facade allows
 * it, while the abort trigger, the timeout and CancelTask release the app at the initial grab X.
 * _isPerformingTask, guarded by _stateLock, marks an active drag, and UnhookEventListeners
 * detaches the handlers PerformTask attaches.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.DisplayAreaHandling;
using Tobii.GazeSelection.Common.LowLevelHooks;
using Tobii.GazeSelection.Common.Selection;
using Tobii.GazeSelection.Common.Settings;
using Tobii.GazeSelection.Common.Triggers;
using Tobii.GazeSelection.Common.Win8;
using Tobii.GazeSelection.StateMachine;
using Tobii.GazeSelection.Tasks.OverlayTasks.SnapOrCloseApp;
using Tobii.GazeSelection.Tasks.PlatformServices;
using ZalreRia.SharedComponents.DisplayAreaHandling;
using ZalreRia.SharedComponents.Extensions;
using ZalreRia.SharedComponents.Logging;
using ZalreRia.SharedComponents.Utilities;

namespace Tobii.GazeSelection.Tasks.OverlayTasks
{
    public class SnapOrCloseAppTask : OverlayTaskBase, IDisposable
    {
        private readonly ICoordinateProvider _coordinateProvider;
        private readonly ITriggerLocator _triggerLocator;
        /// <summary>
        /// Bounds the whole drag: its Interval is read once from the SnapCloseTimeout setting in
        /// milliseconds, and a tick cancels the task.
        /// </summary>
        private readonly DispatcherTimer _timeoutTimer;
        private readonly ILowLevelHooksWrapper _mouseHook;
        private readonly ISnapOrCloseAppInputProvider _inputProvider;
        private readonly VisualFeedback _feedbackManager;
        private readonly ITargetAreaFacade _targetAreaFacade;
        private readonly TabletModeListener _tabletModeListener;
        /// <summary>
        /// Read once at construction; when true, provider coordinates are ignored and
        /// CoordinateChanged only updates target areas and feedback without moving the app.
        /// </summary>
        private readonly bool _isUsingMouseTracking;
        /// <summary>
        /// Guards _isPerformingTask; start, cancel, complete and dispose take the write lock and
        /// CoordinateChanged and TriggeredHandler take the read lock. The lock is created with
        /// default settings, which do not allow recursion, so CompleteTask releases it before it
        /// calls CancelTask.
        /// </summary>
        private readonly ReaderWriterLockSlim _stateLock = new ReaderWriterLockSlim();
        private ISnapOrCloseAppInput _inputMethod;
        private ITrigger _trigger;
        private ITrigger _abortTrigger;
        /// <summary>
        /// X of the grab point after UpdateTargetAreas has adjusted it; every grab and
        /// cancel-release happens at this X, so a cancel puts the app back where the drag began.
        /// </summary>
        private double _initialGrabX;
        /// <summary>
        /// True from a successful start until cancel, completion or dispose; handlers return early
        /// or do nothing when it is false.
        /// </summary>
        private bool _isPerformingTask;
        private bool _isDisposed;

        /// <summary>
        /// Builds a SnapOrCloseAppInputProvider from the display area provider and passes
        /// everything else through to the internal constructor unchanged.
        /// </summary>
        public SnapOrCloseAppTask(
            IDisplayAreaProvider displayAreaProvider,
            ICoordinateProvider coordinateProvider,
            ITriggerLocator triggerLocator,
            bool createWindow,
            ITargetAreaFacade targetAreaFacade,
            TabletModeListener tabletModeListener, 
            ILowLevelHooksWrapper mouseHook)
            : this(
                displayAreaProvider,
                coordinateProvider,
                triggerLocator,
                new SnapOrCloseAppInputProvider(displayAreaProvider),
                createWindow,
                targetAreaFacade,
                tabletModeListener,
                mouseHook)
        {
        }

        /// <summary>
        /// Takes the input provider as a parameter. The timeout and the mouse-tracking flag are
        /// read from SettingsStore here, so later changes to those settings do not reach this
        /// instance.
        /// </summary>
        internal SnapOrCloseAppTask(
            IDisplayAreaProvider displayAreaProvider,
            ICoordinateProvider coordinateProvider,
            ITriggerLocator triggerLocator,
            ISnapOrCloseAppInputProvider inputProvider,
            bool createWindow,
            ITargetAreaFacade targetAreaFacade,
            TabletModeListener tabletModeListener,
            ILowLevelHooksWrapper mouseHook)
        {
            _coordinateProvider = coordinateProvider;
            _triggerLocator = triggerLocator;
            _inputProvider = inputProvider;
            _timeoutTimer = new DispatcherTimer
            {
                Interval = TimeSpan.FromMilliseconds(
                    SettingsStore.Instance.GetValueOrDefault(
                        GazeSelectionSettings.SnapCloseTimeout))
            };
            _feedbackManager = new VisualFeedback(
                displayAreaProvider,
                createWindow);

            _targetAreaFacade = targetAreaFacade;
            _tabletModeListener = tabletModeListener;
            _mouseHook = mouseHook;
            _isUsingMouseTracking = SettingsStore.Instance.GetValueOrDefault(GazeSelectionSettings.UseMouseTracking);
        }

        /// <summary>
        /// Set by the caller before PerformTask; PerformTask overwrites it with the point returned
        /// by UpdateTargetAreas.
        /// </summary>
        public DiuPoint PointToGrabAt { get; set; }
        public TabletModeListener TabletModeListener
        {
            get { return _tabletModeListener; }
        }

        /// <summary>
        ///     Performs the task.
        /// </summary>
        public override void PerformTask()
        {
            // The start checks run under the write lock, so a call made while a drag is active
            // returns with no side effects.
            _stateLock.EnterWriteLock();
            try
            {
                if (_isPerformingTask)
                {
                    return;
                }

                // On Windows 10 the drag only runs in tablet mode; on the desktop, or while the
                // launcher shows, the task completes at once without grabbing anything.
                if (MetroHelper.Instance.GetMonitorMode(System.Windows.Forms.Screen.PrimaryScreen.ToBoundsRect()) == MonitorMode.Launcher ||
                    (OperatingSystemExtensions.IsWindows10(Environment.OSVersion) && !TabletModeListener.IsTabletMode))
                {
                    OnOverlayTaskCompleted();
                    return;
                }
                
                // If no app can be grabbed at PointToGrabAt, the task reports completion without
                // starting a drag.
                if (!IMetroHelperExtensions.CanGrabAppAtPoint(MetroHelper.Instance, PointToGrabAt))
                {
                    OnOverlayTaskCompleted();
                    return;
                }

                // The facade may move the grab point; the returned point is used for Initialize
                // and later becomes _initialGrabX.
                PointToGrabAt = _targetAreaFacade.UpdateTargetAreas(PointToGrabAt);

                if (!_targetAreaFacade.Initialize(PointToGrabAt))
                {
                    OnOverlayTaskCompleted();
                    return;
                }
                
                // The flag is set before the lock is released, so CancelTask and CoordinateChanged
                // see an active drag while the subscriptions below are still being added.
                _isPerformingTask = true;

            }
            finally
            {
                _stateLock.ExitWriteLock();
            }

            //Show feedback
            _feedbackManager.SetTargetAreas(_targetAreaFacade.TargetAreas);
            _feedbackManager.DisplayFeedback();

            _initialGrabX = PointToGrabAt.X;

            // Looks up the foreground target by window title only (no class name) and brings it
            // forward before input starts.
            NativeMethods.SetForegroundWindow(GetWindowHandleIntPtr());

            // The input method is fetched again on each start; CancelTask and all handlers use
            // this instance.
            _inputMethod = _inputProvider.SnapOrCloseAppInputMethod;

            _coordinateProvider.CoordinateChanged += CoordinateChangedHandler;

            // Gaze leaving the desktop aborts the drag through CancelTask.
            _abortTrigger = _triggerLocator.Locate(TriggerType.GazeOutsideDesktopTrigger);
            _abortTrigger.Triggered += AbortTriggerOnTriggered;

            foreach (var area in _targetAreaFacade.TargetAreas)
            {
                // Lets an area be chosen directly; the handler drops the app on that area at once.
                area.TargetAreaManuallyTriggered += TargetAreaOnTargetAreaManuallyTriggered;
            }

            _mouseHook.MouseMoved += MouseHookOnMouseMoved;

            _timeoutTimer.Tick += TimeoutTimerOnTick;
            _timeoutTimer.Start();

            // Subscribed last; its handler either completes the drag or waits for the next
            // trigger.
            _trigger = _triggerLocator.Locate(TriggerType.EndTrigger);
            _trigger.Triggered += TriggeredHandler;
        }

        /// <summary>
        /// Acts only while a drag is active: unhooks listeners, releases the app at _initialGrabX,
        /// clears the flag and raises the aborted event, all under the write lock. Called when
        /// idle, it does nothing.
        /// </summary>
        public override void CancelTask()
        {
            _stateLock.EnterWriteLock();
            try
            {
                if (_isPerformingTask)
                {
                    UnhookEventListeners();
                    _inputMethod.ReleaseToCancelAtDiuX(_initialGrabX);

                    _isPerformingTask = false;

                    OnOverlayTaskAborted();
                }
            }
            finally
            {
                _stateLock.ExitWriteLock();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
   
        /// <summary>
        /// Disposes the TabletModeListener passed to the constructor and stops an active drag by
        /// unhooking listeners only, with no release of the app and no aborted event, then disposes
        /// the lock.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_isDisposed)
            {
                if (disposing)
                {
                    if (_tabletModeListener != null)
                    {
                        _tabletModeListener.Dispose();
                    }
                    _stateLock.EnterWriteLock();
                    try
                    {
                        if (_isPerformingTask)
                        {
                            UnhookEventListeners();
                            _isPerformingTask = false;
                        }
                    }
                    finally
                    {
                        _stateLock.ExitWriteLock();
                    }
                    _stateLock.Dispose();
                }
            }
            // Set even when disposing is false, so a later Dispose(true) skips all cleanup.
            _isDisposed = true;
        }

        private static IntPtr GetWindowHandleIntPtr()
        {
            return NativeMethods.FindWindow(null, "TaskbarWindow");
        }

        /// <summary>
        /// Ignored under mouse tracking. Otherwise each update first re-grabs at _initialGrabX,
        /// which restores a grab that a physical mouse move released in MouseHookOnMouseMoved.
        /// </summary>
        private void CoordinateChangedHandler(object sender, CoordinateChangedEventArgs e)
        {
            if (!_isUsingMouseTracking)
            {
                _inputMethod.GrabAppAtDiuX(_initialGrabX);
                CoordinateChanged(e.Coordinate, isCurrentCoordinateFromMouse: false);
            }
        }

        private void MouseHookOnMouseMoved(object sender, LowLevelMouseEventArgs lowLevelMouseEventArgs)
        {
            // Ignore if injected - to not get infinite loop.
            if (!lowLevelMouseEventArgs.IsInjected)
            {
                // A physical move releases the app back to its start X; the position, converted
                // from pixels to DiuPoint, still updates the target areas, but
                // isCurrentCoordinateFromMouse true means no move call follows.
                _inputMethod.ReleaseToCancelAtDiuX(_initialGrabX);
                var pixelCoordinate = new PixelPoint(lowLevelMouseEventArgs.Point);
                var diuCoordinate = pixelCoordinate.ToDiuPoint();
                CoordinateChanged(diuCoordinate, isCurrentCoordinateFromMouse: true);
            }
        }

        /// <summary>
        /// Under the read lock, updates the facade and refreshes feedback; it returns early when no
        /// drag is active or Update reports false, and moves the app only for provider coordinates
        /// when mouse tracking is off.
        /// </summary>
        private void CoordinateChanged(DiuPoint coordinate, bool isCurrentCoordinateFromMouse)
        {
            _stateLock.EnterReadLock();
            try
            {
                if (!_isPerformingTask)
                {
                    return;
                }

                if (!_targetAreaFacade.Update(coordinate))
                {
                    return;
                }

                _feedbackManager.SetTargetAreas(_targetAreaFacade.TargetAreas);

                var currentTargetArea = _targetAreaFacade.LastArea;
                var coordinateToMoveTo = currentTargetArea.TargetPointX;

                if (!_isUsingMouseTracking)
                {
                    if (!isCurrentCoordinateFromMouse)
                    {
                        switch (currentTargetArea.AreaType)
                        {
                            case TargetAreaType.Close:
                                _inputMethod.MoveToCloseAtDiuX(coordinateToMoveTo);
                                break;
                            case TargetAreaType.Maximize:
                                _inputMethod.MoveToMaximizeAtDiuX(coordinateToMoveTo);
                                break;
                            default:
                                // A snap move gets an offset of 20 toward the direction of travel.
                                // For example, with initial DockIndex 1, area index 2 moves to
                                // TargetPointX + 20, index 0 to TargetPointX - 20, and index 1 to
                                // TargetPointX itself.
                                var paddingAmount = 0;
                                if (currentTargetArea.DockIndex > _targetAreaFacade.InitialDockArea.DockIndex)
                                {
                                    paddingAmount = 20;
                                }
                                else if (currentTargetArea.DockIndex < _targetAreaFacade.InitialDockArea.DockIndex)
                                {
                                    paddingAmount = -20;
                                }

                                _inputMethod.MoveToSnapAtDiuX(coordinateToMoveTo + paddingAmount);
                                break;
                        }
                    }
                }
            }
            finally
            {
                _stateLock.ExitReadLock();
            }
        }

        private void TriggeredHandler(object sender, TriggeredEventArgs e)
        {
            // Detached first so provider updates cannot move the app while the trigger point is
            // evaluated; it is reattached below if the drag continues.
            _coordinateProvider.CoordinateChanged -= CoordinateChangedHandler;

            DiuPoint point;
            try
            {
                // This succeeds only when e is a TriggeredEventArgs<object> whose Data is a
                // DiuPoint; any other argument or data type falls back to the provider's last
                // coordinate.
                point = (DiuPoint) ((TriggeredEventArgs<object>) e).Data;
            }
            catch (InvalidCastException)
            {
                //cast failed. The data is something else than DiuPoint
                //Default to using the last coordinate from coordinate provider.
                point = _coordinateProvider.LastCoordinate.Coordinate;
            }

            _targetAreaFacade.Update(point);

            // When the point is not a completable area, the coordinate handler is reattached only
            // if the drag is still active, so a cancel that ran in the meantime stays in effect.
            if (!_targetAreaFacade.CanComplete)
            {
                _stateLock.EnterReadLock();
                try
                {
                    if (_isPerformingTask)
                    {
                        _coordinateProvider.CoordinateChanged += CoordinateChangedHandler;
                    }
                }
                finally
                {
                    _stateLock.ExitReadLock();
                }
                return;
            }

            CompleteTask();
        }      

        /// <summary>
        /// Under the write lock, unhooks listeners and drops the app on the facade's last area:
        /// close, maximize, or snap with the same ±20 offset as CoordinateChanged. For a null or
        /// invalid area it leaves _isPerformingTask set, so the CancelTask call made after the lock
        /// is released still performs the cancel-release and raises the aborted event.
        /// </summary>
        private void CompleteTask()
        {
            _stateLock.EnterWriteLock();
            bool cancelTask = false;
            try
            {
                UnhookEventListeners();

                var activeArea = _targetAreaFacade.LastArea;

                if (activeArea == null || !activeArea.IsValidTarget)
                {
                    cancelTask = true;
                    Log.Warn("Could not complete SnapOrCloseTask, area is " + (activeArea == null ? "null" : "not active"));
                }
                else
                {
                    var dropLocation = activeArea.TargetPointX;
                    switch (activeArea.AreaType)
                    {
                        case TargetAreaType.Close:
                            _inputMethod.ReleaseToCloseAtDiuX(dropLocation);
                            break;
                        case TargetAreaType.Maximize:
                            _inputMethod.ReleaseToMaximizeAtDiuX(dropLocation);
                            break;
                        default:
                            var paddingAmount = 0;
                            if (activeArea.DockIndex > _targetAreaFacade.InitialDockArea.DockIndex)
                            {
                                paddingAmount = 20;
                            }
                            else if (activeArea.DockIndex < _targetAreaFacade.InitialDockArea.DockIndex)
                            {
                                paddingAmount = -20;
                            }
                            _inputMethod.ReleaseToSnapAtDiuX(dropLocation + paddingAmount);
                            break;
                    }
                
                    _isPerformingTask = false; 
                }
            }
            finally
            {
                _stateLock.ExitWriteLock();
            }
                
            if (cancelTask)
            {
                CancelTask();
            }
            else
            {
                OnOverlayTaskCompleted();
            }
        }

        /// <summary>
        /// Called only with the write lock held. It can run twice in one cancel path, because
        /// CompleteTask unhooks before it calls CancelTask.
        /// </summary>
        private void UnhookEventListeners()
        {
            //Unhook event listeners
            _timeoutTimer.Tick -= TimeoutTimerOnTick;
            _timeoutTimer.Stop();

            if (_trigger != null)
            {
                _trigger.Triggered -= TriggeredHandler;
            }

            if (_abortTrigger != null)
            {
                _abortTrigger.Triggered -= AbortTriggerOnTriggered;
            }

            // Removes handlers from the facade's current TargetAreas, so only areas that are the
            // same instances subscribed in PerformTask lose their handler.
            foreach (var area in _targetAreaFacade.TargetAreas)
            {
                area.TargetAreaManuallyTriggered -= TargetAreaOnTargetAreaManuallyTriggered;
            }

            _coordinateProvider.CoordinateChanged -= CoordinateChangedHandler;

            _mouseHook.MouseMoved -= MouseHookOnMouseMoved;

            //Hide feedback
            _feedbackManager.HideFeedback();
        }

        /// <summary>
        /// Updates the facade with the area's center, marked as mouse input so nothing moves. It
        /// then releases and re-grabs at _initialGrabX, and CompleteTask drops the app on that
        /// area.
        /// </summary>
        private void TargetAreaOnTargetAreaManuallyTriggered(object sender, EventArgs eventArgs)
        {
            var target = (ITargetArea) sender;

            CoordinateChanged(target.CenterPoint, true);
            _inputMethod.ReleaseToCancelAtDiuX(_initialGrabX);
            _inputMethod.GrabAppAtDiuX(_initialGrabX);
            CompleteTask();
        }

        private void AbortTriggerOnTriggered(object sender, TriggeredEventArgs triggeredEventArgs)
        {
            CancelTask();
        }

        /// <summary>
        /// Makes the timeout one-shot: the handler detaches itself and stops the timer before
        /// cancelling.
        /// </summary>
        private void TimeoutTimerOnTick(object sender, EventArgs eventArgs)
        {
            _timeoutTimer.Tick -= TimeoutTimerOnTick;
            _timeoutTimer.Stop();
            CancelTask();
        }
    }
}
