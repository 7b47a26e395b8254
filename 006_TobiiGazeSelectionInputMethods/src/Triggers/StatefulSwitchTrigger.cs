/*
 * Three shared exports configure the same StatefulSwitchTriggerBase, and each differs only in
 * where the switch signal comes from: an imported SwitchInput, a pair of keyboard keys, or a
 * single keyboard key. Each constructor reads two timing settings once, at construction. The
 * automatic-activation window becomes a TimeSpan, and the zoom-strategy-change interval goes into
 * a new OnetimeTimer owned by that instance. The settings store is not passed to the base, so
 * later changes to these two settings do not reach an instance that has already been built. The
 * manual triggers and the short timer trigger are resolved from the container by contract name.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows.Input;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.LowLevelHooks;
using Tobii.GazeSelection.Common.Settings;
using Tobii.GazeSelection.InputMethods.GameController.Switch;
using Tobii.GazeSelection.StateMachine;
using ZalreRia.SharedComponents.Utilities;
using Tobii.GazeSelection.Common.Triggers;

namespace Tobii.GazeSelection.InputMethods.Triggers
{
	/// <summary>
	/// StatefulSwitchTrigger implementation that handles single switch user configuration with automatic trigger
	/// state selection based on time interval policy. Interaction methods include physical switch, keyboard switch and eyeMobile+ and I-Series switch.
	/// </summary>
	[Export(typeof(ITrigger))]
	[PartCreationPolicy(CreationPolicy.Shared)]
	[ExportMetadata("Id", "StandardStatefulSwitchTrigger")]
	public class StandardStatefulSwitchTrigger : StatefulSwitchTriggerBase
	{
		/// <summary>
		/// The switch source is the imported "SwitchInput" part, passed to the base unchanged. Both
		/// timing values are in milliseconds in the settings store.
		/// </summary>
		[ImportingConstructor]
		public StandardStatefulSwitchTrigger(
			IDateTimeProvider dateTimeProvider,
			ISettingsStore settingsStore,
			[Import("SwitchInput")] SwitchInput switchInput,
			[Import("ChangeStrategyTrigger")] ManualTrigger changeStrategyTrigger,
			[Import("ShortTimerTrigger")] ITrigger timerTrigger,
			[Import("SelectionStartedTrigger")] ManualTrigger zoomStartedTrigger,
			[Import("ResetTrigger")]ManualTrigger resetTrigger)
			: base(switchInput, dateTimeProvider, TimeSpan.FromMilliseconds(settingsStore.GetValueOrDefault(GazeSelectionSettings.MaximumMillisecondsForAutomaticSwitchActivation)), 
					changeStrategyTrigger, 
					new OnetimeTimer { IntervalInMilliseconds = settingsStore.GetValueOrDefault(GazeSelectionSettings.MaximumMillisecondsForZoomStrategyChange) }, 
					timerTrigger, zoomStartedTrigger, resetTrigger)
		{
		}
	}

	/// <summary>
	/// Same timing and triggers as the standard variant. Instead of importing a switch input, it
	/// builds its own EyeMobilePlusAndISeriesSwitchInput from the hooks wrapper and the two
	/// imported keys.
	/// </summary>
	[Export(typeof(ITrigger))]
	[PartCreationPolicy(CreationPolicy.Shared)]
	[ExportMetadata("Id", "StandardStatefulEyeMobilePlusAndISeriesSwitchTrigger")]
	public class StandardStatefulEyeMobilePlusAndISeriesSwitchTrigger : StatefulSwitchTriggerBase
	{
		/// <summary>
		/// The parameter order differs from the other variants. The container matches imports by
		/// type and contract name, not by position.
		/// </summary>
		[ImportingConstructor]
		public StandardStatefulEyeMobilePlusAndISeriesSwitchTrigger(
			IDateTimeProvider dateTimeProvider,
			ISettingsStore settingsStore,
			[Import("ChangeStrategyTrigger")] ManualTrigger changeStrategyTrigger,
			[Import("ShortTimerTrigger")] ITrigger timerTrigger,
			ILowLevelHooksWrapper lowLevelHooksWrapper,
			[Import("SelectionStartedTrigger")] ManualTrigger zoomStartedTrigger,
			[Import("ResetTrigger")] ManualTrigger resetTrigger,
			[Import("KeyboardSwitchKeyEyeMobilePlusAndISeriesOne")] Key keyboardSwitchKeyOne,
			[Import("KeyboardSwitchKeyEyeMobilePlusAndISeriesTwo")] Key keyboardSwitchKeyTwo)
			: base(new EyeMobilePlusAndISeriesSwitchInput(lowLevelHooksWrapper, keyboardSwitchKeyOne, keyboardSwitchKeyTwo),
					dateTimeProvider, TimeSpan.FromMilliseconds(settingsStore.GetValueOrDefault(GazeSelectionSettings.MaximumMillisecondsForAutomaticSwitchActivation)),
					changeStrategyTrigger,
					new OnetimeTimer { IntervalInMilliseconds = settingsStore.GetValueOrDefault(GazeSelectionSettings.MaximumMillisecondsForZoomStrategyChange) },
					timerTrigger, zoomStartedTrigger, resetTrigger)
		{
		}
	}

	/// <summary>
	/// StatefulSwitchTrigger implementation that handles single switch user configuration with automatic trigger
	/// state selection based on time interval policy.
	/// </summary>
	[Export(typeof(ITrigger))]
	[PartCreationPolicy(CreationPolicy.Shared)]
	[ExportMetadata("Id", "StandardStatefulSwitchKeyboardTrigger")]
	public class StandardStatefulSwitchKeyboardTrigger : StatefulSwitchTriggerBase
	{
		/// <summary>
		/// Wraps the single imported key in a new KeyboardInput. Each instance therefore creates
		/// its own keyboard input over the shared hooks wrapper, and the rest of the configuration
		/// matches the other two variants.
		/// </summary>
		[ImportingConstructor]
		public StandardStatefulSwitchKeyboardTrigger(
			IDateTimeProvider dateTimeProvider,
			ISettingsStore settingsStore,
			[Import("ChangeStrategyTrigger")] ManualTrigger changeStrategyTrigger,
			[Import("ShortTimerTrigger")] ITrigger timerTrigger,
			ILowLevelHooksWrapper lowLevelHooksWrapper,
			[Import("SelectionStartedTrigger")] ManualTrigger zoomStartedTrigger,
			[Import("ResetTrigger")] ManualTrigger resetTrigger,
			[Import("KeyboardSwitchKey")] Key keyboardSwitchKey)
			: base(new KeyboardInput(lowLevelHooksWrapper, keyboardSwitchKey), dateTimeProvider, TimeSpan.FromMilliseconds(settingsStore.GetValueOrDefault(GazeSelectionSettings.MaximumMillisecondsForAutomaticSwitchActivation)), 
					changeStrategyTrigger, new OnetimeTimer { IntervalInMilliseconds = settingsStore.GetValueOrDefault(GazeSelectionSettings.MaximumMillisecondsForZoomStrategyChange) }, 
					timerTrigger, zoomStartedTrigger, resetTrigger)
		{
		}
	}
}
