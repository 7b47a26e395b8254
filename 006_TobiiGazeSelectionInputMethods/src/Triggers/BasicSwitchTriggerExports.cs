/*
 * Creates six activation triggers from a keyboard key, a switch device and a pair of keys, and
 * exports each to MEF as an ITrigger with its own Id. Each input has a press form and a release
 * form. The release key triggers pass KeyMessage.KeyUp, and the switch uses SwitchReleaseTrigger.
 * Every key trigger listens through the same low-level hooks wrapper, and every key and switch
 * trigger gets the same activation feedback provider. The keys and the switch input are imported
 * by contract name, so each name needs a matching export.
 */
using System.ComponentModel.Composition;
using System.Windows.Input;
using Tobii.GazeSelection.Common.Feedback;
using Tobii.GazeSelection.Common.LowLevelHooks;
using Tobii.GazeSelection.Common.Triggers;
using Tobii.GazeSelection.InputMethods.GameController.Switch;
using Tobii.GazeSelection.StateMachine;
using ZalreRia.SharedComponents.Utilities;

namespace Tobii.GazeSelection.InputMethods.Triggers
{
    public class BasicSwitchTriggerExports
    {
        [ImportingConstructor]
        public BasicSwitchTriggerExports(ILowLevelHooksWrapper lowLevelHooksWrapper, IActivationFeedbackProvider activationFeedbackProvider, [Import("KeyboardSwitchKey")] Key keyboardSwitchKey, [Import("KeyboardSwitchKeyEyeMobilePlusAndISeriesOne")] Key keyboardSwitchKeyOne, [Import("KeyboardSwitchKeyEyeMobilePlusAndISeriesTwo")] Key keyboardSwitchKeyTwo, [Import("SwitchInput")] SwitchInput switchInput)
        {
            // Uses the overload with no flag and no key message, so it takes whatever defaults
            // that class applies.
            BasicKeyTrigger = new LowLevelKeyboardKeyTrigger(lowLevelHooksWrapper, keyboardSwitchKey, activationFeedbackProvider);
            BasicSwitchTrigger = new SwitchTrigger(switchInput, activationFeedbackProvider);
            // Combines two key triggers, one per imported key, into a single composite; each inner
            // trigger passes false where the single-key release trigger passes true.
            BasicEyeMobilePlusAndISeriesSwitchTrigger = new CompositeTrigger(new LowLevelKeyboardKeyTrigger(lowLevelHooksWrapper, keyboardSwitchKeyOne, false, activationFeedbackProvider), new LowLevelKeyboardKeyTrigger(lowLevelHooksWrapper, keyboardSwitchKeyTwo, false, activationFeedbackProvider));
            // Release triggers pass KeyMessage.KeyUp, so they react to the key being let go
            // rather than pressed.
            BasicKeyReleaseTrigger = new LowLevelKeyboardKeyTrigger(lowLevelHooksWrapper, keyboardSwitchKey, true, KeyMessage.KeyUp, activationFeedbackProvider);
            BasicSwitchReleaseTrigger = new SwitchReleaseTrigger(switchInput, activationFeedbackProvider);
            // Same pair of keys as the press composite, with each inner trigger reacting to KeyUp.
            BasicEyeMobilePlusAndISeriesSwitchReleaseTrigger = new CompositeTrigger(new LowLevelKeyboardKeyTrigger(lowLevelHooksWrapper, keyboardSwitchKeyOne, false, KeyMessage.KeyUp, activationFeedbackProvider), new LowLevelKeyboardKeyTrigger(lowLevelHooksWrapper, keyboardSwitchKeyTwo, false, KeyMessage.KeyUp, activationFeedbackProvider));
        }
        
        [Export(typeof(ITrigger))]
        [ExportMetadata("Id", "BasicKeyTrigger")] 
        public ITrigger BasicKeyTrigger { get; private set; } 

        [Export(typeof(ITrigger))]
        [ExportMetadata("Id", "BasicSwitchTrigger")] 
        public ITrigger BasicSwitchTrigger { get; private set; } 

        [Export(typeof(ITrigger))]
        [ExportMetadata("Id", "BasicEyeMobilePlusAndISeriesSwitchTrigger")] 
        public ITrigger BasicEyeMobilePlusAndISeriesSwitchTrigger { get; private set; } 

        [Export(typeof(ITrigger))]
        [ExportMetadata("Id", "BasicKeyReleaseTrigger")] 
        public ITrigger BasicKeyReleaseTrigger { get; private set; } 

        [Export(typeof(ITrigger))]
        [ExportMetadata("Id", "BasicSwitchReleaseTrigger")] 
        public ITrigger BasicSwitchReleaseTrigger { get; private set; } 

        [Export(typeof(ITrigger))]
        [ExportMetadata("Id", "BasicEyeMobilePlusAndISeriesSwitchReleaseTrigger")] 
        public ITrigger BasicEyeMobilePlusAndISeriesSwitchReleaseTrigger { get; private set; } 
    }
}
