using System.ComponentModel.Composition;
using System.Windows.Input;
using System.Windows.Threading;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.Feedback;
using Tobii.GazeSelection.Common.Triggers;
using Tobii.GazeSelection.InputMethods.GameController.Switch;
using Tobii.GazeSelection.Common.LowLevelHooks;
using Tobii.GazeSelection.Common.Selection;
using Tobii.GazeSelection.Common.Settings;
using Tobii.GazeSelection.StateMachine;
using ZalreRia.SharedComponents.DisplayAreaHandling;

namespace Tobii.GazeSelection.InputMethods.Triggers
{
	/// <summary>
	/// Exports triggers based on point processing in different combinations:
	/// 
	/// - Key trigger - image/video instant activation; key press allows user to perform activation in selected point
	/// - Switch trigger - image/video pause activation; switch press pauses image/video, meaning user now can adjust the point under switch trigger
	/// - EyeMobilePlus and I-Series switch trigger - image/video pause activation; I-Series and EyeMobile Plus System use its original shipped switch,
	///   handled as a keyboard button, the keyboard button press is according to the mechanical button only, and isn't dependent on any additional hardware
	///   besides of the EyeMobilePlus/I-Series System, note that EyeMobilePlus and I-Series can also be used with a third party hid switch
	/// </summary>
	public class PointTriggerExports
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="PointTriggerExports"/> class.
		/// </summary>
		/// <param name="coordinateProvider">coordinate provider</param>
		/// <param name="settingsStore">settings store</param>
		/// <param name="keyboardSwitchKey">keyboard switch key</param>
		/// <param name="keyboardSwitchKeyOne">keyboard switch key one</param>
		/// <param name="keyboardSwitchKeyTwo">keyboard switch key two</param>
		/// <param name="eyeTrackedScreenProvider">eye tracked screen provider</param>
		/// <param name="switchInput">switch which to use, a .NET componenet which abstracts switch handling in different ways</param>
		/// <param name="activationFeedbackProvider">point activation feedback provider</param>
		/// <param name="lowLevelHooksWrapper">hooks for handling low level input events</param>
		/// <param name="dispatcher">dispatcher</param>
		[ImportingConstructor]
		public PointTriggerExports(
			ICoordinateProvider coordinateProvider,
			ISettingsStore settingsStore,
			ILowLevelHooksWrapper lowLevelHooksWrapper,
			IEyeTrackedScreenProvider eyeTrackedScreenProvider,
			IActivationFeedbackProvider activationFeedbackProvider,
			[Import("KeyboardSwitchKey")]Key keyboardSwitchKey,
			[Import("KeyboardSwitchKeyEyeMobilePlusAndISeriesOne")] Key keyboardSwitchKeyOne,
			[Import("KeyboardSwitchKeyEyeMobilePlusAndISeriesTwo")] Key keyboardSwitchKeyTwo,
			[Import("SwitchInput")]SwitchInput switchInput,
			Dispatcher dispatcher)
		{
			// The plain keyboard key triggers exist only when the setting is on at construction;
			// otherwise both key properties stay null.
			if (settingsStore.GetValueOrDefault(GazeSelectionSettings.KeyboardSwitchTriggerEnabled))
			{
				var point = new LowLevelKeyboardKeyTrigger(lowLevelHooksWrapper, keyboardSwitchKey, activationFeedbackProvider);
				// The buffering and moving-cursor variants wrap the same inner trigger, so they
				// share its key hook and feedback provider.
				PointKeyTrigger = new BufferingTriggerDecorator(coordinateProvider, settingsStore, point);
				CursorFeedbackPointKeyTrigger = new MovingCursorTriggerDecorator(eyeTrackedScreenProvider, activationFeedbackProvider, coordinateProvider, point, lowLevelHooksWrapper, dispatcher);
			}

			// Switch triggers are always created, regardless of settings.
			var pointSwitch = new SwitchTrigger(switchInput, activationFeedbackProvider);
			PointSwitchTrigger = new BufferingTriggerDecorator(coordinateProvider, settingsStore, pointSwitch);
			CursorFeedbackPointSwitchTrigger = new MovingCursorTriggerDecorator(eyeTrackedScreenProvider, activationFeedbackProvider, coordinateProvider, pointSwitch, lowLevelHooksWrapper, dispatcher);

			// Either of the two built-in keys fires the composite; these key triggers are created
			// with false as their extra argument, unlike the plain key trigger.
			var pointEyeMobilePlusAndISeriesSwitch = new CompositeTrigger(new ITrigger[] {
				new LowLevelKeyboardKeyTrigger(lowLevelHooksWrapper, keyboardSwitchKeyOne, false, activationFeedbackProvider), 
				new LowLevelKeyboardKeyTrigger(lowLevelHooksWrapper, keyboardSwitchKeyTwo, false, activationFeedbackProvider) });
			PointEyeMobilePlusAndISeriesSwitchTrigger = new BufferingTriggerDecorator(coordinateProvider, settingsStore, pointEyeMobilePlusAndISeriesSwitch);
			CursorFeedbackPointEyeMobilePlusAndISeriesSwitchTrigger = new MovingCursorTriggerDecorator(eyeTrackedScreenProvider, activationFeedbackProvider, coordinateProvider, pointEyeMobilePlusAndISeriesSwitch, lowLevelHooksWrapper, dispatcher);
		}

		/// <summary>
		/// Gets the point keyboard key trigger without visual cursor feedback
		/// </summary>
		[Export(typeof(ITrigger))]
		[ExportMetadata("Id", "PointKeyTrigger")]
		public ITrigger PointKeyTrigger { get; private set; }

		/// <summary>
		/// Gets the point switch trigger without visual cursor feedback
		/// </summary>
		[Export(typeof(ITrigger))]
		[ExportMetadata("Id", "PointSwitchTrigger")]
		public ITrigger PointSwitchTrigger { get; private set; }

		/// <summary>
		/// Gets the point EyeMobilePlus and I-series switch trigger without visual cursor feedback
		/// </summary>
		[Export(typeof(ITrigger))]
		[ExportMetadata("Id", "PointEyeMobilePlusAndISeriesSwitchTrigger")]
		public ITrigger PointEyeMobilePlusAndISeriesSwitchTrigger { get; private set; }

		/// <summary>
		/// Gets the point keyboard key trigger with visual cursor feedback
		/// </summary>
		[Export(typeof(ITrigger))]
		[ExportMetadata("Id", "CursorFeedbackPointKeyTrigger")]
		public ITrigger CursorFeedbackPointKeyTrigger { get; private set; }

		/// <summary>
		/// Gets the point switch trigger with visual cursor feedback
		/// </summary>
		[Export(typeof(ITrigger))]
		[ExportMetadata("Id", "CursorFeedbackPointSwitchTrigger")]
		public ITrigger CursorFeedbackPointSwitchTrigger { get; private set; }

		/// <summary>
		/// Gets the point EyeMobilePlus and I-series switch trigger with visual cursor feedback
		/// </summary>
		[Export(typeof(ITrigger))]
		[ExportMetadata("Id", "CursorFeedbackPointEyeMobilePlusAndISeriesSwitchTrigger")]
		public ITrigger CursorFeedbackPointEyeMobilePlusAndISeriesSwitchTrigger { get; private set; }
	}
}
