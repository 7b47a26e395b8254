namespace Tobii.QuavaRia.PlatformServices.Input.Tests
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Windows.Forms;
    using Microsoft.DirectX.DirectInput;
    using Xunit;

    /// <summary>
    /// A game controller switch, attached to DirectInput's stand-in, read through the input manager:
    /// its configuration decides which presses become clicks.
    /// </summary>
    public class SwitchInputTests : IDisposable
    {
        private readonly Guid _instanceGuid = Guid.NewGuid();
        private readonly AttachedDevice _controller;
        private readonly InputManager _inputManager;
        private readonly InputDeviceInfo _switch;
        private readonly List<InputDeviceEventArgs> _clicks = new List<InputDeviceEventArgs>();
        private readonly List<InputDeviceEventArgs> _rawInput = new List<InputDeviceEventArgs>();

        public SwitchInputTests()
        {
            _controller = Manager.Attach(
                new DeviceInstance { InstanceGuid = _instanceGuid, ProductGuid = Guid.NewGuid(), ProductName = "Test switch", DeviceClass = DeviceClass.GameControl },
                2);
            _inputManager = new InputManager(new GameControllerFactory());
            _inputManager.RefreshDevices();
            _switch = _inputManager.GetCachedDeviceInformation(InputDeviceType.Switch).Single(info => info.InstanceGuid == _instanceGuid);
            _inputManager.AddClickHandler(_switch, (s, e) => { lock (_clicks) _clicks.Add(e); });
            _inputManager.AddRawInputHandler(_switch, (s, e) => { lock (_rawInput) _rawInput.Add(e); });
        }

        public void Dispose()
        {
            Manager.Detach(_instanceGuid);
            _inputManager.GetDevice(_switch).Dispose();
        }

        [Fact]
        public void UnfilteredPressIsClickOfThatButton()
        {
            _inputManager.GetDeviceConfiguration(_switch).FilterOptions = InputDeviceFilterOptions.NoFilter;
            _inputManager.SetDeviceEnabled(_switch, true);

            Press(1);
            Release(1);

            Assert.Equal(2, _switch.NumberOfButtons);
            Assert.Equal(new[] { InputDeviceEvent.ButtonDown, InputDeviceEvent.ButtonUp }, _rawInput.Select(e => e.Trigger).ToArray());
            var click = Assert.Single(_clicks);
            Assert.Equal(InputDeviceEvent.ButtonClick, click.Trigger);
            Assert.Equal(1, click.ButtonValue);
            Assert.Same(_switch, click.DeviceInfo);
        }

        [Fact]
        public void DisabledDeviceForwardsNothing()
        {
            Press(0);

            Assert.Empty(_rawInput);
            Assert.Empty(_clicks);
        }

        [Fact]
        public void RepeatFilterDropsPressWithinRepeatDuration()
        {
            var config = _inputManager.GetDeviceConfiguration(_switch);
            config.FilterOptions = InputDeviceFilterOptions.FilterRepeatClicks;
            config.ClickRepeatDurationMs = 60000;
            _inputManager.SetDeviceEnabled(_switch, true);

            Press(0);
            Release(0);
            Press(0);

            Assert.Single(_clicks);
            Assert.Equal(2, _rawInput.Count);
        }

        [Fact]
        public void DurationFilterClicksOnlyWhenHeldLongEnough()
        {
            var config = _inputManager.GetDeviceConfiguration(_switch);
            config.FilterOptions = InputDeviceFilterOptions.FilterOnDuration;
            config.ClickPressDurationMs = 30000;
            _inputManager.SetDeviceEnabled(_switch, true);

            Press(0);
            Release(0);
            Assert.Empty(_clicks);

            config.ClickPressDurationMs = 50;
            Press(0);
            var deadline = DateTime.UtcNow.AddSeconds(5);
            while (_clicks.Count == 0 && DateTime.UtcNow < deadline)
            {
                Thread.Sleep(5);
            }

            Assert.Equal(0, Assert.Single(_clicks).ButtonValue);
        }

        [Fact]
        public void SupportedInputIsFoundWhateverItsConsumeFlag()
        {
            var config = _inputManager.GetDeviceConfiguration(_switch);
            config.AddSupportedInput(new InputClickInfo { KeyCode = 65, Modifiers = 4, TryConsumeClick = true });
            config.RemoveSupportedInput(new InputClickInfo { KeyCode = 65, Modifiers = 4 });

            Assert.Null(config.SupportedInputClickInfoFrom(65));
        }

        [Fact]
        public void KeyboardSwitchReleasedWhileItsPressDurationEndsLeavesTheUiThreadRunning()
        {
            var ui = new UiThread();
            KeyboardSwitchEmulatorDevice device = null;
            ui.Send(state => device = new KeyboardSwitchEmulatorDevice(new InputDeviceInfo("KeyboardSwitchEmulator", InputDeviceType.Switch),
                new[] { new KeyboardSwitchEmulatorMapping(Keys.F13, SwitchState.Active) }), null);
            device.DeviceConfig.FilterOptions = InputDeviceFilterOptions.FilterOnDuration;
            device.DeviceConfig.ClickPressDurationMs = 50;
            int clicks = 0;
            device.Click += (s, e) => clicks++;
            ui.SendWaiting.Reset();

            Key(device, 0x0100);
            ui.Post(state => ui.SendWaiting.Wait(5000), null); // the UI thread is busy as the duration ends
            Key(device, 0x0101);

            ui.SendWaiting.Wait(5000);
            Assert.True(ui.RunsWithin(TimeSpan.FromSeconds(5)));
            Assert.Equal(1, clicks);
        }

        private static void Key(KeyboardSwitchEmulatorDevice device, int message)
        {
            IntPtr hookStruct = Marshal.AllocHGlobal(32);
            Marshal.Copy(new byte[32], 0, hookStruct, 32);
            Marshal.WriteInt32(hookStruct, (int)Keys.F13);
            typeof(KeyboardSwitchEmulatorDevice).GetMethod("OnHookEvent", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(device, new object[] { message, hookStruct });
            Marshal.FreeHGlobal(hookStruct);
        }

        /// <summary>
        /// A UI thread: one thread running posted and sent work in order.
        /// </summary>
        private sealed class UiThread : SynchronizationContext
        {
            private readonly BlockingCollection<Action> _work = new BlockingCollection<Action>();
            private readonly Thread _thread;
            public readonly ManualResetEventSlim SendWaiting = new ManualResetEventSlim();

            public UiThread()
            {
                _thread = new Thread(() =>
                {
                    SetSynchronizationContext(this);
                    foreach (var work in _work.GetConsumingEnumerable()) work();
                }) { IsBackground = true };
                _thread.Start();
            }

            public override void Post(SendOrPostCallback d, object state)
            {
                _work.Add(() => d(state));
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                if (Thread.CurrentThread == _thread)
                {
                    d(state);
                    return;
                }

                var done = new ManualResetEventSlim();
                _work.Add(() => { d(state); done.Set(); });
                SendWaiting.Set();
                done.Wait();
            }

            public bool RunsWithin(TimeSpan timeout)
            {
                var done = new ManualResetEventSlim();
                _work.Add(done.Set);
                return done.Wait(timeout);
            }
        }

        /// <summary>
        /// Presses a button and waits until the device has read the change (a raw event, or a
        /// short while where a filter drops it).
        /// </summary>
        private void Press(int button)
        {
            Change(button, true);
        }

        private void Release(int button)
        {
            Change(button, false);
        }

        private void Change(int button, bool pressed)
        {
            int before = _rawInput.Count;
            _controller.SetButton(button, pressed);
            var deadline = DateTime.UtcNow.AddMilliseconds(300);
            while (_rawInput.Count == before && DateTime.UtcNow < deadline)
            {
                Thread.Sleep(5);
            }
        }

        private sealed class GameControllerFactory : IInputDeviceFactory
        {
            public InputDevice CreateDevice(InputDeviceInfo deviceInfo)
            {
                return deviceInfo.InstanceGuid != Guid.Empty ? new GameControllerDevice(deviceInfo) : null;
            }
        }
    }
}
