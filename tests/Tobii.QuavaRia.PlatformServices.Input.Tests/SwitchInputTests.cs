namespace Tobii.QuavaRia.PlatformServices.Input.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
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
