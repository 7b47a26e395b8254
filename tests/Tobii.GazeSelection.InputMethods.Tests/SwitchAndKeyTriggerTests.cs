namespace Tobii.GazeSelection.InputMethods.Tests
{
    using System;
    using System.Threading;
    using System.Windows.Input;
    using Microsoft.DirectX.DirectInput;
    using Tobii.GazeSelection.Common;
    using Tobii.GazeSelection.Common.Feedback;
    using Tobii.GazeSelection.Common.LowLevelHooks;
    using Tobii.GazeSelection.Common.Triggers;
    using Tobii.GazeSelection.InputMethods.GameController;
    using Tobii.GazeSelection.InputMethods.GameController.Switch;
    using Tobii.GazeSelection.InputMethods.Triggers;
    using Xunit;
    using ZalreRia.SharedComponents.Utilities;

    public class SwitchAndKeyTriggerTests
    {
        private readonly KeyboardHookDouble _keyboard = new KeyboardHookDouble();
        private readonly ILowLevelHooksWrapper _hooks;

        public SwitchAndKeyTriggerTests()
        {
            // Switch events are then handed on through the thread pool, as on any thread without
            // a dispatcher.
            SynchronizationContext.SetSynchronizationContext(null);
            _hooks = new TecSuiteHooksWrapper(null, _keyboard, null, null);
        }

        [Fact]
        public void SwitchTriggerFiresWhenTheGameControllerSwitchIsPressedAndNotWhenReleased()
        {
            var instance = new DeviceInstance { InstanceGuid = Guid.NewGuid(), ProductGuid = Guid.NewGuid(), ProductName = "Switch interface", DeviceClass = DeviceClass.GameControl };
            var device = Manager.Attach(instance, 4);
            try
            {
                var switchInput = new SwitchInput(new GameController.InputManager());
                var trigger = new SwitchTrigger(switchInput, new EmptyActivationFeedbackProvider());
                var fired = new SemaphoreSlim(0);
                trigger.Triggered += (sender, e) => fired.Release();

                device.SetButton(0, true);
                Assert.True(fired.Wait(5000));
                device.SetButton(0, false);
                Assert.False(fired.Wait(500));

                trigger.Dispose();
                device.SetButton(1, true);
                Assert.False(fired.Wait(500));
                Assert.False(switchInput.Enabled);
            }
            finally
            {
                Manager.Detach(instance.InstanceGuid);
            }
        }

        [Fact]
        public void SwitchReleaseTriggerFiresOnceWhenTheSwitchIsLetGoAndNotWhenPressed()
        {
            var instance = new DeviceInstance { InstanceGuid = Guid.NewGuid(), ProductGuid = Guid.NewGuid(), ProductName = "Switch interface", DeviceClass = DeviceClass.GameControl };
            var device = Manager.Attach(instance, 4);
            try
            {
                var trigger = new SwitchReleaseTrigger(new SwitchInput(new GameController.InputManager()), new EmptyActivationFeedbackProvider());
                var fired = new SemaphoreSlim(0);
                trigger.Triggered += (sender, e) => fired.Release();

                device.SetButton(0, true);
                Assert.False(fired.Wait(500));
                device.SetButton(0, false);
                Assert.True(fired.Wait(5000));
                Assert.False(fired.Wait(500));
                trigger.Dispose();
            }
            finally
            {
                Manager.Detach(instance.InstanceGuid);
            }
        }

        [Fact]
        public void KeyTriggerFiresOnItsOwnKeyPressedByTheUser()
        {
            var trigger = new LowLevelKeyboardKeyTrigger(_hooks, Key.F12, new EmptyActivationFeedbackProvider());
            var count = 0;
            trigger.Triggered += (sender, e) => count++;

            _keyboard.Press(Key.F12, KeyMessage.KeyDown);
            Assert.Equal(1, count);

            _keyboard.Press(Key.F11, KeyMessage.KeyDown);
            _keyboard.Press(Key.F12, KeyMessage.KeyUp);
            _keyboard.Press(Key.F12, KeyMessage.KeyDown, injected: true);
            Assert.Equal(1, count);

            trigger.Dispose();
            Assert.Equal(0, _keyboard.Registrations);
        }

        [Fact]
        public void ReleaseKeyTriggerFiresWhenTheKeyIsLetGo()
        {
            var trigger = new LowLevelKeyboardKeyTrigger(_hooks, Key.F12, true, KeyMessage.KeyUp, new EmptyActivationFeedbackProvider());
            var count = 0;
            trigger.Triggered += (sender, e) => count++;

            _keyboard.Press(Key.F12, KeyMessage.KeyDown);
            Assert.Equal(0, count);
            _keyboard.Press(Key.F12, KeyMessage.KeyUp);
            Assert.Equal(1, count);
        }

        [Fact]
        public void StatefulKeyboardSwitchFiresAtReleaseAfterALongHoldOrAtTheTimerAfterAShortOne()
        {
            var timer = new ManualTrigger();
            var zoomStarted = new ManualTrigger();
            var trigger = new StandardStatefulSwitchKeyboardTrigger(new DateTimeProvider(), Common.Settings.SettingsStore.Instance,
                new ManualTrigger(), timer, _hooks, zoomStarted, new ManualTrigger(), Key.F12);
            var count = 0;
            trigger.Triggered += (sender, e) => count++;

            // Short press: the selection waits for the timer once zooming has started.
            _keyboard.Press(Key.F12, KeyMessage.KeyDown);
            zoomStarted.Trigger(null);
            _keyboard.Press(Key.F12, KeyMessage.KeyUp);
            Assert.Equal(0, count);
            timer.Trigger(null);
            Assert.Equal(1, count);

            // Held past the automatic activation time after zooming started: fires at release.
            _keyboard.Press(Key.F12, KeyMessage.KeyDown);
            zoomStarted.Trigger(null);
            Thread.Sleep(Common.Settings.SettingsStore.Instance.GetValueOrDefault(Common.Settings.GazeSelectionSettings.MaximumMillisecondsForAutomaticSwitchActivation) + 100);
            _keyboard.Press(Key.F12, KeyMessage.KeyUp);
            Assert.Equal(2, count);

            // Disposed while it waits for the timer: the tick fires nothing.
            _keyboard.Press(Key.F12, KeyMessage.KeyDown);
            zoomStarted.Trigger(null);
            _keyboard.Press(Key.F12, KeyMessage.KeyUp);
            trigger.Dispose();
            timer.Trigger(null);
            Assert.Equal(2, count);
        }
    }
}
