/*
 * Shows a full-screen overlay of task areas as a state machine step and fires success with a
 * target point once a task's area is chosen. Entering StartState builds or reuses the overlay
 * window and its view model. It subscribes to the end trigger, a fresh mouse trigger and workflow
 * changes, then shows the window and asks the taskbar window, by a message, to be covered. When a
 * trigger reports a point inside the enabled area of CurrentSelectedTask, the selection is frozen
 * and an icon animation starts. Its completion calls Stop, which unsubscribes, fades the overlay
 * and, after a 100 ms timer tick, hides it and fires success with the stored point. Mapping
 * changes mark the geometry for recalculation, which runs right away only while the overlay is
 * inactive.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.DisplayAreaHandling;
using Tobii.GazeSelection.Common.Selection;
using Tobii.GazeSelection.Common.Settings;
using Tobii.GazeSelection.Common.Tasks;
using Tobii.GazeSelection.Common.Triggers;
using Tobii.GazeSelection.Common.Win8;
using Tobii.GazeSelection.StateMachine;
using Tobii.GazeSelection.Tasks.OverlayTasks.ViewModel;
using Tobii.GazeSelection.Tasks.OverlayTasks.Views;
using Tobii.GazeSelection.Tasks.PlatformServices;
using ZalreRia.SharedComponents.DisplayAreaHandling;
using ZalreRia.SharedComponents.Utilities;

namespace Tobii.GazeSelection.Tasks.OverlayTasks
{
    [Export(typeof(IPartialWorkflow))]
    [ExportMetadata("Id", "VisualOverlayPartial")]
	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
	public class VisualOverlayPartial : DisposableBase, IPartialWorkflow
	{
		/// <summary>
		/// Fired only from the hide timer tick, carrying _targetPoint as its data.
		/// </summary>
		private readonly ManualTrigger<object> _success;
		private readonly ManualTrigger<object> _manualFailure;
		/// <summary>
		/// Not part of _fail; its event reaches the failure trigger only when the activation method
		/// setting is Switch.
		/// </summary>
		private readonly AreaCoordinateTrigger _areaCoordinateTrigger;
		/// <summary>
		/// Failure transition trigger, a composite of the manual failure and the located close-down
		/// dwell trigger.
		/// </summary>
		private readonly ITrigger _fail;
		private readonly INotifyWorkflowChanged _notifyWorkflowChanged;
		private readonly ITriggerLocator _triggerLocator;
		private readonly ICoordinateProvider _coordinateProvider;
		private readonly ISettingsStore _settingsStore;
		private readonly IDisplayAreaProvider _displayAreaProvider;
		/// <summary>
		/// Replaced whenever the mapping reports a change, so it may differ from the instance
		/// passed to the constructor.
		/// </summary>
		private IOverlayTaskGeometryMapping _mapping;
		private ITrigger _trigger;
		private ManualTrigger _mouseTrigger;
		private Overlay _overlay;
		private bool _isActive;
		private IntPtr _taskbarWindowHandle;
		private OverlayViewModel _overlayViewModel;
		/// <summary>
		/// Bound to the dispatcher of the thread that constructs this object; its Tick runs on that
		/// thread.
		/// </summary>
		private readonly DispatcherTimer _overlayHideTimer = new DispatcherTimer(DispatcherPriority.Send, Dispatcher.CurrentDispatcher);
		private DateTime _gazeDisabledTimestamp;
		private bool _gazeDisabled;
		/// <summary>
		/// Starts true so the first overlay creation always calculates the areas and window bounds.
		/// </summary>
		private bool _calculateRequired = true;
		private OverlayAreaViewModel _overlayAreaViewModel;
		/// <summary>
		/// True from a hit in TriggerOnTriggered until Stop; while set, the CurrentSelectedTask
		/// setter ignores writes, so the chosen task cannot change during the icon animation.
		/// </summary>
		private bool _isActivatingCurrentTask;
		private IOverlayTask _currentSelectedTask;
		private TaskbarDockSide _taskbarDockSide;
		private DiuPoint _targetPoint;

		[ImportingConstructor]
		[SuppressMessage("Gaze", "GZSMO003:DoNotSetFieldsInConstructor")]
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1")]
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "2")]
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "3")]
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "4")]
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "5")]
		[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
		public VisualOverlayPartial(IOverlayTaskGeometryMapping mapping,
			INotifyWorkflowChanged notifyWorkflowChanged,
			ITriggerLocator triggerLocator,
			ICoordinateProvider coordinateProvider, 
			ISettingsStore settingsStore,
			IDisplayAreaProvider displayAreaProvider)
		{
			this._mapping = mapping;
			// Subscribed for the whole lifetime; Dispose removes the handler from whatever mapping
			// is current by then.
			this._mapping.MappingChanged += this.MappingOnMappingChanged;
			this._notifyWorkflowChanged = notifyWorkflowChanged;
			_triggerLocator = triggerLocator;
			_coordinateProvider = coordinateProvider;
			this._settingsStore = settingsStore;
			this._displayAreaProvider = displayAreaProvider;

			this.StartState = new DelegateState<object>("VisualOverlayPartial.StartState", this.EnterAction);
			var dwell = triggerLocator.Locate(TriggerType.CloseDownDwellTrigger);
			// Trigger the fail state once some things has happened so the gaze cursor is back to normal again:
			this._success = new ManualTrigger<object>();
			this._manualFailure = new ManualTrigger<object>();
			this._areaCoordinateTrigger = new AreaCoordinateTrigger(this._coordinateProvider, displayAreaProvider);
			this._fail = new CompositeTrigger(new List<ITrigger>()
			{
				this._manualFailure,
				dwell
			});
			// The area trigger is watched through its event, not as a transition trigger.
			this._areaCoordinateTrigger.Triggered += this.AreaCoordinateTriggerOnTriggered;
		}

		public IOverlayTask CurrentSelectedTask
		{
			get
			{
				return this._currentSelectedTask;
			}
			set
			{
				// Writes are dropped silently while a task is activating; Stop clears the flag
				// first so its own null assignment takes effect.
				if (this._isActivatingCurrentTask)
				{
					return;
				}

				this._currentSelectedTask = value;
			}
		}

        public StateBase<object> StartState { get; private set; }

        public bool IsGazeDisabled()
        {
            if (!this._gazeDisabled)
            {
                return false;
            }

            // The window comes from the MillisecondsToDisableTaskbarOnClick setting read through
            // SettingsStore.Instance. With 500 ms and a click at time t, a call at t+300 ms
            // returns true, and a call at t+600 ms returns false and clears the flag, so later
            // calls return false without reading the setting.
            DateTime now = DateTime.UtcNow;
            TimeSpan timeToWaitAfterClick = TimeSpan.FromMilliseconds(SettingsStore.Instance.GetValueOrDefault<int>(GazeSelectionSettings.MillisecondsToDisableTaskbarOnClick));
            if (now - this._gazeDisabledTimestamp > timeToWaitAfterClick)
            {
                this._gazeDisabled = false;
                return false;
            }

            return true;
        }

        public void ChainContinuationOnSuccess(StateBase<object> nextState)
		{
			this.StartState.AddTransition(new Transition<object>(this._success, nextState));
		}

		public void ChainContinuationOnFailure(StateBase<object> failureState)
		{
			this.StartState.AddTransition(new Transition<object>(this._fail, failureState));
		}

		public void DeselectAllOverlayAreas()
		{
			// Requires the view model, which exists only after the first EnterAction or a mapping
			// change while inactive.
			foreach (var overlayAreaViewModel in this._overlayViewModel.OverlayAreaViewModels)
			{
				overlayAreaViewModel.DeactivateAllSubareas();
			}
		}

		/// <summary>
		/// Method which use to trigger selection thru mouse click
		/// </summary>
		/// <param name="point"></param>
		public void TriggerByMouse(DiuPoint point)
		{
			// _mouseTrigger is created in EnterAction, so this must not be called before the first
			// entry. The point becomes the trigger data that GetTargetPoint later reads.
			this._mouseTrigger.Trigger(point);
		}

        /// <summary>
        /// Sometimes the gazecontrol need to be disabled, for example when the mouse is being used.
        /// Disable for a small, configured period of time, just to make sure no gaze clicks happens.
        /// You can only call this on click of the mouse button, because it will disable the gaze cursor coming back.
        /// </summary>
        public void TemporarilyDisableGaze()
        {
            // Only records the time; callers must ask IsGazeDisabled to honour it.
            this._gazeDisabledTimestamp = DateTime.UtcNow;
            this._gazeDisabled = true;
        }
        
        protected override void Dispose(bool disposeManaged)
		{
			if (disposeManaged)
			{
				this._mapping.MappingChanged -= this.MappingOnMappingChanged;
				this._areaCoordinateTrigger.Triggered -= this.AreaCoordinateTriggerOnTriggered;
				// The overlay window itself is not closed here; only the view model is disposed.
				this._areaCoordinateTrigger.Dispose();
				this._coordinateProvider.Dispose();

				if (this._overlayViewModel != null)
				{
					this._overlayViewModel.Dispose();
				}
			}

			base.Dispose(disposeManaged);
		}

		
		private void AreaCoordinateTriggerOnTriggered(object sender, TriggeredEventArgs triggeredEventArgs)
		{
			// With any activation method other than Switch, leaving the area has no effect here.
			bool isClickingToActivateTask = this._settingsStore.GetValueOrDefault<ActivationMethod>(GazeSelectionSettings.ActivationMethod)
											== ActivationMethod.Switch;
			if (isClickingToActivateTask)
            {
				this._manualFailure.Trigger(new Nil());
			}
		}

		private void EnterAction(object o)
        {
			if (this._isActive)
            {
				// Entering twice without an intervening Stop is an error rather than a no-op.
				throw new InvalidOperationException("Visual overlay is already active, cannot activate again.");
            }
            
			this._isActive = true;

			//We need to check dock side, so that the active areas are correctly calculated
			CheckDockSide();
            
			// CheckDockSide must run first, because a dock side change is what sets
			// _calculateRequired for this call.
			CreateAndCalculateOverlay(this._mapping);

			this.GsTaskbarShouldCoverWindowsTaskbar(true);

			// The end trigger is located again on each entry and a new mouse trigger is built, so
			// each session has its own subscriptions, which Stop removes.
			this._trigger = this._triggerLocator.Locate(TriggerType.EndTrigger);
			this._mouseTrigger = new ManualTrigger();
			this._trigger.Triggered += TriggerOnTriggered;
			this._mouseTrigger.Triggered += TriggerOnTriggered;
			this._notifyWorkflowChanged.CurrentWorkflowChanging += NotifyWorkflowChangedOnCurrentWorkflowChanging;
			
			// The trigger and workflow subscriptions stay active even if this returns early.
			if ( this._overlay == null ) return;

			AddSubareasToTheSnapOrCloseAppRegion();

			this._overlay.WindowState = WindowState.Normal;
			this._overlay.Show();
			this._overlay.Opacity = 1.0;
		}

		/// <summary>
		/// Add subareas to the SnapOrCloseApp region if in desktop mode. In start screen, 
		/// this subarea is hidden
		/// </summary>
		private void AddSubareasToTheSnapOrCloseAppRegion()
		{
			var snapOrCloseApp =
				((OverlayViewModel)this._overlay.DataContext).
					OverlayAreaViewModels.FirstOrDefault(oav => oav.AreaInfo.OverlayTask is SnapOrCloseAppTask);

			if (snapOrCloseApp == null) return;

			// In Launcher mode on the primary screen, the region loses all subareas instead of
			// being split.
			if (MetroHelper.Instance.GetMonitorMode(System.Windows.Forms.Screen.PrimaryScreen.ToBoundsRect()) == MonitorMode.Launcher)
			{
				snapOrCloseApp.ClearSubareasAndDividers();
				return;
			}
			
			var dividers = new List<int>();
			foreach (var dockRegion in MetroHelper.Instance.GetDockRegions(this._displayAreaProvider))
			{
				if (dockRegion.StartPercentage != 0)
				{
					// Each dock region start, given as a percentage of the display width, becomes
					// a divider in DIU. For example, 25 percent of a width of 1920 gives 480; a
					// fraction such as 633.6 is truncated to 633 by the cast. A region starting at
					// 0 adds no divider.
					var divider = dockRegion.StartPercentage * this._displayAreaProvider.DiuWidth / 100d;

					dividers.Add((int)divider);
				}
			}

			snapOrCloseApp.SetSubareas(dividers);
			
		}

		private void CheckDockSide()
		{
			var dockSide = this._settingsStore.GetValueOrDefault<TaskbarDockSide>(GazeSelectionSettings.TaskbarDockSide);
			// The result is ORed in so that a recalculation already requested by a mapping change
			// is not cleared when the dock side is unchanged.
			this._calculateRequired |= dockSide != this._taskbarDockSide;
			this._taskbarDockSide = dockSide;
		}

		private void Stop()
        {
			this._notifyWorkflowChanged.CurrentWorkflowChanging -= NotifyWorkflowChangedOnCurrentWorkflowChanging;
			this._trigger.Triggered -= TriggerOnTriggered;
			this._mouseTrigger.Triggered -= TriggerOnTriggered;

			if (this._overlay != null)
            {
				// The overlay becomes invisible at once, but the actual Hide and the success
				// trigger wait for the 100 ms timer tick.
				this._overlay.Opacity = 0;
				this._overlayHideTimer.Interval = TimeSpan.FromMilliseconds(100);
				this._overlayHideTimer.Tag = this._overlay;
				// The handler is added per Stop and removed in the tick, so each Stop gets one
				// tick.
				this._overlayHideTimer.Tick += this.OverlayHideTimerOnTick;
				this._overlayHideTimer.Start();
			}
			
			this._isActivatingCurrentTask = false;

			this.CurrentSelectedTask = null;
			this._isActive = false;

			// Uncovering uses the taskbar handle that was captured when the overlay was created.
			this.GsTaskbarShouldCoverWindowsTaskbar(false);
		}

		[SuppressMessage("Gaze", "GZNUR002:DontUseNewForViewModelsAndDataBoundProperties")]
		private void CreateAndCalculateOverlay(IOverlayTaskGeometryMapping mapping)
		{
			if (this._overlayViewModel == null)
			{
				this._overlayViewModel = new OverlayViewModel(this, mapping);
			}

			if (this._overlay == null)
			{
				// The window is created once and reused across sessions; only its geometry is
				// recalculated.
				this._overlay = new Overlay
				{
					DataContext = this._overlayViewModel
				};
				this._overlay.ExcludeFromAeroPeek();
				this._overlay.SetOwner("TaskbarWindow");
				// The handle is stored for the messages sent by
				// GsTaskbarShouldCoverWindowsTaskbar.
				this._taskbarWindowHandle = WindowExtensions.GetWindowHandle("TaskbarWindow");
			}

			if (this._calculateRequired)
			{
				this._overlayViewModel.CalculateOverlayAreas(this, mapping);

				// The window bounds follow the mapping's display area, so they change only when a
				// recalculation runs.
				this._overlay.Left = mapping.DisplayAreaProvider.DiuLeft;
				this._overlay.Top = mapping.DisplayAreaProvider.DiuTop;
				this._overlay.Height = mapping.DisplayAreaProvider.DiuHeight;
				this._overlay.Width = mapping.DisplayAreaProvider.DiuWidth;
            }

			_calculateRequired = false;
        }

		private void OverlayHideTimerOnTick(object sender, EventArgs e) {
			
			_overlayHideTimer.Tick -= OverlayHideTimerOnTick;
			_overlayHideTimer.Stop();
			var window = (Overlay)((DispatcherTimer)sender).Tag;
			
			window.Hide();
			// Success is raised only after the window is hidden, passing the last point that
			// GetTargetPoint stored.
			_success.Trigger(_targetPoint);
		}

		private void MappingOnMappingChanged(object sender, MappingChangedEventArgs e)
		{
			// the datamodel has changed, we need to generate a new geometry.
			// Unsubscribe from event. This will hook up the new one.
			this._mapping.MappingChanged -= this.MappingOnMappingChanged;
			// The handler moves to the new mapping so that later changes to it are still seen.
			this._mapping = e.Mapping;
			this._mapping.MappingChanged += this.MappingOnMappingChanged;

			this._calculateRequired = true;

			// During a session the rebuild is deferred; the flag makes the next EnterAction run
			// it.
			if (!this._isActive)
			{
				// Recalculate the geometry model if we are not in the middle of a session.
				this.CreateAndCalculateOverlay(this._mapping);
			}
		}

		private void TriggerOnTriggered(object sender, TriggeredEventArgs e)
		{
			// If we are not active for some reason, abort
			if (!this._isActive || this._overlayViewModel == null || this.CurrentSelectedTask == null)
            {
				return;
            }

			// The area view model is kept in a field so that EndActivation can later unhook the
			// animation handler from the same instance.
			this._overlayAreaViewModel = this._overlayViewModel.GetOverlayAreaViewModel(this.CurrentSelectedTask);
			// The task runs only when its area view model exists and is enabled.
			if (this._overlayAreaViewModel == null || this._overlayAreaViewModel.IsEnabled != Visibility.Visible)
			{
				return;
			}

			if (!this.GetTargetPoint(e))
			{
				return;
			}

			// Determine if we are within the shadowed area, and if we are, trigger the task
			if (this._overlayAreaViewModel.OverlayGeometry.FillContains(this._targetPoint.AsPoint()))
            {
				this._isActivatingCurrentTask = true;

				// Set up completion handler and start animation on the existing UI element
				this._overlayAreaViewModel.IconAnimationCompleted += this.OavOnIconAnimationCompleted;
				// Setting MarkIcon starts the animation; its completion event leads to
				// EndActivation and Stop.
				this._overlayAreaViewModel.MarkIcon = true;
			}
		}

		private bool GetTargetPoint(TriggeredEventArgs<object> e)
		{
			// Null or non-DiuPoint data returns false and leaves _targetPoint unchanged.
			if (e.Data != null)
            {
				try
                {
					this._targetPoint = (DiuPoint)e.Data;
					return true;
				}
				catch (InvalidCastException)
                {
					// Ignored
				}
			}
			return false;
		}

		private void OavOnIconAnimationCompleted(object sender, EventArgs eventArgs)
		{
			EndActivation();
		}

		private void EndActivation()
		{
			// The handler is removed only if a hit subscribed it.
			if (this._isActivatingCurrentTask)
			{
				this._overlayAreaViewModel.IconAnimationCompleted -= this.OavOnIconAnimationCompleted;
				this._overlayAreaViewModel.MarkIcon = false;
			}

			// Stop runs only while active, so calling this when the overlay is already stopped
			// does nothing more.
			if (this._isActive)
            {
				this.Stop();
            }
		}

		private void NotifyWorkflowChangedOnCurrentWorkflowChanging(object sender, CurrentWorkflowChangingEventArgs e)
		{
			this.EndActivation();
			// This clear takes effect because Stop has already reset the activating flag; when the
			// overlay was inactive, it clears any selection left over.
			this.CurrentSelectedTask = null;
		}

		private void GsTaskbarShouldCoverWindowsTaskbar(bool cover)
		{
			var value = cover
				? CoverWindowsTaskbarWinParameter.CoverTaskbar
				: CoverWindowsTaskbarWinParameter.DoNotCoverTaskbar;
			IntPtr parameter = new IntPtr((int)value);
			// Sends message 32770 to the stored taskbar window, with the cover or do-not-cover
			// value as its first parameter.
			NativeMethods.SendMessage(this._taskbarWindowHandle, 32770u, parameter, IntPtr.Zero);
		}
	}
}
