using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using ZalreRia.SharedComponents.Logging;

namespace Tobii.GazeSelection.Common.Keyboard
{
    /// <summary>
    /// Class that allows keyboard output emulation by sending key press, release or press and release events.
    /// </summary>
    [Export(typeof(IKeyboardEmulator))]
    public class KeyboardEmulator : IKeyboardEmulator
    {
        /// <summary>
        /// Static, so every emulator instance serialises its input; without it, concurrent
        /// sequences could interleave their down and up events.
        /// </summary>
        private static readonly object KeyPressLock = new object();

        private readonly INativeMethods _nativeMethods;

        /// <summary>
        /// Initializes a new instance of the <see cref="KeyboardEmulator"/> class.
        /// </summary>
        public KeyboardEmulator() : this(new NativeMethodsWrapper(), true)
        {
        }

        internal KeyboardEmulator(INativeMethods nativeMethods, bool asynchronousInput)
        {
            _nativeMethods = nativeMethods;
            this.AsynchronousInput = asynchronousInput;
        }

        /// <summary>
        /// Gets or sets whether input emulation occurs asynchronously.
        /// </summary>
        public bool AsynchronousInput { get; set; }

        /// <summary>
        /// Emulate key strokes.
        /// </summary>
        /// <param name="keys">Keys set that will be emulated.</param>
        public void Send(string keys)
        {
            var keyPresses = KeyPressFactory.ToKeyPressSequence(keys);
            Send(keyPresses);
        }

        /// <summary>
        /// Emulate key strokes.
        /// </summary>
        /// <param name="keys">Sequence of <see cref="KeyPress"/> to emulate.</param>
        public void Send(IEnumerable<KeyPress> keys)
        {
            // The null check runs inside the lock, so a null argument still takes the lock briefly
            // before throwing.
            lock (KeyPressLock)
            {
                if (keys == null)
                {
                    throw new ArgumentNullException("keys");
                }

                if (AsynchronousInput)
                {
                    // The outer lock is released before the task runs; the task takes the lock
                    // again to keep the whole sequence together. Keys is enumerated later, so
                    // changes made to it after Send returns can still show.
                    Task.Factory.StartNew(() =>
                    {
                        lock (KeyPressLock)
                        {
                            foreach (KeyPress keyPress in keys)
                            {
                                // A 1 ms gap between events gives the target window time to handle
                                // each one in order.
                                Thread.Sleep(1);
                                try
                                {
                                    // Send(KeyPress) re-enters the same lock on the same thread,
                                    // which Monitor allows.
                                    Send(keyPress);
                                }
                                catch (Win32Exception ex)
                                {
                                    Log.Warn(
                                        string.Format(CultureInfo.InvariantCulture, "Could not send key press: {0}",
                                            keyPress), ex);
                                }
                            }
                        }
                    });
                }
                else
                {
                    foreach (KeyPress keyPress in keys)
                    {
                        try
                        {
                            Send(keyPress);
                        }
                        catch (Win32Exception ex)
                        {
                            Log.Warn(
                                string.Format(CultureInfo.InvariantCulture, "Could not send key press: {0}", keyPress),
                                ex);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Emulate key strokes.
        /// </summary>
        /// <param name="key"><see cref="KeyPress"/> to emulate.</param>
        public void Send(KeyPress key)
        {
            lock (KeyPressLock)
            {
                if (key == null)
                {
                    throw new ArgumentNullException("key");
                }

                // A non-zero Unicode value selects KEYEVENTF_UNICODE; otherwise the scan code is
                // sent.
                if (key.Down)
                {
                    if (key.Unicode != 0)
                    {
                        UnicodePress(key.Unicode);
                    }
                    else
                    {
                        ScanCodePress(key.ScanCode);
                    }
                }

                // The pause between down and up applies only to combined presses in asynchronous
                // mode.
                if (key.Down && key.Up && AsynchronousInput)
                {
                    Thread.Sleep(1);
                }

                if (key.Up)
                {
                    if (key.Unicode != 0)
                    {
                        UnicodeRelease(key.Unicode);
                    }
                    else
                    {
                        ScanCodeRelease(key.ScanCode);
                    }
                }
            }
        }

        private void ScanCodePress(uint scanCode)
        {
            SendKey(scanCode, NativeMethods.KEYEVENTF_SCANCODE, true);
        }

        private void ScanCodeRelease(uint scanCode)
        {
            SendKey(scanCode, NativeMethods.KEYEVENTF_SCANCODE, false);
        }

        private void UnicodePress(uint unicode)
        {
            SendKey(unicode, NativeMethods.KEYEVENTF_UNICODE, true);
        }

        private void UnicodeRelease(uint unicode)
        {
            SendKey(unicode, NativeMethods.KEYEVENTF_UNICODE, false);
        }

        /// <summary>
        /// Sends one input per call so that a failure can be tied to a single event.
        /// </summary>
        private void SendKey(uint code, uint flag, bool press)
        {
            var inputData = new NativeMethods.KEYBOARD_INPUT[1];
            inputData[0] = new NativeMethods.KEYBOARD_INPUT {type = NativeMethods.INPUT_KEYBOARD, flags = flag};

            // check for extended-key flag
            if (((code & 0xFF00) == 0xE000))
            {
                inputData[0].flags |= NativeMethods.KEYEVENTF_EXTENDEDKEY;
            }

            if (press)
            {
                // Unicode presses send the full code unit; only scan codes are trimmed to their
                // low byte.
                inputData[0].scanCode = (flag == NativeMethods.KEYEVENTF_SCANCODE
                    ? (ushort) (code & 0xFF)
                    : (ushort) code);
            }
            else
            {
                // Release sends the code without the low-byte trim, so an extended scan code
                // carries its 0xE0 high byte on release.
                inputData[0].scanCode = (ushort) code;
                inputData[0].flags |= NativeMethods.KEYEVENTF_KEYUP;
            }

            int errorCode;
            uint result = _nativeMethods.SendInput(1, inputData, Marshal.SizeOf(inputData[0]), out errorCode);
            // A result of 0 is only logged; any other value besides 1 throws Win32Exception, which
            // Send(IEnumerable) catches and logs.
            if (result != 1)
            {
                var message = "Could not send key: " + code + ", result: " + result + ", error code: " + errorCode;
                if (result == 0)
                {
                    Log.Warn(message);
                }
                else
                {
                    throw new Win32Exception(message);
                }
            }
        }
    }
}
