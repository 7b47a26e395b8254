using System;
using System.Threading;
using global::Microsoft.DirectX.DirectInput;

namespace Tobii.QuavaRia.PlatformServices.Input
{
    /// <summary>
    /// Provides access to the buttons of a DirectInput game controller (a switch). A thread of its
    /// own waits for DirectInput's notification of a state change and forwards each button that went
    /// down or up.
    /// </summary>
    public sealed class GameControllerDevice : InputDevice
    {
        /// <summary>
        /// Contains the DirectInput device, opened by the instance guid of the device info.
        /// </summary>
        private readonly Device _joystickDevice;

        /// <summary>
        /// Set by DirectInput when the device state changes, and by Dispose to end the thread.
        /// </summary>
        private readonly AutoResetEvent _deviceEvent;

        /// <summary>
        /// Contains the thread reading the device.
        /// </summary>
        private readonly Thread _deviceThread;

        /// <summary>
        /// Contains the last read state of every button.
        /// </summary>
        private readonly bool[] _buttonDown;

        /// <summary>
        /// Set when the thread is to end.
        /// </summary>
        private volatile bool _exitPending;

        /// <summary>
        /// Initializes a new instance of the <see cref="GameControllerDevice"/> class.
        /// </summary>
        /// <param name="deviceInfo">Device information; its instance guid names the controller.</param>
        public GameControllerDevice(InputDeviceInfo deviceInfo)
            : base(deviceInfo)
        {
            this._deviceEvent = new AutoResetEvent(false);
            this._joystickDevice = new Device(deviceInfo.InstanceGuid);
            this._joystickDevice.SetDataFormat(DeviceDataFormat.Joystick);

            // The notification must be set before the device is acquired.
            this._joystickDevice.SetEventNotification(this._deviceEvent);
            this._joystickDevice.Acquire();

            deviceInfo.NumberOfButtons = this._joystickDevice.Caps.NumberButtons;
            this._buttonDown = new bool[deviceInfo.NumberOfButtons];

            this._deviceThread = new Thread(this.DeviceThread)
            {
                Name = "GameControllerThread" + deviceInfo.DeviceName,
                IsBackground = true
            };
            this._deviceThread.Start();
        }

        /// <summary>
        /// Releases the resources associated with this object.
        /// </summary>
        /// <param name="disposing">Boolean representing if we are currently in a disposing state or not.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && !this.IsDisposed)
            {
                this._exitPending = true;
                this._deviceEvent.Set();
                this._deviceThread.Join(1000);
                this._joystickDevice.Unacquire();
                this._joystickDevice.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Waits for state changes and forwards the buttons that changed.
        /// </summary>
        private void DeviceThread()
        {
            while (true)
            {
                this._deviceEvent.WaitOne();
                if (this._exitPending || this.IsDisposed)
                {
                    break;
                }

                try
                {
                    if (!this.Enabled)
                    {
                        continue;
                    }

                    this._joystickDevice.Poll();
                    byte[] buttons = this._joystickDevice.CurrentJoystickState.GetButtons();
                    DateTime now = DateTime.UtcNow;
                    for (int i = 0; i < Math.Min(this._buttonDown.Length, buttons.Length); i++)
                    {
                        // DirectInput marks a pressed button with the high bit.
                        bool down = (buttons[i] & 0x80) == 0x80;
                        if (down == this._buttonDown[i])
                        {
                            continue;
                        }

                        this._buttonDown[i] = down;
                        this.LastActivityTime = now;
                        this.LastSignificantActivityTime = now;
                        this.ForwardInput(down ? InputDeviceEvent.ButtonDown : InputDeviceEvent.ButtonUp, i, 0, -1, -1, GetEventTimeStamp(now));
                    }
                }
                catch (ObjectDisposedException)
                {
                    break;
                }
                catch (InputLostException)
                {
                    // The controller was unplugged: input stays off until the device is enabled again.
                    this.Enabled = false;
                }
            }
        }
    }
}
