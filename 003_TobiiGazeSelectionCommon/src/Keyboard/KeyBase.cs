using System;
using System.Globalization;

namespace Tobii.GazeSelection.Common.Keyboard
{
    /// <summary>
    /// Base class for all keyboard keys.
    /// </summary>
    public class KeyBase
    {
        /// <summary>
        /// The three KeyPress objects are created once and shared; every call to Press, Release or
        /// PressAndRelease returns the same instance.
        /// </summary>
        private readonly KeyPress _press;
        private readonly KeyPress _release;
        private readonly KeyPress _pressAndRelease;
        private bool _isPressed;

        internal KeyBase(uint scanCode)
        {
            this.ScanCode = scanCode;
            this._press = new KeyPress(scanCode, true);
            this._release = new KeyPress(scanCode, false);
            this._pressAndRelease = new KeyPress(scanCode);
        }

        /// <summary>
        /// Represents when IsPressed has changed.
        /// </summary>
        public event EventHandler<IsPressedChangedEventArgs> IsPressedChanged;

        /// <summary>
        /// Gets the <see cref="KeyBase"/> that represents no key.
        /// </summary>
        public static KeyBase NoKey
        {
            get
            {
                // A new instance on every access with scan code 0; IsPressed state is never shared
                // between callers.
                return new KeyBase(0);
            }
        }

        /// <summary>
        /// Gets or sets the value telling whether the key is pressed or not.
        /// </summary>
        public bool IsPressed 
        {
            get
            {
                return _isPressed;
            }

            set 
            {
                // The event fires on every assignment, even when the value is unchanged.
                _isPressed = value;
                OnIsPressedChanged();
            }
        }

        internal uint ScanCode { get; private set; }

        /// <summary>
        /// Creates <see cref="KeyPress"/> instance representing when the key has been pressed.
        /// </summary>
        /// <returns><see cref="KeyPress"/> representing when the key has been pressed.</returns>
        public KeyPress Press()
        {
            IsPressed = true;
            return _press;
        }

        /// <summary>
        /// Creates <see cref="KeyPress"/> instance representing when the key has been released.
        /// </summary>
        /// <returns><see cref="KeyPress"/> representing when the key has been released.</returns>
        public KeyPress Release()
        {
            IsPressed = false;
            return _release;
        }

        /// <summary>
        /// Return KeyPress that can simulate key pressed and then instantly release so effect of propagation 
        /// will be the same as if key was simple pressed and released (used for key that by convention can be kept pressed).
        /// </summary>
        /// <returns>KeyPress that can simulate pressed and then released key.</returns>
        public KeyPress PressAndRelease()
        {
            // Leaves IsPressed false because the returned press includes both down and up.
            IsPressed = false;
            return _pressAndRelease;
        }

        /// <summary>
        /// Toggles key based on current state (if is pressed it releases it, if it is released it presses it).
        /// </summary>
        public KeyPress Toggle()
        {
            // Depends on the IsPressed flag, not on the real key state, so a key pressed outside
            // this class is still pressed next time.
            return !IsPressed ? Press() : Release();
        }

        /// <summary>
        /// Throws NullReferenceException if key is null.
        /// </summary>
        public bool HasSameScanCode(KeyBase key)
        {
            return ScanCode == key.ScanCode;
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "ScanCode {0} ({1})", ScanCode, GetType().Name);
        }

        private void OnIsPressedChanged()
        {
            if (IsPressedChanged != null)
                IsPressedChanged(this, new IsPressedChangedEventArgs(IsPressed));
        }
    }
}
