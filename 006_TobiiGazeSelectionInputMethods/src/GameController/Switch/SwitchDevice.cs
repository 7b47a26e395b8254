/*
 * Reads button presses from a DirectInput joystick on its own background thread and forwards them
 * as ButtonDown and ButtonUp events by button index. The constructor ties the device to an
 * AutoResetEvent that DirectInput signals when input changes, sizes a pressed-state array from the
 * device's button count, and starts the thread. The thread waits on that event, reads the current
 * state and reports only the changes against the array. Dispose sets the exit flag, wakes the
 * thread and waits briefly before releasing the event and the device.
 */
using System;
using System.Threading;
using Microsoft.DirectX.DirectInput;
using ZalreRia.SharedComponents.Logging;

namespace Tobii.GazeSelection.InputMethods.GameController.Switch
{
    /// <summary>
    /// Handling joystick events by polling for state.
    /// </summary>
    public class SwitchDevice : InputDevice
    {
        private readonly Device _joystickDevice;
        
        private readonly AutoResetEvent _deviceEvent;

        private readonly Thread _deviceThread;

        private readonly ReaderWriterLock _exitLock;

        /// <summary>
        /// Last reported pressed state per button index, which turns repeated state reads into
        /// single down and up edges.
        /// </summary>
        private readonly bool[] _buttonDown;

        private bool _exitPending;

        public SwitchDevice()
            : this(new InputDeviceInfo("SwitchDevice"))
        {
        }

        public SwitchDevice(InputDeviceInfo deviceInfo)
            : base(deviceInfo)
        {
            _deviceEvent = new AutoResetEvent(false);
            _exitLock = new ReaderWriterLock();
            _joystickDevice = new Device(DeviceInfo.InstanceGuid);
            _joystickDevice.SetDataFormat(DeviceDataFormat.Joystick);
            _joystickDevice.SetEventNotification(_deviceEvent);
            _joystickDevice.Acquire();

            DeviceInfo.NumberOfButtons = _joystickDevice.Caps.NumberButtons;
            _buttonDown = new bool[DeviceInfo.NumberOfButtons];

            _deviceThread = new Thread(DeviceThread)
                               {
                                   Name = "SwitchThread" + DeviceInfo.DeviceName,
                                   IsBackground = true
                               };
            _deviceThread.SetApartmentState(ApartmentState.STA);
            _deviceThread.Start();

            _joystickDevice.Acquire();
            _joystickDevice.Poll();
        }

        /// <summary>
        /// True if Dispose is pending, thread safe.
        /// </summary>
        private bool ExitPending
        {
            get
            {
                try
                {
                    // A timeout of -1 waits without limit; the lock guards the flag that Dispose
                    // writes and the device thread reads.
                    _exitLock.AcquireReaderLock(-1);
                    return _exitPending;
                }
                finally
                {
                    _exitLock.ReleaseReaderLock();
                }
            }
            set
            {
                try
                {
                    _exitLock.AcquireWriterLock(-1);
                    _exitPending = value;
                }
                finally
                {
                    _exitLock.ReleaseWriterLock();
                }
            }
        }

        /// <summary>
        /// The dispose pattern.
        /// </summary>
        /// <param name="disposing">True if managed resources should be disposed, otherwise only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (!IsDisposed && disposing)
            {
                try
                {
                    if (_deviceEvent != null)
                    {
                        ExitPending = true;
                        // Setting the event wakes the thread from WaitOne so it sees ExitPending
                        // and leaves the loop; Join then waits at most 1000 ms.
                        _deviceEvent.Set();
                        _deviceThread.Join(1000);
                        // If the thread is still running when the event is closed, its next
                        // WaitOne throws ObjectDisposedException, which ends the loop.
                        _deviceEvent.Close();
                    }

                    // Clean up (release) the DirectInput device and our event handle.
                    if (_joystickDevice != null)
                    {
                        _joystickDevice.Unacquire();
                        _joystickDevice.Dispose();
                    }
                }
                catch (Exception)
                {
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Thread handle reading of switch state.
        /// </summary>
        private void DeviceThread()
        {
            while (true)
            {
                try
                {
                    _deviceEvent.WaitOne(-1, false);

                    if (ExitPending || IsDisposed)
                    {
                        break;
                    }

                    // While disabled, a signal is consumed without reading state, so _buttonDown
                    // keeps its old values and a change made meanwhile is reported at the first
                    // read after re-enabling.
                    if (Enabled)
                    {
                        JoystickState state = _joystickDevice.CurrentJoystickState;
                        var buttons = state.GetButtons();

                        // Math.Min keeps the index inside both the reported array and _buttonDown,
                        // whose length is NumberOfButtons.
                        for (int i = 0; i < Math.Min(DeviceInfo.NumberOfButtons, buttons.Length); i++)
                        {
                            // DirectInput marks a pressed button by the high bit of its byte:
                            // buttons[2] reading 0x80 while _buttonDown[2] is false sends
                            // ButtonDown for index 2, a later 0x00 sends ButtonUp for index 2, and
                            // repeated 0x80 sends nothing.
                            bool buttonIsDown = (buttons[i] & 0x80) == 0x80;
                            if (buttonIsDown && !_buttonDown[i])
                            {
                                ForwardInput(InputDeviceEvent.ButtonDown, i);
                                _buttonDown[i] = true;
                            }
                            else if (!buttonIsDown && _buttonDown[i])
                            {
                                ForwardInput(InputDeviceEvent.ButtonUp, i);
                                _buttonDown[i] = false;
                            }
                        }
                    }
                }
                catch (ObjectDisposedException exception)
                {
                    Log.Error("Error in switch device thread, object disposed", exception);
                    break;
                }
                catch (InputLostException exception)
                {
                    // Input loss and any other error turn Enabled off while the loop keeps
                    // waiting, so later signals are ignored until Enabled is set again.
                    Log.Warn("Error in switch device thread, input lost", exception);
                    Enabled = false;
                }
                catch (Exception exception)
                {
                    Log.Warn("Error in switch device thread", exception);
                    Enabled = false;
                }
            }
        }
    }
}
