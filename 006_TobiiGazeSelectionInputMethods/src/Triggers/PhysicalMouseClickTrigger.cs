/*
 * Turns releases of a physical mouse button, caught by the low-level mouse hook, into Triggered
 * events at the release point in device independent units. It also acts as a click-consume curator
 * that tells the hook to swallow clicks everywhere except over the taskbar band. The band's
 * horizontal pixel bounds are cached and recomputed whenever the dock side, the taskbar width
 * setting or the display area changes. The hook subscription and curator registration exist only
 * while at least one Triggered handler is attached. After Dispose the hook wrapper is null, so
 * adding or removing handlers does nothing.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using ZalreRia.SharedComponents.DisplayAreaHandling;
using ZalreRia.SharedComponents.Extensions;
using ZalreRia.SharedComponents.Utilities;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.DisplayAreaHandling;
using Tobii.GazeSelection.Common.LowLevelHooks;
using Tobii.GazeSelection.Common.Settings;
using Tobii.GazeSelection.StateMachine;

namespace Tobii.GazeSelection.InputMethods.Triggers
{
	/// <summary>
	/// Represents a physical mouse button as a low-level mouse hook trigger.
	/// </summary>
	[Export(typeof(ITrigger))]
	[ExportMetadata("Id", "PhysicalMouseClickTrigger")]
	public class PhysicalMouseClickTrigger : DisposableBase, ITrigger, IMouseHookClickConsumeCurator
	{
		private readonly ISettingsStore _settingsStore;
		private readonly IDisplayAreaProvider _displayAreaProvider;
		private readonly IDiuConverter _diuConverter;
		/// <summary>
		/// Not readonly because Dispose sets it to null. The Triggered accessors test for null and
		/// return early, so a handler attached after disposal is silently ignored and never raised.
		/// </summary>
		private ILowLevelHooksWrapper _lowLevelHooksWrapper;
		private EventHandler<TriggeredEventArgs> _triggered;
		/// <summary>
		/// These two fields hold the inclusive pixel X range of the taskbar band, set only by
		/// UpdateTaskbarPositionCache. Only X is tested, so the band covers the full height of the
		/// display.
		/// </summary>
		private double _taskbarRight;
		private double _taskbarLeft;

		[ImportingConstructor]
		public PhysicalMouseClickTrigger(ILowLevelHooksWrapper lowLevelHooksWrapper, ISettingsStore settingsStore, IDisplayAreaProvider displayAreaProvider)
			: this(lowLevelHooksWrapper, settingsStore, displayAreaProvider, new DiuConverter())
		{
		}

		/// <summary>
		/// The converter can be passed in here, while the public constructor supplies a new
		/// DiuConverter. The cache is computed last, after the listeners are registered, so the
		/// band is valid before any click arrives.
		/// </summary>
		internal PhysicalMouseClickTrigger(ILowLevelHooksWrapper lowLevelHooksWrapper, ISettingsStore settingsStore, IDisplayAreaProvider displayAreaProvider, IDiuConverter diuConverter)
		{
			_lowLevelHooksWrapper = lowLevelHooksWrapper;
			_settingsStore = settingsStore;
			_displayAreaProvider = displayAreaProvider;
			_diuConverter = diuConverter;

			_settingsStore.RegisterSettingsChangedListener<TaskbarDockSide>(GazeSelectionSettings.TaskbarDockSide,
				TaskbarDockSideChangedHandler);
			_settingsStore.RegisterSettingsChangedListener<int>(GazeSelectionSettings.TaskbarWidth,
				TaskbarWidthChangedHandler);
			_displayAreaProvider.DisplayAreaChanged += DisplayAreaChangedHandler;

			UpdateTaskbarPositionCache();
		}


		///<inheritdoc/>
		public event EventHandler<TriggeredEventArgs> Triggered
		{
			add
			{
				if (_lowLevelHooksWrapper == null)
				{
					return;
				}

				// Only the first subscriber registers with the hook, so several handlers share one
				// MouseUp subscription and one curator registration.
				if (_triggered == null)
				{
					_lowLevelHooksWrapper.RegisterClickConsumeCurator(this);
					_lowLevelHooksWrapper.MouseUp += MouseHookOnMouseUp;
				}

				_triggered += value;
			}
			remove
			{
				if (_lowLevelHooksWrapper == null)
				{
					return;
				}

				_triggered -= value;

				// The hook is released only once the last handler is gone. Removing a handler that
				// was never added leaves _triggered unchanged, so it does not unhook early.
				if (_triggered == null)
				{
					_lowLevelHooksWrapper.MouseUp -= MouseHookOnMouseUp;
					_lowLevelHooksWrapper.UnregisterClickConsumeCurator(this);
				}
			}
		}

		/// <summary>
		/// Returning true means the hook consumes the click. With a band of 1820..1920, a click at
		/// X 1850 returns false and passes through to the taskbar, while X 900 returns true.
		/// </summary>
		public bool ShouldClickBeConsumed(LowLevelMouseEventArgs eventArgs)
		{
			return !IsPointOverTaskbar(eventArgs.Point);
		}

		protected override void Dispose(bool disposeManaged)
		{
			if (disposeManaged)
			{
				_settingsStore.UnregisterSettingsChangedListener<TaskbarDockSide>(GazeSelectionSettings.TaskbarDockSide,
					TaskbarDockSideChangedHandler);
				_settingsStore.UnregisterSettingsChangedListener<int>(GazeSelectionSettings.TaskbarWidth,
					TaskbarWidthChangedHandler);
				_displayAreaProvider.DisplayAreaChanged -= DisplayAreaChangedHandler;

				_lowLevelHooksWrapper.MouseUp -= MouseHookOnMouseUp;
				_lowLevelHooksWrapper.UnregisterClickConsumer(this);
				_lowLevelHooksWrapper = null;
			}
		}

		#region Private members

		/// <summary>
		/// Cache taskbar position and swith between different values:
		/// - taskbarLeft and taskbarRight reversed, if user has left side taskbar
		/// - taskbarLeft and taskbarRight set, if user has right side taskbar
		/// 
		/// This cache is important to avoid reading system settings often and also remove overhead of adding
		/// additional layer of static property with true/fale value.
		/// </summary>
		protected void UpdateTaskbarPositionCache()
		{
			var taskbarDockSide = _settingsStore.GetValueOrDefault(GazeSelectionSettings.TaskbarDockSide);
			if (taskbarDockSide == TaskbarDockSide.Left)
			{
				// With a left-docked taskbar the band starts at the display area's left edge. The
				// width setting is in DIU and is converted to pixels before it is added.
				_taskbarRight = _displayAreaProvider.PixelLeft + _diuConverter.ConvertDiuToPixel(_settingsStore.GetValueOrDefault(GazeSelectionSettings.TaskbarWidth));
				_taskbarLeft = _displayAreaProvider.PixelLeft;
			}
			else
			{
				// Any dock side other than Left anchors the band to the right edge. With PixelLeft
				// 0, PixelWidth 1920 and a width that converts to 100 pixels, the band is
				// 1820..1920.
				_taskbarLeft = _displayAreaProvider.PixelLeft + _displayAreaProvider.PixelWidth - _diuConverter.ConvertDiuToPixel(_settingsStore.GetValueOrDefault(GazeSelectionSettings.TaskbarWidth));
				_taskbarRight = _displayAreaProvider.PixelLeft + _displayAreaProvider.PixelWidth;
			}
		}

		private void MouseHookOnMouseUp(object sender, LowLevelMouseEventArgs args)
		{
			// The hook reports the release point in pixels, and it is converted to DIU for the
			// event args.
			_triggered.Raise(this, new TriggeredEventArgs(new PixelPoint(args.Point).ToDiuPoint()));
		}

		private bool IsPointOverTaskbar(Point point)
		{
			return point.X >= _taskbarLeft
			       && point.X <= _taskbarRight;
		}

		private void DisplayAreaChangedHandler(object sender, DisplayAreaChangedEventArgs e)
		{
			UpdateTaskbarPositionCache();
		}

		private void TaskbarWidthChangedHandler(object sender, SettingsChangedEventArgs<int> e)
		{
			UpdateTaskbarPositionCache();
		}

		private void TaskbarDockSideChangedHandler(object sender, SettingsChangedEventArgs<TaskbarDockSide> e)
		{
			UpdateTaskbarPositionCache();
		}

		#endregion
	}
}
