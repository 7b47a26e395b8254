using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Threading;
using ZalreRia.SharedComponents;
using ZalreRia.SharedComponents.DisplayAreaHandling;
using ZalreRia.SharedComponents.Extensions;
using ZalreRia.SharedComponents.IO.EyeTracking.Filter;
using ZalreRia.SharedComponents.IO.Mouse;
using ZalreRia.SharedComponents.Utilities;
using ZalreRia.SharedComponents.Utilities.Mouse;
using Tobii.GazeSelection.Common.Feedback;
using Tobii.GazeSelection.Common.LowLevelHooks;
using Tobii.GazeSelection.Common.Mouse;
using Tobii.GazeSelection.Common.Selection;
using Tobii.GazeSelection.StateMachine;

namespace Tobii.GazeSelection.InputMethods.Triggers
{
	/// <summary>
	/// This trigger decorates another trigger decorate and allows for moving the mouse cursor to activations,
	/// because of this, visual feedback for switch trigger point can be shown if the input method also implements
	/// visual feedback
	/// if constructed without switch trigger, it sets the cursor position to the activation point.
	/// </summary>
	public class MovingCursorTriggerDecorator : DisposableBase, ITrigger
	{
		private readonly IEyeTrackedScreenProvider _eyeTrackedScreenProvider;
		private readonly IActivationFeedbackProvider _activationFeedbackProvider;
		private readonly ICoordinateProvider _coordinateProvider;
		private readonly ITrigger _trigger;
		private readonly Dispatcher _dispatcher;
		private readonly MouseCursor _mouseCursor;
		private readonly ILowLevelHooksWrapper _lowLevelHooksWrapper;
		private TransparentCursor _transparentCursor;
		private EventHandler<TriggeredEventArgs> _triggered;
		private KalmanFilter _kalmanFilter;
		private Point _latestPoint;
		private bool _disableCursorMovement;
		/// <summary>
		/// Set while a physical mouse movement is overriding the cursor; both gaze-driven cursor
		/// moves and activations are ignored while it is true.
		/// </summary>
		private bool _isMouseOverride;

		/// <summary>
		/// Creates an instance of MovingCursorTriggerDecorator.
		/// </summary>
		/// <param name="eyeTrackedScreenProvider">eye-tracked screen provider</param>
		/// <param name="activationFeedbackProvider">activation feedback provider</param>
		/// <param name="coordinateProvider">coordinate provider</param>
		/// <param name="lowLevelHooksWrapper">low level hooks wrapper</param>
		/// <param name="dispatcher">dispatcher</param>
		public MovingCursorTriggerDecorator(IEyeTrackedScreenProvider eyeTrackedScreenProvider, IActivationFeedbackProvider activationFeedbackProvider, ICoordinateProvider coordinateProvider, ILowLevelHooksWrapper lowLevelHooksWrapper, Dispatcher dispatcher)
			: this(eyeTrackedScreenProvider, activationFeedbackProvider, coordinateProvider, null, lowLevelHooksWrapper, dispatcher)
		{
		}

		/// <summary>
		/// Creates an instance of MovingCursorTriggerDecorator.
		/// </summary>
		/// <param name="eyeTrackedScreenProvider">eye-tracked screen provider</param>
		/// <param name="activationFeedbackProvider">activation feedback provider</param>
		/// <param name="coordinateProvider">coordinate provider</param>
		/// <param name="trigger">trigger which activation the mouse cc</param>
		/// <param name="lowLevelHooksWrapper">low level hooks wrapper</param>
		/// <param name="dispatcher">dispatcher</param>
		public MovingCursorTriggerDecorator(IEyeTrackedScreenProvider eyeTrackedScreenProvider, IActivationFeedbackProvider activationFeedbackProvider, ICoordinateProvider coordinateProvider, ITrigger trigger, ILowLevelHooksWrapper lowLevelHooksWrapper, Dispatcher dispatcher)
		{
			_eyeTrackedScreenProvider = eyeTrackedScreenProvider;
			_activationFeedbackProvider = activationFeedbackProvider;
			_coordinateProvider = coordinateProvider;
			_trigger = trigger;
			_dispatcher = dispatcher;
			_transparentCursor = new TransparentCursor();
			_kalmanFilter = new KalmanFilter();
			_mouseCursor = new MouseCursor();
			_lowLevelHooksWrapper = lowLevelHooksWrapper;

			lowLevelHooksWrapper.MouseOverrideActiveChanged += LowLevelHooksWrapperOnMouseOverrideActiveChanged;
			UpdateFilterContextAndCursorSettings();
			// Any screen or display-size change rebuilds the filter and pixel scaling so smoothing
			// is not carried across different screen geometry.
			eyeTrackedScreenProvider.EyeTrackedScreenChanged += EyeTrackedScreenProviderOnScreenChanged;
			eyeTrackedScreenProvider.DisplaySizeChanged += EyeTrackedScreenProviderOnScreenChanged;
		}

		private void EyeTrackedScreenProviderOnScreenChanged(object sender, EventArgs args)
		{
			UpdateFilterContextAndCursorSettings();
		}

		///<inheritdoc/>
		public event EventHandler<TriggeredEventArgs> Triggered
		{
			add
			{
				// The first subscriber starts gaze tracking and the wrapped trigger subscription;
				// later subscribers only join the handler list.
				if (_triggered == null)
				{
					StartMovementProcess();
				}

				_triggered += value;
			}
			remove
			{
				_triggered -= value;

				// Only when the last subscriber leaves is tracking stopped, so the cursor follows
				// gaze exactly while someone listens.
				if (_triggered == null)
				{
					StopMovementProcess();
				}
			}
		}

		protected override void Dispose(bool disposeManaged)
		{
			if (!disposeManaged)
			{
				return;
			}

			_lowLevelHooksWrapper.MouseOverrideActiveChanged -= LowLevelHooksWrapperOnMouseOverrideActiveChanged;
			_eyeTrackedScreenProvider.EyeTrackedScreenChanged -= EyeTrackedScreenProviderOnScreenChanged;
			_eyeTrackedScreenProvider.DisplaySizeChanged -= EyeTrackedScreenProviderOnScreenChanged;

			if (_transparentCursor != null)
			{
				_transparentCursor.Dispose();
				_transparentCursor = null;
			}

			// Stopped after the cursor is released, so disposing leaves the system cursor as it is.
			if (_triggered != null)
			{
				StopMovementProcess();
			}
		}

		private void StartMovementProcess()
		{
			// Resetting the point and filter on start keeps a stale position from a previous
			// session from being reported or used as a filter seed.
			_latestPoint = new Point();
			_transparentCursor.RestoreDefaultCursor();

			if (_trigger != null)
			{
				_trigger.Triggered += TriggeredHandler;
			}

			_kalmanFilter = new KalmanFilter();
			_coordinateProvider.CoordinateChanged += CoordinateProviderOnCoordinateChanged;
		}

		private void StopMovementProcess()
		{
			_coordinateProvider.CoordinateChanged -= CoordinateProviderOnCoordinateChanged;

			if (_trigger != null)
			{
				_trigger.Triggered-= TriggeredHandler;
			}

			if (_transparentCursor != null)
			{
				_transparentCursor.OverrideDefaultCursor();
			}
		}

		private void NotifyActivationIsPerformed()
		{
			// Tracking stops before raising, so the reported point is the last smoothed position
			// and the cursor no longer moves after the activation.
			StopMovementProcess();
			_triggered.Raise(this, new TriggeredEventArgs(new PixelPoint(_latestPoint).ToDiuPoint()));
		}

		private void TriggeredHandler(object sender, TriggeredEventArgs args)
		{
			// Activations are dropped while feedback is shown, the taskbar restore icon is
			// focused, or the mouse is physically moving.
			if (_disableCursorMovement || _isMouseOverride)
			{
				return;
			}

			// Marshalled to the dispatcher because the wrapped trigger may fire on another thread
			// while the cursor and subscribers live on the UI thread.
			_dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(NotifyActivationIsPerformed));
		}

		private void LowLevelHooksWrapperOnMouseOverrideActiveChanged(object sender, MouseMovementEventArgs eventArgs)
		{
			_isMouseOverride = eventArgs.IsMoving;
			// When mouse override ends, the filter and point restart so the cursor does not jump
			// from the gaze history before the override.
			if (!_isMouseOverride)
			{
				_latestPoint = new Point();
				_kalmanFilter = new KalmanFilter();
			}
		}

		private void CoordinateProviderOnCoordinateChanged(object sender, CoordinateChangedEventArgs e)
		{
			// Cursor movement is paused whenever region feedback is shown or the taskbar restore
			// icon is focused; only a change of that state toggles the cursor appearance.
			var on = _activationFeedbackProvider.IsRegionInteractionFeedbackShown || _activationFeedbackProvider.IsTaskbarRestoreIconFocused;
			if (_disableCursorMovement != on)
			{
				_disableCursorMovement = on;
				if (_disableCursorMovement) _transparentCursor.OverrideDefaultCursor();
				else
				{
					// Leaving the paused state clears the point so an activation cannot report the
					// position from before the pause.
					_latestPoint = new Point();
					_transparentCursor.RestoreDefaultCursor();
				}
			}

			if (_disableCursorMovement || _isMouseOverride)
			{
				return;
			}

			var lastGazePoint = e.Coordinate.ToPixelPoint();
			var gazePoint = new Point(lastGazePoint.X, lastGazePoint.Y);
			// The smoothed point, not the raw gaze, becomes both the cursor position and the
			// activation point.
			_latestPoint = _kalmanFilter.HandleCoordinate(gazePoint);
			_mouseCursor.Position = _latestPoint;
		}
		/// <summary>
		/// Updates filter context with new settings from the sdk configuration when eye tracked screen changes.
		/// </summary>
		private void UpdateFilterContextAndCursorSettings()
		{
			_kalmanFilter = new KalmanFilter();

			// Pixels per degree must be recalculated for the current screen bounds and physical
			// size before the filter is used.
			FilterContext.CalculatePixelsPerDegree(_eyeTrackedScreenProvider.EyeTrackedScreen.Bounds, _eyeTrackedScreenProvider.DisplaySize);

			MouseCursor.RefreshVirtualDesktopBounds();
		}

	}
}
