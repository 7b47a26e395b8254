namespace Tobii.GazeSelection.Tasks.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Input;
    using Tobii.GazeSelection.Common.Triggers;
    using Tobii.GazeSelection.Core;
    using Tobii.GazeSelection.InputMethods.Tests;
    using Tobii.GazeSelection.Keyboard.Model;
    using Tobii.GazeSelection.Keyboard.Tests;
    using Tobii.GazeSelection.Keyboard.ViewModels;
    using Tobii.GazeSelection.StateMachine;
    using Xunit;
    using ZalreRia.SharedComponents.Utilities;

    public class GazeKeyboardTests
    {
        /// <summary>
        /// The keyboard view model needs PresentationCore for its page previews.
        /// </summary>
        [WpfFact]
        public void KeyOfTheKeyboardPageLookedAtIsTypedWhenTheSwitchIsPressed()
        {
            var workflows = new TaskWorkflows(new Dictionary<string, Func<Kernel, IPartialWorkflow>>());
            var kernel = workflows.Kernel;
            var emulator = new RecordingKeyboardEmulator();
            var model = new KeyboardModel(kernel.LowLevelHooksWrapper, emulator, kernel.DisplayAreaProvider, null, kernel.LocalizedResources,
                kernel.KeyboardSwitchKey, kernel.KeyboardSwitchKeyEyeMobilePlusAndISeriesOne, kernel.KeyboardSwitchKeyEyeMobilePlusAndISeriesTwo);
            // Built as the gaze keyboard builds it: the layout of the set language (here the
            // built-in one), its keys activated by the kernel's switch trigger.
            var keyboard = new KeyboardProvider(kernel.SettingsStore, kernel.TriggerLocator.Locate(TriggerType.SwitchTrigger), new CurrentWordViewModel(),
                kernel.CoordinateProvider, null, kernel.DisplayAreaProvider).CurrentLanguage;
            keyboard.AttachKeyboardModel(model);

            // As the page view's key binds it: gaze entering the key, then the switch.
            var key = keyboard.CurrentPage.Keys.Single(k => k.ToString() == "Q");
            key.EnterCommand.Execute(null);
            Assert.Empty(emulator.Sent);
            workflows.Keyboard.Press(Key.F12, KeyMessage.KeyDown);
            workflows.Keyboard.Press(Key.F12, KeyMessage.KeyUp);

            Assert.Equal(key.CharacterKey.GetKeyPressSequence(), emulator.Sent);
        }
    }
}
